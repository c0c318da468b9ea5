/*
 * Building item bundle record that adds a subcategory.
 */
using System;

namespace RaldaVio.Bundles.BuildingItems
{
    [Serializable]
    public class BuildingItemDTO : AssetBundleDTO
    {
        public BuildingItemsSubcategoryType Subcategory;
    }

    public enum BuildingItemsSubcategoryType
    {
    }
}
