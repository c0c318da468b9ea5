/*
 * Validation checks over BundleConfig's hierarchy for mesh colliders, mesh memory, audio sources,
 * config presence and components that won't ship, each filed through IssuesCollector, some with a
 * fix action. The two excluded-component reports merge GetExcludedFromBuildComponents and
 * GetObjectsWithMissingScripts into one warning with a line per finding. ValidateAudioSource
 * changes source and importer settings in place. Helpers merge particle bounds, read texture slots
 * from materials, filter components by type name and total texture memory. UpdateValidationRule
 * inserts or updates a value in SDKConfig's validation data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Configs;
using RaldaVio.Common.SizeConvert;
using RaldaVio.Helpers;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Validation;
using UnityEditor;
using UnityEngine;
using UnityEngine.Profiling;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    public partial class BundleSDKConfigExtension<SDKConfigType, BundleConfigType> : ISDKConfigExtension<BundleConfigType>
        where SDKConfigType : SDKConfigWrapper<BundleConfigType> where BundleConfigType : BundleObjectConfig
    {
        /// <summary>
        /// Merges accepted particle bounds, seeding with the first so Encapsulate does not pull in
        /// the origin. With none accepted it returns a zero-size box at the origin.
        /// </summary>
        private Bounds ComputeCombinedParticleBounds(ParticleSystem[] systems)
        {
            var foundAny = false;
            var combined = new Bounds();
            for (var i = 0; i < systems.Length; i++)
            {
                var system = systems[i];
                if (!TryGetParticleBounds(system, out var bounds))
                    continue;

                if (!foundAny)
                {
                    combined = bounds;
                    foundAny = true;
                }
                else
                    combined.Encapsulate(bounds);
            }

            if (!foundAny)
                return new Bounds(Vector3.zero, Vector3.zero);

            return combined;
        }


        /// <summary>
        /// Same merge as ComputeCombinedParticleBounds: first accepted box seeds, later ones are
        /// encapsulated, and none gives a zero box at the origin.
        /// </summary>
        private Bounds CombineParticleBounds(ParticleSystem[] systems)
        {
            var foundAny = false;
            var combined = new Bounds();
            for (var i = 0; i < systems.Length; i++)
            {
                var system = systems[i];
                if (!TryGetParticleBounds(system, out var bounds))
                    continue;

                if (!foundAny)
                {
                    combined = bounds;
                    foundAny = true;
                }
                else
                    combined.Encapsulate(bounds);
            }

            if (!foundAny)
                return new Bounds(Vector3.zero, Vector3.zero);

            return combined;
        }

        // Collects components including inactive children, filtered by allowComponents
        private List<Component> GetAllowedComponents(GameObject root, List<string> allowComponents)
        {
            if (root == null)
                return new List<Component>();

            // Matches on the short type name only, so types with the same Name in different
            // namespaces all pass. The root's own components are included, and a null root gives
            // an empty list.
            return root.GetComponentsInChildren<Component>(true)
                .Where(c => allowComponents.Contains(c.GetType().Name)).ToList();
        }

        /// <summary>
        /// Takes the renderers GetRenderersIncludedInBuild returns for true and passes their
        /// textures to TexturesHelper. Virtual, so a subclass can replace the calculation.
        /// </summary>
        protected virtual int TextureMemoryCalculation()
        {
            var renderers = GetRenderersIncludedInBuild(true).ToArray();
            return TexturesHelper.CalculateTexturesMemoryUsageMB(GetTexturesFromRenderers(renderers));
        }

        /// <summary>
        /// Same merge as ComputeCombinedParticleBounds, with the same zero box at the origin when
        /// nothing is accepted.
        /// </summary>
        private Bounds GetCombinedParticleBounds(ParticleSystem[] systems)
        {
            var foundAny = false;
            var combined = new Bounds();
            for (var i = 0; i < systems.Length; i++)
            {
                var system = systems[i];
                if (!TryGetParticleBounds(system, out var bounds))
                    continue;

                if (!foundAny)
                {
                    combined = bounds;
                    foundAny = true;
                }
                else
                    combined.Encapsulate(bounds);
            }

            if (!foundAny)
                return new Bounds(Vector3.zero, Vector3.zero);

            return combined;
        }


        /// <summary>
        /// First pass records each collider's GameObject once and flags colliders with no
        /// sharedMesh. Second pass flags each GameObject holding more than one MeshCollider, once
        /// per object, not once per collider.
        /// </summary>
        protected void CheckMeshColliders()
        {
            var meshColliders = BundleConfig.GetComponentsInChildren<MeshCollider>(true);
            var allGameObjects = new List<GameObject>();

            foreach (var meshCollider in meshColliders)
            {
                if (!allGameObjects.Contains(meshCollider.gameObject))
                    allGameObjects.Add(meshCollider.gameObject);

                if (meshCollider.sharedMesh == null)
                    IssuesCollector.AddIssue(new IssueInfo(
                        "No mesh selected for collider.",
                        $"Mesh not selected for collider in {meshCollider.name} gameobject.",
                        IssueType.Error, meshCollider.gameObject
                    ));
            }

            // Check for duplicate collider
            foreach (var go in allGameObjects)
            {
                if (go.GetComponents<MeshCollider>().Length > 1)
                {
                    IssuesCollector.AddIssue(new IssueInfo(
                        "Multiple Mesh Colliders.",
                        $"Currently mesh colliders aren't supported to be presented in multiple copies on one object. Gameobject: {go.name}.",
                        IssueType.Error, go,
                        () => { UnityEngine.Object.DestroyImmediate(go.GetComponent<MeshCollider>()); }
                    ));
                }
            }

            allGameObjects.Clear();
        }

        // Available bundle configuration validation
        public void ValidateBundleObjectConfigs()
        {
            var relatedComponents = BundleConfig.GetComponentsInChildren<SDKConfig>(true)
                .ToList();
            var bundleObjectConfig = BundleConfig.GetComponentsInChildren<BundleObjectConfig>(true);

            // Any BundleObjectConfig in the hierarchy, BundleConfig's own included, ends the
            // check. Otherwise an Error is filed whose fix adds one to BundleConfig's GameObject.
            if (bundleObjectConfig.Length > 0) return;

            IssuesCollector.AddIssue(new IssueInfo(
                "BundleObjectConfig is missing",
                "***ObjectConfig script is required, please add it.",
                IssueType.Error, () => { BundleConfig.gameObject.AddComponent<BundleObjectConfig>(); }
            ));
        }



        /// <summary>
        /// Totals runtime memory for each distinct Mesh across MeshFilter and SkinnedMeshRenderer.
        /// Both loops share one set, so a mesh used by both renderer kinds, or by many renderers,
        /// counts once.
        /// </summary>
        protected void CheckMeshMemoryUsage()
        {
            long totalMemory = 0;
            var uniqueMeshes = new HashSet<Mesh>();

            // Handle regular meshes
            foreach (var meshRenderer in BundleConfig.GetComponentsInChildren<MeshRenderer>(true))
            {
                if (meshRenderer == null) continue;

                // Renderers without a MeshFilter carry no mesh to measure and are skipped.
                if (!meshRenderer.TryGetComponent<MeshFilter>(out var meshFilter)) continue;

                if (meshFilter == null) continue;

                var regularMesh = meshFilter.sharedMesh;
                if (regularMesh == null) continue;
                if (uniqueMeshes.Contains(regularMesh))
                    continue;
                totalMemory += Profiler.GetRuntimeMemorySizeLong(regularMesh);
                uniqueMeshes.Add(regularMesh);
            }

            // Handle skinned meshes
            foreach (var skinnedMeshRenderer in BundleConfig.GetComponentsInChildren<SkinnedMeshRenderer>(true))
            {
                if (skinnedMeshRenderer == null) continue;

                var skinnedMesh = skinnedMeshRenderer.sharedMesh;
                if (skinnedMesh == null) continue;
                if (uniqueMeshes.Contains(skinnedMesh))
                    continue;
                totalMemory += Profiler.GetRuntimeMemorySizeLong(skinnedMesh);
                uniqueMeshes.Add(skinnedMesh);
            }

            // Warns when the total exceeds half of UncompressedMaxSize; with a 100 MB limit, 60 MB
            // of meshes warns and 40 MB does not.
            if (totalMemory > UncompressedMaxSize / 2)
                IssuesCollector.AddIssue(new IssueInfo(
                    "Large Memory us by Meshes",
                    $"You should optimize meshes in your prefab. Meshes take {SizeConverter.ToString(totalMemory)} in memory. For stable experience we strongly recommend to keep mesh size maximum {SizeConverter.ToString(UncompressedMaxSize)}.",
                    IssueType.Warning, BundleConfig.gameObject
                ));
        }



        /// <summary>
        /// Reads every texture-typed (TexEnv) shader property from the material through ShaderUtil,
        /// skipping empty slots. A texture used in two slots is listed twice.
        /// </summary>
        protected List<Texture> GetMaterialTextures(Material material)
        {
            var textures = new List<Texture>();

            var shader = material.shader;
            for (var propertyIndex = 0; propertyIndex < ShaderUtil.GetPropertyCount(shader); propertyIndex++)
            {
                if (ShaderUtil.GetPropertyType(shader, propertyIndex) != ShaderUtil.ShaderPropertyType.TexEnv)
                    continue;

                var texture = material.GetTexture(ShaderUtil.GetPropertyName(shader, propertyIndex));
                if (texture != null)
                    textures.Add(texture);
            }

            return textures;
        }


        public void DetectExcludedFromBuildComponents(GameObject targetGO, List<string> allowComponents)
        {
            var excluded = GetExcludedFromBuildComponents(targetGO, allowComponents);
            var missingScripts = GetObjectsWithMissingScripts(targetGO);

            // Nothing excluded and no missing scripts: returns without filing an issue.
            if (excluded.Count == 0 && missingScripts.Count == 0)
                return;

            var issueMessage = "Components that won't be included at all to the build: \n";

            // Add excluded components
            foreach (var component in excluded)
            {
                var typeName = component.GetType().Name;
                var goName = component.gameObject.name;
                // Names longer than CHARACTERS_LIMIT_FOR_GAMEOBJECT_NAME are cut to that many
                // characters and followed by "...".
                var shortGoName = goName.Length > CHARACTERS_LIMIT_FOR_GAMEOBJECT_NAME
                    ? goName.Substring(0, CHARACTERS_LIMIT_FOR_GAMEOBJECT_NAME) + "..."
                    : goName;

                issueMessage += $"• {typeName} on {shortGoName}\n";
            }

            // Add missing scripts
            foreach (var go in missingScripts)
            {
                // Each GameObject line reports how many MonoBehaviours on it have missing scripts.
                int missingScriptsCount = GameObjectUtility.GetMonoBehavioursWithMissingScriptCount(go);
                issueMessage += $"• {missingScriptsCount} Missing Scripts on {go.name}\n";
            }

            // One Warning for all findings, with no target object and no fix action.
            IssuesCollector.AddIssue(new IssueInfo(
                "Excluded Components Detected",
                issueMessage,
                IssueType.Warning));
        }

        /// <summary>
        /// The base returns null for every attribute type; subclasses override to supply values.
        /// </summary>
        public virtual AttributeDTO GetAttribute(int attributeType) => null;

        /// <summary>
        /// A source with neither clip nor generator gets an Error whose fix destroys it, then is
        /// skipped. Other sources are changed in place: preload is forced on in the clip's
        /// importer, spatialBlend and minDistance are set to 1, and maxDistance is capped at
        /// MAX_AUDIO_DISTANCE, each change logged.
        /// </summary>
        protected void ValidateAudioSource()
        {
            var audioSources = BundleConfig.GetComponentsInChildren<AudioSource>(true);

            if (audioSources.Length == 0) return;

            foreach (var t in audioSources)
            {
                var audioSource = t;
                if (audioSource.clip == null && audioSource.generator == null)
                {
                    IssuesCollector.AddIssue(new IssueInfo(
                        "AudioSource clip is missing",
                        $"AudioSource missing clip in gameobject - {audioSource.gameObject.name}. Setup an audio clip or remove AudioSource component.",
                        IssueType.Error, audioSource.gameObject,
                        () => { UnityEngine.Object.DestroyImmediate(audioSource); }
                    ));
                    continue;
                }

                if (audioSource.clip != null && !audioSource.clip.preloadAudioData)
                {
                    var importer = AssetImporter.GetAtPath(AssetDatabase.GetAssetPath(audioSource.clip)) as AudioImporter;

                    if (importer != null)
                    {
                        // Force audio data preload
                        var importerSettings = importer.defaultSampleSettings;

                        // Reimports only when the importer's default preload setting is actually
                        // off.
                        if (!importerSettings.preloadAudioData)
                        {
                            importerSettings.preloadAudioData = true;
                            // The settings are a struct, so the edited copy must be assigned back
                            // for SaveAndReimport to use it.
                            importer.defaultSampleSettings = importerSettings;
                            importer.SaveAndReimport();
                        }
                    }
                }

                var fileName = audioSource.name;

                if (audioSource.spatialBlend != 1f)
                {
                    audioSource.spatialBlend = 1f;
                    Debug.Log($"Audio source {fileName} - spatial blend has been changed.");
                }

                // Check for frequent distance
                if (audioSource.minDistance != 1f)
                {
                    audioSource.minDistance = 1;
                    Debug.Log($"Audio source {fileName} - min distance has been changed.");
                }

                // Only values above MAX_AUDIO_DISTANCE are lowered; smaller distances are kept.
                if (audioSource.maxDistance > MAX_AUDIO_DISTANCE)
                {
                    audioSource.maxDistance = MAX_AUDIO_DISTANCE;
                    Debug.Log($"Audio source {fileName} - has been changed to {MAX_AUDIO_DISTANCE}");
                }
            }
        }

        // Validation rules logic update action
        public void UpdateValidationRule(int rulesType, string value)
        {
            // Updates the first entry whose InfoType matches. A new item is appended only when
            // none matches, so repeated calls with one rulesType keep a single entry.
            var validationRuleObj = SDKConfig.GetValidationData().Find(c => c.InfoType == rulesType);

            if (validationRuleObj != null)
            {
                validationRuleObj.Value = value;
                return;
            }

            SDKConfig.GetValidationData().Add(new ValidationDataItem(rulesType, value));
        }

        /// <summary>
        /// Same two passes as CheckMeshColliders: flag colliders without sharedMesh, then flag each
        /// object holding more than one MeshCollider.
        /// </summary>
        protected void ValidateColliders()
        {
            var meshColliders = BundleConfig.GetComponentsInChildren<MeshCollider>(true);
            var allGameObjects = new List<GameObject>();

            foreach (var meshCollider in meshColliders)
            {
                if (!allGameObjects.Contains(meshCollider.gameObject))
                    allGameObjects.Add(meshCollider.gameObject);

                if (meshCollider.sharedMesh == null)
                    IssuesCollector.AddIssue(new IssueInfo(
                        "Mesh collider mesh is missing.",
                        $"Mesh not selected in {meshCollider.name} gameobject on the collider component.",
                        IssueType.Error, meshCollider.gameObject
                    ));
            }

            // Check for duplicate collider
            foreach (var go in allGameObjects)
            {
                // Counts all MeshColliders on the object, so three colliders still produce one
                // issue for it.
                if (go.GetComponents<MeshCollider>().Length > 1)
                {
                    IssuesCollector.AddIssue(new IssueInfo(
                        "Multiple Mesh Colliders.",
                        $"Currently mesh colliders aren't supported to be presented in multiple copies on one object. Gameobject: {go.name}.",
                        IssueType.Error, go,
                        () => { UnityEngine.Object.DestroyImmediate(go.GetComponent<MeshCollider>()); }
                    ));
                }
            }

            allGameObjects.Clear();
        }

        // Checked if any components from list not in targetType
        public void ReportExcludedFromBuildComponents(GameObject targetGO, List<string> allowComponents)
        {
            // Same report as DetectExcludedFromBuildComponents, returning early when both lists
            // are empty.
            var excluded = GetExcludedFromBuildComponents(targetGO, allowComponents);
            var missingScripts = GetObjectsWithMissingScripts(targetGO);

            if (excluded.Count == 0 && missingScripts.Count == 0)
                return;

            var issueMessage = "Components that won't be included at all to the build: \n";

            // Add excluded components
            foreach (var component in excluded)
            {
                var typeName = component.GetType().Name;
                var goName = component.gameObject.name;
                // Truncates at a fixed 63 characters: a 70-character name becomes its first 63
                // characters plus "...".
                var shortGoName = goName.Length > 63
                    ? goName.Substring(0, 63) + "..."
                    : goName;

                issueMessage += $"• {typeName} on {shortGoName}\n";
            }

            // Add missing scripts
            foreach (var go in missingScripts)
            {
                int missingScriptsCount = GameObjectUtility.GetMonoBehavioursWithMissingScriptCount(go);
                issueMessage += $"• {missingScriptsCount} Missing Scripts on {go.name}\n";
            }

            // A single Warning listing every finding, with no target object or fix.
            IssuesCollector.AddIssue(new IssueInfo(
                "Excluded Components Detected",
                issueMessage,
                IssueType.Warning));
        }

        /// <summary>
        /// Same texture-slot walk as GetMaterialTextures: TexEnv properties only, empty slots
        /// skipped, duplicates kept.
        /// </summary>
        protected List<Texture> CollectMaterialTextures(Material material)
        {
            var textures = new List<Texture>();

            var shader = material.shader;
            for (var propertyIndex = 0; propertyIndex < ShaderUtil.GetPropertyCount(shader); propertyIndex++)
            {
                // Get properties of type Texture
                if (ShaderUtil.GetPropertyType(shader, propertyIndex) !=
                    ShaderUtil.ShaderPropertyType.TexEnv) continue;
                var texture = material.GetTexture(ShaderUtil.GetPropertyName(shader, propertyIndex));
                if (texture != null)
                    textures.Add(texture);
            }

            return textures;
        }

        /// <summary>
        /// Empty by default; a subclass override runs whatever build preparation it needs.
        /// </summary>
        public virtual void PrepareComponentsForBuild()
        {
        }
    }
}
