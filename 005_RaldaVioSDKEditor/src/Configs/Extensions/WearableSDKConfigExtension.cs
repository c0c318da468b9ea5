/*
 * Measures a wearable bundle for the SDK editor and turns those measurements into validation
 * records, attributes and issues. GenerateModelInfo walks the BundleConfig hierarchy, inactive
 * objects included, once for each WearableValidationRulesType value, and stores every result as a
 * string through SetValidationData. GetValidationRecord later reads those strings back through
 * GetValidationData and scores them against a rule's limits, so records reflect the hierarchy only
 * as of the last GenerateModelInfo or DetectModelGeneralInfo call. Attribute lookups and the
 * auto-rig helpers read BundleConfig and SkinnedMeshRenderer bone arrays, while the validate
 * methods report through inherited helpers and IssuesCollector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using aa;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Validation;
using RaldaVio.Bundles.Wearables;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Utils;
using RaldaVio.SDK.Editor.Validation;
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.Validation.Message;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    /// <summary>
    /// Wearable-specific extension that fills in the measurement, scoring and validation steps of
    /// the generic bundle config extension.
    /// </summary>
    public class WearableSDKConfigExtension : BundleSDKConfigExtension<WearableSDKConfig, WearableConfig>
    {
        /// <summary>
        /// A negative cast value, so it matches no named HumanBodyBones member and differs from the
        /// LastBone marker used by GetDefaultAutoRigSettings.
        /// </summary>
        private const HumanBodyBones UnassignedBone = (HumanBodyBones)(-73);

        public WearableSDKConfigExtension()
        {
        }

        /// <summary>
        /// Builds one AutoRigBone per entry of renderer.bones, in the same order, each tagged with
        /// HumanBodyBones.LastBone; HasAutoWearing treats that tag as not assigned.
        /// </summary>
        public List<AutoRigBone> GetDefaultAutoRigSettings(SkinnedMeshRenderer renderer)
        {
            List<AutoRigBone> list = new List<AutoRigBone>();
            for (int i = 0; i < renderer.bones.Length; i++)
            {
                Transform bone = renderer.bones[i];
                list.Add(new AutoRigBone(HumanBodyBones.LastBone, bone));
            }

            return list;
        }

        /// <summary>
        /// Maps an attribute type to the check that decides it; any type without a case returns
        /// false.
        /// </summary>
        private bool GetAttributeValueByType(WearableAttributeType attributeType)
        {
            switch (attributeType)
            {
                case WearableAttributeType.CUSTOM_SHADERS:
                    return HasCustomShaders();
                case WearableAttributeType.CUSTOM_ANIMATION:
                    return HasAnimations();
                case WearableAttributeType.AUTO_WEARING:
                    return HasAutoWearing();
                case WearableAttributeType.DYNAMIC_BONES:
                    return HasDynamicBonesComponents();
                case WearableAttributeType.MAGICA_CLOTH:
                    return HasMagicaClothComponents();
            }

            return false;
        }

        public override AttributeDTO GetAttribute(int attributeType)
        {
            // The raw int is cast without a range check, so an undefined value reaches the switch
            // below and yields false.
            var currentAttribute = (WearableAttributeType)attributeType;
            return new AttributeDTO(aa.ý.十(), WearableAttributeTypeHelper.ConvertToTrait(currentAttribute), GetAttributeValueByType(currentAttribute));
        }

        /// <summary>
        /// Scores one rule from the string stored by GenerateModelInfo, returning an empty record
        /// when the category's value type is not int.
        /// </summary>
        public override RaldaVio.Bundles.ValidationRecordDTO GetValidationRecord(
            RaldaVio.SDK.Editor.Validation.RulesItemByRuleType rules)
        {
            var record = new RaldaVio.Bundles.ValidationRecordDTO();

            var validRule = rules.GetRulesType<WearableValidationRulesType>();
            var type = rules.GetValueType(BundleConfig.Category);
            var value = GetValidationData(rules.Type, BundleConfig.Category);
            var maxPoints = rules.GetValueByType(ValidationMessageType.MaxPoints);
            var maxComponents = rules.GetValueByType(ValidationMessageType.MaxComponents);
            if (type != typeof(int))
            {
                return record;
            }

            // An empty stored value, such as one never generated, is replaced by a fallback string
            // before parsing.
            if (string.IsNullOrEmpty(value))
            {
                value = aa.ý.ðΒ();
            }

            int usedComponents;
            int usedPoints;
            ValidationViewType viewType;
            switch (validRule)
            {
                case WearableValidationRulesType.TrailsInParticleSystems:
                case WearableValidationRulesType.CollisionsInParticleSystems:
                    // Reads the "True"/"False" text written by GenerateModelInfo; a failed parse
                    // leaves false, so the record shows 0 used and 0 points, while true gives 1
                    // component and the full maxPoints.
                    bool.TryParse(value, out bool isEnabled);
                    usedComponents = isEnabled ? 1 : 0;
                    usedPoints = isEnabled ? (int)maxPoints : 0;
                    viewType = ValidationViewType.Boolean;
                    break;
                default:
                    // A failed parse leaves length at 0, which yields 0 components and 0 points.
                    int.TryParse(value, out int length);
                    usedComponents = length;
                    // Points scale linearly with usage, e.g. 6 used of 20 allowed with 10 max
                    // points gives 6 / 20 * 10 = 3.
                    usedPoints = Mathf.RoundToInt(length / (float)maxComponents * (float)maxPoints);
                    viewType = ValidationViewType.Number;
                    break;
            }

            record.ValidationId = (int)validRule;
            record.UsedComponents = usedComponents;
            record.MaxComponents = (int)maxComponents;
            record.UsedPoints = usedPoints;
            record.MaxPoints = (int)maxPoints;
            record.ViewType = viewType;

            return record;
        }

        /// <summary>
        /// Refreshes the stored measurements by running GenerateModelInfo.
        /// </summary>
        public override void DetectModelGeneralInfo()
        {
            GenerateModelInfo();
        }

        /// <summary>
        /// True as soon as any configured bone carries a tag other than LastBone; a null or empty
        /// AutoRigConfig gives false.
        /// </summary>
        private bool HasAutoWearing()
        {
            if (BundleConfig.AutoRigConfig == null)
            {
                return false;
            }

            for (int i = 0; i < BundleConfig.AutoRigConfig.Count; i++)
            {
                if (BundleConfig.AutoRigConfig[i].Bone != HumanBodyBones.LastBone)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Computes one value per rule type and stores it as text keyed by the rule's int value,
        /// overwriting earlier results.
        /// </summary>
        public override void GenerateModelInfo()
        {
            var particleSystems = BundleConfig.GetComponentsInChildren<ParticleSystem>(true);
            var components = BundleConfig.GetComponentsInChildren<Component>(true);
            // The true argument is passed on to include inactive objects, like the other hierarchy
            // queries here.
            var renderers = GetRenderersIncludedInBuild(true);
            var validationTypes = Enum.GetValues(typeof(WearableValidationRulesType));
            foreach (WearableValidationRulesType achieveType in validationTypes)
            {
                // Stays 0 for any rule type without a case and when a lookup below throws, so
                // every type still gets a stored value.
                object achievedValue = 0;

                switch (achieveType)
                {
                    case WearableValidationRulesType.Polygons:
                        achievedValue = BundleHelper.GetTrisCount(renderers);
                        break;
                    case WearableValidationRulesType.MaterialsCount:
                        // Stores the number of renderers included in the build.
                        achievedValue = renderers.Count;
                        break;
                    case WearableValidationRulesType.Bones:
                        // Counts each bone Transform once even when several skinned meshes share
                        // it, e.g. two meshes sharing 30 bones plus 5 own bones give 35; null bone
                        // slots are dropped.
                        achievedValue = BundleConfig.GetComponentsInChildren<SkinnedMeshRenderer>(true)
                            .SelectMany(skinnedMeshRenderer => skinnedMeshRenderer.bones)
                            .Where(bone => bone != null)
                            .Distinct()
                            .Count();
                        break;

                    case WearableValidationRulesType.TexturesVRamMemory:
                        achievedValue = TextureMemoryCalculation();
                        break;
                    case WearableValidationRulesType.Shaders:
                        // Collects non-null shared materials across all build renderers so that
                        // distinct shaders can be counted.
                        var materials = new List<Material>();
                        foreach (var renderer in renderers)
                        {
                            foreach (var sharedMaterial in renderer.sharedMaterials)
                            {
                                if (sharedMaterial == null)
                                {
                                    continue;
                                }

                                materials.Add(sharedMaterial);
                            }
                        }

                        achievedValue = materials.Select(material => material.shader).Distinct().Count();
                        break;
                    case WearableValidationRulesType.Colliders:
                        achievedValue = BundleHelper.GetCountComponent<Collider>(BundleConfig, true);
                        break;
                    case WearableValidationRulesType.Animators:
                        achievedValue = BundleHelper.GetCountComponent<Animator>(BundleConfig, true);
                        break;
                    case WearableValidationRulesType.AudioSources:
                        achievedValue = BundleHelper.GetCountComponent<AudioSource>(BundleConfig, true);
                        break;
                    case WearableValidationRulesType.ParticleSystems:
                        achievedValue = BundleHelper.GetCountComponent<ParticleSystem>(BundleConfig, true);
                        break;
                    case WearableValidationRulesType.TrailsInParticleSystems:
                        bool hasTrails = BundleConfig.GetComponentsInChildren<ParticleSystem>(true)
                            .Any(particleSystem => particleSystem.trails.enabled);
                        // Stored as "True" or "False" so GetValidationRecord can read it back with
                        // bool.TryParse.
                        achievedValue = hasTrails.ToString();
                        break;
                    case WearableValidationRulesType.CollisionsInParticleSystems:
                        bool hasCollisions = BundleConfig.GetComponentsInChildren<ParticleSystem>(true)
                            .Any(particleSystem => particleSystem.collision.enabled);
                        achievedValue = hasCollisions.ToString();
                        break;
                    case WearableValidationRulesType.ParticlesMemoryBunds:
                        // Sums each system's maxParticles limit, e.g. 1000 and 500 give 1500, not
                        // the particles alive now.
                        int maxParticlesCount = 0;
                        foreach (var particleSystem in particleSystems)
                        {
                            maxParticlesCount += particleSystem.main.maxParticles;
                        }

                        achievedValue = maxParticlesCount;
                        break;
                    case WearableValidationRulesType.Cloths:
                        achievedValue = BundleHelper.GetCountComponent<Cloth>(BundleConfig, true);
                        break;
                    case WearableValidationRulesType.ClothVerts:
                        // Adds up the vertex counts of every Cloth component, inactive ones
                        // included.
                        achievedValue = BundleConfig.GetComponentsInChildren<Cloth>(true)
                            .Sum((clothVerticles => clothVerticles.vertices.Length));

                        break;
                    case WearableValidationRulesType.DynamicBoneRoots:
                        // A thrown lookup is swallowed and leaves the value at 0; the three cases
                        // below follow the same pattern.
                        try
                        {
                            achievedValue = BundleHelper.GetComponentsInChildren(BundleConfig, ý.ðь(), true).Length;
                        }
                        catch (Exception)
                        {
                        }

                        break;
                    case WearableValidationRulesType.DynamicBoneColliders:
                        try
                        {
                            achievedValue = BundleHelper.GetComponentsInChildren(BundleConfig, ý.ð后(), true).Length;
                        }
                        catch (Exception)
                        {
                        }

                        break;
                    case WearableValidationRulesType.MagicaClothColliders:
                        try
                        {
                            achievedValue = BundleHelper.GetComponentsInChildren(BundleConfig, ý.ðΡ(), true).Length;
                        }
                        catch (Exception)
                        {
                        }

                        break;
                    case WearableValidationRulesType.MagicaClothRoots:
                        try
                        {
                            achievedValue = BundleHelper.GetComponentsInChildren(BundleConfig, ý.ð手(), true).Length;
                        }
                        catch (Exception)
                        {
                        }

                        break;
                    case WearableValidationRulesType.CompatibilityComponents:
                        int incompatibleComponentsCount = 0;
                        // Null entries are skipped before their type name is read, which would
                        // otherwise throw.
                        foreach (var component in components)
                        {
                            if (component == null)
                            {
                                continue;
                            }

                            // Matches on the short type name only, with no namespace.
                            if (component.GetType().Name == ý.ケ世())
                            {
                                incompatibleComponentsCount++;
                            }
                        }

                        achievedValue = incompatibleComponentsCount;
                        break;
                    case WearableValidationRulesType.OnlyCompatibilityComponents:
                        int onlyCompatibilityComponentsCount = 0;
                        foreach (var component in components)
                        {
                            if (component == null)
                            {
                                continue;
                            }

                            var name = component.GetType().Name;
                            // A component counts once if its type name equals any of the three
                            // names.
                            if ((name == ý.ケ年() || name == ý.ケえ() || name == ý.ケь()))
                            {
                                onlyCompatibilityComponentsCount++;
                            }
                        }

                        achievedValue = onlyCompatibilityComponentsCount;
                        break;
                }

                // Converted with ToString, so ints become decimal text and the boolean cases keep
                // their "True"/"False" text.
                SetValidationData((int)achieveType, achievedValue.ToString());
            }
        }

        /// <summary>
        /// Same shape as GetDefaultAutoRigSettings, but every bone gets UnassignedBone instead of
        /// LastBone.
        /// </summary>
        public List<AutoRigBone> GetUnassignedAutoRigSettings(SkinnedMeshRenderer renderer)
        {
            List<AutoRigBone> list = new List<AutoRigBone>();
            for (int i = 0; i < renderer.bones.Length; i++)
            {
                Transform bone = renderer.bones[i];
                list.Add(new AutoRigBone(UnassignedBone, bone));
            }

            return list;
        }

        /// <summary>
        /// Runs the component checks in a fixed order; animation bounds are checked against the
        /// same MaxMeshBounds limit as mesh bounds.
        /// </summary>
        public override void ValidateSettingsInComponents()
        {
            ValidateAudioSource();
            ValidateColliders();
            // BoundsIsDisplay is passed by reference, so ValidateMeshBounds can change that field
            // on the SDK config.
            ValidateMeshBounds(MaxMeshBounds, ref SDKBundleConfig.BoundsIsDisplay);
            ValidateParticleBounds(MaxParticlesBounds);
            ValidateAnimationsBounds(MaxMeshBounds);
        }

        /// <summary>
        /// Adds an error issue on the SDK config object when the bundle has no collider, after the
        /// base requirements run.
        /// </summary>
        public override void ValidateMainRequirements()
        {
            base.ValidateMainRequirements();
            // No includeInactive argument is given, so unlike the Colliders rule only colliders on
            // active objects count here.
            if (BundleConfig.GetComponentsInChildren<Collider>().Length == 0)
            {
                IssuesCollector.AddIssue(new IssueInfo(
                    aa.ý.由ш(),
                    aa.ý.由主(),
                    IssueType.Error,
                    SDKBundleConfig.gameObject));
            }
        }

        /// <summary>
        /// Hands the wrapped wearable config to the base extension.
        /// </summary>
        public WearableSDKConfigExtension(SDKConfigWrapper<WearableConfig> config) : base(config)
        {
        }
    }
}
