/*
 * Checks a bundle object's hierarchy in the Unity editor and reports problems through
 * IssuesCollector, some of them with fix actions attached. The validation methods read renderers,
 * materials, textures, lights and animation clips under BundleConfig and compare them with the
 * limits passed in or held in the SDK config. CheckTexturesForMipMap rewrites texture importer
 * settings and reimports the assets, and ValidateTexturesMipMapEnabled attaches it as the fix for
 * its warning. Animation checks sample clips on a hidden temporary copy, so the scene object keeps
 * its pose. Per-rule values are stored as strings in SDKConfig's validation data list, keyed by
 * rule type, and fall back to a default derived from the rule's value type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.Validation;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Validation;
using UnityEditor;
using UnityEditor.Animations;
using UnityEditor.SceneManagement;
using UnityEngine;
using UnityEngine.Rendering;
using Debug = UnityEngine.Debug;
using RaldaVio.SDK.Editor.Validation;
using RaldaVio.SDK.Editor.Validation.MeshBounds;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    /// <summary>
    /// Class will contain fields and methods for data validation and fixing
    /// </summary>
    public partial class BundleSDKConfigExtension<SDKConfigType, BundleConfigType> : ISDKConfigExtension<BundleConfigType> 
        where SDKConfigType:SDKConfigWrapper<BundleConfigType>
        where BundleConfigType:BundleObjectConfig
    {
        /// <summary>
        /// Wrapper config; its gameObject is the target attached to the animation-bounds issues.
        /// </summary>
        protected SDKConfigType SDKBundleConfig;
        /// <summary>
        /// Bundle component whose gameObject and children are validated; it must be assigned before
        /// any validation method runs, because they dereference it directly.
        /// </summary>
        protected BundleConfigType BundleConfig;
        /// <summary>
        /// Holds the validation data list that the extended-validation getter and setter read and
        /// modify.
        /// </summary>
        protected ISDKConfig SDKConfig;
        
        protected CreditsResult CreditsResult;
        
        /// <summary>
        /// Sampling rate for ValidateAnimationBounds; a 1.0 s clip gives frameCount 60 and 61
        /// samples, frames 0 through 60.
        /// </summary>
        private const int SamplesPerSecond = 60;
        private const int CHARACTERS_LIMIT_FOR_GAMEOBJECT_NAME = 15;
        private const int CLEAN_COMPONENTS_ITERATIONS = 10;
        private const string LAST_BUNDLE_REPORT = "Library/LastBuild.buildreport";
        private const string DESTINATION_BUNDLE_REPORT = "Assets/Build AssetBundles.buildreport";
        
        /// <summary>
        /// Set extended validation data
        /// </summary>
        /// <param name="rulesType"></param>
        /// <param name="value"></param>
        public void SetExtendedValidationData(int rulesType, string value)
        {
            // Upsert by rule type: the first entry with a matching InfoType is overwritten, and a
            // new entry is appended only when none matches, so repeated calls keep a single entry
            // per rule.
            ValidationDataItem validation = SDKConfig.GetValidationData().Find((data =>
                data.InfoType == rulesType));

            if (validation != null)
            {
                validation.Value = value;
                return;
            }
            
            SDKConfig.GetValidationData().Add(new ValidationDataItem(rulesType, value));
        }

        /// <summary>
        /// Get common SDK config for scenes and models
        /// </summary>
        /// <returns></returns>
        public ISDKConfig GetSDKConfig() => SDKConfig;
        
        /// <summary>
        /// Calculate the bounds of the alive particles of the particle system
        /// </summary>
        /// <param name="ps"></param>
        /// <param name="bounds"></param>
        /// <returns></returns>
        private bool GetParticleSystemBounds(ParticleSystem ps, out Bounds bounds)
        {
            // With no live particles the method returns false and leaves bounds at a zero-size box
            // at the origin, so callers must check the result before using bounds.
            int numParticlesAlive = ps.particleCount;
            bounds = new Bounds(Vector3.zero, Vector3.zero);
            if (numParticlesAlive == 0)
            {
                return false;
            }

            ParticleSystem.Particle[] particles = new ParticleSystem.Particle[numParticlesAlive];
            ps.GetParticles(particles);

            bool firstPoint = true;

            // In Local simulation space the particle positions are used as given; otherwise they
            // are passed through the transform's TransformPoint.
            bool local = ps.main.simulationSpace == ParticleSystemSimulationSpace.Local;

            for (int i = 0; i < particles.Length; i++)
            {
                ParticleSystem.Particle particle = particles[i];
                Vector3 particlePosition = local ? particle.position : ps.transform.TransformPoint(particle.position);
                
                
                // Each particle counts as a cube with edges equal to its current size; a particle
                // at (0,0,0) with size 2 spans (-1,-1,-1) to (1,1,1).
                float currentSize = particle.GetCurrentSize(ps);
                Vector3 particleDimensions = Vector3.one * currentSize;
                
                var particleBounds = new Bounds(particlePosition, particleDimensions);
                 
                // The first particle seeds the bounds; starting from the zero box instead would
                // always pull the origin into the result.
                if (firstPoint)
                {
                    bounds = particleBounds;
                    firstPoint = false;
                    continue;
                }

                // Encapsulating both corners grows the running bounds to cover the whole particle
                // cube.
                bounds.Encapsulate(particleBounds.min);
                bounds.Encapsulate(particleBounds.max);
            }

            return true;
        }

        /// <summary>
        /// Validation of the import settings for textures included in the materials on the object
        /// </summary>
        public virtual void ValidateMainRequirements()
        {
            // Collects renderers including inactive ones; they are used only for the texture check
            // below.
            var renderers = BundleConfig.GetComponentsInChildren<Renderer>(true);
            
            // The two build-inclusion queries differ only in their flag; the first reports a
            // missing model, the second a model whose meshes could not be resolved.
            if (GetRenderersIncludedInBuild(false).Count <= 0)
            {
                IssuesCollector.AddIssue(new IssueInfo("No model in object.", $"{CategoryTypeHelper.GetItemName(BundleConfig.Category)} tag", IssueType.Error, BundleConfig.gameObject));
            }

            if (RaldaVio.SDK.Helpers.BundleHelper.GetMeshes(GetRenderersIncludedInBuild(true)).Count <= 0)
            {
                IssuesCollector.AddIssue(new IssueInfo("Something went wrong.", $"{CategoryTypeHelper.GetItemName(BundleConfig.Category)} Unable to detect object's mesh. Try to change type of the tag Build validation", IssueType.Error, BundleConfig.gameObject));
            }
            
            // Runs in non-forced mode, so only textures that already have mipmaps get streaming
            // settings adjusted.
            CheckTexturesForMipMap(GetTexturesFromRenderers(renderers).ToArray());
            CheckMeshMemoryUsage();
            DetectBundleObjectConfigComponents();
            // The allowed component list depends on the bundle category, so the same hierarchy can
            // pass for one category and fail for another.
            DetectExcludedFromBuildComponents(BundleConfig.gameObject, AssetValidation.GetAllowedComponentListByCategoryType(BundleConfig.Category));
        }

        /// <summary>
        /// Get extended validation data
        /// </summary>
        /// <param name="ruleType"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        public string GetExtendedValidationData(int ruleType, CategoryType category)
        {
            // A stored value for the rule wins; a null or empty list, or no matching entry, falls
            // through to the type-based default.
            if (SDKConfig.GetValidationData() != null)
            {
                if (SDKConfig.GetValidationData().Count > 0)
                {
                    var data = SDKConfig.GetValidationData().Find((item =>
                        item.InfoType == ruleType));

                    if (data != null)
                    {
                        return data.Value;
                    }
                }
            }

            return GetDefaultValueByRuleType(ruleType, category);
        }

        /// <summary>
        /// Check the object for the presence of custom shaders
        /// </summary>
        /// <returns></returns>
        protected bool HasCustomShaders()
        {
            // Reports a custom shader as soon as one non-null material has a shader whose name
            // contains none of the _defaultShaders entries.
            var renderers = BundleConfig.GetComponentsInChildren<Renderer>(true);
            
            try
            {
                foreach (var renderer in renderers)
                {
                    foreach (var material in renderer.sharedMaterials)
                    {
                        if (material == null)
                        {
                            continue;
                        }

                        // Matching is by substring, so any shader name that contains a default
                        // name counts as a default shader.
                        bool shaderContains =  _defaultShaders.Any(material.shader.name.Contains);
                        
                        if (!shaderContains)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return false;
        }
        
        /// <summary>
        /// Check import settings for assets
        /// </summary>
        public void CheckImportSettings()
        {
            // Import settings are checked only in edit mode; in play mode the call does nothing.
            if (Application.isPlaying)
                return;

            CheckImportSettingsInternal();
        }

        /// <summary>
        /// Check whether another component on the same object requires the candidate component
        /// </summary>
        /// <param name="candidate"></param>
        /// <returns></returns>
        private bool IsRequiredByOtherComponent(Component candidate)
        {
            // A null candidate is treated as not required.
            if (candidate == null)
            {
                return false;
            }

            // Only components on the candidate's own GameObject are considered, not parents or
            // children.
            Component[] components = candidate.gameObject.GetComponents<Component>();
            Type candidateType = candidate.GetType();

            foreach (Component component in components)
            {
                // Null entries (components whose script cannot be loaded) and the candidate itself
                // are skipped.
                if (component == null || component == candidate)
                {
                    continue;
                }

                // RequireComponent attributes are read with inheritance, so a requirement declared
                // on a base class also counts.
                foreach (RequireComponent requirement in component.GetType().GetCustomAttributes<RequireComponent>(true))
                {
                    // Each attribute holds up to three required types; a match is the exact type
                    // or any type derived from it, so a required Collider is satisfied by a
                    // BoxCollider.
                    if (requirement.m_Type0 != null && (requirement.m_Type0 == candidateType || candidateType.IsSubclassOf(requirement.m_Type0)))
                    {
                        return true;
                    }

                    if (requirement.m_Type1 != null && (requirement.m_Type1 == candidateType || candidateType.IsSubclassOf(requirement.m_Type1)))
                    {
                        return true;
                    }

                    if (requirement.m_Type2 != null && (requirement.m_Type2 == candidateType || candidateType.IsSubclassOf(requirement.m_Type2)))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Mesh Size Validation
        /// </summary>
        /// <param name="maxBounds"></param>
        /// <param name="boundsIsDisplay"></param>
        protected void ValidateMeshBounds(Vector3 maxBounds, ref bool boundsIsDisplay)
        {
            // Combined bounds of every mesh under the object are compared with the limit; issues
            // are added only when they do not fit.
            Bounds bounds = MeshBoundsHelper.GetCombinedMeshBounds(BundleConfig.gameObject);
            if (MeshBoundsHelper.IsBoundsFit(bounds.size, maxBounds))
            {
                return;
            }

            // The flag is only ever set to true here, so a caller can pass the same variable
            // through several checks and read whether any of them failed.
            boundsIsDisplay = true;
            
            string category = CategoryTypeHelper.GetItemName(BundleConfig.Category);

            // Bounds-size issues are built by the factory; an empty category name is shown as
            // "Object".
            foreach (var issueInfo in _meshBoundsIssueFactory.CreateIssues(BundleConfig.gameObject, string.IsNullOrEmpty(category) ? "Object" : category, bounds.size, maxBounds))
            {
                IssuesCollector.AddIssue(issueInfo);
            }
        }
        
        /// <summary>
        /// Get the default validation value for the rule type
        /// </summary>
        /// <param name="ruleType"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        private string GetDefaultValueByRuleType(int ruleType, CategoryType category)
        {
            // Categories without a case keep int as the value type and so get an empty default.
            Type ruleValueType = typeof(int);

            // The integer rule is cast to the enum of the given category, so the same number can
            // map to different rules in different categories.
            switch (category)
            {
                case CategoryType.Wearables:
                    ruleValueType = ValidationRulesTypeHelper.GetRuleValueType((WearableValidationRulesType) ruleType);
                    break;
                case CategoryType.Avatars:
                    ruleValueType = ValidationRulesTypeHelper.GetRuleValueType((AvatarValidationRulesType) ruleType);
                    break;
                case CategoryType.BuildingItems:
                    ruleValueType = ValidationRulesTypeHelper.GetRuleValueType((BuildingItemValidationRulesType) ruleType);
                    break;
                case CategoryType.Worlds:
                    ruleValueType = ValidationRulesTypeHelper.GetRuleValueType((WorldValidationRulesType) ruleType);
                    break;
            }

            // Boolean rules default to false.ToString(), which is "False"; all other value types
            // default to an empty string.
            if (ruleValueType == typeof(bool))
            {
                return false.ToString();
            }

            return "";
        }
        
        /// <summary>
        /// Animation validation
        /// </summary>
        /// <param name="maxBounds"></param>
        public void ValidateAnimationBounds(Vector3 maxBounds)
        {
            GameObject originalGameObject = BundleConfig.gameObject;

            // A 0.25 margin is taken from each side of the centred box; maxBounds (4,4,4) gives an
            // allowed position range of (-1.75,-1.75,-1.75) to (1.75,1.75,1.75).
            Vector3 minPos = -maxBounds / 2f + Vector3.one * 0.25f;
            Vector3 maxPos = maxBounds / 2f - Vector3.one * 0.25f;
            
            // The container is hidden and not saved, so neither it nor the instance below shows up
            // in the hierarchy or in saved scenes.
            GameObject containerGameObject = new GameObject(originalGameObject.name + "_AnimationCheckContainer");
            containerGameObject.hideFlags = HideFlags.HideAndDontSave;
            containerGameObject.transform.position = Vector3.zero;
            containerGameObject.transform.rotation = Quaternion.identity;
            // Copying the original's world scale onto the container makes the measured bounds
            // match the object's real size in the world.
            containerGameObject.transform.localScale = originalGameObject.transform.lossyScale ;

            GameObject instanceGameObject = UnityEngine.Object.Instantiate(originalGameObject);
            instanceGameObject.name = originalGameObject.name + "_AnimationCheckInstance";
            instanceGameObject.hideFlags = HideFlags.HideAndDontSave & ~ HideFlags.NotEditable;
            // Parenting with worldPositionStays false places the instance at the container's
            // origin, so any position reported later comes from what the animation writes.
            instanceGameObject.transform.SetParent(containerGameObject.transform, false);
            instanceGameObject.SetActive(true);
            
            // A set is used because the same clip can be referenced by several Animation or
            // Animator components.
            var allClips = new HashSet<AnimationClip>();

            Animation[] animations = instanceGameObject.GetComponentsInChildren<Animation>(true);
            foreach (var anim in animations)
            {
                foreach (AnimationState animState in anim)
                {
                    if (animState.clip != null)
                        allClips.Add(animState.clip);
                }
            }

            Animator[] animators = instanceGameObject.GetComponentsInChildren<Animator>(true);
            foreach (var animator in animators)
            {
                if (animator.runtimeAnimatorController != null)
                {
                    foreach (var clip in animator.runtimeAnimatorController.animationClips)
                    {
                        allClips.Add(clip);
                    }
                }
            }

            // With no clips there is nothing to sample; the container, and the instance parented
            // to it, are destroyed straight away.
            if (allClips.Count == 0)
            {
                UnityEngine.Object.DestroyImmediate(containerGameObject);
                return;
            }
            
            bool boundsForClipNotFitted = false;
            foreach (var clip in allClips)
            {
                // Clips of 0.05 s or shorter are skipped entirely.
                if (clip == null || clip.length <= 0.05f)
                    continue;

                int frameCount = Mathf.FloorToInt(clip.length * SamplesPerSecond);
                for (int frame = 0; frame <= frameCount; ++frame)
                {
                    // Time is capped at the clip length so the last sample lands exactly on the
                    // clip's end.
                    float time = Mathf.Min(clip.length, frame / (float) SamplesPerSecond);
                    
                    // GetComponentInChildren without includeInactive finds only an active
                    // Animation; if that component does not hold the clip, the clip is sampled
                    // directly on the instance root.
                    Animation animComp = instanceGameObject.GetComponentInChildren<Animation>();
                    if (animComp != null && animComp.GetClip(clip.name) != null)
                    {
                        animComp.Play(clip.name);
                        animComp[clip.name].time = time;
                        animComp.Sample();
                    }
                    else
                    {
                        clip.SampleAnimation(instanceGameObject, time);
                    }

                    Bounds bounds = MeshBoundsHelper.GetCombinedMeshBounds(instanceGameObject);

                    Vector3 size = bounds.size;

                    // An oversized frame is reported once, and sampling of that clip stops at that
                    // frame.
                    if (size.x > maxBounds.x || size.y > maxBounds.y || size.z > maxBounds.z)
                    {
                        IssuesCollector.AddIssue(new IssueInfo("Oversized mesh in animation frame",
                            $"Your 3D Mesh {clip.name}, animated by animation at frame {time} with size {size} does not fit Maximum allowed size {maxBounds}",
                            IssueType.Error, SDKBundleConfig.gameObject));
                        
                        boundsForClipNotFitted = true;
                        break;
                    }

                    // The root position after sampling reflects root motion the clip applied,
                    // checked against the margin-reduced box.
                    Vector3 pos = instanceGameObject.transform.position;
                    if (pos.x < minPos.x || pos.y < minPos.y || pos.z < minPos.z ||
                        pos.x > maxPos.x || pos.y > maxPos.y || pos.z > maxPos.z)
                    {
                        IssuesCollector.AddIssue(new IssueInfo("3D Model animation out of bounds",
                            $"3D Model {clip.name}, animated by animation at frame {time} is ouside the world. Object position: {pos}, Boundary: [{minPos}, {maxPos}]",
                            IssueType.Error, SDKBundleConfig.gameObject));
                        
                        boundsForClipNotFitted = true;
                        break;
                    }
                }

                // After the first failure no further clips are checked, so at most one animation
                // issue is added per call.
                if (boundsForClipNotFitted)
                {
                    break;
                }
            }

            // Destroying the container also destroys the instance parented to it.
            UnityEngine.Object.DestroyImmediate(containerGameObject);
        }

        /// <summary>
        /// Get info about an object
        /// </summary>
        public virtual void DetectModelGeneralInfo()
        {
        }
        
        /// <summary>
        /// Get textures from material
        /// </summary>
        /// <param name="material"></param>
        /// <returns></returns>
        protected List<Texture> GetTexturesFromMaterial(Material material)
        {
            // Only texture-type shader properties are read; a texture used in several slots is
            // added once per slot.
            List<Texture> textures = new List<Texture>();
            
            Shader shader = material.shader;
            for (int j = 0; j < ShaderUtil.GetPropertyCount(shader); j++)
            {
                if (ShaderUtil.GetPropertyType(shader, j) == ShaderUtil.ShaderPropertyType.TexEnv)
                {
                    Texture texture = material.GetTexture(ShaderUtil.GetPropertyName(shader, j));
                    if (texture != null)
                    {
                        textures.Add(texture);
                    }
                }
            }

            return textures;
        }

        /// <summary>
        /// Validation of mipmap settings for multiple textures
        /// </summary>
        /// <param name="textures"></param>
        /// <param name="forceForAll"></param>
        protected void CheckTexturesForMipMap(Texture[] textures, bool forceForAll = false)
        {
            // Null or empty input returns before any importer work or asset refresh.
            if (textures == null || textures.Length == 0)
                return;
            
            List<string> filesToReserialize = new List<string>();

            for (int tex = 0; tex < textures.Length; tex++)
            {
                Texture t = textures[tex];
                if (t == null)
                {
                    continue;
                }

                string assetPath = AssetDatabase.GetAssetPath(t);
                if (string.IsNullOrEmpty(assetPath))
                {
                    continue;
                }

                // Assets that are not open for edit are left unchanged.
                if (!AssetDatabase.IsOpenForEdit(assetPath))
                {
                    continue;
                }

                TextureImporter textureImporter = AssetImporter.GetAtPath(assetPath) as TextureImporter;
                if (textureImporter == null)
                {
                    continue;
                }

                // In normal mode only textures that already have mipmaps are touched, and they
                // change only when streaming is off or the mipmap limit is ignored; forced mode
                // also catches textures with mipmaps disabled.
                bool changed;
                if (forceForAll)
                {
                    changed = !textureImporter.mipmapEnabled || !textureImporter.streamingMipmaps || textureImporter.ignoreMipmapLimit;
                }
                else
                {
                    changed = textureImporter.mipmapEnabled && (!textureImporter.streamingMipmaps || textureImporter.ignoreMipmapLimit);
                }

                if (changed)
                {
                    // Only forced mode turns mipmaps on; normal mode never enables them on a
                    // texture that has them off.
                    if (forceForAll)
                    {
                        textureImporter.mipmapEnabled = true;
                    }
                 
                    textureImporter.streamingMipmaps = true;
                    textureImporter.streamingMipmapsPriority = 0;
                    textureImporter.ignoreMipmapLimit = false;

                    EditorUtility.SetDirty(textureImporter);
                    filesToReserialize.Add(textureImporter.assetPath);
                    // Each changed importer is reimported at once; the collected paths are then
                    // reserialized together with their metadata.
                    textureImporter.SaveAndReimport();
                }
            }
            
            AssetDatabase.ForceReserializeAssets(filesToReserialize, ForceReserializeAssetsOptions.ReserializeAssetsAndMetadata);
            AssetDatabase.Refresh();
        }

        /// <summary>
        /// Validation of light sources
        /// </summary>
        protected void ValidateLightsOnObject()
        {
            // Only directional lights are reported; other light types pass.
            var lights = BundleConfig.GetComponentsInChildren<Light>(true);
            if (lights.Length == 0)
            {
                return;
            }
            
            foreach (Light light in lights)
            {
                if (light.type != LightType.Directional)
                {
                    continue;
                }

                string lightName = light.gameObject.name;
                IssuesCollector.AddIssue(new IssueInfo("Realtime light source",
                    $"The object '{lightName}' has a real-time light source. We will think about optimizing the lighting in the feature. " +
                    $"For the moment we suggest converting the source to Simple with 'Bake Type = Mixed'.",
                    IssueType.Error, light.gameObject, () =>
                    {
                        // The fix needs an asset path, so nothing happens for a light that is not
                        // part of a prefab asset.
                        string path = AssetDatabase.GetAssetPath(light.gameObject);
                        if (string.IsNullOrEmpty(path))
                        {
                            return;
                        }

                        GameObject contents = PrefabUtility.LoadPrefabContents(path);
                        Light localLight = contents.GetComponentInChildren<Light>();
                        PrefabUtility.UnloadPrefabContents(contents);
                    }));
            }
        }

        /// <summary>
        /// Get the validation record for the rules
        /// </summary>
        /// <param name="rules"></param>
        /// <returns></returns>
        public virtual ValidationRecordDTO GetValidationRecord(RulesItemByRuleType rules)
        {
            // The base implementation returns an empty record.
            return new ValidationRecordDTO();
        }

        /// <summary>
        /// Check that mipmaps are enabled for all textures
        /// </summary>
        /// <param name="textures"></param>
        protected void ValidateTexturesMipMapEnabled(Texture[] textures)
        {
            bool hasTexturesWithoutMipMap = false;

            for (int tex = 0; tex < textures.Length; tex++)
            {
                // A texture whose importer is not a TextureImporter, for example one with no asset
                // path, also counts as missing mipmaps.
                TextureImporter textureImporter = AssetImporter.GetAtPath(AssetDatabase.GetAssetPath(textures[tex])) as TextureImporter;
                if (textureImporter == null || !textureImporter.mipmapEnabled)
                {
                    hasTexturesWithoutMipMap = true;
                    break;
                }
            }

            if (!hasTexturesWithoutMipMap)
            {
                return;
            }

            // One warning covers the whole set; its fix runs CheckTexturesForMipMap in forced mode
            // on the same array, which enables mipmaps and streaming.
            IssuesCollector.AddIssue(new IssueInfo("Texture mipmaps are disabled",
                "Some textures have mipmaps disabled. Use the fix to enable mipmaps.",
                IssueType.Warning, () => CheckTexturesForMipMap(textures, true)));
        }
    }
}
