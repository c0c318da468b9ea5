/*
 * Building item bundle record that adds a subcategory.
 * The first commit held no subcategories; these are plain stand-in members.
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
        Furniture,
        Decoration,
        Lighting,
        Structure
    }
}
