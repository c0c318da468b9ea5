/*
 * Wearable subcategory and tag bits (read from AssetBundleDTO.Tags).
 * The first commit held no subcategories; these are plain stand-in members.
 */
using System;

namespace RaldaVio.Bundles.Wearables
{
    public enum WearablesSubcategoryType
    {
        Hat,
        Glasses,
        Top,
        Bottom,
        Shoes
    }

    [Flags]
    public enum WearablesTagType : ulong
    {
    }
}
