using UnityEngine;

namespace RaldaVio.SDK.Editor.Css
{
    /// <summary>Texts, signs and background images (editor resources) of the import window.</summary>
    public static class Default
    {
        public const string EMPTY = "";
        public const string ASSETS = "Assets";
        public const string SLASH_SIGN = "/";
        public const string ALL_EXTENSION = "*.*";
        public const string IMPORT = "Import";
        public const string IMPORT_FILES = "Files to import";
        public const string SIZE = "Size";
        public const string TYPE = "Type";
        public const string DELETE = "Delete";
        public const string DELETE_SIGN = "x";
        public const string BYTE = " bytes";
        public const string OPEN_AGAIN = "Open again";
        public const string REALOAD_LINK_MEG = "Drop the files to import here";
        public const string NOTIFICATION_BG_PATH = ResourcesPaths.NotificationRectangleBG_Path;
        public const string TOGGLE_NORMAL_BG_PATH = ResourcesPaths.Checkmark_Normal_Path;
        public const string TOGGLE_FOCUSED_BG_PATH = ResourcesPaths.Checkmark_Focused_Path;
        public const string IMPORT_VIEW_BG_PATH = ResourcesPaths.NormalViewBG_Path;
        public const string IMPORT_VIEW_HOVER_BG_PATH = ResourcesPaths.HoverViewBG_Path;
    }

    /// <summary>Styles of the import window.</summary>
    public static class Styles
    {
        public static GUIStyle Background => GUI.skin.box;
        public static GUIStyle TitleStyle => GUI.skin.label;
        public static GUIStyle Label => GUI.skin.label;
        public static GUIStyle Toggle => GUI.skin.toggle;
        public static GUIStyle DeleteButton => GUI.skin.button;
    }

    /// <summary>Messages of the import window.</summary>
    public static class ValidationMessage
    {
        public const string CAN_DROP_MSG = "Drop the files to import them.";
        public const string CATEGORY_SELECT_TO_BUILD = "Select the folder to import into";
        public const string PROJECT_SELECT_PATH_WARNING_MESSAGE = "No folder selected.";
        public const string SELECT_PATH_WARNING_MESSAGE = "Select a folder inside the project's Assets folder.";
        public const string IMPORT_EXIST = "A file of that name is already in the list.";
    }
}
