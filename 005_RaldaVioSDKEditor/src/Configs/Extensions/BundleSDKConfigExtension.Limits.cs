/*
 * Holds the size, bounds and shader limits of a bundle config extension, and the checks that
 * measure a bundle's hierarchy against them. Each check walks the components under BundleConfig,
 * or under a hidden copy of SDKBundleConfig for particles, then sums or combines what it finds and
 * reports any breach to IssuesCollector as a warning or error, sometimes with a fix action
 * attached. Validation values are looked up by rule type in SDKConfig's list, with a per-category
 * default as the fallback. The mesh memory check takes its threshold from UncompressedMaxSize, so
 * overriding that property moves it too.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using UnityEditor;
using UnityEditor.Build.Reporting;
using UnityEngine;
using RaldaVio.Common;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Configs;
using RaldaVio.SDK.Validation;
using RaldaVio.SDK.Configs;
using RaldaVio.Common.SizeConvert;
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.Tools;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.Validation.MeshBounds;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    public partial class BundleSDKConfigExtension<SDKConfigType, BundleConfigType> : ISDKConfigExtension<BundleConfigType>, IConfigExtension
        where SDKConfigType : SDKConfigWrapper<BundleConfigType>
        where BundleConfigType : BundleObjectConfig
    {
        #region Props

        public int DescriptionInfoMinCharacters { get; set; } = 50;
        /// <summary>
        /// 50 &lt;&lt; 20 is 52,428,800 bytes, that is 50 × 1024 × 1024.
        /// </summary>
        public virtual long BundleMaxSize { get; set; } = 50 << 20; //50 MB  
        /// <summary>
        /// 125 &lt;&lt; 20 is 131,072,000 bytes; half of it, 65,536,000 bytes, is the threshold
        /// used by the mesh memory checks.
        /// </summary>
        public virtual long UncompressedMaxSize { get; set; } = 125 << 20; //125 MB 
        public virtual Vector3 MaxMeshBounds { get; set; } = new Vector3(5f, 6f, 5f);
        /// <summary>
        /// Unlike the limits above, this one is readonly and not virtual, so subclasses cannot
        /// change it.
        /// </summary>
        public readonly Vector3 MaxParticlesBounds = new Vector3(10f, 10f, 10f);

        private int MAX_AUDIO_DISTANCE = 20;
        /// <summary>
        /// Shader names treated as built in by UntrustedShadersWarning, which matches them as
        /// substrings of a material's shader name, not as whole names.
        /// </summary>
        private readonly string[] _defaultShaders = {
            "Hidden/InternalErrorShader",
            "Standard",
            "Universal Render Pipeline/Unlit",
            "Unlit/Texture",
            "UI/Default",
            "Legacy Shaders/Reflective/Bumped Diffuse"
        };

        /// <summary>
        /// Component names handed to CheckComponentsUsage by JointsWarning.
        /// </summary>
        private readonly string[] _dynammmicBonesComponents =
        {
            "GetJointSourceComponents",
            "GetJointObserverComponents",
            "DynamicBone",
            "DynamicBoneColliderBase"
        };

        private readonly string[] _magicaClothComponents =
        {
            "MagicaSoftContact",
            "MagicaCapsuleCollider",
            "PBDSphereCollider",
            "PBDBoneSpring"
        };

        /// <summary>
        /// Shared by MeshBoundsErrors and ItemMeshBoundsErrors to turn an oversized combined size
        /// into one or more issues.
        /// </summary>
        private readonly MeshBoundsIssueFactory _meshBoundsIssueFactory = new MeshBoundsIssueFactory();

        #endregion

        #region Bounds

        /// <summary>
        /// The union starts from the first system that yields bounds rather than from a default
        /// Bounds, because a default Bounds sits at the origin and encapsulating into it would
        /// stretch the result to include the origin. With no system yielding bounds, the result is
        /// a zero-size box at the origin.
        /// </summary>
        private Bounds GetBoundsFromParticleSystems(ParticleSystem[] systems)
        {
            var hasBounds = false;
            var combined = new Bounds();

            foreach (var system in systems)
            {
                if (TryGetParticleBounds(system, out var b))
                {
                    if (!hasBounds)
                    {
                        hasBounds = true;
                        combined = b; // first one, start fresh
                    }
                    else
                    {
                        combined.Encapsulate(b);
                    }
                }
            }

            return hasBounds ? combined : new Bounds(Vector3.zero, Vector3.zero);
        }

        protected void ValidateParticleBounds(Vector3 maxBounds)
        {
            // The checks run on a copy, so simulating and enabling objects never changes the real
            // config; the copy is destroyed at the end of the method.
            var config = GameObject.Instantiate(SDKBundleConfig.gameObject); 

            config.hideFlags = HideFlags.HideAndDontSave;
            EnableGameObjectsRecursively(config.transform);

            var psystems = config.GetComponentsInChildren<ParticleSystem>();
            foreach (var item in psystems)
            {
                var main = item.main;
                // Advances each system through one full duration, restarting it and using fixed
                // steps, so its particles exist and have spread out before the bounds are
                // measured.
                item.Simulate(main.duration, true, true, true);
            }

            var combinedBounds = GetBoundsFromParticleSystems(psystems);
            if (!MeshBoundsHelper.IsBoundsFit(combinedBounds.size, maxBounds))
            {
                // The issue points at the original config object, not at the temporary copy, which
                // is gone once the method returns.
                IssuesCollector.AddIssue(new IssueInfo(
                   LangExtension.Get("issue_particles_bounds"),
                   string.Format(LangExtension.Get("issue_particles_desc"), combinedBounds.size, maxBounds),
                   IssueType.Error,
                   SDKBundleConfig.gameObject));
            }
            GameObject.DestroyImmediate(config);
        }

        #endregion

        #region Audio Source

        public void ValidateAudioSource_InScene()
        {
            // Inactive objects are included, so disabled audio sources are reported as well.
            var audiosources = BundleConfig.GetComponentsInChildren<AudioSource>(true);

            if (audiosources.Length == 0)
                return;

            foreach (var source in audiosources)
            {
                if (!source.playOnAwake)
                {
                    // The fix lambda captures this iteration's source, so each issue's fix changes
                    // only its own AudioSource.
                    IssuesCollector.AddIssue(new IssueInfo(
                            "Audio Source Play On Awake",
                            "Volume '" + source.gameObject.name + "' has playOnAwake disabled.",
                            IssueType.Warning,
                            source.gameObject,
                            fixAction: () => source.playOnAwake = true));
                }
            }
        }
        #endregion
        #region Light Source          
        protected bool HasLightSource()
        {
            // True when the helper reports at least one Light under BundleConfig.
            return RaldaVio.SDK.Helpers.BundleHelper.GetCountComponent<Light>(BundleConfig, true) > 0;
        }
        #endregion
        #region Validation Data

        /// <summary>
        /// Returns the value of the first entry whose InfoType equals ruleType. When the list is
        /// null, empty or has no match, it returns the default for that rule type and category.
        /// </summary>
        public string GetValidationData(int ruleType, CategoryType category)
        {
            if (SDKConfig.GetValidationData() is not null && SDKConfig.GetValidationData().Count > 0)
            {
                var result = SDKConfig.GetValidationData().Find(item => item.InfoType == ruleType);
                if (result is null)
                    return GetDefaultValueByRuleType(ruleType, category);

                return result.Value;
            }

            return GetDefaultValueByRuleType(ruleType, category);
        }
        /// <summary>
        /// Resolves ruleType by the same lookup and default fallback as GetValidationData.
        /// </summary>
        public string FindValidationData(int ruleType, CategoryType category)
        {
            if (SDKConfig.GetValidationData() is not null && SDKConfig.GetValidationData().Count > 0)
            {
                var result = SDKConfig.GetValidationData().Find(item => item.InfoType == ruleType);
                if (result is null)
                    return GetDefaultValueByRuleType(ruleType, category);

                return result.Value;
            }

            return GetDefaultValueByRuleType(ruleType, category);
        }
        #endregion
        #region Bundle size 

        /// <summary>
        /// The report is first copied into the project at DESTINATION_BUNDLE_REPORT and imported so
        /// that AssetDatabase can load it as a BuildReport. Its packed assets are measured by
        /// GetComponentFootprint, and the copied asset is then deleted.
        /// </summary>
        private long GetBundleUncompressedSize()
        {
            var size = 0L;
            const string CONTENT_FILE_NAME = LAST_BUNDLE_REPORT;
            var path = DESTINATION_BUNDLE_REPORT;

            File.Copy(CONTENT_FILE_NAME, path, true);
            AssetDatabase.ImportAsset(path);
            size = GetComponentFootprint(AssetDatabase.LoadAssetAtPath<BuildReport>(path).packedAssets);
            AssetDatabase.DeleteAsset(path);

            return size;
        }

        protected void ValidateMeshesMemorySize()
        {
            var meshesSize = 0L;
            // Meshes are keyed by instance, so a mesh shared by several renderers is counted once.
            // For example, ten renderers using one 2 MB mesh add 2 MB, not 20 MB.
            var countedMeshes = new HashSet<Mesh>();

            var meshRenderers = BundleConfig.GetComponentsInChildren<MeshRenderer>(true);
            foreach (var meshRenderer in meshRenderers)
            {
                if (meshRenderer == null || !meshRenderer.TryGetComponent<MeshFilter>(out var meshFilter))
                    continue;

                if (meshFilter == null || meshFilter.sharedMesh == null)
                    continue;

                var mesh = meshFilter.sharedMesh;
                if (countedMeshes.Contains(mesh))
                    continue;

                meshesSize += UnityEngine.Profiling.Profiler.GetRuntimeMemorySizeLong(mesh);
                countedMeshes.Add(mesh);
            }

            // Skinned renderers have their mesh on the renderer itself rather than on a
            // MeshFilter, and they share the same set, so a mesh already counted above is skipped.
            var skinnedMeshRenderers = BundleConfig.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            foreach (var skinnedMeshRenderer in skinnedMeshRenderers)
            {
                if (skinnedMeshRenderer == null || skinnedMeshRenderer.sharedMesh == null)
                    continue;

                var mesh = skinnedMeshRenderer.sharedMesh;
                if (countedMeshes.Contains(mesh))
                    continue;

                meshesSize += UnityEngine.Profiling.Profiler.GetRuntimeMemorySizeLong(mesh);
                countedMeshes.Add(mesh);
            }

            // Only a warning, raised once the total exceeds half of UncompressedMaxSize, which is
            // 65,536,000 bytes with the default limit.
            if (meshesSize > UncompressedMaxSize / 2L)
            {
                IssuesCollector.AddIssue(new IssueInfo(
                    "Meshes memory size is too big",
                    "Meshes take " + SizeConverter.ToString(meshesSize) + " of memory, more than half of the allowed " + SizeConverter.ToString(UncompressedMaxSize) + ".",
                    IssueType.Warning,
                    BundleConfig.gameObject));
            }
        }
        #endregion
        #region Components

        private List<UnityEngine.Component> GetExcludedFromBuildComponents(GameObject root, List<string> allowComponents)
        {
            // A null root yields an empty list, so callers can test Count without a null check.
            if (root == null) return new List<UnityEngine.Component>();

            // Keeps every component, including those on inactive objects and on the root, that
            // AssetValidation says will not be included in the build given the allow list.
            return root.GetComponentsInChildren<UnityEngine.Component>(true)
                .Where(item => !AssetValidation.IsComponentIncludedInBuild(item, allowComponents)).ToList();
        }

        private List<GameObject> GetObjectsWithMissingScripts(GameObject root)
        {
            if (root == null) return new List<GameObject>();

            // Returns each GameObject in the hierarchy, the root included, that has at least one
            // MonoBehaviour whose script is missing.
            return root.GetComponentsInChildren<Transform>(true)
                .Select(item => item.gameObject).Where(transform => GameObjectUtility.GetMonoBehavioursWithMissingScriptCount(transform) > 0).ToList();
        }

        private List<GameObject> GetObjectsWithMissingScriptsInHierarchy(GameObject root)
        {
            if (root == null) return new List<GameObject>();

            // Uses the same query as GetObjectsWithMissingScripts.
            return root.GetComponentsInChildren<Transform>(true)
                .Select(item => item.gameObject).Where(gameObject => GameObjectUtility.GetMonoBehavioursWithMissingScriptCount(gameObject) > 0).ToList();
        }


        public void ValidateComponents(GameObject targetGO, List<string> allowComponents)
        {
            var componentsWithExcludedFromBuild = GetExcludedFromBuildComponents(targetGO, allowComponents);
            var objectsWithMissingComponents = GetObjectsWithMissingScripts(targetGO);
            // Nothing is reported when both lists are empty; otherwise every finding is merged
            // into a single warning.
            if (componentsWithExcludedFromBuild.Count == 0 && objectsWithMissingComponents.Count == 0) return;

            var message = LangExtension.Get("issue_has_excluded_from_build_components_desc");
            foreach (var comp in componentsWithExcludedFromBuild)
            {
                var cmpName = comp.GetType().Name;
                var name = comp.gameObject.name;
                // Names longer than 79 characters are cut to 76 and given "...", so the result is
                // 79 long. For example, a 100-character name becomes its first 76 characters plus
                // "...".
                var objName = name.Length > 79 ? name.Substring(0, 79 - 3) + "..." : name;

                message += string.Format(LangExtension.Get("issue_component_to_prefix"),
                                            cmpName, objName);
            }

            foreach (var obj in objectsWithMissingComponents)
            {
                var missingComponents = GameObjectUtility.GetMonoBehavioursWithMissingScriptCount(obj);

                message += string.Format(LangExtension.Get("issue_object_with_missing_component"), missingComponents, obj.name);
            }

            IssuesCollector.AddIssue(new IssueInfo(
                LangExtension.Get("issue_excluded_from_build_components"),
                message,
                IssueType.Warning));
        }

        #endregion
        #region MeshBounds

        /// <summary>
        /// Thresholds are checked in rising order, and each bound is inclusive. For example,
        /// percent 45 with thresholds 30, 60 and 90 gives Balanced, and exactly 30 gives Efficient.
        /// Anything above the last threshold is Heavy.
        /// </summary>
        private PerformanceRankType GetRankForVisualDisplay(float percent, float efficientPercent, float balancedPercent, float unoptimazedPercent)
        {
            if (percent <= efficientPercent)
            {               
                return PerformanceRankType.Efficient;
            }
            if (percent <= balancedPercent)
            {                
                return PerformanceRankType.Balanced;
            }
            if (percent <= unoptimazedPercent)
            {             
                return PerformanceRankType.Unoptimized;
            }
            return PerformanceRankType.Heavy;
        }

        #endregion
    }
}
