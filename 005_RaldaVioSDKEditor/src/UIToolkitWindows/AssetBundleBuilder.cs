/*
 * Builds a 64-bit Windows asset bundle from the selected avatar, wearable or building item, or
 * from the active world scene, encrypts it and uploads it in stages. BuildAssetBundle checks the
 * editor and the login and may prepare and encrypt world scripts. BuildAsset then locks assembly
 * reloads before BuildAssetInternal writes a prefab or picks the scene, builds the bundle and
 * passes it to CreateEncryptedAssetBundle. UploadBundleFile sends the metadata to the server, and
 * a successful reply carries the CDN address used by UploadFileToCDN; avatars may then send an
 * encrypted preview model through a second request, upload and confirm chain. Most steps continue
 * in callbacks queued back to the main thread, and most exits end in FinishBuildAndUpload, which
 * cleans the workspace, undoes the editor locks and frees the static slot that allows one upload
 * at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Blockchain;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Worlds;
using RaldaVio.Common.Response;
using RaldaVio.Common.SizeConvert;
using RaldaVio.Helpers;
using RaldaVio.Helpers.Cryptography;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Controllers.Behaviours;
using RaldaVio.SDK.Editor.Configs;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.Helpers.UnitySettings;
using RaldaVio.SDK.Editor.PreviewModel;
using RaldaVio.SDK.Editor.Utilities;
using RaldaVio.SDK.Editor.Windows;
using RaldaVio.SDK.Helpers;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using SdkBundleHelper = RaldaVio.SDK.Helpers.BundleHelper;
using EditorBundleHelper = RaldaVio.SDK.Editor.Helpers.BundleHelper;

namespace RaldaVio.SDK.Editor.UIToolkitWindows
{
    /// <summary>
    /// Holds the state of one build-and-upload run for the object passed to Init. The selected
    /// object, validator, token, preview model path and build flag are read across the asynchronous
    /// callbacks until FinishBuildAndUpload clears the token and the build flag.
    /// </summary>
    public class AssetBundleBuilder
    {
        /// <summary>
        /// Produces the exporter for PREVIEW_MODEL_EXPORT_MODE each time ExportPreviewModel runs.
        /// </summary>
        private readonly PreviewModelExporterFactory _previewModelExporterFactory =
            new PreviewModelExporterFactory();

        private const PreviewModelExportMode PREVIEW_MODEL_EXPORT_MODE =
            PreviewModelExportMode.OptimizedWithMeshSimplification;

        /// <summary>
        /// Set by Init. For worlds, UploadBundleFile replaces it with the GameObject of the scene's
        /// only WorldSDKConfig, so later reads of BundleConfig and ConfigExtension follow that
        /// object.
        /// </summary>
        private GameObject SelectedObject = null;

        /// <summary>
        /// Absolute path of the exported preview model. It is reset to null at the start of each
        /// BuildAssetInternal call and set only when the export succeeds; UploadFileToCDN uploads a
        /// preview model for avatars only when it is non-empty.
        /// </summary>
        private string _previewModelFilePath;
        /// <summary>
        /// Created in Init and read without null checks by CanBeBuild, GetValidationRecords,
        /// GetPerformanceRankType and the upload metadata, so Init has to run first.
        /// </summary>
        private AssetValidation Validator;
        private readonly ShaderOptimizerLocker _shaderOptimizerLocker = new ShaderOptimizerLocker();

        /// <summary>
        /// True between BuildAsset taking the reload and auto-refresh locks and
        /// FinishBuildAndUpload releasing them. It blocks re-entry into BuildAsset and tells
        /// FinishBuildAndUpload whether there is anything to unlock.
        /// </summary>
        private bool _buildInProgress;
        private bool _isPublic = false;
        /// <summary>
        /// Login token captured when the build starts. It is passed to every server call and hashed
        /// into the AES key, so it has to stay set until the last encryption and request of the
        /// run.
        /// </summary>
        private string _uploadToken;
        private readonly UploadProgressReporter _uploadProgress = new UploadProgressReporter();
        /// <summary>
        /// Wrap is applied to the confirmation and link-request callbacks, not to the callback of
        /// the initial metadata upload.
        /// </summary>
        private readonly ResponseTimeoutGuard _responseTimeout = new ResponseTimeoutGuard();
        private const string UPLOAD_IN_PROGRESS_TEXT =
            "An upload is already in progress. A new one can start after it finishes.";
        /// <summary>
        /// Process-wide slot shared by all instances. It is non-null from the moment a build passes
        /// its entry checks until ReleaseActiveUpload, and IsUploadInProgress turns away a second
        /// build while it is held.
        /// </summary>
        private static AssetBundleBuilder _activeUpload;

        /// <summary>
        /// Builds the scripting package for the given assembly and world. On failure the error path
        /// clears the scripting data and releases the upload slot; on success the package is
        /// encrypted before the bundle build starts.
        /// </summary>
        private void PrepareScriptingAssets(string assemblyName, string worldName)
        {
            var (success, errorDescription) = WorldScriptingHelper.PrepareScriptingData(assemblyName, worldName);
            if (!success)
            {
                SetupErrorWindowForScripting(errorDescription);
                return;
            }

            // BuildAsset runs only after the encrypted scripts exist, because UploadBundleFile
            // later reads the encrypted zip from disk.
            EncryptScripts(BuildAsset);
        }

        /// <summary>
        /// Encrypts the scripting zip into its encrypted path with the token-derived key and
        /// invokes finishedCallback on the main thread once the file is written.
        /// </summary>
        private void EncryptScripts(Action finishedCallback)
        {
            AESHelper aes = new AESHelper();
            var cryptoService = CreateUploadCryptoTransform();

            aes.EncryptFile(
                WorldScriptingHelper.GetScriptingDataZipFileEncryptedPath,
                WorldScriptingHelper.GetScriptingDataZipFilePath,
                cryptoService,
                (pathToSavedBundleFile) => RunOnMainThread(() => finishedCallback.Invoke()),
                (Exception error) =>
                {
                    // The error argument may be null, so it is logged only when present; the
                    // failure window is shown either way.
                    if (error != null)
                    {
                        DebugUtil.Log(error);
                    }

                    RunOnMainThread(() =>
                        SetupErrorWindowForScripting("Avatar script package encryption has failed."));
                });
        }

        /// <summary>
        /// Encrypts the exported preview model into an encrypted file named after it. It then calls
        /// onEncrypted with the saved path, or calls onFailed; both are queued to the main thread.
        /// </summary>
        private void EncryptPreviewModel(
            string previewModelFilePath,
            Action<string> onEncrypted,
            Action onFailed)
        {
            var encryptedPreviewModelPath = BuildAndUploadHelper
                .GetEncryptedPreviewModelPath(Path.GetFileName(previewModelFilePath));
            AESHelper aes = new AESHelper();
            var cryptoService = CreateUploadCryptoTransform();
            _uploadProgress.SetStatus("Preview model preparing…", "Encrypting preview model.");
            aes.EncryptFile(
                encryptedPreviewModelPath,
                previewModelFilePath,
                cryptoService,
                (savedFilePath) => RunOnMainThread(() => onEncrypted(savedFilePath)),
                (error) =>
                {
                    if (error != null)
                    {
                        DebugUtil.Log(error);
                    }

                    RunOnMainThread(onFailed);
                });
        }

        /// <summary>
        /// Queues the action on the main-thread dispatcher so that editor and popup calls made from
        /// the encryption and network callbacks run on the main thread. If no dispatcher instance
        /// exists, the action is not run.
        /// </summary>
        private static void RunOnMainThread(Action action)
        {
            UnityMainThreadDispatcher.Instance?.Enqueue(action);
        }

        /// <summary>
        /// Stores the object to build and creates the validator from that object's
        /// BundleObjectConfig, passing onRulesLoadedCallback on to it. Most other members depend on
        /// both, so this has to be called before them.
        /// </summary>
        public void Init(GameObject selectedGameObject, Action<bool> onRulesLoadedCallback)
        {
            SelectedObject = selectedGameObject;
            Validator = new AssetValidation(BundleConfig, onRulesLoadedCallback);
        }

        /// <summary>
        /// Returns a scene copy of the selected object with the validator's excluded-from-build
        /// components stripped, or null after showing an error. When a copy is returned, the caller
        /// owns it and destroys it after use.
        /// </summary>
        private GameObject CreateCopyInstanceForItem()
        {
            if (SelectedObject == null)
            {
                WindowPopUpInfo.ShowError("Prefab Error", "Object is not selected");
                return null;
            }

            var copyInstance = Object.Instantiate(SelectedObject);
            // Instantiate appends "(Clone)" to the name, so the original name is restored on the
            // copy's root before it is saved or exported.
            copyInstance.name = SelectedObject.name;
            if (Validator == null)
            {
                WindowPopUpInfo.ShowError("Prefab Error", "Validator instance missing");
                return null;
            }

            Validator.CleanExcludedFromBuildComponents(copyInstance);

            if (copyInstance == null)
            {
                WindowPopUpInfo.ShowError("Prefab Error", "Missing.");
                return null;
            }

            return copyInstance;
        }

        /// <summary>
        /// Reads the BundleObjectConfig component of the current SelectedObject on every access. It
        /// is null when nothing is selected or the component is missing, and SDKConfig, BundleType
        /// and ConfigExtension all derive from it.
        /// </summary>
        private BundleObjectConfig BundleConfig
        {
            get
            {
                if (SelectedObject == null)
                {
                    return null;
                }

                var config = SelectedObject.GetComponent<BundleObjectConfig>();
                if (config == null)
                {
                    return null;
                }

                return config;
            }
        }

        public List<ValidationRecordDTO> GetValidationRecords()
        {
            return Validator.ValidationRecords;
        }

        /// <summary>
        /// Extension object for the current bundle config, looked up through the editor
        /// BundleHelper; null when there is no config.
        /// </summary>
        public IConfigExtension ConfigExtension => BundleConfig == null
            ? null
            : EditorBundleHelper.GetExtension(BundleConfig);

        /// <summary>
        /// Without an SDK config, the issue list is replaced by a single error, the build window is
        /// closed, the issues are displayed and false is returned. Otherwise the validator decides.
        /// </summary>
        public bool CanBeBuild()
        {
            if (SDKConfig == null)
            {
                IssuesCollector.Clear();
                IssuesCollector.AddIssue(new IssueInfo("No SDK Config", "Please, add SDK config to build asset.",
                    IssueType.Error));
                WindowBuildAndUpload.CloseWindow();
                IssuesCollector.DisplayIssues();
                return false;
            }

            return Validator.CanAssetBeBuild();
        }

        public PerformanceRankType GetPerformanceRankType()
        {
            return Validator.FinalPerformanceRank;
        }

        /// <summary>
        /// Entry point of a run. It turns away a second concurrent upload, a missing Windows build
        /// module and a missing login token before claiming the static upload slot, so those early
        /// returns leave no state to clean up.
        /// </summary>
        public void BuildAssetBundle()
        {
            if (IsUploadInProgress)
            {
                ShowUploadInProgress();
                return;
            }

            if (!IsWindowsSupportIsInstalled()) return;

            _uploadToken = DataController.Token;
            if (string.IsNullOrEmpty(_uploadToken))
            {
                WindowPopUpInfo.ShowError("Upload", "You must be logged in to upload.");
                return;
            }

            // Claimed before any asynchronous work so that a build started elsewhere sees
            // IsUploadInProgress. Later exits release the slot through FinishBuildAndUpload,
            // SetupErrorWindowForScripting or BuildAsset's missing-config check.
            _activeUpload = this;

            try
            {
                // Enforced before the category branch, so the scripting path and the direct build
                // both run with the enforced settings.
                UnitySettingsEnforcer.Enforce(true);

                if (SDKConfig is WorldSDKConfig World)
                {
                    //Scripting
                    var worldData = (WorldDTO)World.GetBundleDTO();
                    // With scripting enabled, the build continues after asynchronous script
                    // encryption. This method then returns before the bundle exists, and
                    // exceptions thrown in that later build are not caught by the catch below.
                    if (World.EnableScripting)
                    {
                        PrepareScriptingAssets(worldData.Scripting.AssemblyName, World.AssetName);
                    }
                    else
                    {
                        BuildAsset();
                    }
                }
                else
                {
                    BuildAsset();
                }
            }
            catch (Exception e)
            {
                // Only synchronous failures arrive here; FinishBuildAndUpload releases the slot
                // and any locks already taken.
                Debug.LogException(e);
                WindowPopUpInfo.ShowError("Build", "Unexpected Build Error.");
                FinishBuildAndUpload();
            }
        }

        /// <summary>
        /// Renderers whose materials are checked for ShaderOptimizer locking. For worlds these are
        /// the renderers under every root of the active scene, inactive ones included; otherwise
        /// they come from the selected object's hierarchy.
        /// </summary>
        private IEnumerable<Renderer> GetBuiltRenderers()
        {
            if (BundleType == CategoryType.Worlds)
            {
                var scene = SceneManager.GetActiveScene();
                return scene.GetRootGameObjects().SelectMany(root => root.GetComponentsInChildren<Renderer>(true));
            }

            return SelectedObject.GetComponentsInChildren<Renderer>(true);
        }

        /// <summary>
        /// Synchronous half of the build. It records the bundle type and DTO, prepares the
        /// workspace, produces one asset per category, builds and hashes the bundle, and hands it
        /// to encryption, whose callback starts the upload.
        /// </summary>
        private void BuildAssetInternal()
        {
            // Stores UploadBundleType, which UploadBundleFile and FinishBuildAndUpload read later
            // instead of BundleType.
            SaveAssetBundleData();

            BuildAndUploadHelper.PrepareWorkspace();

            AssetDatabase.Refresh();

            // Cleared so that a preview model path from an earlier run is not reused for this
            // bundle.
            _previewModelFilePath = null;
            // Framework and IsCanMint are set on the config before the copy or scene is captured,
            // so the built asset carries these values.
            BundleConfig.Framework = DataController.CurrentVersionOfSDKFramework;

            var ConfigExtension = this.ConfigExtension;
            if (ConfigExtension != null)
            {
                ConfigExtension.PrepareComponentsForBuild();
            }

            BundleConfig.IsCanMint = true;

            // Materials that cannot be locked stop the run here, before any prefab or bundle is
            // written.
            if (!LockShaderOptimizerMaterials())
            {
                FinishBuildAndUpload();
                return;
            }

            // Exactly one AssetBundleBuild entry is produced. Its assetNames stays null if the
            // category matches none of the cases, and the check after the switch reports that.
            var builds = new AssetBundleBuild[1];
            var bundleType = BundleType;

            switch (bundleType)
            {
                case CategoryType.Avatars:
                {
                    AvatarSDKConfigEditor.ResetActiveEyeMovementTest();
                    var copyInstance = CreateCopyInstanceForItem();
                    if (copyInstance == null)
                    {
                        FinishBuildAndUpload();
                        return;
                    }

                    AvatarSDKConfig avatarReference = SelectedObject.GetComponent<AvatarSDKConfig>();
                    if (avatarReference == null)
                    {
                        WindowPopUpInfo.ShowError("Build Exception", "Avatar SDK config is missing.");
                        Object.DestroyImmediate(copyInstance);
                        FinishBuildAndUpload();
                        return;
                    }

                    // Exported from the stripped copy before any fallback wrapping. A failed
                    // export only logs and leaves _previewModelFilePath null, so the bundle still
                    // uploads without a preview model.
                    ExportPreviewModel(copyInstance);

                    string prefabPath = string.Empty;
                    // The fallback helpers create the prefab themselves and return its path. The
                    // custom fallback is used when one is set and the fallback shader otherwise;
                    // an empty path ends the run.
                    if (avatarReference.FallbackRequired)
                    {
                        if (avatarReference.CustomFallback != null)
                        {
                            prefabPath = AvatarFallbackHelper
                                .CreateAvatarWithCustomFallback(copyInstance, avatarReference.CustomFallback);
                        }
                        else
                        {
                            prefabPath = AvatarFallbackHelper.CreateAvatarWithFallback(copyInstance,
                                avatarReference.FallbackShader);
                        }

                        if (string.IsNullOrEmpty(prefabPath))
                        {
                            WindowPopUpInfo.ShowError("Build Exception", "Error Creating Avatar-Fallback combination");
                            Object.DestroyImmediate(copyInstance);
                            FinishBuildAndUpload();
                            return;
                        }
                    }
                    else
                    {
                        // For an object named Robot, the prefab is saved as
                        // Assets/__FromAssetBundle__Robot_Prefab__.prefab.
                        prefabPath = $"Assets/__FromAssetBundle__{SelectedObject.name}_Prefab__.prefab";
                        PrefabUtility.SaveAsPrefabAsset(copyInstance, prefabPath);
                    }

                    // The copy is only needed to produce the prefab, so it is removed from the
                    // scene before the bundle is built.
                    Object.DestroyImmediate(copyInstance);
                    builds[0].assetNames = new[] { prefabPath };
                    break;
                }
                // Wearables and building items share the plain prefab path and skip the preview
                // model export and the fallbacks.
                case CategoryType.Wearables:
                case CategoryType.BuildingItems:
                {
                    var instancePrefab = CreateCopyInstanceForItem();
                    if (instancePrefab == null)
                    {
                        FinishBuildAndUpload();
                        return;
                    }

                    var path = $"Assets/__FromAssetBundle__{SelectedObject.name}_Prefab__.prefab";
                    PrefabUtility.SaveAsPrefabAsset(instancePrefab, path);
                    Object.DestroyImmediate(instancePrefab);
                    builds[0].assetNames = new[] { path };
                    break;
                }
                case CategoryType.Worlds:
                {
                    var scene = SceneManager.GetActiveScene();
                    // A world bundle is built from the saved scene file, so a scene without a path
                    // cannot be built.
                    if (!scene.IsValid() || string.IsNullOrEmpty(scene.path))
                    {
                        WindowPopUpInfo.ShowError("Scene Error", "Scene is invalid.");
                        FinishBuildAndUpload();
                        return;
                    }

                    // A dirty scene is saved first so the bundle matches what the editor shows; if
                    // the save fails, the run stops.
                    if (scene.isDirty && !EditorSceneManager.SaveScene(scene))
                    {
                        WindowPopUpInfo.ShowError("Scene Error", "Scene is not saved.");
                        FinishBuildAndUpload();
                        return;
                    }

                    AssetDatabase.Refresh();
                    builds[0].assetNames = new[] { scene.path };
                    break;
                }
            }

            if (builds[0].assetNames == null || builds[0].assetNames.Length == 0)
            {
                WindowPopUpInfo.ShowError("Build Exception", "Bundle Category Is Not Selected");
                FinishBuildAndUpload();
                return;
            }

            // The DTO carries the main asset's GUID and a UTC round-trip timestamp, and later the
            // hash and size of the unencrypted bundle.
            var bundleFileInfo = new BundleFileDTO();
            var mainAssetPath = builds[0].assetNames[0];
            bundleFileInfo.AssetGuid = AssetDatabase.AssetPathToGUID(mainAssetPath);
            bundleFileInfo.TimeStamp = DateTime.UtcNow.ToString("o");
            if (string.IsNullOrEmpty(bundleFileInfo.AssetGuid))
            {
                WindowPopUpInfo.ShowError("Build Exception", "Asset GUID could not be resolved.");
                FinishBuildAndUpload();
                return;
            }

            // The bundle name is the hash of GUID, underscore and timestamp, plus .bundle,
            // lower-cased, so a rebuild of the same asset at another time gives a different file
            // name. With GUID g and timestamp t, the hashed text is g_t.
            var bundleName = (HashHelper.GetHashString(bundleFileInfo.AssetGuid + "_" + bundleFileInfo.TimeStamp) +
                              ".bundle").ToLowerInvariant();
            builds[0].assetBundleName = bundleName;

            // Chunk-based compression keeps the bundle LZ4-compressed.
            var buildOptions = BuildAssetBundleOptions.ChunkBasedCompression |
                               BuildAssetBundleOptions.RecurseDependencies;

            BuildAndUploadHelper.EnsureBundleOutputFolder();

            // Always built for 64-bit Windows standalone, whatever the editor's active target,
            // which is why BuildAssetBundle first checks that this build module is installed. A
            // null manifest means the build failed.
            if (BuildPipeline.BuildAssetBundles(
                    BuildAndUploadHelper.BundleOutputAbsolutePath,
                    builds,
                    buildOptions,
                    BuildTarget.StandaloneWindows64) == null)
            {
                WindowPopUpInfo.ShowError("Build Exception", "Build Error");
                FinishBuildAndUpload();
                return;
            }

            var bundleFile = new FileInfo(Path.Combine(
                BuildAndUploadHelper.BundleOutputAbsolutePath,
                bundleName));
            // Size and hash come from the unencrypted bundle. This size is sent to the server and
            // stored as LastBuildSizeBytes, while the check in IsValid uses the encrypted file.
            var originalBundleFileSize = bundleFile.Length;
            bundleFileInfo.FileHash = FileHelper.GetHashSumm(bundleFile);
            bundleFileInfo.FileSize = originalBundleFileSize;

            // The upload starts from the encryption callback and receives the encrypted file's
            // path.
            CreateEncryptedAssetBundle(bundleFile.FullName, (path) =>
            {
                UploadBundleFile(path, bundleFileInfo, originalBundleFileSize);
            });
        }

        /// <summary>
        /// Returns true when no unlocked ShaderOptimizer materials are found or when all of them
        /// get locked. Otherwise it shows the lock error with the materials still unlocked and
        /// returns false.
        /// </summary>
        private bool LockShaderOptimizerMaterials()
        {
            var unlockedMaterials = _shaderOptimizerLocker.FindUnlocked(GetBuiltRenderers());
            if (unlockedMaterials.Count == 0)
            {
                return true;
            }

            var lockResult = _shaderOptimizerLocker.Lock(unlockedMaterials);
            if (lockResult.IsComplete)
            {
                Debug.Log($"Locked {lockResult.LockedCount} ShaderOptimizer materials before upload: " +
                          string.Join(", ", unlockedMaterials.Select(material => material.name)));
                return true;
            }

            var errorMessage = lockResult.ErrorMessage ?? "unknown";
            WindowPopUpInfo.ShowError(
                "Build",
                $"Failed to lock ShaderOptimizer material '{errorMessage}': " +
                $"{string.Join(", ", lockResult.UnlockedMaterials)}.");
            return false;
        }

        /// <summary>
        /// Collects the metadata for the encrypted bundle and sends it to the server. A successful
        /// reply carries the CDN URL passed to UploadFileToCDN, and each failure here ends the run
        /// through FinishBuildAndUpload.
        /// </summary>
        private void UploadBundleFile(string pathToSavedBundleFile, BundleFileDTO bundleInfo,
            long originalBundleFileSize)
        {
            _uploadProgress.SetStatus("Upload preparing…", "Collecting asset metadata.");
            // Hash of the encrypted file taken now and compared again in IsValid, so a file
            // changed between these two points is refused.
            DataController.AssetBundleHash = FileHelper.GetHashSumm(pathToSavedBundleFile);

            var bundleCategory = DataController.UploadBundleType;

            if (bundleCategory == CategoryType.Worlds)
            {
                var currentScene = SceneManager.GetActiveScene();
                var roots = currentScene.GetRootGameObjects();

                var worldConfigs = roots
                    .SelectMany(go => go.GetComponentsInChildren<WorldSDKConfig>(true))
                    .ToArray();

                // Zero configs and several configs both fail, because the upload needs one config
                // to supply the name, the previews and the scripts.
                if (worldConfigs.Length != 1)
                {
                    Debug.LogError("The scene must contain exactly one world SDK config.");
                    FinishBuildAndUpload();
                    return;
                }

                SelectedObject = worldConfigs[0].gameObject;
            }

            if (SelectedObject == null)
            {
                WindowPopUpInfo.ShowError("Upload", "No SDK config found for upload.");
                FinishBuildAndUpload();
                return;
            }

            string assetName = string.Empty;
            string assetDescription = string.Empty;
            Texture2D previewImageTexAsset = null;
            var blockchainType = BlockchainType.None;
            int WorldSizeMB = 0;
            byte[] WorldScriptsData = null;
            byte[] Preview360ImageData = null;

            // Each category copies the name, description and preview texture from its own SDK
            // config component and records the unencrypted bundle size on it. Worlds also supply
            // the 360 preview, the blockchain type, the size in MB and the encrypted scripts.
            switch (bundleCategory)
            {
                case CategoryType.Avatars:
                {
                    var asset = SelectedObject.GetComponent<AvatarSDKConfig>();
                    assetName = asset.AssetName;
                    assetDescription = asset.AssetDescription;
                    previewImageTexAsset = asset.PreviewTexture;
                    asset.LastBuildSizeBytes = originalBundleFileSize;
                    break;
                }
                case CategoryType.Wearables:
                {
                    var asset = SelectedObject.GetComponent<WearableSDKConfig>();
                    assetName = asset.AssetName;
                    assetDescription = asset.AssetDescription;
                    previewImageTexAsset = asset.PreviewTexture;
                    asset.LastBuildSizeBytes = originalBundleFileSize;
                    break;
                }
                case CategoryType.BuildingItems:
                {
                    var asset = SelectedObject.GetComponent<BuildingItemSDKConfig>();
                    assetName = asset.AssetName;
                    assetDescription = asset.AssetDescription;
                    previewImageTexAsset = asset.PreviewTexture;
                    asset.LastBuildSizeBytes = originalBundleFileSize;
                    break;
                }
                case CategoryType.Worlds:
                {
                    var world = SelectedObject.GetComponent<WorldSDKConfig>();
                    // The 360 texture is checked here for worlds; the raw Preview360ImageData
                    // bytes are checked separately below.
                    if (world.Preview360Texture == null)
                    {
                        WindowPopUpInfo.ShowWarning("Upload Warning", "Please add a valid 360 image.");
                        FinishBuildAndUpload();
                        return;
                    }

                    assetName = world.AssetName;
                    assetDescription = world.AssetDescription;
                    previewImageTexAsset = world.PreviewTexture;
                    Preview360ImageData = world.Preview360ImageData;

                    blockchainType = world.blockchainType;
                    WorldSizeMB = world.WorldSizeMB;

                    world.LastBuildSizeBytes = originalBundleFileSize;

                    if (world.EnableScripting)
                    {
                        // The file comes from EncryptScripts, which ran before the build. Its
                        // bytes are sent as read, already encrypted.
                        if (!File.Exists(WorldScriptingHelper.GetScriptingDataZipFileEncryptedPath))
                        {
                            WindowPopUpInfo.ShowError("Upload", "Encrypted world scripts were not found.");
                            FinishBuildAndUpload();
                            return;
                        }

                        WorldScriptsData = File.ReadAllBytes(WorldScriptingHelper.GetScriptingDataZipFileEncryptedPath);
                    }

                    break;
                }
            }

            // The size check uses the encrypted file on disk and shows its own message, so a false
            // result only ends the run.
            if (!ConfigExtension.ValidateSizeForCreatedBundle(pathToSavedBundleFile))
            {
                FinishBuildAndUpload();
                return;
            }

            if (!IsValid(assetName, assetDescription, pathToSavedBundleFile))
            {
                FinishBuildAndUpload();
                return;
            }

            if (!IsPreviewImageValid(previewImageTexAsset))
            {
                FinishBuildAndUpload();
                return;
            }

            // The bytes of the preview texture's source file are sent as they are.
            // IsPreviewImageValid has already checked the resolution of that file.
            byte[] previewPictureData =
                File.ReadAllBytes(EditorBundleHelper.GetObjectAssetAbsolutePath(previewImageTexAsset));
            if (bundleCategory == CategoryType.Worlds &&
                (Preview360ImageData == null || Preview360ImageData.Length == 0))
            {
                WindowPopUpInfo.ShowError("Upload", "The 360 image data is empty.");
                FinishBuildAndUpload();
                return;
            }

            _uploadProgress.StartStage("Bundle upload");
            // FileSize is the unencrypted bundle size, while BundleFiles carries the DTO with the
            // GUID, the timestamp and the unencrypted hash.
            UploadingInfoStructure uploadingInfo = new UploadingInfoStructure
            {
                ModelName = assetName,
                ModelDescription = assetDescription,
                PreviewPictureRelativeData = previewPictureData,
                Preview360RelativeData = Preview360ImageData,
                WorldScriptsData = WorldScriptsData,
                WorldBlockchainType = blockchainType,
                WorldSizeMB = WorldSizeMB,
                CurrentVersionOfSDKFramework = DataController.CurrentVersionOfSDKFramework,
                CreatorInfo = new CreatorInfo
                {
                    Nickname = DataController.GetNickName
                },
                IsPublic = _isPublic,
                PerformanceRank = Validator.FinalPerformanceRank,
                ValidationRecords = Validator.ValidationRecords,
                FileSize = originalBundleFileSize,
                BundleFiles = new List<BundleFileDTO>()
                {
                    bundleInfo
                }
            };

            // Reports progress through _uploadProgress. On success, response.Data holds the URL
            // the encrypted bundle is then uploaded to.
            UploadBundle.UploadDataToServer(uploadingInfo, _uploadToken, _uploadProgress.Report,
                (ResponseObject response) =>
                {
                    try
                    {
                        // The scripting folder is cleared once the server has answered, whatever
                        // the status, because the scripts went out with this request.
                        if (bundleCategory == CategoryType.Worlds && uploadingInfo.WorldScriptsData != null)
                        {
                            WorldScriptingHelper.ClearScriptingData();
                        }

                        switch ((ResponseStatus)response)
                        {
                            case ResponseStatus.SUCCESS:
                                UploadFileToCDN(response.Data, pathToSavedBundleFile, bundleCategory);
                                break;
                            case ResponseStatus.ERROR:
                            {
                                Debug.LogError("Fail upload asset: " +
                                               response.Error.Title + " : " + response.Error
                                                   .Description);
                                WindowPopUpInfo.ShowError(
                                    "Upload Exception", response.Error.Title + " : " +
                                                        response.Error.Status);
                                FinishBuildAndUpload();
                                break;
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        Debug.LogException(exception);
                        FinishBuildAndUpload();
                    }
                });
        }

        /// <summary>
        /// Refuses an invalid asset name, a missing bundle file, and a bundle whose hash differs
        /// from the one recorded at the start of UploadBundleFile. Each failure shows its own
        /// popup.
        /// </summary>
        private bool IsValid(string name, string description, string bundlePath)
        {
            if (!SdkBundleHelper.IsBundleNameValid(name))
            {
                WindowPopUpInfo.ShowError("Upload Error", "Please populate Asset name");
                return false;
            }

            if (!BuildAndUploadHelper.IsExistBundleFile(bundlePath))
            {
                WindowPopUpInfo.ShowError("Upload Error", "Can't get AssetBundle at path:" + bundlePath + "." +
                                                          "\nPlease try to build it first.");
                return false;
            }

            if (!DataController.AssetBundleHash.Equals(FileHelper.GetHashSumm(bundlePath)))
            {
                WindowPopUpInfo.ShowError("Upload Error", "AssetBundle at path:" + bundlePath + " was changed.\n" +
                                                          "Please build it again.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// A missing texture, or one whose file does not match PreviewPictureSize, is refused with
        /// a warning.
        /// </summary>
        private bool IsPreviewImageValid(Texture2D previewImageTex)
        {
            if (previewImageTex == null)
            {
                WindowPopUpInfo.ShowWarning("Upload Warning", "Please add a valid image.");
                return false;
            }

            if (!EditorBundleHelper.IsImageSizeValid(EditorBundleHelper.GetObjectAssetAbsolutePath(previewImageTex),
                    EditorBundleHelper.PreviewPictureSize))
            {
                WindowPopUpInfo.ShowWarning("Upload Warning",
                    "Uploaded images must have the following resolution: " +
                    EditorBundleHelper.PreviewPictureSize);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs only after the bundle upload is confirmed. onFinished gets true only if encryption,
        /// the link request, the CDN upload and the confirmation all succeed; any failure gives
        /// false, is logged as a warning and does not undo the bundle upload.
        /// </summary>
        private void UploadPreviewModel(string bundleUrl, Action<bool> onFinished)
        {
            try
            {
                // The link request reports the size of the unencrypted preview file. A missing
                // file throws here and is handled as a preparation failure.
                var previewModelFileSize = new FileInfo(_previewModelFilePath).Length;

                EncryptPreviewModel(
                    _previewModelFilePath,
                    (encryptedFilePath) =>
                        RequestPreviewModelUploadLink(bundleUrl, previewModelFileSize, encryptedFilePath,
                            onFinished),
                    () => FailPreviewModelUpload("preview model encryption failed.", onFinished));
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                FailPreviewModelUpload("preview model preparation failed.", onFinished);
            }
        }

        /// <summary>
        /// Asks the server for an upload URL tied to the bundle URL. A non-success status or empty
        /// data fails the preview step; otherwise the encrypted file goes to the returned URL.
        /// </summary>
        private void RequestPreviewModelUploadLink(
            string bundleUrl,
            long previewModelFileSize,
            string encryptedFilePath,
            Action<bool> onFinished)
        {
            _uploadProgress.SetStatus("Preview model preparing…", "Requesting upload link.");
            UploadBundle.RequestPreviewModelUploadLink(
                bundleUrl,
                previewModelFileSize,
                _uploadToken,
                _responseTimeout.Wrap((response) =>
                {
                    if ((ResponseStatus)response != ResponseStatus.SUCCESS ||
                        string.IsNullOrEmpty(response.Data))
                    {
                        FailPreviewModelUpload(
                            $"preview upload link request failed: {response.Error?.GetMessage()}",
                            onFinished);
                        return;
                    }

                    UploadPreviewModelToCDN(response.Data, encryptedFilePath, onFinished);
                }));
        }

        /// <summary>
        /// Uploads the encrypted preview model, then tells the server whether the upload worked,
        /// even when it failed, before onFinished is called.
        /// </summary>
        private void UploadPreviewModelToCDN(
            string previewModelUrl,
            string encryptedFilePath,
            Action<bool> onFinished)
        {
            _uploadProgress.StartStage("Preview model upload");
            UploadBundle.UploadFileToCDN(
                previewModelUrl,
                encryptedFilePath,
                _uploadProgress.Report,
                (responseCDN) =>
                {
                    var isUploaded = (ResponseStatus)responseCDN == ResponseStatus.SUCCESS;

                    UploadBundle.ConfirmPreviewModelUploadCdn(
                        previewModelUrl,
                        isUploaded,
                        _uploadToken,
                        _responseTimeout.Wrap((responseConfirm) =>
                        {
                            // The CDN result is acted on only after the confirmation reply
                            // arrives, so a failed upload is still reported to the server first.
                            if (!isUploaded)
                            {
                                FailPreviewModelUpload(
                                    $"preview model CDN upload failed: {responseCDN.Error?.GetMessage()}",
                                    onFinished);
                                return;
                            }

                            switch ((ResponseStatus)responseConfirm)
                            {
                                case ResponseStatus.SUCCESS:
                                    onFinished(true);
                                    break;
                                default:
                                    FailPreviewModelUpload(
                                        $"preview model confirmation failed: {responseConfirm.Error?.GetMessage()}",
                                        onFinished);
                                    break;
                            }
                        }));
                });
        }

        /// <summary>
        /// The bundle itself is already uploaded when this runs, so the failure is only logged as a
        /// warning and passed on as false.
        /// </summary>
        private void FailPreviewModelUpload(string reason, Action<bool> onFinished)
        {
            Debug.LogWarning($"Previously uploaded asset bundle successfully, but {reason}");
            onFinished(false);
        }

        /// <summary>
        /// Uploads the encrypted bundle to the URL from the metadata reply, then confirms the
        /// outcome with the server whether or not the upload succeeded.
        /// </summary>
        private void UploadFileToCDN(
            string url,
            string bundlePath,
            CategoryType bundleCategory)
        {
            _uploadProgress.StartStage("Bundle upload");
            UploadBundle.UploadFileToCDN(url, bundlePath, _uploadProgress.Report, responseCDN =>
            {
                var isUploaded = (ResponseStatus)responseCDN == ResponseStatus.SUCCESS;

                // Completion callback of the preview model chain. It shows success, noting a
                // failed preview model, and only then ends the run.
                void ConfirmWorldUploadToServer(bool isPreviewModelUploaded)
                {
                    ShowUploadSuccess(bundlePath, !isPreviewModelUploaded);
                    FinishBuildAndUpload();
                }

                UploadBundle.ConfirmUploadCdn(url, isUploaded, _uploadToken, _responseTimeout.Wrap(responseConfirm =>
                {
                    // Set when the preview model chain takes over. The finally block then leaves
                    // FinishBuildAndUpload to that chain's callback, so the run does not end twice
                    // or too early.
                    bool uploadingPreviewModel = false;
                    try
                    {
                        // A failed CDN upload returns here after the server has been told; the
                        // finally block still ends the run.
                        if (!isUploaded)
                        {
                            WindowPopUpInfo.ShowError("Upload Exception", responseCDN.Error?.GetMessage());
                            return;
                        }

                        switch ((ResponseStatus)responseConfirm)
                        {
                            case ResponseStatus.SUCCESS:
                                // Only avatars with an exported preview model take the extra
                                // upload; other successful uploads show success at once.
                                if (bundleCategory == CategoryType.Avatars &&
                                    !string.IsNullOrEmpty(_previewModelFilePath))
                                {
                                    uploadingPreviewModel = true;
                                    UploadPreviewModel(url, ConfirmWorldUploadToServer);
                                    break;
                                }

                                ShowUploadSuccess(bundlePath);
                                break;

                            case ResponseStatus.ERROR:
                                Debug.LogError("Fail upload asset: " +
                                               responseConfirm.Error.Title + " : " + responseConfirm.Error
                                                   .Description);
                                WindowPopUpInfo.ShowError(
                                    "Upload Exception", responseConfirm.Error.Title + " : " +
                                                        responseConfirm.Error.Status);
                                break;
                        }
                    }
                    finally
                    {
                        if (!uploadingPreviewModel) FinishBuildAndUpload();
                    }
                }));
            });
        }

        /// <summary>
        /// Reports the size of the file at bundlePath, which callers pass as the encrypted bundle,
        /// and adds a note when the preview model step failed. The popup, when shown, offers a
        /// button that opens the upload history.
        /// </summary>
        private void ShowUploadSuccess(string bundlePath, bool isPreviewModelUploadFailed = false)
        {
            var infoMessage = "Total Uploaded Size: " +
                              SizeConverter.GetSize(BuildAndUploadHelper.GetBundleFileInfo(bundlePath)) +
                              ".";
            if (isPreviewModelUploadFailed)
            {
                infoMessage += " Preview model upload failed";
            }

            var popup = WindowPopUpInfo.ShowSuccess("Upload Complete", infoMessage);
            if (popup != null)
            {
                popup.SetupAction1Button("View History", UploadHistoryManager.OpenWindow);
            }
        }

        /// <summary>
        /// Shows a progress bar while exporting and clears it in finally, so an exception cannot
        /// leave it on screen. Failures are logged and do not stop the bundle upload.
        /// </summary>
        private void ExportPreviewModel(GameObject source)
        {
            EditorUtility.DisplayProgressBar(
                "Upload",
                "Preparing preview model…",
                0f);
            try
            {
                var exporter = _previewModelExporterFactory.Create(PREVIEW_MODEL_EXPORT_MODE);
                var success = exporter.TryExport(
                    source,
                    BuildAndUploadHelper.PreviewModelOutputAbsolutePath,
                    SelectedObject.name,
                    out var previewModelFilePath);

                if (success)
                {
                    _previewModelFilePath = previewModelFilePath;
                    Debug.Log($"Created preview model using {PREVIEW_MODEL_EXPORT_MODE}: {previewModelFilePath}");
                }
                else
                {
                    Debug.LogWarning("Preview model export failed. Continuing with asset bundle upload.");
                }
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                Debug.LogWarning("Preview model export failed. Continuing with asset bundle upload.");
            }
            finally
            {
                EditorUtility.ClearProgressBar();
            }
        }

        /// <summary>
        /// Encrypts the built bundle into the encrypted output folder under the same file name. On
        /// success, finishedCallback receives the encrypted path on the main thread; on failure, or
        /// when the source file is missing, the run ends.
        /// </summary>
        private void CreateEncryptedAssetBundle(string sourceBundlePath, Action<string> finishedCallback)
        {
            if (!File.Exists(sourceBundlePath))
            {
                WindowPopUpInfo.ShowError("Encrypt error", $"Bundle file not found: {sourceBundlePath}");
                FinishBuildAndUpload();
                return;
            }

            var encryptedForUploadingFilePath = BuildAndUploadHelper.
                GetEncryptedBundlePath(Path.GetFileName(sourceBundlePath));

            AESHelper aes = new AESHelper();
            var cryptoService = CreateUploadCryptoTransform();
            WindowGenerator.SetPlaymodeByUploadWindowState(true);
            _uploadProgress.Start("Bundle encrypt", "Encrypting bundle file.");
            BuildAndUploadHelper.EnsureEncryptedOutputFolder();
            aes.EncryptFile(
                encryptedForUploadingFilePath,
                sourceBundlePath,
                cryptoService,
                (pathToSavedBundleFile) => RunOnMainThread(() => finishedCallback(pathToSavedBundleFile)),
                (error) =>
                {
                    if (error != null) DebugUtil.Log(error);
                    RunOnMainThread(() =>
                    {
                        WindowPopUpInfo.ShowError("Encrypt Exception", "ASSET_BUNDLE file could't be encrypted");
                        FinishBuildAndUpload();
                    });
                });
        }

        /// <summary>
        /// The ISDKConfig component on the same GameObject as the BundleObjectConfig, or null when
        /// the config is missing. A WorldSDKConfig here selects the world path in BuildAssetBundle.
        /// </summary>
        public ISDKConfig SDKConfig
        {
            get
            {
                if (BundleConfig == null)
                {
                    return null;
                }

                return BundleConfig.GetComponent<ISDKConfig>();
            }
        }

        /// <summary>
        /// Falls back to Avatars when there is no bundle config, so this value alone does not show
        /// that a config exists.
        /// </summary>
        public CategoryType BundleType
        {
            get
            {
                if (BundleConfig == null)
                {
                    return CategoryType.Avatars;
                }

                return BundleConfig.Category;
            }
        }

        /// <summary>
        /// Write-only; the value is copied into the upload metadata when UploadBundleFile runs.
        /// </summary>
        public bool IsPublic
        {
            set { _isPublic = value; }
        }

        public static bool IsUploadInProgress => _activeUpload != null;

        /// <summary>
        /// Does nothing when no upload is active. Otherwise it brings up the running upload's
        /// progress window, and shows an information popup when that window cannot be shown.
        /// </summary>
        public static void ShowUploadInProgress()
        {
            if (_activeUpload == null)
            {
                return;
            }

            if (!_activeUpload._uploadProgress.TryShowWindow("BundleUpload"))
            {
                WindowPopUpInfo.ShowInfo("Upload", UPLOAD_IN_PROGRESS_TEXT);
            }
        }

        /// <summary>
        /// Uses reflection on Unity's internal ModuleManager. It asks for the build-player
        /// extension name of StandaloneWindows64, then whether that extension is installed, since
        /// bundles are always built for that target.
        /// </summary>
        private bool IsWindowsSupportIsInstalled()
        {
            const string GET_APP_MANAGER_METHOD = "GetBuildPlayerAppExtension";
            const string IS_MODULE_LOADED_METHOD = "IsBuildPlayerExtensionInstalled";

            var moduleManagerType = System.Type.GetType("UnityEditor.Modules.ModuleManager, UnityEditor.dll");
            var isModuleLoadedMethod = moduleManagerType.GetMethod(IS_MODULE_LOADED_METHOD,
                BindingFlags.Static | BindingFlags.NonPublic);
            var getAppManager = moduleManagerType.GetMethod(GET_APP_MANAGER_METHOD,
                BindingFlags.Static | BindingFlags.NonPublic);

            var appManager = (string)getAppManager.Invoke(null, new object[] { BuildTarget.StandaloneWindows64 });
            bool success = (bool)isModuleLoadedMethod.Invoke(null, new object[] { appManager });
            if (success) return success;
            Debug.Log("You are missing the Windows build support. " +
                      "To use the Windows RaldaVio SDK, you need to install " +
                      "the Build Support (Windows standalone) in the Unity Hub.");
            return false;

        }

        /// <summary>
        /// Ends a run after success or failure. Cleanup errors are logged and do not stop the
        /// finally block, which releases the reload and auto-refresh locks only if BuildAsset took
        /// them, finishes the progress, closes the build window, clears the token and frees the
        /// upload slot.
        /// </summary>
        private void FinishBuildAndUpload()
        {
            if (WindowPopUpInfo.IsUploadingProgressShown)
            {
                WindowPopUpInfo.ShowError("Upload Interrupted", "The upload panel was closed before completion.");
            }

            try
            {
                BuildAndUploadHelper.CleanupWorkspace();
                // Leftover world scripting data is removed so the next run starts with an empty
                // scripting folder.
                if (DataController.UploadBundleType == CategoryType.Worlds &&
                    Directory.Exists(WorldScriptingHelper.GetScriptingDataFolderPath))
                {
                    WorldScriptingHelper.ClearScriptingData();
                }

                AssetDatabase.Refresh();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                // Both Unity locks are counted, so each unlock here pairs with the lock taken in
                // BuildAsset; the flag keeps the pair balanced.
                if (_buildInProgress)
                {
                    EditorApplication.UnlockReloadAssemblies();
                    AssetDatabase.AllowAutoRefresh();
                }

                _uploadProgress.Finish();
                WindowBuildAndUpload.CloseWindow();
                _buildInProgress = false;
                _uploadToken = null;
                ReleaseActiveUpload();
            }
        }

        /// <summary>
        /// Clears the static slot only when this instance owns it, so a late callback from one
        /// builder cannot release another builder's run.
        /// </summary>
        private void ReleaseActiveUpload()
        {
            if (ReferenceEquals(_activeUpload, this))
            {
                _activeUpload = null;
            }
        }

        /// <summary>
        /// Records the bundle type and DTO in DataController for the later upload steps; without a
        /// config nothing is stored.
        /// </summary>
        private void SaveAssetBundleData()
        {
            if (BundleConfig == null)
            {
                return;
            }

            DataController.UploadBundleType = BundleType;
            DataController.SetUploadBundleDTO(ConfigExtension?.GetSDKConfig().GetBundleDTO());
        }

        /// <summary>
        /// The AES key is the hash of the login token, so every encryption in a run happens while
        /// _uploadToken is set. Each call returns a new transform.
        /// </summary>
        private AESCryptoTransform CreateUploadCryptoTransform()
        {
            string key = HashHelper.GetHashString(_uploadToken);
            return new AESCryptoTransform(key);
        }

        /// <summary>
        /// Handles scripting failures, which happen before the build has taken any editor locks. It
        /// only clears the scripting data, closes the window, shows the error and releases the
        /// upload slot.
        /// </summary>
        private void SetupErrorWindowForScripting(string description)
        {
            WorldScriptingHelper.ClearScriptingData();
            WindowBuildAndUpload.CloseWindow();
            WindowPopUpInfo.ShowError("Scripting Preparation", description);
            ReleaseActiveUpload();
        }

        /// <summary>
        /// Guards and starts the synchronous build. A missing config frees the upload slot and a
        /// build already running is ignored; otherwise scripts are kept from reloading and assets
        /// from auto-refreshing until FinishBuildAndUpload.
        /// </summary>
        private void BuildAsset()
        {
            if (BundleConfig == null)
            {
                ReleaseActiveUpload();
                return;
            }

            if (_buildInProgress)
            {
                return;
            }

            _buildInProgress = true;
            EditorApplication.LockReloadAssemblies();
            AssetDatabase.DisallowAutoRefresh();

            // An exception here ends the run and releases the locks just taken, because
            // _buildInProgress is already true.
            try
            {
                BuildAssetInternal();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                WindowPopUpInfo.ShowError("Build Exception", "Unexpected Build Error.");
                FinishBuildAndUpload();
            }
        }
    }
}
