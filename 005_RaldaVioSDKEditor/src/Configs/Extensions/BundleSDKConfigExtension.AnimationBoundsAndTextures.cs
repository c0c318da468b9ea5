/*
 * Validation and fix-up helpers shared by the bundle config extensions, working on the hierarchy
 * under BundleConfig. Checks report through IssuesCollector. Several attach a lambda that changes
 * the scene or the import settings only when that fix is run, and the fix acts on what the check
 * captured. Animation bounds are tested on a hidden clone under a hidden holder at the origin, and
 * the holder is destroyed at the end. Size checks on a built bundle close the build window and
 * show an error popup instead of adding issues. Validation data entries are updated in place when
 * one exists for the rule type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RaldaVio.Bundles.Configs;
using RaldaVio.Common.SizeConvert;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.UIToolkitWindows;
using RaldaVio.SDK.Helpers;
using Raldavio.TranslationSystem;
using RaldaVio.SDK.Validation;
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Object = UnityEngine.Object;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    public partial class BundleSDKConfigExtension<SDKConfigType, BundleConfigType> : ISDKConfigExtension<BundleConfigType>, IConfigExtension
        where SDKConfigType : SDKConfigWrapper<BundleConfigType>
        where BundleConfigType : BundleObjectConfig
    {
        /// <summary>
        /// Samples every animation clip on a clone and fails on the first frame where either the
        /// combined mesh bounds exceed maxBounds on any axis, or the clone's position leaves a box
        /// of size maxBounds centred on the origin. For maxBounds (2, 3, 2), x and z must stay in
        /// [-1, 1] and y in [-1.5, 1.5]. The first failure ends the scan of all clips, so at most
        /// one issue is added.
        /// </summary>
        public void ValidateAnimationsBounds(Vector3 maxBounds)
        {
            GameObject root = BundleConfig.gameObject;
            Vector3 minBounds = -maxBounds / 2;
            Vector3 maxValidBounds = maxBounds / 2;
            
            // The holder sits at the origin, unrotated, with the root's world scale. With the
            // clone at local scale one below it, meshes are measured at the root's size.
            // HideAndDontSave keeps both out of the hierarchy and out of saved scenes.
            GameObject boundsVisualizer = new GameObject(root.name + LM.Get(LocalizationSDK.AvatarbundleConfig_MeshBoundsValidation_DebugObjectName))
            {
                hideFlags = HideFlags.HideAndDontSave,
                transform =
                {
                    position = Vector3.zero, rotation = Quaternion.identity, localScale = root.transform.lossyScale
                }
            };

            GameObject clone = Object.Instantiate(root);
            clone.name = root.name + LM.Get(LocalizationSDK.AvatarbundleConfig_MeshBoundsValidation_DebugObjectNameClone);
            clone.hideFlags = HideFlags.HideAndDontSave;
            clone.transform.SetParent(boundsVisualizer.transform, false);
            clone.transform.localScale = Vector3.one;
            clone.SetActive(true);

            // The HashSet keeps each clip once, even when several Animation or Animator
            // components, or several controller states, use it.
            HashSet<AnimationClip> animationClips = new HashSet<AnimationClip>();

            foreach (var animation in clone.GetComponentsInChildren<Animation>(true))
            {
                foreach (AnimationState state in animation)
                {
                    if (state.clip != null)
                        animationClips.Add(state.clip);
                }
            }

            foreach (var animator in clone.GetComponentsInChildren<Animator>(true))
            {
                if (animator.runtimeAnimatorController != null)
                {
                    AnimationClip[] clips = animator.runtimeAnimatorController.animationClips;
                    foreach (var clip in clips)
                    {
                        animationClips.Add(clip);
                    }
                }
            }

            // With no clips there is nothing to sample, so the holder and the clone under it are
            // destroyed at once.
            if (animationClips.Count == 0)
            {
                Object.DestroyImmediate(boundsVisualizer);
                return;
            }

            bool hadError = false;

            foreach (var clip in animationClips)
            {
                if (clip == null || clip.length <= 0f)
                    continue;

                // Samples at i / SamplesPerSecond for i from 0 to steps inclusive, capped at the
                // clip length. If SamplesPerSecond were 10, a 1.25 s clip gives steps = 12 and
                // times 0, 0.1, ... 1.2, so the final 0.05 s gets no sample of its own.
                int steps = Mathf.FloorToInt(clip.length * SamplesPerSecond);
                for (int i = 0; i <= steps; i++)
                {
                    float time = Mathf.Min(clip.length, i / (float) SamplesPerSecond);

                    // A legacy Animation that holds a clip of this name is driven through its
                    // state and sampled. Otherwise the clip is applied straight to the clone. This
                    // GetComponentInChildren overload skips inactive objects.
                    var anim = clone.GetComponentInChildren<Animation>();
                    if (anim != null && anim.GetClip(clip.name) != null)
                    {
                        anim.Play(clip.name);
                        var state = anim[clip.name];
                        state.time = time;
                        anim.Sample();
                    }
                    else
                    {
                        clip.SampleAnimation(clone, time);
                    }

                    Bounds bounds = MeshBoundsHelper.GetCombinedMeshBounds(clone);
                    Vector3 size = bounds.size;
                    Vector3 center = bounds.center;

                    if (size.x > maxBounds.x || size.y > maxBounds.y || size.z > maxBounds.z)
                    {
                        IssuesCollector.AddIssue(new IssueInfo(LM.Get(LocalizationSDK.AvatarBundleConfig_MeshBoundsValidation_ErrorTitle), 
                            string.Format(LM.Get(LocalizationSDK.AvatarBundleConfig_MeshBoundsValidation_ErrorMessage), clip.name, time, size, maxBounds)
                            , IssueType.Error, (SDKBundleConfig as Component).gameObject));
                        hadError = true;
                        break;
                    }

                    // Only the clone root's position is tested against the half-size box; bone
                    // positions are not.
                    Vector3 pos = clone.transform.position;
                    if (pos.x < minBounds.x || pos.y < minBounds.y || pos.z < minBounds.z
                        || pos.x > maxValidBounds.x || pos.y > maxValidBounds.y || pos.z > maxValidBounds.z)
                    {
                        IssuesCollector.AddIssue(new IssueInfo(LM.Get(LocalizationSDK.AvatarBundleConfig_MeshBoundsValidation_ErrorTitle), 
                            string.Format(LM.Get(LocalizationSDK.AvatarBundleConfig_ClipPosition_ErrorMessage), clip.name, time, pos, minBounds, maxValidBounds)
                            , IssueType.Error, (SDKBundleConfig as Component).gameObject));
                        hadError = true;
                        break;
                    }
                }

                if (hadError) break;
            }
            // Runs after both a normal finish and an early break, destroying the clone along with
            // its holder.
            Object.DestroyImmediate(boundsVisualizer);
        }

        /// <summary>
        /// Gathers each distinct texture from the non-null shared materials of the given renderers,
        /// in the order first seen. List.Contains keeps duplicates out, at a cost linear in the
        /// list size.
        /// </summary>
        protected List<Texture> GetAllTexturesFromRenderers(Renderer[] renderers)
        {
            var textures = new List<Texture>();

            foreach (var renderer in renderers)
            {
                foreach (var mat in renderer.sharedMaterials)
                {
                    if (mat == null)
                        continue;

                    foreach (var tex in GetAllTexturesFromMaterialUsingShaderUtil(mat))
                    {
                        if (!textures.Contains(tex))
                            textures.Add(tex);
                    }
                }
            }

            return textures;
        }

        /// <summary>
        /// Adds a single warning when any texture has no TextureImporter or has mip maps off. The
        /// attached fix goes over every texture that has an importer. It turns mip maps on, raises
        /// a default maximum size below 512 up to 512, turns off crunch compression and clears the
        /// override flag. It then applies those default platform settings.
        /// </summary>
        protected void SetCompressionForTextures(Texture[] textures)
        {
            bool changes = false;
            foreach (var tex in textures)
            {
                var importer = AssetImporter.GetAtPath(AssetDatabase.GetAssetPath(tex)) as TextureImporter;
                if (importer == null || !importer.mipmapEnabled)
                {
                    changes = true;
                    break;
                }
            }

            if (changes)
                IssuesCollector.AddIssue(new IssueInfo(LM.Get(LocalizationSDK.AvatarBundleConfig_TextureCompressionValidation_ErrorTitle), LM.Get(LocalizationSDK.AvatarBundleConfig_TextureCompressionValidation_ErrorMessage), IssueType.Warning, () =>
                {
                    foreach (var tex in textures)
                    {
                        var importer = AssetImporter.GetAtPath(AssetDatabase.GetAssetPath(tex)) as TextureImporter;
                        if (importer == null)
                            continue;

                        importer.mipmapEnabled = true;

                        var default_settings = importer.GetDefaultPlatformTextureSettings();
                        if (default_settings.maxTextureSize < 512)
                            default_settings.maxTextureSize = 512;

                        default_settings.crunchedCompression = false;
                        default_settings.overridden = false;
                        importer.SetPlatformTextureSettings(default_settings);
                    }
                }));
        }

        /// <summary>
        /// More than one BundleObjectConfig under the root is an error. The SDKConfig list is
        /// captured now. When the fix runs, it drops the entries on the same object as the first
        /// BundleObjectConfig found and destroys the rest, skipping any already destroyed since the
        /// check.
        /// </summary>
        public void DetectBundleObjectConfigComponents()
        {
            var bundleObjectConfig = BundleConfig.GetComponentsInChildren<BundleObjectConfig>(true);
            if (bundleObjectConfig.Length > 1)
            {
                List<SDKConfig> relatedComponents = BundleConfig.GetComponentsInChildren<SDKConfig>(true).ToList();
                IssuesCollector.AddIssue(new IssueInfo(LM.Get(LocalizationSDK.AvatarBundleConfig_DetectBundleObjectConfigComponents_ErrorTitle), LM.Get(LocalizationSDK.AvatarBundleConfig_DetectBundleObjectConfigComponents_ErrorMessage), IssueType.Error, () =>
                {
                    relatedComponents.RemoveAll(related => related.gameObject == bundleObjectConfig[0].gameObject);
                    foreach (var toDestroy in relatedComponents)
                    {
                        if (toDestroy != null)
                            Object.DestroyImmediate(toDestroy);
                    }
                }));
            }
        }

        /// <summary>
        /// Collects textures the same way as GetAllTexturesFromRenderers: each distinct texture of
        /// each non-null shared material, in the order first seen.
        /// </summary>
        protected List<Texture> GetAllTexturesFromRenderersOnlyUV1(Renderer[] renderers)
        {
            var textures = new List<Texture>();

            foreach (var renderer in renderers)
            {
                foreach (var mat in renderer.sharedMaterials)
                {
                    if (mat == null)
                        continue;

                    foreach (var tex in GetAllTexturesFromMaterialUsingShaderUtil(mat))
                    {
                        if (!textures.Contains(tex))
                            textures.Add(tex);
                    }
                }
            }

            return textures;
        }

        /// <summary>
        /// Returns every object in the root's hierarchy, inactive ones and the root itself
        /// included, that has a SkinnedMeshRenderer, a Rigidbody and a Collider together. A null
        /// root gives an empty list.
        /// </summary>
        private List<GameObject> GetDynamicAndColliderSkinnedMeshRendererGameObjects(GameObject root)
        {
            if (root == null)
                return new List<GameObject>();
            return root.GetComponentsInChildren<Transform>(true)
                       .Select(t => t.gameObject)
                       .Where(go => IsDynamicAndColliderSkinnedMeshRenderer(go))
                       .ToList();
        }

        /// <summary>
        /// Keeps each component in the hierarchy, inactive ones included, that AssetValidation
        /// counts as part of the build for the given allowed list. A null root gives an empty list.
        /// </summary>
        private List<Component> GetRootedComponents(GameObject root, List<string> allowComponents)
        {
            if (root == null)
                return new List<Component>();

            return root.GetComponentsInChildren<Component>(true)
                       .Where(c => AssetValidation.IsComponentIncludedInBuild(c, allowComponents))
                       .ToList();
        }

        /// <summary>
        /// The allowed list comes from the bundle's category, so the same renderer can be kept for
        /// one category and dropped for another.
        /// </summary>
        protected List<Renderer> GetRenderersIncludedInBuild(bool includeInactive = true)
        {
            var allowedComponents = AssetValidation.GetAllowedComponentListByCategoryType(BundleConfig.Category);
            return BundleConfig.GetComponentsInChildren<Renderer>(includeInactive)
                               .Where(r => AssetValidation.IsComponentIncludedInBuild(r, allowedComponents))
                               .ToList();
        }

        /// <summary>
        /// Adds one warning per AudioSource whose loop is off, naming its object. Each warning's
        /// fix sets loop to true on that source.
        /// </summary>
        public void AudioSourceLoopIsOff()
        {
            var audioSources = BundleConfig.GetComponentsInChildren<AudioSource>(true);
            if (audioSources.Length > 0)
            {
                foreach (var audioSource in audioSources)
                {
                    if (!audioSource.loop)
                    {
                        IssuesCollector.AddIssue(new IssueInfo(LM.Get(LocalizationSDK.AvatarBundleConfig_AudioSourceLoopIsOn_ErrorTitle), $"{LM.Get(LocalizationSDK.AvatarBundleConfig_AudioSourceLoopIsOn_ErrorMessage)}{audioSource.gameObject.name}{LM.Get(LocalizationSDK.AvatarBundleConfig_AudioSourceLoopIsOn_RecommendationText)}", IssueType.Warning, audioSource.gameObject, () => audioSource.loop = true));
                    }
                }
            }
        }

        /// <summary>
        /// Activates the given object and then, depth first, every descendant, so the whole branch
        /// ends up active whatever its earlier state.
        /// </summary>
        private void EnableGameObjectsRecursively(Transform root)
        {
            if (root == null)
                return;

            root.gameObject.SetActive(true);
            foreach (Transform child in root)
            {
                EnableGameObjectsRecursively(child);
            }
        }

        /// <summary>
        /// Filters the hierarchy exactly as GetRootedComponents does.
        /// </summary>
        private List<Component> GetAllowedRootedComponents(GameObject root, List<string> allowComponents)
        {
            if (root == null)
                return new List<Component>();

            return root.GetComponentsInChildren<Component>(true)
                       .Where(c => AssetValidation.IsComponentIncludedInBuild(c, allowComponents))
                       .ToList();
        }

        /// <summary>
        /// Updates the first entry whose InfoType equals rulesType, or appends a new one when there
        /// is none. Calling it twice with the same rulesType leaves one entry for it, not two.
        /// </summary>
        public void SetValidationData(int rulesType, string value)
        {
            var valCoverage = SDKConfig.GetValidationData()
                .Find(validationDataItem => validationDataItem.InfoType == rulesType);
            if (valCoverage != null)
            {
                valCoverage.Value = value;
            }
            else
            {
                SDKConfig.GetValidationData().Add(new ValidationDataItem(rulesType, value));
            }
        }

        /// <summary>
        /// Adds one warning per AudioSource with playOnAwake off, naming its object. Each fix sets
        /// playOnAwake to true on that source.
        /// </summary>
        public void AudioSourcePlayOnAwakeIsOff()
        {
            var audioSources = BundleConfig.GetComponentsInChildren<AudioSource>(true);
            if (audioSources.Length > 0)
            {
                foreach (var audioSource in audioSources)
                {
                    if (!audioSource.playOnAwake)
                    {
                        IssuesCollector.AddIssue(new IssueInfo(LM.Get(LocalizationSDK.AvatarBundleConfig_EmitOnAwakeIsOn_ErrorTitle), $"{LM.Get(LocalizationSDK.AvatarBundleConfig_AudioSourceLoopIsOn_ErrorMessage)}{audioSource.gameObject.name}{LM.Get(LocalizationSDK.AvatarBundleConfig_EmitOnAwakeIsOn_RecommendationText)}", IssueType.Warning, audioSource.gameObject, () => audioSource.playOnAwake = true));
                    }
                }
            }
        }


        /// <summary>
        /// Looks for components whose type names contain an entry of _dynammmicBonesComponents.
        /// </summary>
        protected bool HasDynamicBonesComponents()
        {
            return CheckComponentsUsage(_dynammmicBonesComponents);
        }

        /// <summary>
        /// Checks the built file size against BundleMaxSize first, and the uncompressed size
        /// against UncompressedMaxSize only after that, so at most one error popup appears. On
        /// either failure the build window closes before the popup shows, and the method returns
        /// false.
        /// </summary>
        public virtual bool ValidateSizeForCreatedBundle(string bundlePath)
        {
            FileInfo bundleFileInfo = BuildAndUploadHelper.GetBundleFileInfo(bundlePath);
            long fullbundleSize = bundleFileInfo.Length;
            string bundleSize = SizeConverter.GetSize(bundleFileInfo)?.ToString();

            if (fullbundleSize > BundleMaxSize)
            {
                WindowBuildAndUpload.CloseWindow();
                WindowPopUpInfo.ShowError(LM.Get(LocalizationSDK.BuildAndUpload_WindowBuildAndUpload_WindowPopUpInfoErrorTitle)
                    , LM.Get(LocalizationSDK.Exceptions_SDKConfigExtension_BundleSizeExceedsMaximumSizeLimit_Firstpart)
                      + bundleSize 
                      + LM.Get(LocalizationSDK.Exceptions_SDKConfigExtension_ThisExceedsTheLimit)
                      + SizeConverter.ToString(BundleMaxSize)
                      + LM.Get(LocalizationSDK.Exceptions_SDKConfigExtension_BundleSizeExceedsMaximumSizeLimit_Secondpart));
                return false;
            }
            
            long uncompressedBundleSize = GetBundleUncompressedSize();
            if (uncompressedBundleSize > UncompressedMaxSize)
            {
                WindowBuildAndUpload.CloseWindow();
                WindowPopUpInfo.ShowError(LM.Get(LocalizationSDK.BuildAndUpload_WindowBuildAndUpload_WindowPopUpInfoErrorTitle), LM.Get(LocalizationSDK.AvatarbundleConfig_exceededUncompresslimit_Firstpart)
                + SizeConverter.ToString(uncompressedBundleSize) + LM.Get(LocalizationSDK.Exceptions_SDKConfigExtension_ThisExceedsTheLimit) + SizeConverter.ToString(UncompressedMaxSize) + LM.Get(LocalizationSDK.AvatarbundleConfig_exceededUncompresslimit_Secondpart));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Import settings are checked only outside play mode.
        /// </summary>
        public void ValidateImportSettings()
        {
            if (Application.isPlaying)
                return;

            CheckImportSettingsInternal();
        }

        /// <summary>
        /// Same find-or-append as SetValidationData.
        /// </summary>
        public void UpdateValidationData(int rulesType, string value)
        {
            var valCoverage = SDKConfig.GetValidationData().Find(validationDataItem => validationDataItem.InfoType == rulesType);
            if (valCoverage != null)
            {
                valCoverage.Value = value;
            }
            else
            {
                SDKConfig.GetValidationData().Add(new ValidationDataItem(rulesType, value));
            }
        }

        /// <summary>
        /// Name, description and preview are checked separately, so up to three errors can result.
        /// An empty description and a too-short one are never both reported: the length rule
        /// applies only to non-empty text. A 10-character description fails whenever
        /// DescriptionInfoMinCharacters is above 10.
        /// </summary>
        public virtual void ValidateConfigSettings()
        {
            if (string.IsNullOrEmpty(SDKBundleConfig.AssetName))
            {
                IssuesCollector.AddIssue(new IssueInfo(LM.Get(LocalizationSDK.AvatarBundleConfig_ValidateConfigSettings_ErrorTitleNameOfYourAvatar),
                    LM.Get(LocalizationSDK.AvatarBundleConfig_ValidateConfigSettings_ErrorMessageNameCantBeBlank),
                    IssueType.Error, (SDKBundleConfig as Component).gameObject));
            }

            if (string.IsNullOrEmpty(SDKBundleConfig.AssetDescription))
            {
                IssuesCollector.AddIssue(new IssueInfo(LM.Get(LocalizationSDK.AvatarBundleConfig_ValidateConfigSettings_ErrorTitleDescription), 
                    LM.Get(LocalizationSDK.AvatarBundleConfig_ValidateConfigSettings_ErrorMessageDescriptionCantBeBlank),
                    IssueType.Error, (SDKBundleConfig as Component).gameObject));
            }
            else if (SDKBundleConfig.AssetDescription.Length < DescriptionInfoMinCharacters)
            {
                IssuesCollector.AddIssue(new IssueInfo(LM.Get(LocalizationSDK.AvatarBundleConfig_ValidateConfigSettings_ErrorTitleDescription),
                    string.Format(LM.Get(LocalizationSDK.AvatarBundleConfig_ValidateConfigSettings_ErrorMessageDescriptionComeMinimumSymbols), DescriptionInfoMinCharacters),
                    IssueType.Error, (SDKBundleConfig as Component).gameObject));
            }

            if (SDKBundleConfig.PreviewTexture == null)
            {
                IssuesCollector.AddIssue(new IssueInfo(LM.Get(LocalizationSDK.AvatarBundleConfig_ValidateConfigSettings_ErrorTitlePreviewTextureCantBeBlank),
                    LM.Get(LocalizationSDK.AvatarBundleConfig_ValidateConfigSettings_ErrorMessagePreviewTextureCantBeBlank),
                    IssueType.Error, (SDKBundleConfig as Component).gameObject));
            }
        }

        /// <summary>
        /// Activates root, then passes each direct child to EnableGameObjectsRecursively, which
        /// activates that child and all its descendants.
        /// </summary>
        private void EnableHierarchyRecursively(Transform root)
        {
            if (root == null)
                return;

            root.gameObject.SetActive(true);
            foreach (Transform child in root)
            {
                EnableGameObjectsRecursively(child);
            }
        }

        /// <summary>
        /// Draws the combined mesh bounds in blue and a box of maxSize in red around the same
        /// centre, so the limit follows the mesh rather than the origin. Handles draw only while a
        /// scene view is being drawn, so the caller must be in such a callback.
        /// </summary>
        public void DrawMeshBounds(Vector3 maxSize)
        {

            if (BundleConfig == null) return;
            Bounds bounds = MeshBoundsHelper.GetCombinedMeshBounds(BundleConfig.gameObject);

            Handles.color = Color.blue;
            Handles.DrawWireCube(bounds.center, bounds.size);
            Handles.color = Color.red;
            Handles.DrawWireCube(bounds.center, maxSize);
        }

        /// <summary>
        /// Returns true as soon as any component's full type name contains one of the given
        /// fragments. Null entries, which Unity returns for missing scripts, are skipped.
        /// </summary>
        private bool CheckComponentsUsage(string[] compotentsToCheck)
        {
            Component[] allComponents = BundleConfig.GetComponentsInChildren<Component>(true);

            for (int i = 0; i < allComponents.Length; ++i)
            {
                Component component = allComponents[i];

                if (component == null) continue;

                if (compotentsToCheck.Any(x => component.GetType().ToString().Contains(x)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Looks for components whose type names contain an entry of _magicaClothComponents.
        /// </summary>
        protected bool HasMagicaClothComponents()
        {
            return CheckComponentsUsage(_magicaClothComponents);
        }
    }
}
