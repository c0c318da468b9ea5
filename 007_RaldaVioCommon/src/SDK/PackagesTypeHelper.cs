/*
 * Maps package-type enum values to Unity package identifiers through an extension method that can
 * be called directly on the enum value.
 */
namespace RaldaVio.Common.SDK
{
    public static class PackagesTypeHelper
    {
        public static string ToPackageName(this PackagesType packageType)
        {
            switch (packageType)
            {
                case PackagesType.RENDER_PIPELINE:
                    return "com.unity.render-pipelines.universal";
                case PackagesType.XR:
                    return "com.unity.xr.openxr";
                case PackagesType.VISUAL_SCRIPTING:
                    return "com.unity.visualscripting";
            }
            // Any value without a case yields an empty string instead of throwing, so callers must
            // check for empty.
            return string.Empty;
        }
    }
}
