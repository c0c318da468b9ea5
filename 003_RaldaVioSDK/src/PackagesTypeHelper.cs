/*
 * Builds a per-package version key by using the PACKAGE_VERSION key name as a format string, with
 * the package type's enum name as its argument.
 */
using RaldaVio.Common.SDK;
using RaldaVio.SDK.Helpers;

namespace RaldaVio.SDK
{
    public static class PackagesTypeHelper
    {
        public static string ToRegKeyForPackage(this PackagesType packageType)
        {
            return string.Format(SDKRegKeysTypeHelper.ToRegKeyName(SDKRegKeysType.PACKAGE_VERSION), packageType.ToString());
        }
    }   
}
