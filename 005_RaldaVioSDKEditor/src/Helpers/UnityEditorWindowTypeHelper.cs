/*
 * Maps UnityEditorWindowType values to the full type names of Unity's built-in editor window
 * classes. GetUintyEditorWindow uses that alias to find a loaded window: it scans every
 * EditorWindow object and returns the first one whose runtime type full name matches exactly.
 */
using UnityEditor;
using UnityEngine;
using RaldaVio.SDK.Editor.Windows;

namespace RaldaVio.SDK.Editor.Helpers
{
    public static class UnityEditorWindowTypeHelper
    {
        public static string ToWindowsAlias(this UnityEditorWindowType editorType)
        {
            switch (editorType)
            {
                case UnityEditorWindowType.GAME:
                    return "UnityEditor.GameView";
                case UnityEditorWindowType.PROJECT:
                    return "UnityEditor.ProjectBrowser";
                case UnityEditorWindowType.ANIMATION:
                    return "UnityEditor.AnimationWindow";
                case UnityEditorWindowType.SCENE:
                    return "UnityEditor.SceneView";
                case UnityEditorWindowType.INSPECTOR:
                    return "UnityEditor.InspectorWindow";
                default:
                    // Values without a case here get no alias, so no window lookup is made for
                    // them by name.
                    return string.Empty;
            }
        }

        public static EditorWindow GetUintyEditorWindow(this UnityEditorWindowType windowType)
        {
            // FindObjectsOfTypeAll returns all loaded EditorWindow objects, including hidden ones,
            // not only windows on screen.
            EditorWindow[] allWindows = (EditorWindow[])Resources.FindObjectsOfTypeAll(typeof(EditorWindow));
            for (int i = 0; i < allWindows.Length; i++)
            {
                EditorWindow window = allWindows[i];
                if (window == null)
                {
                    continue;
                }

                // The comparison is exact and case-sensitive, and array order decides which window
                // wins when several of one type are loaded.
                if (window.GetType().FullName == windowType.ToWindowsAlias())
                {
                    return window;
                }
            }

            // Callers get null when no window of the requested type is loaded.
            return null;
        }
    }
}
