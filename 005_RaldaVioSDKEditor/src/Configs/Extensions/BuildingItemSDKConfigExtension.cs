/*
 * Editor-side checks and preparation for a building item bundle: it reports scene issues
 * (colliders, skinned meshes, long animation clips), measures the model into validation data and
 * turns that data into scored records, and answers attribute and interaction queries. A separate
 * low-detail mesh can be registered with SetupLodObject, which vets it, strips extra components
 * and precomputes two LOD levels. Those levels are kept on the instance and only applied when
 * PrepareComponentsForBuild calls SetupLodGroup. So the same instance must run SetupLodObject
 * before the build step for an LODGroup to be created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Validation;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Validation;
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.Tools;
using RaldaVio.SDK.Validation.Message;
using RaldaVio.Bundles.Configs.BuildingInteraction;
using RaldaVio.Helpers;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    /// <summary>
    /// Binds the generic bundle extension to the building item SDK config and its bundle config, so
    /// SDKBundleConfig and BundleConfig below refer to those two types.
    /// </summary>
    public class BuildingItemSDKConfigExtension: BundleSDKConfigExtension<BuildingItemSDKConfig, BuildingItemConfig>
    {
        /// <summary>
        /// Upper bound on the triangle count of the low-detail mesh; a mesh with exactly this many
        /// triangles still passes.
        /// </summary>
        private const int LOD_POLIGONS_LIMIT = 1000;

        /// <summary>
        /// Base and per-unit factor for the screen-height threshold at which the full-detail level
        /// gives way to the low-detail one.
        /// </summary>
        private const float LOD_BOUNDS_BASE_VALUE = 0.4f;
        private const float LOD_BOUNDS_MULTIPLIER = 0.05f;
        private const float WARNING_ANIMATION_TIME = 20f;

        /// <summary>
        /// Shader properties every material is expected to have; materials missing any of them are
        /// listed in WarningPropertiesMaterialNames.
        /// </summary>
        public readonly string[] SnippetProperties = new string [] {"_Variance1", "_Variance2"};

        /// <summary>
        /// Component types a LOD object may keep, compared by simple type name, so a different type
        /// with the same name also passes.
        /// </summary>
        private readonly List<string> AllowedComponentsListForLODObject = new List<string>
        {
            nameof(Transform),
            nameof(MeshRenderer),
            nameof(MeshFilter),
        };

        /// <summary>
        /// Last LODGroup added by SetupLodGroup.
        /// </summary>
        private LODGroup _lodGroup;
        /// <summary>
        /// Two-level LOD setup filled only by SetupLodObject and consumed by SetupLodGroup; it
        /// stays null until a LOD object has passed every check.
        /// </summary>
        private LOD[] _createdLods;
        
        /// <summary>
        /// Size limit passed to the mesh and animation bounds checks in
        /// ValidateSettingsInComponents.
        /// </summary>
        public override Vector3 MaxMeshBounds { get; set; } = new Vector3(111f, 50f, 111f);

        public BuildingItemSDKConfigExtension()
        {
        }

        public BuildingItemSDKConfigExtension(SDKConfigWrapper<BuildingItemConfig> config) : base(config)
        {
        }

        /// <summary>
        /// Linear scan of the configured interactions; the first match wins and duplicates do not
        /// matter.
        /// </summary>
        public bool IsInteractionExisting(BuildingInteractionType interactionType)
        {
            // With no interactions configured the list is not walked at all.
            if (SDKBundleConfig.IsEmptyInteractions())
                return false;

            foreach (var interaction in BundleConfig.InteractionsObj)
            {
                if (interaction.InteractionType.Equals(interactionType))
                    return true;
            }

            return false;
        }
        
        /// <summary>
        /// Adds building-specific errors on top of the base checks; problems go into
        /// IssuesCollector rather than being thrown.
        /// </summary>
        public override void ValidateMainRequirements()
        {
            base.ValidateMainRequirements();
            // Called without the include-inactive flag, so colliders on inactive children do not
            // count and a model whose only colliders are inactive still gets this error.
            if (BundleConfig.GetComponentsInChildren<Collider>().Length == 0)
            {
                IssuesCollector.AddIssue(new
                    IssueInfo("GameObject does not have colliders!",
                        "Select your Game Object and add collider to it, Add Collider button in scene tools",
                        IssueType.Error, SDKBundleConfig.gameObject));
            }
            
            // Inactive objects are included here, and each skinned renderer produces its own error
            // pointing at its game object.
            var skinnedMeshRenderers = BundleConfig.GetComponentsInChildren<SkinnedMeshRenderer>(true);

            for (int i = 0; i < skinnedMeshRenderers.Length; i++)
            {
                var meshRenderer = skinnedMeshRenderers[i];
                var text = "Select: " + meshRenderer.gameObject.name + " Warning: Skinned mesh renderer will not work on build";
                IssuesCollector.AddIssue(new IssueInfo("Skinned Mesh Renderer is present on your model.", text, IssueType.Error,
                    meshRenderer.gameObject));

            }
        }

        /// <summary>
        /// Assigns the object first and then runs the checks in order; the first failing check logs
        /// an error, clears LODObject and returns, leaving _createdLods unchanged.
        /// </summary>
        public void SetupLodObject(Transform lodObj)
        {
            BundleConfig.LODObject = lodObj;

            // The LOD object must be a single leaf; any child transform rejects it.
            if (BundleConfig.LODObject.childCount > 0)
            {
                Debug.LogError("LOD should be a single object");
                BundleConfig.LODObject = null;
                return;
            }

            // Only components on the LOD object itself are read, not on its children.
            var lodRenderers = BundleConfig.LODObject.GetComponents<MeshRenderer>();
            
            if(lodRenderers.Length != 1)
            {
                Debug.LogError("LOD object should have only 1 mesh renderer");
                BundleConfig.LODObject = null;
                return;
            }

            var lodMeshFilter = BundleConfig.LODObject.GetComponent<MeshFilter>();
            // A mesh filter without a mesh is rejected the same way as a missing filter, because
            // the triangle count below reads the mesh.
            if (lodMeshFilter == null || lodMeshFilter.sharedMesh == null)
            {
                Debug.LogError("LOD object should have a mesh filter with an assigned mesh");
                BundleConfig.LODObject = null;
                return;
            }

            // The triangle index array has three entries per triangle, so 3003 indices means 1001
            // triangles, which exceeds 1000 and is rejected.
            if (lodMeshFilter.sharedMesh.triangles.Length / 3 > LOD_POLIGONS_LIMIT)
            {
                Debug.LogError("LOD Object has more than " + LOD_POLIGONS_LIMIT + " triangles");
                BundleConfig.LODObject = null;
                return;
            }
            
            // Empty material slots are skipped, so a renderer with one real material and one empty
            // slot passes the single-material rule.
            var materials = new List<Material>();
            foreach (var renderer in lodRenderers)
            {
                foreach (var material in renderer.sharedMaterials)
                {
                    if (material == null)
                        continue;
                    
                    materials.Add(material);
                }
            }
            if (materials.Count != 1)
            {
                Debug.LogError("Mesh should have only 1 material!");
                BundleConfig.LODObject = null;
                return;
            }

            // Runs only after every check has passed and destroys components on the LOD object
            // directly.
            RemoveForbiddenComponents();

            _createdLods = new LOD[2];

            // Every mesh renderer under the bundle, inactive included, minus the LOD object's own
            // renderer, makes up the full-detail level.
            var rendererList = new List<MeshRenderer>(BundleConfig.GetComponentsInChildren<MeshRenderer>(true));
            for (var i = 0; i < lodRenderers.Length; i++)
            {
                rendererList.RemoveAll(item => item == lodRenderers[i]);
            }

            // Largest half-size on any axis among the full-detail renderers, taken from their
            // world-space bounds; it stays 0 if that list is empty.
            var boundsExtents = 0f;
            foreach (var renderer in rendererList)
            {
                var extents = renderer.bounds.extents;
                if (extents.x > boundsExtents)
                    boundsExtents = extents.x;

                if (extents.y > boundsExtents)
                    boundsExtents = extents.y;

                if (extents.z > boundsExtents)
                    boundsExtents = extents.z;
            }

            // Bigger models switch to the low-detail mesh earlier: a largest extent of 10 gives
            // 0.4 + 10 × 0.05 = 0.9, and an extent of 12 gives 1.0.
            var lodBounds = LOD_BOUNDS_BASE_VALUE + boundsExtents * LOD_BOUNDS_MULTIPLIER;
            // Level 0 holds the full-detail renderers and is shown while the object's screen
            // height stays above lodBounds.
            _createdLods[0] = new LOD(lodBounds, rendererList.ToArray());
            // A threshold of 0 for the last level keeps the low-detail mesh visible at any smaller
            // screen size instead of culling it.
            _createdLods[1] = new LOD(0f, lodRenderers);
        }
        
        /// <summary>
        /// Tells whether the selected transform's game object is the object of one of the
        /// configured interactions; null selection and an empty interaction list both answer false.
        /// </summary>
        public bool IsContainsInteractionObj(Transform selectedObject)
        {
            if (selectedObject == null)
                return false;
            
            if (SDKBundleConfig.IsEmptyInteractions())
                return false;
            
            // Matches by game object reference, so a child of an interaction object does not
            // count.
            return BundleConfig.InteractionsObj.Find(x => x.InteractionObj == selectedObject.gameObject) !=
                   null;
        }

        public void ClearLodObject()
        {
            BundleConfig.LODObject = null;
        }

        /// <summary>
        /// The only build preparation here is rebuilding the LOD group from the data stored by
        /// SetupLodObject.
        /// </summary>
        public override void PrepareComponentsForBuild()
        {
            SetupLodGroup();
        }
        
        /// <summary>
        /// Requires BundleConfig.LODObject to be set; it is called only from SetupLodObject after
        /// that assignment.
        /// </summary>
        private void RemoveForbiddenComponents()
        {
            if (AllowedComponentsListForLODObject == null || AllowedComponentsListForLODObject.Count <= 0)
                return;

            // A component is forbidden when its type name equals none of the allowed names.
            var forbiddenComponents =
                BundleConfig.LODObject.GetComponents<Component>().Where(currentComponents =>
                    AllowedComponentsListForLODObject.All(allowedComponents =>
                        currentComponents.GetType().Name != allowedComponents));

            // The query is lazy, so it is evaluated once for this count and again in the loop that
            // destroys the components.
            if (forbiddenComponents == null || forbiddenComponents.Count() <= 0)
                return;
            
            Debug.LogWarning("Found some forbidden components, they will be removed from LOD object...");

            string components = "Components: \n";
            foreach (var component in forbiddenComponents)
            {
                components += "Game Object Name: " + component.gameObject.name + " Type:" +
                              component.GetType().Name + "\n";
                // DestroyImmediate removes the component at once, which editor code needs because
                // deferred Destroy is not processed outside play mode.
                UnityEngine.Object.DestroyImmediate(component);
            }

            Debug.LogWarning(components);
        }

        /// <summary>
        /// Destroys every interaction component under the bundle, inactive ones included, whose
        /// object is not referenced by any entry in InteractionsObj.
        /// </summary>
        public void ClearUnconnectedInteractions()
        {
            var interactions = BundleConfig.GetComponentsInChildren<BuildingInteractionConfigBase>(true);

            for (int i = 0; i < interactions.Length; i++)
            {
                var interaction = interactions[i];
                // The component's nested InteractionObj.InteractionObj is compared by reference
                // with each configured entry's InteractionObj.
                if (!BundleConfig.InteractionsObj.Any(item => item.InteractionObj == interaction.InteractionObj.InteractionObj))
                {
                    Debug.Log("interaction will be removed:" + interaction.name);
                    UnityEngine.Object.DestroyImmediate(interaction);
                }
            }
        }

        /// <summary>
        /// Measures renderers included in build and component counts, storing one string per rule
        /// type under its integer value.
        /// </summary>
        public override void GenerateModelInfo()
        {
             var renderers = GetRenderersIncludedInBuild(true);
            
            // Iterates every value of the rule enum, so a new value without a case still gets "0"
            // stored through the default branch.
            foreach (BuildingItemValidationRulesType validationType in Enum.GetValues(typeof(BuildingItemValidationRulesType)))
            {
                object valueInfo = 0;
                switch (validationType)
                {
                    case BuildingItemValidationRulesType.Triangles:
                        valueInfo = BundleHelper.GetTrisCount(renderers);
                        break;
                    case BuildingItemValidationRulesType.OneMeshMultiMaterials:
                        valueInfo = renderers.Count;
                        break;
                    case BuildingItemValidationRulesType.TextureMemory:
                        valueInfo = TextureMemoryCalculation();
                        break;
                    // Counts materials over all renderers, so a material shared by two renderers
                    // is counted twice and empty slots are skipped.
                    case BuildingItemValidationRulesType.HasSnippetProperties:
                        List<Material> materialList = new List<Material>();
                        SDKBundleConfig.WarningPropertiesMaterialNames = new List<string>();
                        foreach (var renderer in renderers)
                        {
                            foreach (var material in renderer.sharedMaterials)
                            {
                                if (material == null)
                                    continue;

                                foreach (var property in SnippetProperties)
                                {
                                    // Checked once per property, so a material lacking both
                                    // snippet properties has its name added twice.
                                    if (!material.HasProperty(property))
                                        SDKBundleConfig.WarningPropertiesMaterialNames.Add(material.name);
                                }

                                materialList.Add(material);
                            }
                        }

                        valueInfo = materialList.Count;
                        break;
                    case BuildingItemValidationRulesType.AmountColliders:
                        valueInfo = BundleHelper.GetCountComponent<Collider>(BundleConfig, true);
                        break;
                    case BuildingItemValidationRulesType.AmountAnimations:
                        valueInfo = BundleHelper.GetCountComponent<Animator>(BundleConfig, true);
                        break;
                    case BuildingItemValidationRulesType.LightSources:
                        valueInfo = BundleHelper.GetCountComponent<Light>(BundleConfig, true);
                        break;
                    default:
                        valueInfo = 0;
                        break;
                }
                // Values are stored as strings and parsed back to numbers in GetValidationRecord.
                SetValidationData((int)validationType, valueInfo.ToString());
            }
        }

        /// <summary>
        /// Builds a scored record from stored validation data; rule types whose value type is not
        /// int get a record with default field values.
        /// </summary>
        public override ValidationRecordDTO GetValidationRecord(RulesItemByRuleType rules)
        {
            var result = new ValidationRecordDTO();
            var validationRulesType = rules.GetRulesType<BuildingItemValidationRulesType>();
            
            var valueType = rules.GetValueType(BundleConfig.Category);
            var validationData = GetValidationData(rules.Type, BundleConfig.Category);
            var validationViewType = ValidationViewType.Number;
            var rulesValueMaxComponents = rules.GetValueByType(ValidationMessageType.MaxComponents);
            var rulesValueMaxPoints = rules.GetValueByType(ValidationMessageType.MaxPoints);

            // The value type is looked up for the bundle's category, so the same rule can be
            // scored in one category and not in another.
            if (valueType == typeof(int))
            {
                if (string.IsNullOrEmpty(validationData))
                    validationData = "0";
                
                // A value that does not parse leaves usedComponents at 0, the same result as
                // missing data.
                int.TryParse(validationData, out var usedComponents);
                // Points scale linearly with usage: 500 used of 1000 allowed with 10 maximum
                // points gives round(0.5 × 10) = 5, and usage above the limit gives more than
                // MaxPoints.
                var usedPoints = Mathf.RoundToInt((usedComponents / (float)rulesValueMaxComponents) * (float)rulesValueMaxPoints);
                
                result.ValidationId = (int)validationRulesType;
                result.ViewType = validationViewType;
                result.UsedComponents = usedComponents;
                result.MaxComponents = (int) rulesValueMaxComponents;
                result.UsedPoints = usedPoints;
                result.MaxPoints = (int) rulesValueMaxPoints;
            }

            return result;
        }

        public override void DetectModelGeneralInfo()
        {
            GenerateModelInfo();
        }

        /// <summary>
        /// Answers true when there are no interactions, and otherwise only if every configured
        /// interaction validates; the first failing one stops the scan.
        /// </summary>
        public bool IsAllInteractionSetupDone()
        {
            if (SDKBundleConfig.IsEmptyInteractions())
                return true; //we have set interaction None, so its fully done
            
            foreach (var interaction in BundleConfig.InteractionsObj)
            {
                if (!interaction.Validate().Item1)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Existing LOD groups anywhere under the bundle, inactive ones included, are destroyed
        /// first so that repeated builds do not stack groups.
        /// </summary>
        public void SetupLodGroup()
        {
            var lodGroups = BundleConfig.GetComponentsInChildren<LODGroup>(true);
            for (int i = 0; i < lodGroups.Length; i++)
            {
                var lodGroup = lodGroups[i];
                Debug.Log("Deleted lod group:" + lodGroup.name);
                UnityEngine.Object.DestroyImmediate(lodGroup);
            }

            // Without a LOD object the bundle ends up with no LOD group at all.
            if (BundleConfig.LODObject == null)
                return;

            _lodGroup = BundleHelper.AddComponent<LODGroup>(BundleConfig);
            _lodGroup.SetLODs(_createdLods);
            _lodGroup.RecalculateBounds();
        }

        /// <summary>
        /// MaxMeshBounds feeds both bounds checks, and the mesh check may write back to
        /// BoundsIsDisplay through the ref argument.
        /// </summary>
        public override void ValidateSettingsInComponents()
        {
            ValidateLightSource();
            ValidateColliders();
            ValidateMeshBounds(MaxMeshBounds, ref SDKBundleConfig.BoundsIsDisplay);
            ValidateAnimationsBounds(MaxMeshBounds);
        }

        /// <summary>
        /// Maps each attribute to a live check on the current scene state; unknown values answer
        /// false.
        /// </summary>
        private bool GetAttributeValueByType(BuildingItemAttributeType attributeType)
        {
            switch (attributeType)
            {
                case BuildingItemAttributeType.SIMPLIFIED_LOD:
                    return BundleConfig.LODObject != null;
                case BuildingItemAttributeType.DOOR_INTERACTION:
                    return IsInteractionExisting(BuildingInteractionType.Door);
                case BuildingItemAttributeType.SITTING_INTERACTION:
                    return IsInteractionExisting(BuildingInteractionType.Sitting);
                case BuildingItemAttributeType.LIGHT_SOURCE:
                    return HasLightSource();
                case BuildingItemAttributeType.CUSTOM_SHADERS:
                    return HasCustomShaders();
                case BuildingItemAttributeType.CUSTOM_ANIMATION:
                    return HasAnimations();
                default:
                    return false;
            }
        }
        
        /// <summary>
        /// The integer is cast to the attribute enum without a range check, so an undefined value
        /// reaches the default branch and reports false.
        /// </summary>
        public override AttributeDTO GetAttribute(int attributeType)
        {
            var enumType = (BuildingItemAttributeType) attributeType;

            return new AttributeDTO(aa.ý.十(), BuildingItemAttributeTypeHelper.ConvertToTrait(enumType), GetAttributeValueByType(enumType));
        }

        /// <summary>
        /// Adds one warning per clip of 20 seconds or more, for each animator with a controller,
        /// inactive ones included.
        /// </summary>
        public void CheckLongAnimations()
        {
            var animators = BundleConfig.GetComponentsInChildren<Animator>(true).ToList();
            for (int i = 0; i < animators.Count; i++)
            {
                if (animators[i].runtimeAnimatorController == null)
                    continue;
                
                var animationClips = animators[i].runtimeAnimatorController.animationClips;                
                for (int j = 0; j < animationClips.Length; j++)
                {
                    // The comparison is inclusive, so a clip of exactly 20 seconds already
                    // triggers the warning.
                    if (animationClips[j].length >= WARNING_ANIMATION_TIME)
                    {
                        IssuesCollector.AddIssue(new IssueInfo("You have a long animation clip!", "If the animation is longer than 20 seconds on average, the user will see a black screen until it ends", IssueType.Warning, animators[i].gameObject));
                    }
                }
            }
        }
    }
}
