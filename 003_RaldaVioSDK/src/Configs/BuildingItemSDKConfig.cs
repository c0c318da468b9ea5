/*
 * Keeps a building item's editor state beside its BuildingItemConfig and builds its upload
 * description from that config. Validation results live in one lazily created list. Several
 * identical checks report whether the item has any interactions.
 */
using System;
using System.Collections.Generic;
using RaldaVio.Bundles;
using RaldaVio.Bundles.BuildingItems;
using RaldaVio.Bundles.Configs;
using RaldaVio.SDK.Validation;
using UnityEngine;


namespace RaldaVio.SDK.Configs
{
    [RequireComponent(typeof(BuildingItemConfig))]
    public class BuildingItemSDKConfig : SDKConfigWrapper<BuildingItemConfig>
    {
        [HideInInspector]
        public List<ValidationDataItem> ValidationData;

        [HideInInspector]
        public List<string> WarningPropertiesMaterialNames;

        [HideInInspector]
        public bool IsOpenSimplifiedLOD;

        [HideInInspector]
        public bool IsOpenInteractions;
        [HideInInspector]
        public bool InfoIsOpen;

        /// <summary>
        /// Returns true when InteractionsObj is null or holds no entries, and false otherwise; a
        /// null Config throws.
        /// </summary>
        public bool IsEmptyInteractions()
        {
            if (Config.InteractionsObj != null)
            {
                return Config.InteractionsObj.Count <= 0;
            }

            return true;
        }

        public override AssetBundleDTO GetBundleDTO()
        {
            // Id is always 0, and Subcategory is sent where the avatar description sends Gender. A
            // null Config or Config.Attributes throws before anything is returned.
            var buildingItemDto = new BuildingItemDTO()
            {
                Id = 0,
                Category = Config.Category,
                Attributes = Config.Attributes.Container,
                Subcategory = Config.Subcategory,
                Tags = Config.Tags
            };
            return buildingItemDto;
        }


        public override List<ValidationDataItem> GetValidationData()
        {
            // Created once on demand, so validators and editor code share the same list.
            if (ValidationData == null)
            {
                ValidationData = new List<ValidationDataItem>();
            }

            return ValidationData;
        }
        /// <summary>
        /// Same check as IsEmptyInteractions, as are the Secondary and Tertiary variants below.
        /// </summary>
        public bool IsEmptyInteractionsAlternative()
        {
            if (Config.InteractionsObj != null)
            {
                return Config.InteractionsObj.Count <= 0;
            }

            return true;
        }
        public bool IsEmptyInteractionsSecondary()
        {
            if (Config.InteractionsObj != null)
            {
                return Config.InteractionsObj.Count <= 0;
            }

            return true;
        }
        public bool IsEmptyInteractionsTertiary()
        {
            if (Config.InteractionsObj != null)
            {
                return Config.InteractionsObj.Count <= 0;
            }

            return true;
        }
    }
}
