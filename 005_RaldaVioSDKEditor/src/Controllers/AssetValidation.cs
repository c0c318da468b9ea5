/*
 * Loads validation rules from the server when constructed, then decides whether a bundle object
 * may be built and keeps per-category lists of component type names allowed in a build. The
 * constructor starts the rule request, and the caller's callback learns whether rules arrived,
 * which CanAssetBeBuild needs for every category except AddOnCamera. CanAssetBeBuild runs the
 * bundle extension's validation passes and stops on critical issues. It then checks the category
 * rules, turns the resulting credits into a performance rank stored on the bundle, and refuses the
 * build while any rule record fails. RulesObject, the cached RulesForCategory, ValidationRecords
 * and FinalPerformanceRank are shared state between these steps.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.BuildingInteraction;
using RaldaVio.Common.Response;
using RaldaVio.Common.Response.Data;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.Validation;
using RaldaVio.SDK.Managers;
using RaldaVio.SDK.Validation;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace RaldaVio.SDK.Editor.Controllers
{
    public class AssetValidation
    {
        /// <summary>
        /// Set only by CalculatePerformanceRank, so it keeps its default until a non-AddOnCamera
        /// build check reaches the rule stage.
        /// </summary>
        public PerformanceRankType FinalPerformanceRank;
        /// <summary>
        /// Starts as an empty list in the constructor and is replaced by the rule check result
        /// during CanAssetBeBuild.
        /// </summary>
        public List<ValidationRecordDTO> ValidationRecords;
        /// <summary>
        /// True only after a successful response whose body deserialized to a non-null RulesObject.
        /// </summary>
        public bool IsLoaded;
        
        private readonly BundleObjectConfig CurrentBundleObject;
        private RulesObject RulesObject;
        /// <summary>
        /// Cache of the rules for one category; GetRulesForCategory refreshes it when the bundle's
        /// category no longer matches its Type.
        /// </summary>
        private RulesItemByCategoryType RulesForCategory;

        private int GetCountOfNotValidatedRecords()
        {
            // A null list counts as zero failures rather than throwing.
            return ValidationRecords != null ? ValidationRecords.Where(x => !x.IsValidated()).Count() : 0;
        }

        /// <summary>
        /// Compares average credits per rule against RulesCount times the global multiplier.
        /// Example: 450 credits over 10 rules gives tmpResult 45; with Multiplayer 5 the base is
        /// 50, so percent is 90, which ranks Unoptimized when UnoptimazedPercent is 90 and the
        /// lower thresholds are below it.
        /// </summary>
        private void CalculatePerformanceRank(CreditsResult creditsResult) 
        {
            PerformanceRankType rank = default;

            int tmpResult = Mathf.RoundToInt(creditsResult.TotalUsedCreditsWithMultiplier /
                                             (float)creditsResult.RulesCount);

            int baseCreditsForMeshWithMultiplier =
                creditsResult.RulesCount * RulesObject.Multiplayer;
            float percent = tmpResult / (float)baseCreditsForMeshWithMultiplier * 100;
            
            // Thresholds are tested in ascending order and the first match wins, so anything above
            // UnoptimazedPercent falls through to Heavy.
            percent = Mathf.Clamp(percent, 0, 100);
            if (percent <= RulesObject.EfficientPercent)
            {
                rank = PerformanceRankType.Efficient;
            }
            else if (percent <= RulesObject.BalancedPercent)
            {
                rank = PerformanceRankType.Balanced;
            }
            else if (percent <= RulesObject.UnoptimazedPercent)
            {
                rank = PerformanceRankType.Unoptimized;
            }
            else
            {
                rank = PerformanceRankType.Heavy;
            }

            FinalPerformanceRank = rank;
            
            // The rank is stored as a string attribute on the bundle under the PerformanceRank
            // key, so it travels with the bundle's configuration.
            CurrentBundleObject.Attributes.AddOrModifyExist(new AttributeDTO(ConfigConstants.PerformanceRank,
                AttributesType.String.ToString(), rank.ToString()));
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure returns false. A logged-out user gets
        /// false without any log or message.
        /// </summary>
        public bool CanAssetBeBuild()
        {
            if (!LoginController.IsLoggedIn)
            {
                return false;
            }

            if (CurrentBundleObject == null)
            {
                Debug.LogError("[AssetViewModel]--CanAssetBeBuild: CurrentBundleGO is NULL");
                return false;
            }

            // AddOnCamera bundles skip rule checks entirely, so they may build without loaded
            // rules.
            if (CurrentBundleObject.Category != CategoryType.AddOnCamera && RulesObject == null)
            {
                Debug.LogError("[AssetViewModel]--CanAssetBeBuild: Something wroing happened since RulesObject is null while build");
                return false;
            }

            IConfigExtension ext = BundleHelper.GetExtension(CurrentBundleObject);
                
            // The three validation passes all run before IssuesCollector is asked about critical
            // issues.
            ext.ValidateMainRequirements();

            ext.ValidateConfigSettings();

            ext.ValidateSettingsInComponents();

            if (IssuesCollector.HasCriticalIssues())
            {
                // The build window is closed while issues are shown. The callback fetches or
                // recreates it and reinitialises its builder once the issue display invokes it.
                UIToolkitWindows.WindowBuildAndUpload.GetOrCreateWindow(CurrentBundleObject.Category, CurrentBundleObject.gameObject).Close();

                IssuesCollector.DisplayIssues(() =>
                {
                    var windowBuildAndUpload = UIToolkitWindows.WindowBuildAndUpload.GetOrCreateWindow(CurrentBundleObject.Category, CurrentBundleObject.gameObject);
                    if (windowBuildAndUpload != null)
                    {
                        windowBuildAndUpload.InitBuilder();
                    }
                });

                return false;
            }

            // Runs only when no critical issues were found, and before the rule check and credit
            // calculation.
            ext.DetectModelGeneralInfo();

            if (CurrentBundleObject.Category != CategoryType.AddOnCamera)
            {
                // GetRulesForCategory returns null when rules are missing or empty, and that null
                // is passed straight to CheckRules.
                ValidationRecords = ext.CheckRules(GetRulesForCategory());

                CalculatePerformanceRank(ext.GetCreditsResult());
            }

            // For AddOnCamera, ValidationRecords is not refilled here, so the count comes from
            // whatever the list already holds.
            int criticalErrorsCount = GetCountOfNotValidatedRecords();
            if (criticalErrorsCount > 0)
            {
                string criticalErrorsCountMsg = criticalErrorsCount.ToString();
                // The verb switches on the count, so 1 reads "has" and 2 or more read "have".
                criticalErrorsCountMsg += criticalErrorsCount > 1 ? " critical errors have been found!" : " critical errors has been found!";
                UIToolkitWindows.WindowPopUpInfo.ShowError("Critical Error for build", "The following is a list of errors that cannot be resolved automatically because they need to be checked by hand.\n" + criticalErrorsCountMsg);
                return false;
            }

            return true;
        }

        /// <summary>
        /// A null or empty list means no restriction. Matching uses the concrete type's short name,
        /// so each subclass must be listed itself: a BoxCollider matches only "BoxCollider", not
        /// "Collider".
        /// </summary>
        public static bool IsComponentIncludedInBuild(Component component, List<string> allowedComponents)
        {
            if (allowedComponents == null || allowedComponents.Count == 0)
            {
                return true;
            }

            return allowedComponents.Contains(component.GetType().Name);
        }

        /// <summary>
        /// Names come from typeof(...).Name, matching the comparison in IsComponentIncludedInBuild,
        /// which ignores namespaces.
        /// </summary>
        private static readonly List<string> AllowedComponentsListForAvatar = new List<string>
        {
            // General include
            typeof(Transform).Name,
            typeof(SkinnedMeshRenderer).Name,
            typeof(MeshRenderer).Name,
            typeof(Animator).Name,
            typeof(Light).Name,
            typeof(ParticleSystem).Name,
            typeof(ParticleSystemRenderer).Name,
            typeof(TrailRenderer).Name,
            typeof(LineRenderer).Name,
            typeof(Cloth).Name,
            typeof(Collider).Name,
            typeof(BoxCollider).Name,
            typeof(SphereCollider).Name,
            typeof(CapsuleCollider).Name,
            typeof(Rigidbody).Name,
            typeof(AudioSource).Name,

            // SDK Config
            typeof(AvatarSDKConfig).Name,

            // UniversalAdditionalLightData
            typeof(UniversalAdditionalLightData).Name,
            
            // MeshFilter
            typeof(MeshFilter).Name,

            // Avatar SDK Config
            typeof(AvatarConfig).Name,
            
            // Mandatory
            typeof(CloseUpSoundSource).Name,
            typeof(VoiceAmplitudeDetector).Name,
            typeof(HandsPositioner).Name,
            typeof(BlendShapesHelper).Name,
            typeof(IKHelper).Name,
            typeof(InitialOrientation).Name,
            typeof(GlobalAvatarTransform).Name,
            
            // Joints
            typeof(SpringJoint).Name,
            typeof(CharacterJoint).Name,
            typeof(ConfigurableJoint).Name,
            typeof(FixedJoint).Name,
            typeof(HingeJoint).Name
        };

        private static readonly List<string> AllowedComponentsListForWearableItem = new List<string>
        {
            // General include
            typeof(Transform).Name,
            typeof(MeshRenderer).Name,
            typeof(SkinnedMeshRenderer).Name,
            typeof(Animator).Name,
            typeof(Cloth).Name,
            typeof(BoxCollider).Name,
            typeof(MeshCollider).Name,
            typeof(MeshFilter).Name,
            typeof(ParticleSystem).Name,
            typeof(ParticleSystemRenderer).Name,

            // SDK Config
            typeof(WearableSDKConfig).Name,
            
            // SDK Bundle
            typeof(WearableConfig).Name,
            typeof(AudioSource).Name,

            // Mandatory
            typeof(CloseUpSoundSource).Name,
            typeof(VoiceAmplitudeDetector).Name,
            typeof(HandsPositioner).Name,
            typeof(BlendShapesHelper).Name
        };

        private static readonly List<string> AllowedComponentsListForBuildingItem = new List<string>
        {
            // General include
            typeof(Transform).Name,
            typeof(MeshRenderer).Name,
            typeof(Animator).Name,
            typeof(Light).Name,
            typeof(BoxCollider).Name,
            typeof(MeshCollider).Name,

            // SDK Config
            typeof(BuildingItemSDKConfig).Name,

            // SDK Bundle
            typeof(BuildingItemConfig).Name,
            
            typeof(MeshFilter).Name,
            
            typeof(LODGroup).Name,
            
            // UniversalAdditionalLightData
            typeof(UniversalAdditionalLightData).Name,
            
            typeof(DoorInteractionConfig).Name,
            typeof(SittingInteractionConfig).Name
        };

        /// <summary>
        /// The rule request starts immediately. IsLoaded stays false until the response handler
        /// runs, so callers should wait for the callback before building.
        /// </summary>
        public AssetValidation(BundleObjectConfig bundleObject, System.Action<bool> onRulesLoadedCallback)
        {
            IsLoaded = false;
            ValidationRecords = new List<ValidationRecordDTO>();
            CurrentBundleObject = bundleObject;
            LoadRules(onRulesLoadedCallback);
        }

        /// <summary>
        /// Passes the category's allowlist to the bundle extension, which performs the removal on
        /// targetGO.
        /// </summary>
        public void CleanExcludedFromBuildComponents(GameObject targetGO)
        {
            var ext = BundleHelper.GetExtension(CurrentBundleObject);
            ext.CleanExcludedFromBuildComponents(targetGO, GetAllowedComponentListByCategoryType(CurrentBundleObject.Category));
        }

        /// <summary>
        /// AddOnCamera and unrecognised categories both yield null; only the unrecognised case logs
        /// an error.
        /// </summary>
        public static List<string> GetAllowedComponentListByCategoryType(CategoryType bundleType)
        {
            switch (bundleType)
            {
                case CategoryType.Avatars:
                    return AssetValidation.AllowedComponentsListForAvatar;
                case CategoryType.Wearables:
                    return AssetValidation.AllowedComponentsListForWearableItem;
                case CategoryType.BuildingItems:
                    return AssetValidation.AllowedComponentsListForBuildingItem;
                case CategoryType.AddOnCamera:
                    return null;
                default:
                    Debug.LogError("[AssetValidation]:: GetAllowedComponentListByCategoryType: Type is undefined");
                    return null;
            }
        }

        private void LoadRules(System.Action<bool> onRulesLoadedCallback)
        {
            // The response is routed through a lambda so the caller's callback reaches the handler
            // along with the response.
            NetworkManager.CreateGetRequest(UrlHelper.GetRules,
                response => OnLoadValidationRulesCompleted(response, onRulesLoadedCallback),
                null, null, null
            );
        }

        private void OnLoadValidationRulesCompleted(ResponseObject response, System.Action<bool> onRulesLoadedCallback)
        {
            // Only SUCCESS and ERROR are handled, so any other status invokes no callback at all.
            switch ((ResponseStatus)response)
            {
                case ResponseStatus.SUCCESS:
                    ValidationRulesIsLoaded(response.LoadAs<RulesObject>(SerializerType.newtonSoftJson, true));
                    // Reports IsLoaded instead of true, so a successful response with a null body
                    // reports false.
                    onRulesLoadedCallback.Invoke(IsLoaded);
                    break;

                case ResponseStatus.ERROR:
                    Debug.LogError("[AssetValidation]--LoadRule: " + response?.Error?.GetMessage());
                    onRulesLoadedCallback.Invoke(false);
                    break;
            }
        }

        private void ValidationRulesIsLoaded(RulesObject rules)
        {
            if (rules != null)
            {
                RulesObject = rules;
                IsLoaded = true;
            }
            else
            {
                // A null result leaves any previously loaded RulesObject in place while marking
                // the rules as not loaded.
                IsLoaded = false;
            }
        }

        /// <summary>
        /// Returns null when rules are absent or empty or there is no bundle. Otherwise it returns
        /// the cached category rules, refetching them only when the category changed.
        /// </summary>
        private RulesItemByCategoryType GetRulesForCategory()
        {
            if (RulesObject == null || RulesObject.IsEmpty())
            {
                return null;
            }

            if (CurrentBundleObject == null)
            {
                return null;
            }

            if (RulesForCategory == null || RulesForCategory.Type != CurrentBundleObject.Category)
            {
                RulesForCategory = RulesObject.GetRulesByBundleType(CurrentBundleObject.Category);
            }

            // AddOnCamera rules are returned without the global threshold copy below.
            if (CurrentBundleObject.Category == CategoryType.AddOnCamera)
            {
                return RulesForCategory;
            }

            // The global multiplier and percent thresholds are copied onto the category rules on
            // every call, so the category object always carries the current global values when
            // passed to CheckRules.
            RulesForCategory.Multiplayer = RulesObject.Multiplayer;
            RulesForCategory.EfficientPercent = RulesObject.EfficientPercent;
            RulesForCategory.BalancedPercent = RulesObject.BalancedPercent;
            RulesForCategory.UnoptimazedPercent = RulesObject.UnoptimazedPercent;
            RulesForCategory.HeavyPercent = RulesObject.HeavyPercent;

            return RulesForCategory;
        }

        /// <summary>Removes the components whose script is missing from the object holding this component.</summary>
        public static void FixMissingScript(Component component)
        {
            UnityEditor.GameObjectUtility.RemoveMonoBehavioursWithMissingScript(component.gameObject);
        }
    }
}
