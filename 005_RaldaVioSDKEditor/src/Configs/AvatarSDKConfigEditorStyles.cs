// The box styles the avatar inspector pieces name (UIStyles, CustomGUIStyles, GUIStyles, GUIStylesFactory,
// GraphicsHelpers, EUI); no piece of the first commit holds them. Each is built from the editor's own styles.
using RaldaVio.SDK.Editor.Helpers;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs
{
    public static class UIStyles
    {
        public static GUIStyle BOX_WITH_PADDING_AND_MARGIN => new GUIStyle(EditorStyles.helpBox)
        {
            padding = new RectOffset(8, 8, 8, 8),
            margin = new RectOffset(4, 4, 4, 4)
        };
    }

    public static class CustomGUIStyles
    {
        public static GUIStyle OutlineBox => EditorStyles.helpBox;
    }

    public static partial class GUIStyles
    {
        public static GUIStyle Section => GUI.skin.box;
    }

    public static class GUIStylesFactory
    {
        public static GUIStyle whiteBackGroundStyle => new GUIStyle { normal = { background = GUIHelper.GetTextureWithColor(Color.white) } };
    }

    public static class GraphicsHelpers
    {
        public static GUIStyle VerticalGroup => GUI.skin.box;
    }

    public static class EUI
    {
        public static void BeginBox(bool useHelpBoxStyle)
        {
            EditorGUILayout.BeginVertical(useHelpBoxStyle ? EditorStyles.helpBox : GUI.skin.box);
        }

        public static void EndBox()
        {
            EditorGUILayout.EndVertical();
        }
    }
}
