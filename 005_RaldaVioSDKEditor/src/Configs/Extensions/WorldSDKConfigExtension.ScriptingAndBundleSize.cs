/*
 * Runs editor-side checks for a world bundle: it validates names and counts, flags GameObjects
 * with missing scripts, finds compilation assemblies, tests whether the spawn point reaches ground
 * with a downward raycast, and enforces bundle size limits after a build. Results come back either
 * as (bool, string) pairs or as IssueInfo entries added to IssuesCollector, and some entries carry
 * an action that selects the offending object. Tip-jar usage arrives through a GET request, and
 * its response handler stores the usage info and any server error title on SDKBundleConfig. Size
 * validation closes the build-and-upload window and shows a window before it returns false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Blockchain;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Worlds;
using RaldaVio.Common.Response;
using RaldaVio.Common.SizeConvert;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.UIToolkitWindows;
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.Managers;
using RaldaVio.SDK.Validation;
using UnityEditor;
using UnityEditor.Compilation;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    public partial class WorldSDKConfigExtension : BundleSDKConfigExtension<WorldSDKConfig, WorldConfig>
    {
        /// <summary>
        /// Creates a new CustomRenderTexture based on the size of the input cubemap.
        /// </summary>
        private CustomRenderTexture CreateCubemapRenderTexture(Cubemap cubemap)
        {
            // Shader.Find returns null when no shader of that name is loaded. The method then logs
            // an error and returns null, so callers must handle a null texture.
            var shader = Shader.Find(aa.ý.由А());
            if (shader == null)
            {
                Debug.LogError(aa.ý.由合());
                return null;
            }

            // The material samples the cubemap through the texture property set on the next line,
            // and the render texture uses this material as its initialization source.
            var material = new Material(shader);
            material.SetTexture(aa.ý.由物(), cubemap);

            // The size is copied from the cubemap, so a 512×512 cubemap gives a 512×512 render
            // texture.
            var customTexture = new CustomRenderTexture(cubemap.width, cubemap.height)
            {
                initializationSource = CustomRenderTextureInitializationSource.Material,
                initializationMaterial = material
            };

            // With 8x antialiasing, no mip chain and both modes set to OnDemand, the texture is
            // filled only when it is explicitly initialized or updated, not every frame.
            customTexture.antiAliasing = 8;
            customTexture.useMipMap = false;
            customTexture.initializationMode = CustomRenderTextureUpdateMode.OnDemand;
            customTexture.updateMode = CustomRenderTextureUpdateMode.OnDemand;
            // Initialize runs the initialization material once. Without this call the returned
            // texture would hold no cubemap content.
            customTexture.Initialize();
            return customTexture;
        }

        /// <summary>
        /// Sends a GET to the tip-jar validation URL with DataController.Token. The
        /// null-conditional invoke means a null callback simply drops the response.
        /// </summary>
        public static void GetTipJarValidation(Action<ResponseObject> tipJarResponse)
        {
            NetworkManager.CreateGetRequest(
                UrlHelper.TipJarValidation,
                response => tipJarResponse?.Invoke(response), DataController.Token);
        }

        /// <summary>
        /// Returns (true, empty) only when the string is non-empty, within the length limit, starts
        /// with a letter, does not end in a space and has no match for the forbidden-character
        /// pattern. The rules are checked in that order, and the first one that fails returns false
        /// with its own message.
        /// </summary>
        public (bool, string) ValidateName(string inputString, bool validateRoot = false)
        {
            int patternLengthValue;

            if (string.IsNullOrEmpty(inputString))
                return (false, aa.ý.由た());

            if (validateRoot)
            {
                // Root names may be as long as the root namespace pattern length plus 80. Other
                // names are capped at 17 characters, so an 18-character plain name fails here
                // before any character checks.
                patternLengthValue = AssemblyCreator.GetRootNamaspacePatternLength + 80;
            }
            else
            {
                patternLengthValue = 17;
            }

            if (inputString.Length > patternLengthValue)
                return (false, aa.ý.由p());

            // Indexing inputString[0] is safe because empty strings were rejected above.
            if (!char.IsLetter(inputString[0]))
                return (false, aa.ý.由Ч());

            if (inputString[inputString.Length - 1] == ' ')
                return (false, aa.ý.由è());

            // The pattern describes forbidden characters, so a successful match rejects the name.
            string pattern = aa.ý.由가();

            bool match = Regex.Match(inputString, pattern).Success;

            if (match)
                return (false, aa.ý.由实());

            return (true, string.Empty);
        }

        /// <summary>
        /// Compares the type's full name exactly with each entry in VisualScriptingTypeNames. If
        /// nothing matches and the type has a base class other than object, the base type is passed
        /// to IsVisualScriptingComponent and that result is returned. A null type gives false.
        /// </summary>
        private bool IsVisualScriptingType(Type type)
        {
            if (type == null)
                return false;

            string[] arrVisualScriptingTypeNames = VisualScriptingTypeNames;

            for (int i = 0; i < arrVisualScriptingTypeNames.Length; i++)
            {
                string visualScriptingTypeName = arrVisualScriptingTypeNames[i];

                if (type.FullName == visualScriptingTypeName)
                    return true;
            }

            if (type.BaseType != null && type.BaseType != typeof(object))
            {
                return IsVisualScriptingComponent(type.BaseType);
            }

            return false;
        }

        public WorldSDKConfigExtension() { }

        /// <summary>
        /// Skips a null or empty list and null or destroyed transforms. Each remaining GameObject
        /// with a nonzero count of missing-script MonoBehaviours gets one error issue, whose action
        /// selects and pings that object in the editor.
        /// </summary>
        private void CheckMissingScripts(List<Transform> transforms)
        {
            if (transforms == null || transforms.Count <= 0)
                return;

            foreach (var transform in transforms)
            {
                if (transform == null || transform.gameObject == null)
                    continue;

                var go = transform.gameObject;
                int missingScriptsCount = GameObjectUtility.GetMonoBehavioursWithMissingScriptCount(go);

                if (missingScriptsCount != 0)
                {
                    IssuesCollector.AddIssue(new IssueInfo(aa.ý.由日(),
                    string.Format(aa.ý.由チ(), go.name, missingScriptsCount), IssueType.Error, go, () =>
                    {
                        Selection.activeObject = go;
                        EditorGUIUtility.PingObject(go);
                    }));
                }
            }
        }

        /// <summary>
        /// A count of zero is invalid with no message, and a count exactly at the limit is valid
        /// but carries a message. A count over the limit is invalid, and anything else, including
        /// negative counts, is (true, empty). For example, count 5 with max 5 gives true with a
        /// message, while count 6 gives false.
        /// </summary>
        public (bool, string) ValidateCount(int count, int maxCount)
        {
            if (count == 0)
                return (false, string.Empty);

            if (count == maxCount)
                return (true, aa.ý.由好());

            if (count > maxCount)
                return (false, aa.ý.由ψ());

            return (true, string.Empty);
        }

        /// <summary>
        /// Runs only on a valid active scene. It passes every texture that GetAllSceneTextures
        /// returns to SetMipMapSettingsForTextures with false.
        /// </summary>
        protected override void CheckImportSettingsInternal()
        {
            Scene scene = SceneManager.GetActiveScene();
            if (scene.IsValid())
            {
                var sceneTextures = GetAllSceneTextures(scene);
                SetMipMapSettingsForTextures(sceneTextures.ToArray(), false);
            }
        }

        /// <summary>
        /// Returns true only when both arguments are non-null, WorldIdForUpload is nonzero and that
        /// ID appears in UsedWorlds. A world with ID 0 always gives false.
        /// </summary>
        private static bool IsWorldUsingTipJar(TipJarUsage tipJarUsage, WorldSDKConfig worldSDKConfig)
        {
            if (null == tipJarUsage || null == worldSDKConfig)
            {
                return false;
            }

            if (worldSDKConfig.WorldIdForUpload != 0)
            {
                return tipJarUsage.UsedWorlds.Any(cu => cu.Id == worldSDKConfig.WorldIdForUpload);
            }

            return false;
        }

        /// <summary>
        /// Searches CompilationPipeline's assemblies linearly for an exact name and returns the
        /// first match. If none matches, it logs an error containing the requested name and returns
        /// null.
        /// </summary>
        public static Assembly FindAssembly(string assemblyName)
        {
            Assembly[] allAssemblies = CompilationPipeline.GetAssemblies();
            for (int i = 0; i < allAssemblies.Length; i++)
            {
                Assembly assembly = allAssemblies[i];
                if (assembly.name == assemblyName)
                {
                    return assembly;
                }
            }

            Debug.LogError(aa.ý.由社() + assemblyName);
            return null;
        }

        /// <summary>
        /// Returns true when the object has the component looked up by name and that component, if
        /// it is a Behaviour, is enabled. A component that is not a Behaviour counts as active,
        /// while a null object or a missing component gives false.
        /// </summary>
        private bool CheckTeleportationArea(GameObject gameObject)
        {
            if (gameObject == null)
            {
                return false;
            }

            Component component = gameObject.GetComponent(aa.ý.由К());
            if (component == null)
            {
                return false;
            }

            Behaviour behaviour = component as Behaviour;

            if (behaviour == null)
            {
                return true;
            }

            return behaviour.enabled;
        }

        /// <summary>
        /// On SUCCESS the body is loaded as TipJarUsage and the stored error is cleared. On ERROR
        /// an empty TipJarUsage replaces the old info and the error title is stored. Any other
        /// status leaves both fields unchanged.
        /// </summary>
        private void OnTipJarValidationReceived(ResponseObject response)
        {
            switch (response.Status)
            {
                case ResponseStatus.SUCCESS:
                    SDKBundleConfig.TipJarUsageInfo = response.LoadAs<TipJarUsage>(7, true);
                    SDKBundleConfig.TIpJarServerError = string.Empty;
                    break;

                case ResponseStatus.ERROR:
                    SDKBundleConfig.TipJarUsageInfo = new TipJarUsage();
                    SDKBundleConfig.TIpJarServerError = response.Error.Title;
                    break;
            }
        }

        /// <summary>
        /// Collects the components under the active scene's root objects, leaving out inactive
        /// children because GetComponentsInChildren is called without includeInactive. It counts
        /// those whose runtime type has the target full name. No match gives (false, null), one
        /// gives (true, null), and two or more give (true, error issue), so a true flag alone does
        /// not mean the check passed.
        /// </summary>
        public static (bool, IssueInfo) CheckSceneComponentCount()
        {
            Scene activeScene = SceneManager.GetActiveScene();
            Component[] sceneComponents = activeScene.GetRootGameObjects()
                .SelectMany(obj => obj.GetComponentsInChildren<Component>())
                .ToArray();

            int foundCount = 0;

            for (int i = 0; i < sceneComponents.Length; i++)
            {
                Component component = sceneComponents[i];
                // Components whose script is missing come back as null and are skipped.
                if (component == null) continue;
                if (component.GetType().FullName == aa.ý.由Κ())
                {
                    foundCount++;
                }
            }

            if (foundCount == 0)
            {
                return (false, null);
            }

            if (foundCount == 1)
            {
                return (true, null);
            }

            return (true, new IssueInfo(aa.ý.由à(), aa.ý.由都(), IssueType.Error));
        }

        /// <summary>
        /// Uses the same rule as CheckTeleportationArea: the component must be present and, if it
        /// is a Behaviour, enabled. Only the component name it looks up differs.
        /// </summary>
        private bool IsNamedComponentEnabled(GameObject gameObject)
        {
            if (gameObject == null)
            {
                return false;
            }

            Component component = gameObject.GetComponent(aa.ý.由应());
            if (component == null)
            {
                return false;
            }

            Behaviour behaviour = component as Behaviour;

            if (behaviour == null)
            {
                return true;
            }

            return behaviour.enabled;
        }

        /// <summary>
        /// Uses the same full-name match and base-type hand-off as IsVisualScriptingType.
        /// </summary>
        private bool IsVisualScriptingBaseType(Type type)
        {
            if (type == null)
                return false;

            string[] arrVisualScriptingTypeNames = VisualScriptingTypeNames;

            for (int i = 0; i < arrVisualScriptingTypeNames.Length; i++)
            {
                string visualScriptingTypeName = arrVisualScriptingTypeNames[i];

                if (type.FullName == visualScriptingTypeName)
                    return true;
            }

            if (type.BaseType != null && type.BaseType != typeof(object))
            {
                return IsVisualScriptingComponent(type.BaseType);
            }

            return false;
        }

        /// <summary>
        /// When respawn height checking is on, casts a ray straight down from the spawn point
        /// against the three named layers. The ray is as long as the vertical gap to the respawn
        /// height, so spawn y 10 with respawn height -5 gives a 15-unit ray. When checking is
        /// disabled, the spawn point is accepted without a raycast.
        /// </summary>
        private bool IsSpawnPointAboveGround()
        {
            float distanceToGround = Mathf.Abs(BundleConfig.SpawnPointPos.y - BundleConfig.RespawnHeightY);

            if (BundleConfig.RespawningBehavior != RespawningBehaviorType.DisableRespawnHeightChecking)
            {
                LayerMask groundLayerMask = LayerMask.GetMask(
                    aa.ý.由ク(),
                    aa.ý.由Π(),
                    aa.ý.由ù()
                );

                return Physics.Raycast(
                    BundleConfig.SpawnPointPos,
                    Vector3.down,
                    distanceToGround,
                    groundLayerMask
                );
            }

            return true;
        }

        public BaseWorldType SelectedWorldType
        {
            get
            {
                return SDKBundleConfig.SelectedWorldType;
            }
        }

        /// <summary>
        /// Compares the built bundle's file length with a limit chosen by blockchain type. Free
        /// worlds use the server's AvailableSize, and other worlds use the Length that
        /// SizeConverterValue produces from WorldSizeMB. Every rejection closes the
        /// build-and-upload window and opens an error or info window before returning false.
        /// </summary>
        public override bool ValidateSizeForCreatedBundle(string bundlePath)
        {
            FileInfo fileInfo = BuildAndUploadHelper.GetBundleFileInfo(bundlePath);
            long totalSize = fileInfo.Length;
            long maxSize = new SizeConverterValue((float)SDKBundleConfig.WorldSizeMB).Length;
            string fileSize = SizeConverter.GetSize(fileInfo)?.ToString();

            if (SDKBundleConfig.blockchainType == BlockchainType.Free)
            {
                FreeLimitations freeLimitations = SDKBundleConfig.WorldLimitations?.Free;
                // Without free limitations there is nothing to compare against, so the upload is
                // refused with an error.
                if (freeLimitations == null)
                {
                    WindowBuildAndUpload.CloseWindow();

                    WindowPopUpInfo.ShowError(aa.ý.せ아(), aa.ý.由们());

                    return false;
                }

                // With MaxCount 1 or less, an oversized new world opens the free-world info window
                // instead of the size error.
                bool hasFreeSlots = freeLimitations.MaxCount > 1;

                // The free size cap applies only to new worlds (WorldIdForUpload 0). A build that
                // replaces an existing free world skips this check and returns true.
                if (totalSize > freeLimitations.AvailableSize && SDKBundleConfig.WorldIdForUpload == 0)
                {
                    if (hasFreeSlots)
                    {
                        WindowBuildAndUpload.CloseWindow();

                        string description = aa.ý.由È() + fileSize + aa.ý.由l() + SizeConverter.FormatSize(freeLimitations.AvailableSize) + aa.ý.由性();

                        WindowPopUpInfo.ShowError(aa.ý.せ아(), description);

                        return false;
                    }

                    WindowBuildAndUpload.CloseWindow();
                    WindowPopUpInfo.CleanWindows();

                    WindowFreeWorldInfo.ShowWindow(fileSize);

                    return false;
                }

                return true;
            }

            // For non-free worlds the comparison is strict, so a bundle exactly at the limit
            // passes.
            if (totalSize > maxSize)
            {
                WindowBuildAndUpload.CloseWindow();

                string description = aa.ý.ðP() + fileSize + aa.ý.由ι() + SDKBundleConfig.WorldSizeMB.ToString() + aa.ý.由Я();

                WindowPopUpInfo.ShowError(aa.ý.せ아(), description);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds every issue it finds instead of stopping at the first. The exceptions are a missing
        /// asmdef reference and an empty assembly name, which return early because the later steps
        /// use them. The bridge version check runs even when scripting is disabled.
        /// </summary>
        private void ValidateWorldScriptingSettings()
        {
            if (File.Exists(BridgeHelper.GetDllPath) && BridgeHelper.GetVersion() < DataController.RequiredBridgeVersion)
            {
                IssuesCollector.AddIssue(new IssueInfo(aa.ý.由ï(),
                    aa.ý.由W(),
                    IssueType.Error, SDKBundleConfig.gameObject));
            }

            if (!SDKBundleConfig.EnableScripting)
            {
                return;
            }

            if (!WorldScriptingHelper.ExternalScriptEditorIsSelected())
            {
                IssuesCollector.AddIssue(new IssueInfo(aa.ý.由χ(),
                    aa.ý.由Є(),
                    IssueType.Error, SDKBundleConfig.gameObject));
            }

            if (SDKBundleConfig.AsmdefReference == null)
            {
                IssuesCollector.AddIssue(new IssueInfo(aa.ý.由е(),
                aa.ý.由量(),
                IssueType.Error, SDKBundleConfig.gameObject));
                return;
            }

            if (string.IsNullOrEmpty(SDKBundleConfig.ScriptingAssembly))
            {
                IssuesCollector.AddIssue(new IssueInfo(aa.ý.由κ(),
                aa.ý.由高(),
                IssueType.Error, SDKBundleConfig.gameObject));
                return;
            }

            // Searches all folders under the Assets data path for files matching the assembly name
            // plus a suffix. No hits adds an error, but validation continues.
            string wildcardPattern = SDKBundleConfig.ScriptingAssembly + aa.ý.水f();

            string[] directories = Directory.GetFiles(UnityEngine.Application.dataPath, wildcardPattern, SearchOption.AllDirectories);

            if (directories.Length == 0)
            {
                IssuesCollector.AddIssue(new IssueInfo(aa.ý.由π(), aa.ý.由道(), IssueType.Error, SDKBundleConfig.gameObject));
            }

            if (!File.Exists(WorldScriptingHelper.GetAssemblyProjectPath(SDKBundleConfig.ScriptingAssembly)))
            {
                IssuesCollector.AddIssue(new IssueInfo(aa.ý.由Ù() + SDKBundleConfig.ScriptingAssembly + aa.ý.由作(), aa.ý.由Χ(), IssueType.Error));
            }

            // AssemblyAvailabilityValidation reports false until the checked assembly name equals
            // the current one and availability has been confirmed. Its message becomes the issue
            // description.
            var (isValid, assemblyName) = AssemblyAvailabilityValidation();

            if (!isValid)
            {
                IssuesCollector.AddIssue(new IssueInfo(aa.ý.由Ґ(), assemblyName, IssueType.Error, SDKBundleConfig.gameObject));
            }

            // Checks the references of the asmdef at its asset path and joins any problems into a
            // single warning rather than adding one issue per problem.
            string assemblyExportPath = AssetDatabase.GetAssetPath(SDKBundleConfig.AsmdefReference);
            List<string> assemblyReferencesIssues = WorldScriptingHelper.ValidateAsmdefReferences(assemblyExportPath);

            if (assemblyReferencesIssues != null && assemblyReferencesIssues.Count > 0)
            {
                string assemblyIssues = string.Join(aa.ý.由オ(), assemblyReferencesIssues);
                string issueTitle = aa.ý.由Õ();
                string issueDescription = aa.ý.由事() + assemblyIssues;
                IssuesCollector.AddIssue(new IssueInfo(issueTitle, issueDescription, IssueType.Warning, SDKBundleConfig.gameObject));
            }
        }
    }
}
