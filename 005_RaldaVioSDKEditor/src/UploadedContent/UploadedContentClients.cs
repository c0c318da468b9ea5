using RaldaVio.Bundles;

namespace RaldaVio.SDK.Clients
{
    /// <summary>The source files each category of content is built from.</summary>
    public static class ContentSettingsClient
    {
        public class ContentFormat
        {
            public string AllowExtensions;
        }

        public static ContentFormat GetContentFormat(CategoryType type) => new ContentFormat { AllowExtensions = type == CategoryType.Worlds ? "unity" : "prefab" };
    }
}

namespace RaldaVio.SDK.Editor.UploadedContent
{
    public static class StringHelper
    {
        /// <summary>Header of the column telling how an uploaded item can be loaded by others.</summary>
        public static string GetLoadType(CategoryType type, bool isOpenTab) => "Access";
    }
}
