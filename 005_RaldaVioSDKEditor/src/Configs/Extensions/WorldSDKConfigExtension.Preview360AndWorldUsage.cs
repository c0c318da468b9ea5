/*
 * Runs the scene-level checks of a world bundle config and reports each problem to
 * IssuesCollector; it also turns the 360 preview cubemap into JPEG data. ValidateMainRequirements
 * runs the scene component checks (lights, cameras, world configs, visual scripting, missing
 * scripts and texture mip maps), then the tip-jar checks and the surface check.
 * ValidateConfigSettings adds a 360-thumbnail requirement to the base settings check and runs the
 * world limit, respawn and scripting checks only once a thumbnail is set. The world-count and
 * tip-jar helpers return a flag and message, or an IssueInfo, instead of reporting. The preview
 * conversion finishes later in an editor coroutine and writes SDKBundleConfig.Preview360ImageData
 * when the render texture is done.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using Unity.EditorCoroutines.Editor;

using UnityEditor;
using UnityEngine;
using UnityEngine.SceneManagement;

using Object = UnityEngine.Object;

using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Configs.Extensions.Settings;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Worlds;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    public partial class WorldSDKConfigExtension : BundleSDKConfigExtension<WorldSDKConfig, WorldConfig>
    {
        /// <summary>
        /// One shared instance supplies every issue text used here and is the first argument of
        /// each IssueInfo this file builds.
        /// </summary>
        private static readonly Settings.Application Application = new Settings.Application();
        /// <summary>
        /// These are full type names, namespace included, that the visual-scripting type check
        /// matches exactly. A class not listed counts only through its base type.
        /// </summary>
        private static readonly string[] VisualScriptingTypeNames = new string[] { "Unity.VisualScripting.ScriptGraph", "Unity.VisualScripting.StateMachine", "Unity.VisualScripting.FlowMachine", "Unity.VisualScripting.ScriptMachine" };

        private void ValidateDirectionalLights(List<Light> lights)
        {
            // Only Directional lights are counted. Zero gives a "required" warning; two or more
            // give a warning formatted with the count (three lights pass 3); exactly one adds
            // nothing.
            int ligthsAmount = lights.Count(light => light.type == LightType.Directional);

            IssueInfo issue = null;

            if (ligthsAmount == 0)
            {
                issue = new IssueInfo(Application, Application.SDKDirectionalLightRequired_Description, IssueType.Warning);
            }
            else if (ligthsAmount > 1)
            {
                issue = new IssueInfo(Application, String.Format(Application.SDKDirectionalLightAmount_Description, ligthsAmount), IssueType.Warning);
            }

            if (issue != null)
            {
                IssuesCollector.AddIssue(issue);
            }
        }

        /// <summary>
        /// Returns (ok, message). Count 0 gives (false, ""); count equal to maxCount gives (true,
        /// cost-free text); count above maxCount gives (false, too-many text); anything else gives
        /// (true, ""). For example, count 2 with max 3 gives (true, ""), and count 4 with max 3
        /// gives (false, too-many). With maxCount 0, count 0 is caught first and returns false.
        /// </summary>
        public (bool, string) GetWorldsUsageInfo(int count, int maxCount)
        {
            if (count == 0)
            {
                return (false, String.Empty);
            }

            if (count == maxCount)
            {
                return (true, Application.SDKWorldsCountCostFree_Description);
            }
            else
            {
                if (count > maxCount)
                {
                    return (false, Application.SDKWorldsCountTooMuch_Description);
                }
            }

            return (true, string.Empty);
        }

        /// <summary>
        /// Same rules and results as GetWorldsUsageInfo, case for case.
        /// </summary>
        public (bool, string) GetWorldsCountInfo(int count, int maxCount)
        {
            if (count == 0)
            {
                return (false, String.Empty);
            }

            if (count == maxCount)
            {
                return (true, Application.SDKWorldsCountCostFree_Description);
            }
            else
            {
                if (count > maxCount)
                {
                    return (false, Application.SDKWorldsCountTooMuch_Description);
                }
            }

            return (true, string.Empty);
        }

        private void ValidateCamera(List<Camera> cameras)
        {
            // cameras?.Count > 0 is false for a null list as well as an empty one, because a
            // lifted comparison with null is false.
            if (cameras?.Count > 0)
            {
                Camera forbiddenCamera = null;

                foreach (Camera camera in cameras)
                {
                    // Only the first camera tagged MainCamera is reported, and later tagged
                    // cameras are not listed. Null entries, which in Unity also include destroyed
                    // cameras, are skipped.
                    if (camera != null && camera.CompareTag("MainCamera"))
                    {
                        forbiddenCamera = camera;
                        break;
                    }
                }

                if (forbiddenCamera != null)
                {
                    // The issue carries the camera's GameObject and a callback that pings the
                    // camera. The lambda captures forbiddenCamera, which is not reassigned after
                    // the loop.
                    IssuesCollector.AddIssue(new IssueInfo(Application, Application.SDKCameraForbidden_Description, IssueType.Error, forbiddenCamera.gameObject, () =>
                    {
                        EditorGUIUtility.PingObject(forbiddenCamera);
                    }));
                }
            }
        }

        private void ValidateWorldConfigsAmount(List<WorldSDKConfig> configs)
        {
            // More than one config is an error and returns early, so the missing-config check
            // below is not reached. A null list reports nothing.
            if (configs != null && configs.Count > 1)
            {
                IssuesCollector.AddIssue(new IssueInfo(Application, Application.SDKWorldConfigAmount_Description, IssueType.Error));
                return;
            }

            if (configs != null && configs.Count == 0)
            {
                IssuesCollector.AddIssue(new IssueInfo(Application, Application.SDKWorldConfigMissing_Description, IssueType.Error));
            }
        }

        private CustomRenderTexture ConvertCubemapToEquirect(Cubemap cubemap)
        {
            // The shader is found by name. A null result ends the conversion with a logged error
            // and a null return.
            Shader cubemapConvertShader = Shader.Find("Custom/Cubemap2EquirectAA");

            if (cubemapConvertShader == null)
            {
                Debug.LogError("The Cubemap conversion shader can't be found! Check the Asset Manager under Editor Resources to make sure it is not missing!");
                return null;
            }

            Material conversionMaterial = new Material(cubemapConvertShader);

            conversionMaterial.SetTexture("_Cubemap", cubemap);

            CustomRenderTexture cubemapConvert = new CustomRenderTexture(90, 3)
            {
                initializationSource = CustomRenderTextureInitializationSource.Material,
                initializationMaterial = conversionMaterial,
            };

            cubemapConvert.antiAliasing = 8;
            cubemapConvert.useMipMap = false;
            // With both modes set to OnDemand, Initialize fills the texture once from the material
            // and it is not redrawn each frame.
            cubemapConvert.initializationMode = CustomRenderTextureUpdateMode.OnDemand;
            cubemapConvert.updateMode = CustomRenderTextureUpdateMode.OnDemand;
            cubemapConvert.Initialize();

            return cubemapConvert;
        }

        private CustomRenderTexture ConvertCubemapToLatLong(Cubemap cubemap)
        {
            Shader cubemapConvertShader = Shader.Find("Custom/CubemapToLatLong2");

            if (cubemapConvertShader == null)
            {
                Debug.LogError("The Cubemap conversion shader can't be found! Check the Asset Manager under Editor Resources to make sure it is not missing!");
                return null;
            }

            Material conversionMaterial = new Material(cubemapConvertShader);
            conversionMaterial.SetTexture("_MainTex", cubemap);

            // Same setup as ConvertCubemapToEquirect, but with a different shader, the cubemap
            // bound as _MainTex instead of _Cubemap, and a 1024 by 1024 target.
            CustomRenderTexture cubemapConvert = new CustomRenderTexture(1024, 1024)
            {
                initializationSource = CustomRenderTextureInitializationSource.Material,
                initializationMaterial = conversionMaterial,
            };

            cubemapConvert.antiAliasing = 8;
            cubemapConvert.useMipMap = false;
            cubemapConvert.initializationMode = CustomRenderTextureUpdateMode.OnDemand;
            cubemapConvert.updateMode = CustomRenderTextureUpdateMode.OnDemand;
            cubemapConvert.Initialize();

            return cubemapConvert;
        }

        /// <summary>
        /// Returns null when usage is acceptable and an error otherwise. No usage data, or no world
        /// config, gives the "no usage" error; UsedWorlds.Count above Max gives the count error;
        /// Count equal to Max gives the count error unless UsedInSelectedWorld is true. For
        /// example, with Max 2 and two used worlds this world passes only if UsedInSelectedWorld is
        /// true; with one used world it passes.
        /// </summary>
        public static IssueInfo ValidateTipJarUsage(TipJarUsage tipJarUsage, WorldSDKConfig worldSDKConfig)
        {
            IssueInfo issue = null;

            if (tipJarUsage != null)
            {
                if (worldSDKConfig == null)
                {
                    issue = new IssueInfo(Application, Application.SDKTipJarNoUsage_FirstDescription, IssueType.Error);
                }
                else if (tipJarUsage.UsedWorlds.Count > tipJarUsage.Max)
                {
                    issue = new IssueInfo(Application, String.Format(Application.SDKTipJarCoWAmount_Description, tipJarUsage.UsedWorlds.Count, tipJarUsage.Max), IssueType.Error);
                }
                else if (tipJarUsage.UsedWorlds.Count == tipJarUsage.Max && !UsedInSelectedWorld(tipJarUsage, worldSDKConfig))
                {
                    issue = new IssueInfo(Application, String.Format(Application.SDKTipJarCoWAmount_Description, tipJarUsage.UsedWorlds.Count, tipJarUsage.Max), IssueType.Error);
                }
            }
            else
            {
                issue = new IssueInfo(Application, Application.SDKTipJarNoUsage_FirstDescription, IssueType.Error);
            }

            return issue;
        }

        /// <summary>
        /// Same rules as ValidateTipJarUsage, branch for branch.
        /// </summary>
        public static IssueInfo ValidateTipJarWorldsUsage(TipJarUsage tipJarUsage, WorldSDKConfig worldSDKConfig)
        {
            IssueInfo issue = null;

            if (tipJarUsage != null)
            {
                if (worldSDKConfig == null)
                {
                    issue = new IssueInfo(Application, Application.SDKTipJarNoUsage_FirstDescription, IssueType.Error);
                }
                else if (tipJarUsage.UsedWorlds.Count > tipJarUsage.Max)
                {
                    issue = new IssueInfo(Application, String.Format(Application.SDKTipJarCoWAmount_Description, tipJarUsage.UsedWorlds.Count, tipJarUsage.Max), IssueType.Error);
                }
                else if (tipJarUsage.UsedWorlds.Count == tipJarUsage.Max && !UsedInSelectedWorld(tipJarUsage, worldSDKConfig))
                {
                    issue = new IssueInfo(Application, String.Format(Application.SDKTipJarCoWAmount_Description, tipJarUsage.UsedWorlds.Count, tipJarUsage.Max), IssueType.Error);
                }
            }
            else
            {
                issue = new IssueInfo(Application, Application.SDKTipJarNoUsage_FirstDescription, IssueType.Error);
            }

            return issue;
        }


        private void ValidateComponentsInScene()
        {
            Scene scene = SceneManager.GetActiveScene();

            // An invalid active scene gives one error, and none of the component checks run.
            if (scene.IsValid())
            {
                GameObject[] sceneRootObjects = scene.GetRootGameObjects();

                // A null root array and an empty one give the same empty-scene error and stop
                // before any component check.
                if (sceneRootObjects == null)
                {
                    IssuesCollector.AddIssue(new IssueInfo(Application, Application.SDKSceneIsEmpty_Description, IssueType.Error));
                    return;
                }
                else if (sceneRootObjects.Length == 0)
                {
                    IssuesCollector.AddIssue(new IssueInfo(Application, Application.SDKSceneIsEmpty_Description, IssueType.Error));
                    return;
                }

                ValidateDirectionalLights(this.GetComponentsFromScene<Light>(scene));
                ValidateCamera(this.GetComponentsFromScene<Camera>(scene));
                ValidateWorldConfigs(this.GetComponentsFromScene<WorldSDKConfig>(scene));
                // Querying Component gathers every component for the visual-scripting scan. Every
                // GameObject has a Transform, so the missing-script scan receives one entry per
                // object.
                ValidateVisualScripting(this.GetComponentsFromScene<Component>(scene));
                ValidateMissingScripts(this.GetComponentsFromScene<Transform>(scene));

                List<Texture> sceneTextures = GetAllSceneTextures(scene);

                // The scene textures are passed as an array to the mip-map check.
                CheckTexturesForMipMap(sceneTextures.ToArray());
            }
            else
            {
                IssuesCollector.AddIssue(new IssueInfo(Application, Application.SDKSceneIsInvalid_Description, IssueType.Error));
            }
        }

        public void Create360PreviewData()
        {
            CustomRenderTexture preview360CRT = null;

            // Without a texture, only a log entry is written. No issue is added, and
            // Preview360ImageData keeps its old value.
            if (SDKBundleConfig.Preview360Texture == null)
            {
                Debug.LogError("Preview360 Texture is missing!");
            }
            else
            {
                // The result of RequestCubemapConversion goes straight to CRTWaitForUpdate. The
                // completion lambda runs later in an ownerless editor coroutine, so this method
                // returns before Preview360ImageData is set.
                preview360CRT = RequestCubemapConversion(SDKBundleConfig.Preview360Texture);

                EditorCoroutineUtility.StartCoroutineOwnerless(CRTWaitForUpdate(
                    preview360CRT, () =>
                    {
                        SDKBundleConfig.Preview360ImageData = CustomRenderTextureToJPEG(preview360CRT);

                        // Clearing the captured local drops this closure's reference to the render
                        // texture. It does not release the texture.
                        preview360CRT = null;

                        Debug.LogError("Preview360 Texture conversion done!");
                    }));
            }
        }

        /// <summary>
        /// Same steps as Create360PreviewData.
        /// </summary>
        public void CreatePreview360Data()
        {
            CustomRenderTexture preview360CRT = null;

            if (SDKBundleConfig.Preview360Texture == null)
            {
                Debug.LogError("Preview360 Texture is missing!");
            }
            else
            {
                preview360CRT = RequestCubemapConversion(SDKBundleConfig.Preview360Texture);

                EditorCoroutineUtility.StartCoroutineOwnerless(CRTWaitForUpdate(
                    preview360CRT, () =>
                    {
                        SDKBundleConfig.Preview360ImageData = CustomRenderTextureToJPEG(preview360CRT);

                        preview360CRT = null;

                        Debug.LogError("Preview360 Texture conversion done!");
                    }));
            }
        }

        /// <summary>
        /// Same steps as Create360PreviewData.
        /// </summary>
        public void ConvertPreview360Texture()
        {
            CustomRenderTexture preview360CRT = null;

            if (SDKBundleConfig.Preview360Texture == null)
            {
                Debug.LogError("Preview360 Texture is missing!");
            }
            else
            {
                preview360CRT = RequestCubemapConversion(SDKBundleConfig.Preview360Texture);

                EditorCoroutineUtility.StartCoroutineOwnerless(CRTWaitForUpdate(
                    preview360CRT, () =>
                    {
                        SDKBundleConfig.Preview360ImageData = CustomRenderTextureToJPEG(preview360CRT);

                        preview360CRT = null;

                        Debug.LogError("Preview360 Texture conversion done!");
                    }));
            }
        }

        private bool IsMirrorActive(GameObject gameObject)
        {
            if (gameObject != null)
            {
                // The component is looked up by the type name "Mirror.MeshRenderer". If it is a
                // Behaviour, its enabled flag decides the result; any other component counts as
                // active. A null object or a missing component gives false.
                var component = gameObject.GetComponent("Mirror.MeshRenderer");

                if (component != null)
                {
                    if (component is Behaviour behaviour)
                    {
                        return behaviour.enabled;
                    }

                    return true;
                }
            }
            return false;
        }

        public override void ValidateMainRequirements()
        {
            // The scene checks run first, then the tip-jar count, the tip-jar check and the
            // surface check. An early return inside ValidateComponentsInScene does not stop the
            // later three.
            ValidateComponentsInScene();
            ValidateTipJarComponentsCount();
            ValidateTipJar();
            ValidateSurfarces();
        }

        /// <summary>
        /// Checks run in order and the first failure wins: empty, too long, not starting with a
        /// letter, ending in '-', then bad characters. For example, "9abc" fails on the start,
        /// "abc-" fails on the end, and "Ab_c" fails on characters, since '_' is outside the
        /// pattern.
        /// </summary>
        public (bool, string) ValidateNamespaceName(string inputString, bool validateRoot = false)
        {
            if (string.IsNullOrEmpty(inputString))
            {
                return (false, Application.SDKNamespaceIsEmpty_Description);
            }

            // The maximum length is 89 by default. With validateRoot it is 77 plus the
            // root-pattern length; for example, a pattern length of 10 gives 87.
            int maxLength = validateRoot ? 77 + AssemblyCreator.GetRootNamaspacePatternLength : 89;

            if (inputString.Length > maxLength)
            {
                return (false, Application.SDKNamespaceTooLong_Description);
            }

            if (!char.IsLetter(inputString[0]))
            {
                return (false, Application.SDKNamespaceInvalidStart_Description);
            }

            if (inputString[inputString.Length - 1] == '-')
            {
                return (false, Application.SDKNamespaceInvalidEnd_Description);
            }

            string invalidCharactersPattern = WorldsInvalidCharactersPattern;

            // Any character outside ASCII letters, digits and '.' fails. char.IsLetter above
            // accepts non-ASCII letters, but this pattern then rejects them.
            if (Regex.Match(inputString, invalidCharactersPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.Singleline).Success)
            {
                return (false, Application.SDKNamespaceInvalidCharacters_Description);
            }

            return (true, string.Empty);
        }

        private bool HasGroundBelowSpawnPoint()
        {
            // Only hits on the Default, CollisionOnly and Tangible layers count as ground.
            LayerMask mask = LayerMask.GetMask("Default", "CollisionOnly", "Tangible");

            // With DisableRespawnHeightChecking the raycast is skipped and ground is assumed to be
            // present.
            if (BundleConfig.RespawningBehavior != RespawningBehaviorType.DisableRespawnHeightChecking)
            {
                // The ray goes straight down from the spawn point for the gap to the respawn
                // height. For example, spawn y 10 and respawn height -5 give a 15-unit ray, and a
                // hit within it returns true.
                float minDistance = Mathf.Abs(BundleConfig.SpawnPointPos.y - BundleConfig.RespawnHeightY);

                return Physics.Raycast(BundleConfig.SpawnPointPos, Vector3.down, minDistance, mask);
            }
            return true;
        }

        public override void ValidateConfigSettings()
        {
            base.ValidateConfigSettings();

            // A missing 360 thumbnail is reported on the config object and skips the world limit,
            // respawn and scripting checks. Their issues appear only once a thumbnail is set.
            if (SDKBundleConfig.Preview360Texture == null)
            {
                IssuesCollector.AddIssue(new IssueInfo(Application, Application.SDKWorld360ThumbnailIsMissing_Description, IssueType.Error, SDKBundleConfig.gameObject));
            }
            else
            {
                ValidateWorldLimitations();
                ValidateRespawnHeight();
                ValidateWorldScriptingSettings();

                ValidateWorldScriptingNamespaces();
            }
        }

    }
}
