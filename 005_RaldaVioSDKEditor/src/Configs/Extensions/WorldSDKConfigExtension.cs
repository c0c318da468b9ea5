/*
 * Runs world-specific upload checks for a bundle SDK config and reports each problem by adding an
 * IssueInfo to IssuesCollector instead of throwing. The checks cover assembly name strings, the
 * number of tip jar components in the active scene, server-reported tip jar usage against a
 * per-account limit, respawn height against the spawn point and scene geometry, MainCamera-tagged
 * cameras, visual scripting components and the count of world configs. Tip jar usage data arrives
 * through callbacks, and only after a non-empty DataController.Token is present. Without a token,
 * placeholder usage and fixed error text are stored instead. Separate helpers render a cubemap
 * into a 1024x1024 CustomRenderTexture and read it back as JPEG bytes.
 */
namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    using Controllers;
    using JetBrains.Annotations;
    using RaldaVio.Bundles.Configs;
    using RaldaVio.Bundles.Worlds;
    using RaldaVio.Common.Response;
    using RaldaVio.SDK.Configs;
    using RaldaVio.SDK.Controllers;
    using RaldaVio.SDK.Editor.Helpers;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using UnityEngine;

    /// <summary>
    /// All the SDK Bundle Config special rules
    /// </summary>
    public partial class WorldSDKConfigExtension : BundleSDKConfigExtension<WorldSDKConfig, WorldConfig>
    {
        /// <summary>
        /// Full type name of the XR Interaction Toolkit teleportation area component, kept as a
        /// string so no assembly reference to that toolkit is needed.
        /// </summary>
        private const string TELEPORTATION_AREA_COMPONENT_NAME = "UnityEngine.XR.Interaction.Toolkit.Locomotion.Teleportation.TeleportationArea";
        private const string UNITY_EDITOR_REF_ASSEMBLY = "UnityEditor.CoreModule";
        /// <summary>
        /// Full type name of the tip jar component. It is passed to GetComponent(string) and also
        /// compared exactly against Type.FullName, so a subclass with another name does not match.
        /// </summary>
        private const string TIP_JAR_COMPONENT_NAME = "RaldaVio.Bridge.Components.DorranixTipJar";

        /// <summary>
        /// Returns (valid, error message), with string.Empty as the message on success. The checks
        /// run in a fixed order and the first failure wins. For example, "1Abc" fails the
        /// first-letter check, "Abc." fails the trailing-dot check, and "Abc..D" fails the pattern.
        /// </summary>
        public (bool,string) ValidateAssemblyString(string inputString, bool validateRoot = false)
        {
            if (string.IsNullOrEmpty(inputString))
                return (false, ASSEMBLY_NAME_ERROR);
            
            // The base limit is 40 characters, so a 41-character name is rejected as too long
            // unless validateRoot widens the limit.
            int guideStringLenght = 40;

            if (validateRoot)
            {
                // When validateRoot is true, the limit grows by the length of the root namespace
                // pattern, because that text is counted as part of the input.
                guideStringLenght += AssemblyCreator.GetRootNamaspacePatternLength;
            }

            if (inputString.Length > guideStringLenght)
                return (false, ASSEMBLY_NAME_TOO_LONG);
            
            // char.IsLetter also accepts non-ASCII letters. The regex below narrows the accepted
            // characters to ASCII.
            if (!char.IsLetter(inputString[0]))
                return (false, ASSEMBLY_NAME_ERROR);

            if (inputString[inputString.Length-1] == '.')
                return (false, ASSEMBLY_DOT_AT_THE_END_ERROR);

            // The pattern accepts dot-separated segments that each start with an ASCII letter
            // followed by letters or digits. "Foo.Bar2" passes, while "Foo.2Bar" and "Foo_Bar"
            // fail. A trailing dot has already been rejected above.
            string pattern = $"^[a-zA-Z][a-zA-Z0-9]*(?:\\.[a-zA-Z][a-zA-Z0-9]*)*\\.?$";

            bool containsPattern = Regex.Match(inputString, pattern, RegexOptions.Singleline).Success;
            if(!containsPattern)
                return (false, ASSEMBLY_INVALID_STRING);
            
            return (true, string.Empty);
        }

        /// <summary>
        /// TipJarUsed becomes true only when the usage check reports true and raises no issue. Any
        /// issue it returns is forwarded to the collector.
        /// </summary>
        private void ValidateTipJarComponentsCount()
        {
            (bool,IssueInfo) tipJarValidation = ValidateTipJarComponentsUsage();
            SDKBundleConfig.TipJarUsed = tipJarValidation.Item1 && tipJarValidation.Item2 == null;
            if (tipJarValidation.Item2 != null)
            {
                IssuesCollector.AddIssue(tipJarValidation.Item2);
            }
        }

        /// <summary>
        /// Looks the component up by type-name string. A null object or a missing component gives
        /// false. A Behaviour reports its enabled flag. Any other Component has no enabled switch,
        /// so its presence alone counts as enabled.
        /// </summary>
        private bool IsTipJarComponentEnabled(GameObject gameObject)
        {
            if (gameObject != null)
            {
                Component comp = gameObject.GetComponent(TIP_JAR_COMPONENT_NAME);
                if (comp == null)
                {
                    return false;
                }
                Behaviour beh = comp as Behaviour;
                if (beh != null)
                {
                    return beh.enabled;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// A WorldIdForUpload of 0 is treated as no world chosen and gives false. Otherwise this
        /// returns true if any entry in UsedWorlds has that Id.
        /// </summary>
        private static bool IsUsedInWorld(TipJarUsage tipJarUsage, WorldSDKConfig worldSDKConfig)
        {
            if (tipJarUsage == null || worldSDKConfig == null)
                return false;

            if (worldSDKConfig.WorldIdForUpload == 0)
                return false;

            return tipJarUsage.UsedWorlds.Any(usedWorld => usedWorld.Id == worldSDKConfig.WorldIdForUpload);
        }

        /// <summary>
        /// Skipped entirely when respawn height checking is disabled. A spawn point at or below the
        /// respawn height is an error. For example, a spawn y of 0 with a respawn height of 0 would
        /// respawn the player at once.
        /// </summary>
        private void ValidateFarClippingPaneAgainstDegradation()
        {
            if (BundleConfig.RespawningBehavior == RespawningBehaviorType.DisableRespawnHeightChecking)
                return;

            if (BundleConfig.SpawnPointPos.y <= BundleConfig.RespawnHeightY)
            {
                IssuesCollector.AddIssue(new IssueInfo("Error", POINTLESS_RESPAWN_HEIGHT, IssueType.Error, SDKBundleConfig.gameObject));
            }

            // Scans every GameObject returned by the search. Only objects that are active in the
            // hierarchy and have at least one Collider or Renderer are measured.
            GameObject[] gameObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsSortMode.None);

            for (int i = 0; i < gameObjects.Length; i++)
            {
                GameObject go = gameObjects[i];
                if (!go.activeInHierarchy)
                    continue;

                Collider[] colliders = go.GetComponents<Collider>();
                Renderer[] renderers = go.GetComponents<Renderer>();

                if (colliders.Length == 0 && renderers.Length == 0)
                    continue;

                float lowestHeight = GetLowestHeight(go, colliders, renderers);

                // An object whose lowest point is at or below the respawn height gets a warning
                // pointing at that object. For example, a lowest height of -5 against a respawn
                // height of -2 warns, while -1 does not.
                if (lowestHeight > BundleConfig.RespawnHeightY)
                    continue;

                IssuesCollector.AddIssue(new IssueInfo("Warning", string.Format(FAR_CLIPPING_PANE_WARNING_MESSAGE, go.name, lowestHeight, BundleConfig.RespawnHeightY), IssueType.Warning, go));
            }
        }

        /// <summary>
        /// Without a token, no request is made. Empty usage and fixed error text are stored so
        /// later checks have something to read. With a token, validation is requested and handled
        /// in OnTipJarValidationReceived.
        /// </summary>
        public void PrepareMyContent()
        {
            if (string.IsNullOrEmpty(DataController.Token))
            {
                SDKBundleConfig.TipJarUsageInfo = new TipJarUsage();
                SDKBundleConfig.TIpJarServerError = "TIP JAR VALIDATION WITHOUT TOKEN";
                return;
            }

            GetTipJarValidation(OnTipJarValidationReceived);
        }

        /// <summary>
        /// Stops at the first camera tagged MainCamera, so at most one error is raised. That error
        /// carries a fix action which retags the captured camera as "Untagged". Null entries are
        /// skipped.
        /// </summary>
        private void ValidateForbiddenCameras(List<Camera> cameras)
        {
            if (cameras == null || cameras.Count <= 0)
                return;

            Camera forbiddenCamera = null;
            foreach (Camera camera in cameras)
            {
                if (camera == null)
                    continue;

                if (camera.CompareTag("MainCamera"))
                {
                    forbiddenCamera = camera;
                    break;
                }
            }

            if (forbiddenCamera != null)
            {
                IssuesCollector.AddIssue(new IssueInfo("Error",
                    "Camera with MainCamera tag is not allowed",
                    IssueType.Error, forbiddenCamera.gameObject, () => forbiddenCamera.tag = "Untagged"));
            }
        }

        /// <summary>
        /// Forwards to the callback overload, with OnTipJarUsageReceived receiving the result.
        /// </summary>
        private void GetTipJarUsage()
        {
            GetTipJarUsage(OnTipJarUsageReceived);
        }

        /// <summary>
        /// Returns null for a null texture. Otherwise it copies the texture into a new RGB24
        /// Texture2D without mipmaps and encodes it at JPEG quality 100.
        /// </summary>
        private byte[] CustomRenderTextureToJPEG(CustomRenderTexture crt)
        {
            if (crt == null)
                return null;

            Texture2D texture2D = new Texture2D(crt.width, crt.height, TextureFormat.RGB24, false);
            // ReadPixels reads from whatever RenderTexture.active is, so the target must be set
            // before the read. It is reset afterwards so later rendering is not redirected.
            RenderTexture.active = crt;

            texture2D.ReadPixels(new Rect(0, 0, crt.width, crt.height), 0, 0);
            texture2D.Apply();
            RenderTexture.active = null;

            return texture2D.EncodeToJPG(100);
        }

        /// <summary>
        /// Returns null after logging if the hidden shader cannot be found. Otherwise the cubemap
        /// is bound to the material's _SkyboxCubemap property, and that material initializes a
        /// 1024x1024 CustomRenderTexture with 8x anti-aliasing and no mipmaps.
        /// </summary>
        private CustomRenderTexture RequestCubemapConversion(Cubemap cubemap)
        {
            Shader shader = Shader.Find("Hidden/CubemapToTex2D");

            if (shader == null)
            {
                Debug.LogError("Shader not found!");
                return null;
            }

            Material material = new Material(shader);
            material.SetTexture("_SkyboxCubemap", cubemap);

            CustomRenderTexture crt = new CustomRenderTexture(1024, 1024)
            {
                initializationSource = CustomRenderTextureInitializationSource.Material,
                initializationMaterial = material
            };

            // Set anti-aliasing and mipmaps options
            crt.antiAliasing = 8;
            crt.useMipMap = false;
            crt.initializationMode = CustomRenderTextureUpdateMode.OnDemand;  // Update texture manually
            crt.updateMode = CustomRenderTextureUpdateMode.OnDemand;

            // Initialize CustomRenderTexture
            crt.Initialize();

            return crt;
        }

        /// <summary>
        /// Must be run as a coroutine. It yields one frame per loop pass until the frame count
        /// reaches updatePeriod*2, then invokes the callback if one was given. An updatePeriod of
        /// 1.5 waits 3 frames, and 0 invokes the callback without waiting.
        /// </summary>
        private IEnumerator CRTWaitForUpdate(CustomRenderTexture crt,
            Action onUpdated)
        {
            int frameCount = 0;
            while (frameCount < crt.updatePeriod*2)
            {
                frameCount++;
                yield return null;
            }

            onUpdated?.Invoke();
        }

        /// <summary>
        /// Matches the type's full name against VisualScriptingTypeNames, then recurses through
        /// base types until System.Object. A class derived from a listed type is therefore detected
        /// as well. A null type gives false.
        /// </summary>
        private bool IsVisualScriptingComponent(
            Type type)
        {
            if (type == null)
                return false;
            string fullName = type.FullName;

            for (int i = 0; i < VisualScriptingTypeNames.Length; i++)
            {
                string visualscriptingTypeName = VisualScriptingTypeNames[i];
                if (fullName == visualscriptingTypeName)
                    return true;
            }

            if (type.BaseType != null && type.BaseType != typeof(object))
                return IsVisualScriptingComponent(type.BaseType);

            return false;
        }

        /// <summary>
        /// Returns the default IssueInfo when there is nothing to report. With Max 2 and two used
        /// worlds, uploading world 5 passes only if world 5 is already among them. If only one
        /// world is used, any world passes. Three used worlds always give an error.
        /// </summary>
        public static IssueInfo GetTipJarUsageIssue(TipJarUsage tipJarUsage, WorldSDKConfig worldSDKConfig)
        {
            IssueInfo tipJarIssueInfo = default;
            if (tipJarUsage == null || worldSDKConfig == null)
            {
                tipJarIssueInfo = new IssueInfo("Error",
                    "Can't validate TipJar usage",
                    IssueType.Error);
            }
            else if (tipJarUsage.UsedWorlds.Count > tipJarUsage.Max)
            {
                tipJarIssueInfo = new IssueInfo("Error",
                    $"Too many worlds ({tipJarUsage.UsedWorlds.Count}/{tipJarUsage.Max}) uses TipJar component! Please remove TipJar from scene",
                    IssueType.Error);
            }
            else if (tipJarUsage.UsedWorlds.Count != tipJarUsage.Max || UsedInSelectedWorld(tipJarUsage, worldSDKConfig))
            {
                //only ok
            }
            else
            {
                tipJarIssueInfo = new IssueInfo("Error",
                    $"Component TipJar can be assigned only to {tipJarUsage.Max} world(s), now assigned to {tipJarUsage.UsedWorlds.Count} world(s)",
                    IssueType.Error);
            }

            return tipJarIssueInfo;
        }

        /// <summary>
        /// Exactly one config produces no issue. More than one and none each add a single error. A
        /// null list is ignored despite the NotNull annotation.
        /// </summary>
        private void ValidateWorldConfigs([NotNull] List<WorldSDKConfig> configs)
        {
            if (configs == null)
                return;
            if (configs.Count > 1)
            {
                IssuesCollector.AddIssue(new IssueInfo("Error",
                    "SDKBundleConfig in multiple scenes & connected YouTube videos that is not allowed",
                    IssueType.Error));
            }
            else if (configs.Count == 0)
            {
                IssuesCollector.AddIssue(new IssueInfo("Error",
                    "Can't find World Scene Configuration",
                    IssueType.Error));
            }
        }

        /// <summary>
        /// Searches only the active scene, and includes inactive objects through
        /// GetComponentsInChildren(true). Null components, such as those from missing scripts, are
        /// skipped. The result is (false, null) for zero tip jars, (true, null) for one, and (true,
        /// error) for two or more.
        /// </summary>
        public static (bool,IssueInfo) ValidateTipJarComponentsInScene()
        {
            var activeScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
            
            Component[] sceneComponents = activeScene.GetRootGameObjects()
                .SelectMany(go=>go.GetComponentsInChildren<Component>(true)).ToArray();

            int tipJarCount = 0;
            for (int i = 0; i < sceneComponents.Length; i++)
            {
                Component component = sceneComponents[i];
                if (component == null)
                    continue;
                
                if (component.GetType().FullName != TIP_JAR_COMPONENT_NAME)
                    continue;

                tipJarCount++;
            }

            if (tipJarCount == 0)
                return (false, null);
            
            if (tipJarCount == 1)
                return (true,null);

            return (true, new IssueInfo("Error",
                $"Can't add TipJar component! It is allowed to have 1 component per world",
                IssueType.Error));
        }

        /// <summary>
        /// Stops at the first visual scripting component found, so the error is added at most once
        /// however many such components exist.
        /// </summary>
        private void ValidateVisualScripting(List<Component> components)
        {
            if (components == null || components.Count <= 0)
                return;

            bool contains = false;
            foreach (Component component in components)
            {
                if (component == null)
                    continue;

                Type type = component.GetType();
                if (IsVisualScriptingComponent(type))
                {
                    contains = true;
                    break;
                }
            }

            if (contains)
            {
                IssuesCollector.AddIssue(new IssueInfo("Error",
                    "Visual Scripting is not allowed",
                    IssueType.Error));
            }
        }

        private void RequestTipJarUsage()
        {
            GetTipJarUsage(OnTipJarUsageReceived);
        }

        public WorldSDKConfigExtension(SDKConfigWrapper<WorldConfig> config) : base(config)
        {
        }

        /// <summary>
        /// Recomputes TipJarUsed and reports any usage issue, the same way
        /// ValidateTipJarComponentsCount does.
        /// </summary>
        private void OnUploadStarted()
        {
            (bool,IssueInfo) validation = ValidateTipJarComponentsUsage();
            SDKBundleConfig.TipJarUsed = validation.Item1 && validation.Item2 == null;
            if (validation.Item2 != null)
            {
                IssuesCollector.AddIssue(validation.Item2);
            }
        }

        /// <summary>
        /// Has the same outcomes as ValidateWorldConfigs. After the error for multiple configs it
        /// returns at once, so only one of the two errors can ever be added.
        /// </summary>
        private void ValidateWorldSpecialRules(List<WorldSDKConfig> configs)
        {
            if (configs == null)
                return;
            
            if (configs.Count > 1)
            {
                IssuesCollector.AddIssue(new IssueInfo("Error",
                    "SDKBundleConfig in multiple scenes & connected YouTube videos that is not allowed",
                    IssueType.Error));
                return;
            }

            if (configs.Count == 0)
            {
                IssuesCollector.AddIssue(new IssueInfo("Error",
                    "Can't find World Scene Configuration",
                    IssueType.Error));
            }
        }

        /// <summary>
        /// Follows the same token rule as PrepareMyContent: placeholder usage and error text
        /// without a token, otherwise a validation request handled by OnTipJarValidationReceived.
        /// </summary>
        public void TipJarUsageUpdate()
        {
            if (string.IsNullOrEmpty(DataController.Token))
            {
                SDKBundleConfig.TipJarUsageInfo = new TipJarUsage();
                SDKBundleConfig.TIpJarServerError = "TIP JAR VALIDATION WITHOUT TOKEN";
                return;
            }

            GetTipJarValidation(OnTipJarValidationReceived);
        }

        /// <summary>
        /// Builds the same 1024x1024 cubemap-to-2D render texture with the same settings as
        /// RequestCubemapConversion, and also returns null when the shader is missing.
        /// </summary>
        private CustomRenderTexture RequestCubemapConversion_Copy(Cubemap cubemap)
        {
            Shader shader = Shader.Find("Hidden/CubemapToTex2D");

            if (shader == null)
            {
                Debug.LogError("Shader not found!");
                return null;
            }

            Material material = new Material(shader);
            material.SetTexture("_SkyboxCubemap", cubemap);

            CustomRenderTexture crt = new CustomRenderTexture(1024, 1024)
            {
                initializationSource = CustomRenderTextureInitializationSource.Material,
                initializationMaterial = material
            };

            // Set anti-aliasing and mipmaps options
            crt.antiAliasing = 8;
            crt.useMipMap = false;
            crt.initializationMode = CustomRenderTextureUpdateMode.OnDemand;  // Update texture manually
            crt.updateMode = CustomRenderTextureUpdateMode.OnDemand;

            // Initialize CustomRenderTexture
            crt.Initialize();

            return crt;
        }

        /// <summary>
        /// Performs the same readback as CustomRenderTextureToJPEG, but encodes at JPEG quality 62,
        /// which trades image fidelity for a smaller byte array.
        /// </summary>
        private byte[] CustomRenderTextureToJPEGCopy(CustomRenderTexture crt)
        {
            if (crt == null)
                return null;

            Texture2D texture2D = new Texture2D(crt.width, crt.height, TextureFormat.RGB24, false);
            RenderTexture.active = crt;

            texture2D.ReadPixels(new Rect(0, 0, crt.width, crt.height), 0, 0);
            texture2D.Apply();
            RenderTexture.active = null;

            return texture2D.EncodeToJPG(62);
        }

        /// <summary>
        /// Used by GetTipJarUsageIssue to let an upload pass when the usage limit is reached but
        /// this world already holds one of the counted slots. A WorldIdForUpload of 0 never
        /// matches.
        /// </summary>
        private static bool UsedInSelectedWorld(TipJarUsage tipJarUsage, WorldSDKConfig worldSDKConfig)
        {
            if (tipJarUsage == null || worldSDKConfig == null)
                return false;

            if (worldSDKConfig.WorldIdForUpload == 0)
                return false;

            return tipJarUsage.UsedWorlds.Any(usedWorld => usedWorld.Id == worldSDKConfig.WorldIdForUpload);
        }
    }
}
