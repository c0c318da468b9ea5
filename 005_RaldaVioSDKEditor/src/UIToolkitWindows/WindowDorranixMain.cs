/*
 * An editor window that, once per editor session on load, either opens itself or closes any open
 * instances, depending on DataController.ShowAtStartUpLoginView. When enabled, it fixes its size,
 * centres itself on the main editor window, clones a visual tree asset into Root and passes itself
 * to WindowDorranixMainBuildLogic. GetPage then looks up named elements under that Root.
 */
using RaldaVio.SDK.Tools;
using System.Linq;
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;
using RaldaVio.SDK.Controllers;

namespace RaldaVio.SDK.Editor.UIToolkitWindows
{
    public class WindowDorranixMain : EditorWindow
    {
        internal const string UXMLMainWindow = "Assets/RaldaVio/Resources/UIToolkit/WindowDorranix.uxml";
        public VisualElement Root;
        private Vector2 WindowSize = new Vector2(960, 594);
        public static void GetWindow() => GetWindow<WindowDorranixMain>(true);

        [InitializeOnLoadMethod]
        public static void CreateWindowAtStartup()
        {
            // SessionState keeps this flag only for the current editor session, so a script reload
            // returns here while a fresh editor launch runs the startup logic again.
            if (SessionState.GetBool($"{nameof(WindowDorranixMain)}.StartupHandled", false))
            {
                return;
            }

            SessionState.SetBool($"{nameof(WindowDorranixMain)}.StartupHandled", true);

            if (!DataController.ShowAtStartUpLoginView)
            {
                EditorApplication.delayCall += () =>
                {
                    Resources.FindObjectsOfTypeAll<WindowDorranixMain>().ToList().ForEach(window => window.Close());
                };
                return;
            }
            EditorApplication.delayCall += () => GetOrCreateWindow();
        }


        public static void GetOrCreateWindow()
        {
            GetWindow<WindowDorranixMain>(true);
        }

        private void OnEnable()
        {
            string windowsComplete = SDKStatics.AdgAsdfafArf0;

            titleContent = new GUIContent(SDKStatics.Asdfdsa);
            // Equal minimum and maximum sizes keep the window fixed at 960x594.
            minSize = WindowSize;
            maxSize = WindowSize;

            var mainWindowRect = EditorGUIUtility.GetMainWindowPosition();
            var center = mainWindowRect.center;
            // For example, a main window centred at (1280,720) gives a top-left corner of
            // (800,423).
            position = new Rect(center - WindowSize / 2f, WindowSize);

            //instantiate the UXML
            AssetDatabase.LoadAssetAtPath<VisualTreeAsset>(windowsComplete).CloneTree(Root = rootVisualElement);


            new WindowDorranixMainBuildLogic(this);
        }

        /// <summary>
        /// Root is assigned in OnEnable, and Q returns null when no element has the given name.
        /// </summary>
        public VisualElement GetPage(string pageName) => Root.Q<VisualElement>(pageName);
    }
}
