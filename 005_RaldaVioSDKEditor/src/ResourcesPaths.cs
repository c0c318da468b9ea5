/*
 * Collects constant asset paths for icons, fonts and a shader, all built by prefixing a shared
 * folder name, plus lookups that turn a CategoryType into display text, a header image path, a
 * foldout name or a subfolder. Each lookup covers Avatars, Wearables, AvatarAction and Worlds and
 * returns String.Empty for any other value, so callers should check for an empty result before
 * using it as a path or name.
 */
using System;
using RaldaVio.Bundles;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor
{
    public static class ResourcesPaths
    {
        /// <summary>
        /// Shared prefix ending in a slash, so each constant below reads as a path like
        /// "RaldaVio/HelpIcon.png"; changing it moves every path at once.
        /// </summary>
        private const string DorranixFolder = "RaldaVio/";

        //Icons
        public const string ToggleTrueIcon_Path = DorranixFolder + "ToggleTrueIcon.png";
        public const string ToggleFalseIcon_Path = DorranixFolder + "ToggleFalseIcon.png";
        public const string HelpIcon_Path = DorranixFolder + "HelpIcon.png";
        public const string Edit_icon_Path = DorranixFolder + "Edit_icon.png";
        public const string No_edit_icon_Path = DorranixFolder + "No_edit_icon.png";
        public const string Show_icon_Path = DorranixFolder + "Show_icon.png";
        public const string Hide_icon_Path = DorranixFolder + "Hide_icon.png";
        public const string Warning2x_Path = DorranixFolder + "Warning@2x.png";
        public const string NotificationRectangleBG_Path = DorranixFolder + "NotificationRectangleBG.png";
        public const string Checkmark_Normal_Path = DorranixFolder + "Checkmark_Normal.png";
        public const string Checkmark_Focused_Path = DorranixFolder + "Checkmark_Focused.png";
        public const string NormalViewBG_Path = DorranixFolder + "NormalViewBG.png";
        public const string HoverViewBG_Path = DorranixFolder + "HoverViewBG.png";
        public const string OpenTab_TabIcon_Path = DorranixFolder + "OpenTab_TabIcon.png";
        public const string CloseTab_TabIcon_Path = DorranixFolder + "CloseTab_TabIcon.png";
        public const string ProgressBar_Container01_Path = DorranixFolder + "ProgressBar_Container01.png";
        public const string ProgressBar_Indicator_Path = DorranixFolder + "ProgressBar_Indicator.png";
        public const string Empty_Path = DorranixFolder + "Empty.png";
        public const string UploadedContent_Assets_PreviewFrame_Path =
            DorranixFolder + "UploadedContent_Assets_PreviewFrame.png";

        //Fonts
        public const string SourceSansPro_Regular_Path = DorranixFolder + "Fonts/SourceSansPro-Regular.ttf";
        /// <summary>
        /// Font files live one level deeper, in a Fonts subfolder under the shared prefix.
        /// </summary>
        public const string SourceSansPro_Bold_Path = DorranixFolder + "Fonts/SourceSansPro-Bold.ttf";
        public const string Sony_Sketch_Path = DorranixFolder + "Fonts/Sony_Sketch.ttf";

        //Shaders
        public const string ShaderCubemapToLongLat360 = DorranixFolder + "Resources/Shader/CubeMapToLongLat.shader";
        /// <summary>
        /// Unlike the image constants, the shader path above adds a Resources/Shader subfolder
        /// beneath the prefix; the hand icons here come in plain and Selected pairs for each side.
        /// </summary>
        public const string HandLelfIcon_Path = DorranixFolder + "HandLeft.png";
        public const string HandLelfSelectedIcon_Path = DorranixFolder + "HandLeftSelected.png";

        public const string HandRightIcon_Path = DorranixFolder + "HandRight.png";

        public const string HandRightSelectedIcon_Path = DorranixFolder + "HandRightSelected.png";
        public const string WarningRoundIcon_Path = DorranixFolder + "WarningRound.png";
        public const string SectionBackground_Path = DorranixFolder + "SectionBackground.png";
        public const string Circle_Path = DorranixFolder + "Circle.png";

        /// <summary>
        /// Maps a category to its display label; for example Worlds yields "World", while
        /// AvatarAction yields the plural "Avatar Actions" unlike the singular labels for the other
        /// three.
        /// </summary>
        public static String GetCategoryName(CategoryType type)
        {
            switch (type)
            {
                case CategoryType.Avatars:
                    return "Avatar";
                case CategoryType.Wearables:
                    return "Wearable";
                case CategoryType.AvatarAction:
                    return "Avatar Actions";
                case CategoryType.Worlds:
                    return "World";
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Picks a header image from the icon constants above; Wearables has no image and gets
        /// String.Empty, same as an unlisted value.
        /// </summary>
        public static string GetHeaderPath(CategoryType type) => type switch
        {

            CategoryType.Worlds => Warning2x_Path,
            CategoryType.Avatars => HoverViewBG_Path,
            CategoryType.AvatarAction => Show_icon_Path,
            CategoryType.Wearables => String.Empty,
            _ => String.Empty
        };


        /// <summary>
        /// Returns a fixed foldout identifier per category; Wearables maps to "AccessoryFoldout",
        /// not a Wearable-named one.
        /// </summary>
        public static string GetFoldoutName(CategoryType type)
        {
            switch (type)
            {
                case CategoryType.Avatars:
                    return "AvatarFoldout";
                case CategoryType.Wearables:
                    return "AccessoryFoldout";
                case CategoryType.AvatarAction:
                    return "AvatarActionFoldout";
                case CategoryType.Worlds:
                    return "WorldFoldout";
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Each result ends in a slash so it can be joined directly with a file name; AvatarAction
        /// maps to "Animation/", and an unlisted value gives an empty string, leaving a joined path
        /// at the parent level.
        /// </summary>
        public static String GetCategoryFolder(CategoryType type)

        {
            switch (type)
            {
                case CategoryType.Avatars:
                    return "Avatar/";
                case CategoryType.Wearables:
                    return "Wearable/";
                case CategoryType.AvatarAction:
                    return "Animation/";
                case CategoryType.Worlds:
                    return "World/";
                default:
                    return String.Empty;
            }
        }
    }
}
