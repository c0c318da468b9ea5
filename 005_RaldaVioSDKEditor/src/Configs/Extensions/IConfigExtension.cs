/*
 * Public contract for a per-bundle config extension: it detects model info, turns bundle rules
 * into validation records, runs validation passes, prepares and strips components before build,
 * and reports credits, attributes and a size check for a built bundle path.
 */
using System.Collections.Generic;
using RaldaVio.Bundles;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Validation;
using RaldaVio.SDK.Validation;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    public interface IConfigExtension
    {
        void DetectModelGeneralInfo();

        List<ValidationRecordDTO> CheckRules(RulesItemByCategoryType rulesForBundle);

        void PrepareComponentsForBuild();

        ISDKConfig GetSDKConfig();

        CreditsResult GetCreditsResult();

        AttributeDTO GetAttribute(int attributeType);

        void ValidateMainRequirements();

        void ValidateConfigSettings();

        void ValidateSettingsInComponents();

        bool ValidateSizeForCreatedBundle(string bundlePath);

        void CleanExcludedFromBuildComponents(GameObject targetGO, List<string> allowComponents);
    }
}
