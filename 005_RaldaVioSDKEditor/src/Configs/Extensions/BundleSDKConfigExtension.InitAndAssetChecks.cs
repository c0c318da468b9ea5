/*
 * Editor-side checks and adjustments for one bundle config. Init stores the config wrapper, the
 * typed wrapper and the bundle config, and the other methods read these fields. The checks walk
 * the config's GameObject hierarchy for renderers, materials, audio sources, animators, particle
 * systems and combined mesh bounds, and report problems as issues through IssuesCollector, often
 * with a fix callback attached. Some methods change importer settings or components directly
 * instead of reporting. Particle bounds are measured on a temporary simulated clone that is
 * destroyed afterwards.
 */
using RaldaVio.Bundles;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Validation;
using RaldaVio.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.Validation.MeshBounds;
using RaldaVio.SDK.Helpers;
using UnityEditor;
using UnityEditor.Build.Reporting;
using UnityEngine;
using Material = UnityEngine.Material;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    /// <summary>
    /// Base class to extend SDK config that contains importer settings for bundles
    /// </summary>
    /// <typeparam name="BundleConfigType"> Should be a descendant of BundleObjectConfig </typeparam>
    public partial class BundleSDKConfigExtension<SDKConfigType, BundleConfigType> : ISDKConfigExtension<BundleConfigType> where SDKConfigType : SDKConfigWrapper<BundleConfigType> where BundleConfigType : BundleObjectConfig
    {
        #region Internal methods

        /// <summary>
        /// Get the label for a validation rule value depending on its value type
        /// </summary>
        private string GetRuleValueLabel(int ruleType, CategoryType category)
        {
            Type valueType = typeof(int);
            switch (category)
            {
                case CategoryType.Avatars:
                    valueType = ValidationRulesTypeHelper.GetRuleValueType((AvatarValidationRulesType)ruleType);
                    break;
                case CategoryType.Wearables:
                    valueType = ValidationRulesTypeHelper.GetRuleValueType((WearableValidationRulesType)ruleType);
                    break;
                case CategoryType.BuildingItems:
                    valueType = ValidationRulesTypeHelper.GetRuleValueType((BuildingItemValidationRulesType)ruleType);
                    break;
                case CategoryType.Worlds:
                    valueType = ValidationRulesTypeHelper.GetRuleValueType((WorldValidationRulesType)ruleType);
                    break;
            }

            return valueType == typeof(bool) ? "" : "";
        }

        /// <summary>
        /// Get the performance rank for the given percent of the limits
        /// </summary>
        private PerformanceRankType GetPerformanceRank(float percent, float efficientPercent, float balancedPercent, float unoptimazedPercent)
        {
            // Thresholds are tested in ascending order, so they only rank as intended when
            // efficient ≤ balanced ≤ unoptimized. Ties go to the better rank because each
            // comparison uses <=. With 50/75/100, a percent of 60 gives Balanced, 100 gives
            // Unoptimized and 120 gives Heavy.
            if (percent <= efficientPercent)
                return PerformanceRankType.Efficient;
            if (percent <= balancedPercent)
                return PerformanceRankType.Balanced;
            if (percent <= unoptimazedPercent)
                return PerformanceRankType.Unoptimized;
            return PerformanceRankType.Heavy;
        }

        /// <summary>
        /// Get the description for a validation rule value depending on its value type
        /// </summary>
        private string GetRuleValueDescription(int ruleType, CategoryType category)
        {
            Type valueType = typeof(int);
            switch (category)
            {
                case CategoryType.Avatars:
                    valueType = ValidationRulesTypeHelper.GetRuleValueType((AvatarValidationRulesType)ruleType);
                    break;
                case CategoryType.Wearables:
                    valueType = ValidationRulesTypeHelper.GetRuleValueType((WearableValidationRulesType)ruleType);
                    break;
                case CategoryType.BuildingItems:
                    valueType = ValidationRulesTypeHelper.GetRuleValueType((BuildingItemValidationRulesType)ruleType);
                    break;
                case CategoryType.Worlds:
                    valueType = ValidationRulesTypeHelper.GetRuleValueType((WorldValidationRulesType)ruleType);
                    break;
            }

            return valueType == typeof(bool) ? "" : "";
        }

        /// <summary>
        /// Check if an Item consists MagicaCloth component
        /// </summary>
        /// <returns></returns>
        protected bool HasMagicaCloth()
        {
            return CheckComponentsUsage(_magicaClothComponents);
        }

        public void CleanExcludedFromBuildComponents(GameObject targetGO, List<string> allowComponents)
        {
            // A null target returns at once. Passes repeat because destroying one component can
            // free another that was kept only because something required it. The loop stops after
            // a pass that removes nothing, or after CLEAN_COMPONENTS_ITERATIONS passes. For
            // example, if excluded A requires excluded B, and B comes later in the list, the
            // reverse loop skips B while A exists, destroys A, and removes B in the next pass.
            if (targetGO == null)
                return;

            bool isAnyComponentRemoved;
            int cleanComponentsCounter = 0;
            do 
            {
                isAnyComponentRemoved = false;
                cleanComponentsCounter++;
                var componentsToRemove = GetExcludedFromBuildComponents(targetGO, allowComponents);
                for (int i = componentsToRemove.Count - 1; i >= 0; i--) 
                {
                    var component = componentsToRemove[i];
                    if (component != null && !IsRequiredByOthers(component))
                    {
                        UnityEngine.Object.DestroyImmediate(component);
                        // After DestroyImmediate, Unity's overloaded equality reports the
                        // destroyed object as null. This line therefore confirms the removal took
                        // effect before another pass is requested.
                        if (component == null)
                            isAnyComponentRemoved = true;
                    }
                }
            }
            while(isAnyComponentRemoved && cleanComponentsCounter < CLEAN_COMPONENTS_ITERATIONS);

            // Missing-script MonoBehaviours are then stripped from each object found, and every
            // object is marked dirty. Persistent objects that are prefab instance roots are
            // gathered without duplicates and saved as prefab assets afterwards.
            var gameObjectsWithMissingScripts = this.GetObjectsWithMissingScripts(targetGO);
            var modifiedPrefabs = new List<GameObject>();
            foreach (var go in gameObjectsWithMissingScripts) 
            {
                if (go == null)
                    continue;
                GameObjectUtility.RemoveMonoBehavioursWithMissingScript(go);
                EditorUtility.SetDirty(go);

                if (EditorUtility.IsPersistent(go) && PrefabUtility.IsAnyPrefabInstanceRoot(go) && !modifiedPrefabs.Contains(go))
                {
                    modifiedPrefabs.Add(go);
                }
            }
            foreach (var prefab in modifiedPrefabs) 
            {
                PrefabUtility.SavePrefabAsset(prefab);
            }
        }

        /// <summary>
        /// Check mesh bounds and adds issues for avatar, wearable and building item
        /// </summary>
        /// <param name="maxBounds"></param>
        /// <param name="boundsIsDisplay"></param>
        protected void CheckMeshBounds(Vector3 maxBounds, ref bool boundsIsDisplay)
        {
            // The combined mesh bounds size is compared with maxBounds through IsBoundsFit. On a
            // miss, the caller's flag is set and every issue the factory creates is added. The
            // item is named by its category name, or "Item" when that name is null or empty. The
            // flag is only set to true here and never reset, so clearing it is the caller's job.
            var meshBoundsInfo = MeshBoundsHelper.GetCombinedMeshBounds(BundleConfig.gameObject);
            if (!MeshBoundsHelper.IsBoundsFit(meshBoundsInfo.size, maxBounds))
            {
                boundsIsDisplay = true;
                string name = CategoryTypeHelper.GetItemName(BundleConfig.Category);
                string itemName = "Item";

                var issues = _meshBoundsIssueFactory.CreateIssues(
                    BundleConfig.gameObject,
                    string.IsNullOrEmpty(name) ? itemName : name,
                    meshBoundsInfo.size,
                    maxBounds
                );

                foreach (var issue in issues)
                {
                    IssuesCollector.AddIssue(issue);
                }
            }
        }
        
        /// <summary>
        /// Initialize the SDK extension with the config
        /// </summary>
        /// <param name="sdkConfig"></param>
        public virtual void Init(SDKConfigWrapper<BundleConfigType> sdkConfig)
        {
            // SDKBundleConfig comes from an as-cast, so it is null when the wrapper is not an
            // SDKConfigType. SDKConfig always keeps the wrapper. CheckParticlesBounds reads
            // SDKBundleConfig. Every Init call also overwrites BundleConfig.Framework with the
            // current framework version.
            BundleConfig = sdkConfig.Config;
            SDKBundleConfig = sdkConfig as SDKConfigType;
            SDKConfig = sdkConfig;
            // Sync framework version
            BundleConfig.Framework = DataController.CurrentVersionOfSDKFramework;
        }
        
        /// <summary>
        /// Check if any object has material with a non-default shader
        /// </summary>
        protected bool HasNonDefaultShaders()
        {
            // Null material slots are skipped. A shader counts as default when its name contains
            // any _defaultShaders entry, and the first non-default one returns true. An exception
            // during the scan gives false.
            var renderers = BundleConfig.GetComponentsInChildren<Renderer>(true);
            try
            {
                foreach (var renderer in renderers)
                {
                    var sharedMaterials = renderer.sharedMaterials;
                    foreach (var material in sharedMaterials)
                    {
                        if (material == null)
                            continue;

                        bool isDefaultShader = _defaultShaders.Any(material.shader.name.Contains);

                        if (!isDefaultShader)
                            return true;
                    }
                }
            }
            catch (Exception e)
            {
                //This particular renderer doesn't have materials
            }

            return false;
        }

        /// <summary>
        /// Check if there are 3d model importers and if it's asset is readable
        /// </summary>
        protected virtual void CheckImportSettingsInternal()
        {
            // Absolute model paths are made project-relative by removing the text of dataPath
            // without "Assets". For example, dataPath "/proj/Assets" turns
            // "/proj/Assets/Models/a.fbx" into "Assets/Models/a.fbx". An unreadable model is
            // switched to readable and reimported, and an exception on one file is logged without
            // stopping the loop.
            var modelFiles = RaldaVio.SDK.Editor.Helpers.BundleHelper.GetModelFiles(BundleConfig);
            
            if (modelFiles == null || modelFiles.Count <= 0)
                return;

            foreach (var f in modelFiles)
            {
                var assetPath = f.FullName.Replace(Application.dataPath.Replace("Assets", ""), "");
                
                //Only check importer settings for Readable
                try
                {
                    var modelImporter = AssetImporter.GetAtPath(assetPath) as ModelImporter;
                    if (modelImporter != null && modelImporter.isReadable == false)
                    {
                        modelImporter.isReadable = true;
                        modelImporter.SaveAndReimport();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            var renderers = BundleConfig.GetComponentsInChildren<Renderer>(true);
            // Once the models are handled, textures used by all renderers, inactive ones included,
            // are passed to SetMipMapSettingsForTextures with false.
            var textures = GetTexturesFromRenderers(renderers);
            SetMipMapSettingsForTextures(textures.ToArray(), false);
        }
        
        /// <summary>
        /// Check the Play on Awake setting of audio sources
        /// </summary>
        public void CheckPlayOnAwakeAudioSources()
        {
            // Each playOnAwake source adds its own warning. The foreach variable is captured fresh
            // on each iteration, so each fix lambda clears playOnAwake on its own source only.
            var audioSources = BundleConfig.GetComponentsInChildren<AudioSource>(true);

            if (audioSources.Length == 0)
                return;

            foreach (var audioSource in audioSources)
            {
                if (audioSource.playOnAwake)
                {
                    IssuesCollector.AddIssue(new IssueInfo("AudioSource issue",
                        "The Audio source - " + audioSource.gameObject.name +
                        " has Play on Awake on the scene. You can set Seamless Looped to false but play it manually with AudioSource.Play() instead.",
                        IssueType.Warning, audioSource.gameObject, () => { audioSource.playOnAwake = false; }));
                }
            }
        }

        /// <summary>
        /// Check the Play on Awake setting of seamless looped audio sources
        /// </summary>
        public void CheckSeamlessLoopedAudioSources()
        {
            var audioSources = BundleConfig.GetComponentsInChildren<AudioSource>(true);

            if (audioSources.Length == 0)
                return;

            foreach (var audioSource in audioSources)
            {
                // Only sources that both play on awake and loop are reported. The fix clears
                // playOnAwake and leaves loop on.
                if (audioSource.playOnAwake && audioSource.loop)
                {
                    IssuesCollector.AddIssue(new IssueInfo("AudioSource issue",
                        "The Audio source - " + audioSource.gameObject.name +
                        " has Play on Awake on the scene. You can set Seamless Looped to false but play it manually with AudioSource.Play() instead.",
                        IssueType.Warning, audioSource.gameObject, () => { audioSource.playOnAwake = false; }));
                }
            }
        }

        private long GetLastBuildSize()
        {
            // The report at LAST_BUNDLE_REPORT is copied into DESTINATION_BUNDLE_REPORT, replacing
            // any earlier copy, so AssetDatabase can import it and load it as a BuildReport. The
            // overhead of every packed asset is summed as long, and the imported copy is then
            // deleted.
            File.Copy(LAST_BUNDLE_REPORT, DESTINATION_BUNDLE_REPORT, true);
            AssetDatabase.ImportAsset(DESTINATION_BUNDLE_REPORT);
            var report = AssetDatabase.LoadAssetAtPath<BuildReport>(DESTINATION_BUNDLE_REPORT);
            var size = report.packedAssets.Sum(p => (long)p.overhead);
            AssetDatabase.DeleteAsset(DESTINATION_BUNDLE_REPORT);
            return size;
        }
        /// <summary>
        /// Check the Loop setting of audio sources
        /// </summary>
        public void CheckLoopedAudioSources()
        {
            var audioSources = BundleConfig.GetComponentsInChildren<AudioSource>(true);

            if (audioSources.Length == 0)
                return;

            foreach (var audioSource in audioSources)
            {
                // Every looping source gets a warning whose fix sets loop to false on that source
                // only.
                if (audioSource.loop)
                {
                    IssuesCollector.AddIssue(new IssueInfo("AudioSource issue",
                        "The Audio source - " + audioSource.gameObject.name +
                        " is Looping. You can set Looped to false but play it manually with AudioSource.Play() instead.",
                        IssueType.Warning, audioSource.gameObject, () => { audioSource.loop = false; }));
                }
            }
        }

        /// <summary>
        /// Draw the combined mesh bounds together with the predefined max size
        /// </summary>
        /// <param name="maxSize"></param>
        public void DrawBounds(Vector3 maxSize)
        {
            if (BundleConfig == null)
                return;
            
            // Both cubes are centred on the combined mesh centre: red draws the allowed maxSize,
            // blue the actual size. Wherever blue reaches past red, that axis is over the limit.
            Bounds combinedBounds = MeshBoundsHelper.GetCombinedMeshBounds(BundleConfig.gameObject);
            Handles.color = Color.red;
            Handles.DrawWireCube(combinedBounds.center, maxSize);
                
            Handles.color = Color.blue;
            Handles.DrawWireCube(combinedBounds.center, combinedBounds.size);
        }

        /// <summary>
        /// Check if bundle contains an animator with animations
        /// </summary>
        protected bool HasAnimations()
        {
            // Animators on inactive children are included. The method returns true at the first
            // controller holding at least one clip.
            var animators = BundleConfig.GetComponentsInChildren<Animator>(true);
            
            for (int i = 0; i < animators.Length; i++)
            {
                RuntimeAnimatorController controller = animators[i].runtimeAnimatorController;
                if (controller != null && controller.animationClips.Length > 0)
                    return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// Detect textures without mipmap and add issue
        /// </summary>
        /// <param name="textures">texture array to be checked</param>
        protected void CheckTexturesMipMaps(Texture[] textures)
        {
            // The scan stops at the first texture that either has mipmaps off or has no
            // TextureImporter, so textures that are not importer assets also count as disabled.
            // One warning covers the whole set, with EnableMipMapsForAllTextures as its fix. An
            // empty array, or one where every texture has mipmaps on, adds nothing.
            bool textureIsNotEnabled = false;
            foreach (var texture in textures)
            {
                var assetPath = AssetDatabase.GetAssetPath(texture);
                var textureImporter = AssetImporter.GetAtPath(assetPath) as TextureImporter;
                if (textureImporter != null && textureImporter.mipmapEnabled)
                    continue;

                textureIsNotEnabled = true;
                break;
            }

            if (!textureIsNotEnabled)
                return;

            IssuesCollector.AddIssue(new IssueInfo("Texture issue", "Some textures have Mipmaps disabled. We recommend to enable it in the texture import settings to improve performance.", IssueType.Warning, EnableMipMapsForAllTextures));
        }

        /// <summary>
        /// Check if any parent has particles size bigger than the predefined size
        /// </summary>
        protected void CheckParticlesBounds(Vector3 maxBounds)
        {
            // The clone is created with DontSave and HideInInspector. The finally block destroys
            // it even when simulation or bounds measurement throws.
            var simGameomject = UnityEngine.Object.Instantiate(SDKBundleConfig.gameObject);
            simGameomject.hideFlags = HideFlags.DontSave | HideFlags.HideInInspector;

            try
            {
                // Every object in the clone is enabled first, because the GetComponentsInChildren
                // call below omits inactive objects.
                EnableGameObjectsRecursively(simGameomject.transform);

                var particleSystems = simGameomject.GetComponentsInChildren<ParticleSystem>();

                foreach (var ps in particleSystems)
                {
                    var mainModule = ps.main;
                    // Each system restarts and advances by its main duration in fixed steps, so
                    // the particles alive after one cycle are measured. withChildren also
                    // simulates child systems, which appear in the array again and get restarted
                    // in their own turn.
                    ps.Simulate(mainModule.duration, withChildren: true, restart: true, fixedTimeStep: true);
                }

                // The combined bounds of all systems are tested as a single box against maxBounds.
                // The format string places the current size at {0} and the maximum at {1}.
                var combinedParticleBounds = ComputeCombinedParticleBounds(particleSystems);
                if (!MeshBoundsHelper.IsBoundsFit(combinedParticleBounds.size, maxBounds))
                {
                    IssuesCollector.AddIssue(new IssueInfo("Particle System issue",
                        String.Format(
                            "The Particle System your world is using currently is too large in the scene. Please reduce your particle size to fit the design guidelines of world items (Max size: {1}). Current total system size: {0}., which may lead to performance issues",
                            combinedParticleBounds.size, maxBounds),
                        IssueType.Error, SDKBundleConfig.gameObject));
                }
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(simGameomject);

            }
        }

        private bool TryGetParticleBounds(ParticleSystem ps, out Bounds bounds)
        {
            // An empty system returns false with zero-sized bounds at the origin. Otherwise each
            // particle adds a cube whose edge is its current size. Positions are moved into world
            // space only for local-space systems, and the first particle seeds the bounds so the
            // origin is not included.
            int particleCount = ps.particleCount;
            bounds = new Bounds(Vector3.zero, Vector3.zero);

            if (particleCount == 0)
                return false;

            ParticleSystem.Particle[] particles = new ParticleSystem.Particle[particleCount];
            ps.GetParticles(particles);

            bool includeSystemTransform = ps.main.simulationSpace == ParticleSystemSimulationSpace.Local;

            bool boundsInitialized = false;

            foreach (var particle in particles)
            {
                Vector3 worldPos = includeSystemTransform ? ps.transform.TransformPoint(particle.position) : particle.position;
                float size = particle.GetCurrentSize(ps);
                Vector3 halfExtents = Vector3.one * size * 0.5f;

                Bounds particleBounds = new Bounds(worldPos, halfExtents * 2f);

                if (!boundsInitialized)
                {
                    bounds = particleBounds;
                    boundsInitialized = true;
                }
                else
                {
                    bounds.Encapsulate(particleBounds.min);
                    bounds.Encapsulate(particleBounds.max);
                }
            }

            return true;
        }
        #endregion
    }
}
