/*
 * Shows a small editor window with a documentation button and a checkbox bound to
 * WorldTestingInitializationManager.Autolaunch. OnEnable fixes the size and title, then ShowWindow
 * records the window in Instance and calls Init to rebuild its controls from a UXML asset. After
 * each script reload, any open copies are closed.
 */
using System.Linq;
using RaldaVio.SDK.Editor.UIToolkitWindows.HelpPanels;
using RaldaVio.SDK.Managers;
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;

namespace RaldaVio.SDK.Editor.UIToolkitWindows
{
    public class WindowWorldTesting : EditorWindow
    {
        public static WindowWorldTesting Instance;
        
        private VisualElement _root;
        private readonly Vector2 _windowSize = new Vector2(520, 160);

        // Components
        private CUIToolkitCheckbox _checkBoxAutolaunch;

        //Linkd

        private const string DOC_URL = "https://docs.example/documentation/sdk/worlds/world-testing";

        public static WindowWorldTesting ShowWindow()
        {
            // Passing true requests a utility window and reuses an open one.
            var window = GetWindow<WindowWorldTesting>(true);
            Instance = window;
            window.Init();

            return window;
        }

        private void OnEnable()
        {
            // Equal min and max sizes stop resizing.
            minSize = _windowSize;
            maxSize = _windowSize;
            
            _root = rootVisualElement;
            titleContent = new GUIContent(i18n.WindowWorldTesting_Module_Name);
        }

        [InitializeOnLoadMethod]
        public static void CleanWindowOnInit()
        {
            void Close()
            {
                Resources.FindObjectsOfTypeAll<WindowWorldTesting>()
                    .ToList()
                    .ForEach(window => { window.Close(); });
            }

            // Closing is deferred to a delayCall so it runs after the reload finishes.
            EditorApplication.delayCall += Close;
        }

        private void SetAutolaunch(bool value)
        {
            // The checkbox is null until Init succeeds; the setting is stored regardless.
            _checkBoxAutolaunch?.SetValue(value);

            WorldTestingInitializationManager.Autolaunch = value;
        }

        private void Init()
        {
            // Clearing first keeps repeated ShowWindow calls from stacking duplicate controls.
            _root?.Clear();
            var visualTree = AssetDatabase.LoadAssetAtPath<VisualTreeAsset>(AssetPaths.Editor.UI.UIToolkit.WindowWorldTesting);
            if (visualTree == null)
            {
                Debug.LogError(i18n.WindowWorldTesting_VisualTreeError);
                return;
            }

            visualTree.CloneTree(_root);

            var container = _root?.Q<VisualElement>("windowWorldTestingButtonsContainer");

            new CUIToolkitButton(container, i18n.WindowWorldTestingDocumentation_Btn, () => { Application.OpenURL(DOC_URL); });
            // The checkbox starts from the stored setting, and its changes go through
            // SetAutolaunch.
            _checkBoxAutolaunch = new CUIToolkitCheckbox(container, i18n.WindowWorldTesting_Autolaunch,
                WorldTestingInitializationManager.Autolaunch, SetAutolaunch, null);
        }
    }
}
