/*
 * Wearable subcategory and tag bits (read from AssetBundleDTO.Tags).
 */
using System;

namespace RaldaVio.Bundles.Wearables
{
    public enum WearablesSubcategoryType
    {
    }

    [Flags]
    public enum WearablesTagType : ulong
    {
    }
}
