using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Styles
{
    /// <summary>Styles shared by the uploaded-content tabs.</summary>
    public static class StyleBag
    {
        public static GUIStyle TitleLabel => EditorStyles.boldLabel;
    }
}

namespace RaldaVio.SDK.Editor.UploadedContent
{
    /// <summary>Texts of the uploaded-content buttons.</summary>
    public static class ButtonsTextMessages
    {
        public const string DELETE_BTN = "Delete";
    }
}
