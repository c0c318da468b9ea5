/*
 * Wearable bundle record that adds a subcategory and a bone flag, with Tags read as
 * WearablesTagType.
 */
using System;

namespace RaldaVio.Bundles.Wearables
{
    [Serializable]
    public class WearableDTO : AssetBundleDTO
    {
        // Common
        public WearablesSubcategoryType Subcategory;
        public bool HasBones;

        public WearablesTagType GetTags()
        {
            return (WearablesTagType)Tags;
        }
    }
}
