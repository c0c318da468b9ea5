/*
 * Maps a CategoryType to the fixed strings the rest of the code keys on: a request name for
 * upload, a config component name and a display name. Each map is a switch that falls back to an
 * empty string, so callers must treat empty as unsupported.
 */
using RaldaVio.Common.SDK;
using UnityEngine;

namespace RaldaVio.Bundles
{
    public static class CategoryTypeHelper
    {
        /// <summary>
        /// Worlds is the only category that has a request name here but no config or item name in
        /// the two methods below.
        /// </summary>
        public static string ToURLRequest(this CategoryType category)
        {
            switch (category)
            {
                case CategoryType.Avatars:
                    return "uploadToCdnAvatar";

                case CategoryType.Wearables:
                    return "addAssetBundleWearable";

                case CategoryType.BuildingItems:
                    return "addAssetBundleBuildingItem";

                case CategoryType.Worlds:
                    return "uploadToCdnWorld";
            }

            return string.Empty;
        }

        /// <summary>
        /// The returned strings match the names of the config component classes AvatarConfig,
        /// WearableConfig and BuildingItemConfig.
        /// </summary>
        public static string GetConfigName(this CategoryType category)
        {
            switch (category)
            {
                case CategoryType.Avatars:
                    return "AvatarConfig";

                case CategoryType.Wearables:
                    return "WearableConfig";

                case CategoryType.BuildingItems:
                    return "BuildingItemConfig";
            }

            return string.Empty;
        }

        public static string GetItemName(this CategoryType category)     
        {
            switch (category)
            {
                case CategoryType.Avatars:
                    return "Avatar";

                case CategoryType.Wearables:
                    return "Wearable";

                case CategoryType.BuildingItems:
                    return "Building item";
            }

            return string.Empty;
        }
    }
}
