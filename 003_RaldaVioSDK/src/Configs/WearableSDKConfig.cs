/*
 * Keeps a wearable's editor state beside its WearableConfig and builds its upload description.
 * Unlike the other configs, its DTO also carries HasBones, which lives on this component rather
 * than on the config.
 */
using System.Collections.Generic;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Wearables;
using RaldaVio.SDK.Validation;
using UnityEngine;


namespace RaldaVio.SDK.Configs
{
    [RequireComponent(typeof(WearableConfig))]
    public class WearableSDKConfig : SDKConfigWrapper<WearableConfig>
    {
        [HideInInspector]
        public List<ValidationDataItem> ValidationData;
        [HideInInspector]
        public bool InfoIsOpen;

        [HideInInspector]
        public bool HasBones;

        [HideInInspector]
        public bool AutoWearingIsOpen;

        public override AssetBundleDTO GetBundleDTO()
        {
            // Id is always 0. A null Config or Config.Attributes throws before anything is
            // returned.
            var wearableDTO = new WearableDTO()
            {
                Id = 0,
                Category = Config.Category,
                Tags = Config.Tags,
                Attributes = Config.Attributes.Container,
                Subcategory = Config.Subcategory,
                HasBones = HasBones
            };
            return wearableDTO;
        }

        public override List<ValidationDataItem> GetValidationData()
        {
            // Created on the first request and reused, so validation results persist on the
            // component.
            if (ValidationData == null)
            {
                ValidationData = new List<ValidationDataItem>();
            }

            return ValidationData;
        }
    }
}
