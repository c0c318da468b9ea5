// Stand-in for UnityEditor.EditorWindow: open windows are kept in a list; the host runs their messages
// (CreateGUI once when shown; Update, OnInspectorUpdate and OnGUI each frame) and prints what they show.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

namespace UnityEditor
{
    public partial class EditorWindow : ScriptableObject
    {
        /// <summary>The windows open now, in the order they were shown.</summary>
        public static readonly List<EditorWindow> OpenWindows = new List<EditorWindow>();
        public static EditorWindow focusedWindow { get; private set; }
        /// <summary>
        /// This stub gives the focused window, not the window under the mouse as Unity does.
        /// </summary>
        public static EditorWindow mouseOverWindow => focusedWindow;

        static EditorWindow() => Resources.ObjectSources.Add(() => OpenWindows.ToArray());

        VisualElement root;
        bool guiCreated;

        public VisualElement rootVisualElement => root ?? (root = new VisualElement { name = "rootVisualContainer" });
        public GUIContent titleContent { get; set; }

        public EditorWindow() { titleContent = new GUIContent(GetType().Name); }
        public Rect position { get; set; } = new Rect(0, 0, 640, 480);
        public Vector2 minSize { get; set; } = new Vector2(100, 100);
        public Vector2 maxSize { get; set; } = new Vector2(4000, 4000);
        public bool maximized { get; set; }
        public bool wantsMouseMove { get; set; }
        public bool wantsMouseEnterLeaveWindow { get; set; }
        public bool autoRepaintOnSceneChange { get; set; }
        public bool hasFocus => focusedWindow == this;
        /// <summary>
        /// Always false in this stub, unlike Unity, which reports whether the window is docked.
        /// </summary>
        public bool docked => false;
        /// <summary>The IMGUI controls recorded in this window's last OnGUI.</summary>
        public List<GUIRecorder.Control> LastControls = new List<GUIRecorder.Control>();

        public static T GetWindow<T>() where T : EditorWindow => GetWindow<T>(false, null, true);
        public static T GetWindow<T>(bool utility) where T : EditorWindow => GetWindow<T>(utility, null, true);
        public static T GetWindow<T>(string title) where T : EditorWindow => GetWindow<T>(false, title, true);
        public static T GetWindow<T>(string title, bool focus) where T : EditorWindow => GetWindow<T>(false, title, focus);
        public static T GetWindow<T>(bool utility, string title) where T : EditorWindow => GetWindow<T>(utility, title, true);
        public static T GetWindow<T>(bool utility, string title, bool focus) where T : EditorWindow => (T)GetWindow(typeof(T), utility, title, focus);
        /// <summary>
        /// The dock targets are ignored in this stub, and the call is the same as
        /// GetWindow&lt;T&gt;().
        /// </summary>
        public static T GetWindow<T>(params Type[] desiredDockNextTo) where T : EditorWindow => GetWindow<T>();
        public static EditorWindow GetWindow(Type t) => GetWindow(t, false, null, true);
        public static EditorWindow GetWindow(Type t, bool utility) => GetWindow(t, utility, null, true);
        public static EditorWindow GetWindow(Type t, bool utility, string title) => GetWindow(t, utility, title, true);
        public static EditorWindow GetWindow(Type t, bool utility, string title, bool focus)
        {
            var window = OpenWindows.FirstOrDefault(w => w && t.IsInstanceOfType(w));
            if (window == null)
            {
                window = (EditorWindow)CreateInstance(t);
                if (title != null) window.titleContent = new GUIContent(title);
                window.Show();
            }
            else if (title != null) window.titleContent = new GUIContent(title);
            if (focus) window.Focus();
            return window;
        }
        public static T CreateWindow<T>(string title = null) where T : EditorWindow
        {
            var window = CreateInstance<T>();
            if (title != null) window.titleContent = new GUIContent(title);
            window.Show();
            window.Focus();
            return window;
        }
        public static bool HasOpenInstances<T>() where T : EditorWindow => OpenWindows.Any(w => w && w is T);
        public static void FocusWindowIfItsOpen(Type t) => OpenWindows.FirstOrDefault(w => w && t.IsInstanceOfType(w))?.Focus();
        public static void FocusWindowIfItsOpen<T>() where T : EditorWindow => FocusWindowIfItsOpen(typeof(T));

        public void Show() => Show(false);
        public void Show(bool immediateDisplay)
        {
            if (!OpenWindows.Contains(this)) OpenWindows.Add(this);
            if (guiCreated) return;
            guiCreated = true;
            MonoBehaviour.Invoke(this, "CreateGUI");
        }
        public void ShowUtility() => Show();
        public void ShowPopup() => Show();
        public void ShowAuxWindow() => Show();
        /// <summary>
        /// This stub returns at once, unlike Unity, whose ShowModal blocks until the window closes.
        /// </summary>
        public void ShowModal() => Show();
        public void ShowModalUtility() => Show();
        public void ShowTab() => Show();
        public void ShowNotification(GUIContent notification) => Debug.Log("[Notification] " + notification.text);
        public void RemoveNotification() { }
        /// <summary>
        /// This stub does nothing here, and OnGUI runs only through RunFrame, whereas Unity
        /// schedules a repaint of the window.
        /// </summary>
        public void Repaint() { }
        public void Focus()
        {
            if (focusedWindow == this) return;
            var old = focusedWindow;
            focusedWindow = this;
            if (old) MonoBehaviour.Invoke(old, "OnLostFocus");
            MonoBehaviour.Invoke(this, "OnFocus");
        }
        public void Close() => DestroyImmediate(this);
        protected override void OnDestroyed()
        {
            OpenWindows.Remove(this);
            if (focusedWindow == this) focusedWindow = null;
            MonoBehaviour.Invoke(this, "OnDisable");
            MonoBehaviour.Invoke(this, "OnDestroy");
        }

        /// <summary>Runs one editor frame of this window: Update, OnInspectorUpdate, then OnGUI (recorded).</summary>
        public void RunFrame()
        {
            MonoBehaviour.Invoke(this, "Update");
            if (!this) return;
            MonoBehaviour.Invoke(this, "OnInspectorUpdate");
            if (!this) return;
            LastControls = GUIRecorder.Run(() => MonoBehaviour.Invoke(this, "OnGUI"));
        }
    }
}
