/*
 * Holds the fixed strings of the build and upload window: its view template asset paths, title,
 * error and prompt texts, the hexadecimal rank colours, and the parts that make up a rank icon's
 * asset path.
 */
namespace RaldaVio.SDK.Editor.UIToolkitWindows
{
    /// <summary>Views, texts, colours and icons of the build and upload window.</summary>
    public static class Consts
    {
        /// <summary>
        /// Full project-relative asset paths, unlike ICONS_FOLDER, which is joined to the root
        /// path.
        /// </summary>
        public const string BUILD_WINDOW_TEMPLATE_PATH = "Assets/RaldaVio/Resources/UIToolkit/WindowBuildAndUpload.uxml";
        public const string TOOLSET_WINDOW_TEMPLATE_PATH = "Assets/RaldaVio/Resources/UIToolkit/WindowBuildToolset.uxml";
        public const string ATTRIBUTE_ROW_TEMPLATE_PATH = "Assets/RaldaVio/Resources/UIToolkit/AttributeRow.uxml";
        public const string BUILD_WINDOW_TITLE = "Build and Upload";

        public const string SOURCE_GAMEOBJECT_MISSING_ERROR = "[WindowBuildAndUpload] No object to build: select the object with the SDK config.";
        public const string MULTIPLE_SELECTION_ERROR_TITLE = "Several objects selected";
        public const string MULTIPLE_SELECTION_ERROR_MESSAGE = "Select only the object you want to build.";
        public const string BUILDER_INIT_ERROR_TITLE = "Build and Upload";
        public const string BUILDER_INIT_ERROR_MESSAGE = "The validation rules could not be loaded. Check your connection and try again.";
        /// <summary>
        /// The rank name is appended after the space at the end.
        /// </summary>
        public const string PERFORMANCE_RANK_TEXT_PREFIX = "Performance rank: ";

        // Colours in hexadecimal without '#' (UIToolkitHelper.ColorHex adds it).
        public const string RANK_COLOR_POOR = "FF5858";
        /// <summary>
        /// Like RANK_COLOR_POOR, six hex digits with no '#' and no alpha.
        /// </summary>
        public const string RANK_COLOR_MEDIUM = "FF9445";
        public const string RANK_COLOR_GOOD = "8BC34A";
        public const string RANK_COLOR_EXCELLENT = "4CAF50";
        /// <summary>
        /// Same format as the rank colours, for error text.
        /// </summary>
        public const string ERROR_COLOR = "A93B59";

        // Icons: PathsHelper.GetRootPath() + ICONS_FOLDER + RANK_ICON_PREFIX + rank + ICON_EXTENSION.
        public const string ICONS_FOLDER = "Resources/UIToolkit/RankIcons/";
        /// <summary>
        /// With a rank written as Good, the parts give the root path followed by
        /// "Resources/UIToolkit/RankIcons/Rank_Good.png".
        /// </summary>
        public const string RANK_ICON_PREFIX = "Rank_";
        public const string ICON_EXTENSION = ".png";
    }

    /// <summary>Where the SDK's own assets are in the project.</summary>
    public static class PathsHelper
    {
        /// <summary>
        /// Ends in "/" and ICONS_FOLDER has no leading slash, so plain concatenation yields a valid
        /// path.
        /// </summary>
        public static string GetRootPath() => "Assets/RaldaVio/";
    }
}
