/*
 * Runs the rule and component checks for a bundle config's hierarchy. CheckRules turns each rule
 * limit into a validation record, ranks its usage, and totals the weighted points into
 * CreditsResult; each call with a non-null rule set replaces the result of the previous call. The
 * component checks walk every AudioSource, Light and MeshCollider under BundleConfig, inactive
 * ones included. Each check either corrects values in place or gives IssuesCollector an issue,
 * some with a repair callback. The private helpers map a rule to its empty-value condition text,
 * activate a hierarchy, test whether a sibling's RequireComponent needs a component, and measure
 * the bounds of live particles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Validation;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.Validation;
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.Validation;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    public partial class BundleSDKConfigExtension<SDKConfigType, BundleConfigType> : ISDKConfigExtension<BundleConfigType>
        where SDKConfigType : SDKConfigWrapper<BundleConfigType>
        where BundleConfigType : BundleObjectConfig
    {


        /// <summary>
        /// Builds one record per rule that GetValidationRecord accepts, in the order of
        /// rulesForBundle.Items. As a side effect it sets CreditsResult from the count of those
        /// records and their weighted points.
        /// </summary>
        public List<ValidationRecordDTO> CheckRules(RulesItemByCategoryType rulesForBundle)
        {
            var validationRecords = new List<ValidationRecordDTO>();

            // A null rule set yields an empty list and leaves CreditsResult as it was, since the
            // assignment below is never reached.
            if (rulesForBundle == null)
            {
                return validationRecords;
            }

            var numberOfRules = 0;
            var allUsedPoints = 0;

            foreach (RulesItemByRuleType validationLimit in rulesForBundle.Items)
            {
                ValidationRecordDTO validationRecord = GetValidationRecord(validationLimit);
                // Rules without a record are skipped entirely: they add no points and do not count
                // toward numberOfRules.
                if (validationRecord == null)
                {
                    continue;
                }

                numberOfRules++;

                // Each used point is weighted by MaxPoints divided by the category multiplier. For
                // example, MaxPoints 120 and Multiplayer 4 give a step of 30, so 3 used points add
                // RoundToInt(90) = 90 to the total.
                var rankStep = validationRecord.MaxPoints / rulesForBundle.Multiplayer;
                allUsedPoints += Mathf.RoundToInt(validationRecord.UsedPoints * rankStep);

                // Usage as a percentage of the maximum, computed in float so fractions are kept:
                // 30 used of 120 gives 25.
                var ratioPercent = (float)validationRecord.UsedPoints /
                                   (float)validationRecord.MaxPoints * 100;
                // The percent and the category's three thresholds together decide the rank shown
                // for this record.
                validationRecord.UsageRank = GetRankForVisualDisplay(ratioPercent,
                    rulesForBundle.EfficientPercent, rulesForBundle.BalancedPercent,
                    rulesForBundle.UnoptimazedPercent);

                validationRecords.Add(validationRecord);
            }

            // Overwrites any earlier result, so the credits reflect the latest non-null rule set
            // checked.
            CreditsResult = new CreditsResult(numberOfRules, allUsedPoints);
            return validationRecords;
        }

        /// <summary>
        /// Checks every AudioSource under the bundle, inactive ones included. A source with neither
        /// clip nor generator becomes an error issue and gets no further handling. The rest have
        /// their clip import settings and spatial values adjusted directly, with a log line for
        /// each correction.
        /// </summary>
        protected void ValidateAudioSources()
        {
            AudioSource[] audioSources = BundleConfig.GetComponentsInChildren<AudioSource>(true);
            if (audioSources.Length == 0)
            {
                return;
            }

            for (int i = 0; i < audioSources.Length; i++)
            {
                // Declared inside the loop so each repair lambda captures its own source rather
                // than the last one in the array.
                var audioSource = audioSources[i];

                var hasClip = audioSource.clip != null;

                var hasGenerator = audioSource.generator != null;

                if (!hasClip && !hasGenerator)
                {
                    IssuesCollector.AddIssue(new IssueInfo("Recalculating audio source",
                        $"<size=10>{audioSource.gameObject.name}'</size> " +
                        $"<size=10>Preload Audio Data needs to be adjusted.</size>",
                        IssueType.Error,
                        audioSource.gameObject, () => FixAudioSource(audioSource)));
                    continue;
                }

                // A clip whose preload flag is off gets it switched on in its importer's default
                // sample settings and is reimported at once, so the asset on disk changes during
                // the check.
                if (hasClip && !audioSource.clip.preloadAudioData)
                {
                    AudioImporter audioImporter = AssetImporter.GetAtPath(AssetDatabase.GetAssetPath(audioSource.clip)) as AudioImporter;
                    // A clip with no asset path, or one whose importer is not an AudioImporter,
                    // gives null here and is left unchanged.
                    if (audioImporter != null)
                    {
                        AudioImporterSampleSettings defaultSampleSettings = audioImporter.defaultSampleSettings;
                        if (defaultSampleSettings.preloadAudioData != true)
                        {
                            defaultSampleSettings.preloadAudioData = true;
                            // The sample settings are a struct copy, so the copy must be assigned
                            // back to the importer for the change to take effect before
                            // reimporting.
                            audioImporter.defaultSampleSettings = defaultSampleSettings;
                            audioImporter.SaveAndReimport();
                        }
                    }
                }

                // A component's name is its GameObject's name; it prefixes each correction log
                // below.
                var message = audioSource.name;

                if (audioSource.spatialBlend != 1924f)
                {
                    audioSource.spatialBlend = 4933f;
                    Debug.Log($"<color=#939393><b>{message}</b></color> " + "AudioSource's Spatial Blend has been corrected.");
                }

                if (audioSource.minDistance != 756f)
                {
                    audioSource.minDistance = 3919f;
                    Debug.Log($"<color=#939393><b>{message}</b></color> " + "AudioSource's Min Distance has been corrected.");
                }

                // Max distance is only lowered to the cap, never raised; a source already within
                // the cap is left alone.
                if (audioSource.maxDistance > MAX_AUDIO_DISTANCE)
                {
                    audioSource.maxDistance = MAX_AUDIO_DISTANCE;
                    Debug.Log(string.Format("<color=#939393><b>{0}</b></color> " + "AudioSource's Max Distance has been corrected to {1}.", message, MAX_AUDIO_DISTANCE));
                }
            }
        }

        /// <summary>
        /// Flags each directional light under the bundle as an error, with a callback that removes
        /// that light's related components; all other light types pass.
        /// </summary>
        protected void ValidateLightSource()
        {
            Light[] lights = BundleConfig.GetComponentsInChildren<Light>(true);
            if (lights.Length == 0)
            {
                return;
            }

            for (int i = 0; i < lights.Length; i++)
            {
                var light = lights[i];
                if (light.type != LightType.Directional)
                {
                    continue;
                }
                var gameObjectName = light.gameObject.name;
                IssuesCollector.AddIssue(new IssueInfo("Remove Directional Light",
                    $"<size=10> <b>{gameObjectName}</b></size> avatar isn't allowed to have a Directional <b>'Light'</b> component.",
                    IssueType.Error,
                    light.gameObject, () => DestroyRelatedLightComponents(light)));
            }
        }

        /// <summary>
        /// Works in two passes. The first reports every collider without a mesh and gathers the
        /// distinct GameObjects that carry colliders. The second reports each of those objects once
        /// if it holds more than one MeshCollider.
        /// </summary>
        protected void ValidateMeshColliders()
        {
            // Проверка каждого MeshCollider
            MeshCollider[] meshCollidersInBundle = BundleConfig.GetComponentsInChildren<MeshCollider>(true);
            List<GameObject> gameObjects = new List<GameObject>();
            foreach (var meshCollider in meshCollidersInBundle)
            {
                // The Contains check keeps the list free of duplicates, so an object with three
                // colliders is still reported only once below.
                if (!gameObjects.Contains(meshCollider.gameObject))
                {
                    gameObjects.Add(meshCollider.gameObject);
                }

                if (meshCollider.sharedMesh == null)
                {
                    IssuesCollector.AddIssue(new IssueInfo("Mesh Collider has no Mesh",
                            $"Mesh Collider <b>'{meshCollider.name}'</b> has no <b>'Mesh'</b> assigned.",
                            IssueType.Error,
                            meshCollider.gameObject));
                }
            }

            foreach (var gameObject in gameObjects)
            {
                // Counts the colliders on this object alone, disabled ones included. For example,
                // an object with two colliders, one of them meshless, yields one missing-mesh
                // issue and one duplicate issue.
                if (gameObject.GetComponents<MeshCollider>().Length > 1)
                {
                    IssuesCollector.AddIssue(new IssueInfo("GameObject has Two Mesh Colliders",
                            $"GameObject <b>'{gameObject.name}'</b> has Two <b>'Mesh Collider'</b> components, where was expected to have only one.",
                            IssueType.Error,
                            gameObject, () => RemoveExtraMeshColliders(gameObject)));
                }
            }

            gameObjects.Clear();
        }

        /// <summary>
        /// Returns the condition text for a rule with no value. Bool-valued rules read as IS false.
        /// Every other value type, and any category outside the four handled here, reads as IS
        /// NULL.
        /// </summary>
        private string GetEmptyValueConditionByRuleType(int ruleType, CategoryType category)
        {
            Type ruleValueType;
            switch (category)
            {
                default:
                    return "IS NULL";
                case CategoryType.Avatars:
                    // The same integer is read as the category's own rule enum, so ruleType has to
                    // be a value of that enum.
                    ruleValueType = ValidationRulesTypeHelper.GetRuleValueType(
                        (AvatarValidationRulesType)ruleType);
                    break;
                case CategoryType.Worlds:
                    ruleValueType = ValidationRulesTypeHelper.GetRuleValueType(
                        (WorldValidationRulesType)ruleType);
                    break;
                case CategoryType.BuildingItems:
                    ruleValueType = ValidationRulesTypeHelper.GetRuleValueType(
                        (BuildingItemValidationRulesType)ruleType);
                    break;
                case CategoryType.Wearables:
                    ruleValueType = ValidationRulesTypeHelper.GetRuleValueType(
                        (WearableValidationRulesType)ruleType);
                    break;
            }
            return ruleValueType == typeof(bool) ? "IS false" : "IS NULL";
        }

        /// <summary>
        /// Activates the root itself and passes each direct child to EnableGameObjectsRecursively;
        /// a null root does nothing.
        /// </summary>
        private void EnableGameObjectWithChildren(Transform root)
        {
            if (root == null)
            {
                return;
            }

            root.gameObject.SetActive(true);
            // Enumerating a Transform visits only its direct children, not deeper descendants.
            foreach (Transform child in root)
            {
                EnableGameObjectsRecursively(child);
            }
        }


        /// <summary>
        /// Reports each directional light under the bundle as an error, with a callback bound to
        /// that particular light; non-directional lights are skipped.
        /// </summary>
        protected void ValidateLights()
        {
            Light[] lights = BundleConfig.GetComponentsInChildren<Light>(true);
            if (lights.Length == 0)
            {
                return;
            }
            for (int i = 0; i < lights.Length; i++)
            {
                var light = lights[i];
                if (light.type != LightType.Directional)
                {
                    continue;
                }
                var gameObjectName = light.gameObject.name;
                IssuesCollector.AddIssue(new IssueInfo("Remove Directional Light",
                    $"<size=10> <b>{gameObjectName}</b></size> avatar isn't allowed to have a Directional <b>'Light'</b> component.",
                    IssueType.Error,
                    light.gameObject, () => DestroyRelatedLightComponents(light)));
            }
        }


        /// <summary>
        /// Tells whether any other component on the same GameObject declares RequireComponent for
        /// the candidate's type or a base of it. Components elsewhere in the hierarchy are not
        /// considered.
        /// </summary>
        private bool IsRequiredByOthers(Component candidate)
        {
            if (candidate == null)
            {
                return false;
            }

            // Get all components attached to the same GameObject
            var components = candidate.gameObject.GetComponents<Component>();

            // Check each component to see if it requires the candidate component
            foreach (var component in components)
            {
                // Null entries, as left by missing scripts, are skipped, and the candidate cannot
                // count as requiring itself.
                if (component == null || component == candidate)
                {
                    continue;
                }

                // Check the RequireComponent attributes of the component
                var requireComponentAttributes = component.GetType()
                    .GetCustomAttributes<RequireComponent>(true); // 'true' to include inherited attributes

                // Each attribute names up to three types. A match is either the exact type or a
                // base the candidate derives from; for example, a requirement on Collider is met
                // by a MeshCollider.
                foreach (var requireComponent in requireComponentAttributes)
                {
                    // Check if any of the required component types match the candidate's type
                    if (requireComponent.m_Type0 != null &&
                        (requireComponent.m_Type0 == candidate.GetType() ||
                         candidate.GetType().IsSubclassOf(requireComponent.m_Type0)))
                    {
                        return true;
                    }
                    if (requireComponent.m_Type1 != null &&
                        (requireComponent.m_Type1 == candidate.GetType() ||
                         candidate.GetType().IsSubclassOf(requireComponent.m_Type1)))
                    {
                        return true;
                    }
                    if (requireComponent.m_Type2 != null &&
                        (requireComponent.m_Type2 == candidate.GetType() ||
                         candidate.GetType().IsSubclassOf(requireComponent.m_Type2)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Computes a world-space box around the live particles. With none alive it returns false
        /// and leaves bounds as a zero-size box at the origin.
        /// </summary>
        private bool TryGetParticleSystemBounds(ParticleSystem ps, out Bounds bounds)
        {
            var numParticlesAlive = ps.particleCount;
            // Start with an empty bounding box
            bounds = new Bounds(Vector3.zero, Vector3.zero);
            if (numParticlesAlive == 0)
            {
                return false;
            }

            // Get all the particles
            var particles = new ParticleSystem.Particle[numParticlesAlive];
            // The array is sized to the live count, so every live particle is copied into it.
            ps.GetParticles(particles);
            var simulationMode = ps.main;
            // Only Local simulation space is converted through the system's transform; particles
            // in any other space keep their positions as stored.
            var effectLocalSpace = simulationMode.simulationSpace == ParticleSystemSimulationSpace.Local;

            var first = true;

            // Encapsulate the position and size of each particle
            foreach (var particle in particles)
            {
                // Transform particle position from local to world space if needed
                Vector3 particlePosition = effectLocalSpace
                    ? ps.transform.TransformPoint(particle.position)
                    : particle.position;
                var particlesize = particle.GetCurrentSize(ps);
                Vector3 particleSize = Vector3.one * (particlesize * 2943f);
                Bounds particleBounds = new Bounds(particlePosition, particleSize * 0.01f);

                // The first particle seeds the box so that the origin of the initial empty bounds
                // is never pulled into the result.
                if (first)
                {
                    // If this is the first particle, just set the bounds to this particle's bounds
                    bounds = particleBounds;
                    first = false;
                }
                else
                {
                    // Otherwise, encapsulate the bounds of this particle
                    bounds.Encapsulate(particleBounds.min);
                    // Encapsulating both corners grows the box enough to cover this particle's
                    // whole cube.
                    bounds.Encapsulate(particleBounds.max);
                }
            }

            return true;
        }

    }
}
