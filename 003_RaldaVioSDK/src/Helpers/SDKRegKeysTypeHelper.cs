/*
 * Maps each SDK registry key enum value to the value name, storage format and default value that
 * DataHelper uses to save and load it.
 */
using RaldaVio.Bundles;
using RaldaVio.User;

namespace RaldaVio.SDK.Helpers
{
    public static class SDKRegKeysTypeHelper
    {
        public static string ToRegKeyName(this SDKRegKeysType sdkRegKey)
        {
            switch (sdkRegKey)
            {
                case SDKRegKeysType.SHOW_AT_STARTUP_LOGIN_VIEW:
                    return "ShowAtStartupLoginView";
                case SDKRegKeysType.SHOW_IMPORT_VIEW:
                    return "ShowImportViewKey";
                case SDKRegKeysType.REMEMBER_ME:
                    return "RememberMeKey";
                case SDKRegKeysType.TOKEN:
                    return "TokenKey";
                case SDKRegKeysType.BUNDLE_TYPE_KEY:
                    return "BundlePlatformType";
                case SDKRegKeysType.BUNDLE_DTO_KEY:
                    return "BundleDTOKey";
                case SDKRegKeysType.ASSET_BUNDLE_HASH:
                    return "AssetBundleHashKey";
                case SDKRegKeysType.PACKAGE_VERSION:
                    return "PackageVersionKey{0}";
                case SDKRegKeysType.USER_INFO:
                    return "UserInfo";
                case SDKRegKeysType.SHOW_AT_STARTUP_WELCOME_VIEW:
                    return "ShowAtStartupWelcomeView";
                case SDKRegKeysType.TEST_SERVERS_USED:
                    return "TestServersKey";
                case SDKRegKeysType.TEMPORARY_TOKEN:
                    return "TemporaryAccessToken";
            }

            // Enum values without a case map to an empty name.
            return string.Empty;
        }

        /// <summary>
        /// Only the two keys whose defaults are DTO objects count as serializable. LoadAs
        /// deserializes their text into an object, while every other key is read as plain text or a
        /// parsed primitive.
        /// </summary>
        public static bool IsSerializable(this SDKRegKeysType sdkRegKey)
        {
            switch (sdkRegKey)
            {
                case SDKRegKeysType.BUNDLE_TYPE_KEY:
                    return false;
                case SDKRegKeysType.BUNDLE_DTO_KEY:
                    return true;
                case SDKRegKeysType.ASSET_BUNDLE_HASH:
                    return false;
                case SDKRegKeysType.PACKAGE_VERSION:
                    return false;
                case SDKRegKeysType.USER_INFO:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// These defaults are written on a key's first read, so their types must match what callers
        /// load. Bool keys store "True" or "False", BUNDLE_TYPE_KEY stores "0", and the DTOs go
        /// through SerializeHelper because they are not primitives.
        /// </summary>
        public static object DefaultValue(this SDKRegKeysType regKey) =>
            regKey switch
            {
                SDKRegKeysType.USER_INFO => new SDKUserDTO(),
                SDKRegKeysType.BUNDLE_DTO_KEY => new AssetBundleDTO(),
                SDKRegKeysType.PACKAGE_VERSION or 
                SDKRegKeysType.TEMPORARY_TOKEN or 
                SDKRegKeysType.TOKEN or 
                SDKRegKeysType.ASSET_BUNDLE_HASH => string.Empty,
                SDKRegKeysType.BUNDLE_TYPE_KEY => 0,
                SDKRegKeysType.SHOW_AT_STARTUP_WELCOME_VIEW or 
                SDKRegKeysType.SHOW_IMPORT_VIEW => true,
                SDKRegKeysType.REMEMBER_ME or 
                SDKRegKeysType.TEST_SERVERS_USED or 
                SDKRegKeysType.SHOW_AT_STARTUP_LOGIN_VIEW => false,
                _ => null
            };
    }
}
