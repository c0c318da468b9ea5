using UnityEditor;
using RaldaVio.SDK.Editor.Helpers;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Windows
{
    /// <summary>
    /// Create an editor window.
    /// </summary>
    public class SDKWindow : EditorWindow
    {
        /// <summary>
        /// Most recently created window.
        /// </summary>
        public static SDKWindow _window;

        /// <summary>
        /// Is the window already open?
        /// </summary>
        public bool IsOpen = false;

        /// <summary>
        /// Type of the window.
        /// </summary>
        public SDKWindowType WindowType;

        /// <summary>
        /// Get the width of the window.
        /// </summary>
        public int GetWindowWidth {
            get {
                if (this == null)
                {
                    return 0;
                }
                return (int)position.width;
            }
        }

        /// <summary>
        /// Create a window.
        /// </summary>
        /// <typeparam name="T">Window class type.</typeparam>
        /// <param name="windowType">Window signal.</param>
        /// <returns>Created window.</returns>
        public static SDKWindow Generate<T>(SDKWindowType windowType) where T : class
        {
            // If it is not a window creation method in SDKWindowHelper, show an error message.
            if (EditorHelper.NameOfCallingClass() != typeof(SDKWindowHelper))
            {
                Debug.LogError("SDKWindowHelperを使用してウィンドウ生成してください。");
                return null;
            }

            // Window creation.
            _window = (SDKWindow)GetWindow(typeof(T), SDKWindowHelper.IsUtility(windowType), SDKWindowHelper.GetTitle(windowType));

            // Set min size.
            _window.minSize = SDKWindowHelper.GetMinSize(windowType);

            // Set max size.
            _window.maxSize = SDKWindowHelper.GetMaxSize(windowType);

            // Set window type.
            _window.WindowType = windowType;

            if (windowType == SDKWindowType.EXHIBITION_ROOM || windowType == SDKWindowType.BUILDING_INTERACTION)
            {
                // Set editor window type.
                UnityEditorWindowType unityEditorHelperWindow = (windowType == SDKWindowType.EXHIBITION_ROOM) ? UnityEditorWindowType.CONSOLE : UnityEditorWindowType.INSPECTOR;

                // Get editor window.
                EditorWindow unityEditorWindow = UnityEditorWindowTypeHelper.GetUintyEditorWindow(unityEditorHelperWindow);

                if (unityEditorWindow != null)
                {
                    // Get editor window position.
                    Rect unityEditorWindowPosition = unityEditorWindow.position;

                    // Positioning the center of the window.
                    Vector2 pos = unityEditorWindowPosition.center - SDKWindowHelper.GetMinSize(windowType) / 2;

                    // Set window position.
                    _window.position = new Rect(pos, SDKWindowHelper.GetMinSize(windowType));
                }
            }

            // Window display.
            _window.Show();

            return _window;
        }

        /// <summary>
        /// Run when enable.
        /// </summary>
        public virtual void OnEnable()
        {
            WindowGenerator.OnSwitchPlayMode += SwitchplayModeState;
        }

        /// <summary>
        /// Run when disable.
        /// </summary>
        public virtual void OnDisable()
        {

        }

        /// <summary>
        /// Run when window is focus.
        /// </summary>
        public virtual void OnFocus()
        {

        }

        /// <summary>
        /// Run when loss of window focus.
        /// </summary>
        public virtual void OnLostFocus()
        {

        }

        /// <summary>
        /// Run when window is destroy.
        /// </summary>
        public virtual void OnDestroy()
        {
            WindowGenerator.OnSwitchPlayMode -= SwitchplayModeState;
        }
        
        /// <summary>
        /// Run on each inspector update.
        /// </summary>
        public virtual void OnInspectorUpdate()
        {
            Repaint();
        }

        /// <summary>
        /// Process called within SDKWindow.
        /// </summary>
        public virtual void OnGUI()
        {
        }

        /// <summary>
        /// Initialize the window.
        /// </summary>
        public virtual void Init()
        {
        }

        /// <summary>
        /// Initialize the styles.
        /// </summary>
        public virtual void InitStyles()
        {
        }

        /// <summary>
        /// Initialize the buttons.
        /// </summary>
        public virtual void InitButtons()
        {
        }

        /// <summary>
        /// Can it be opened?
        /// </summary>
        /// <returns>True if it can be opened.</returns>
        public virtual bool IsCanOpen()
        {
            return true;
        }

        /// <summary>
        /// Window open.
        /// </summary>
        public virtual void Open()
        {
        }

        /// <summary>
        /// Window close.
        /// </summary>
        public virtual void CloseWindow()
        {
            // Close window.
            Close();
        }

        public virtual void SwitchplayModeState(PlayModeStateChange stateType)
        {
            switch (stateType)
            {
                case PlayModeStateChange.EnteredPlayMode:
                    CloseWindow();
                    break;

            }
        }
    }
}
