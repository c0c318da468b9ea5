// Stand-in for the editor's scene-view GUI and menus (Handles, HandleUtility, SceneView, GenericMenu,
// AdvancedDropdown, DragAndDrop), the Progress window and the reload/focus events. There is no scene view:
// handles draw nothing and return what they were given; a menu or dropdown, when shown, offers its items as
// buttons (recorded) that the host clicks by their text.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEditor
{
    public static class Handles
    {
        public delegate void CapFunction(int controlID, Vector3 position, Quaternion rotation, float size, EventType eventType);
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 p1, Vector3 p2) { }
        public static void DrawLine(Vector3 p1, Vector3 p2, float thickness) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireArc(Vector3 center, Vector3 normal, Vector3 from, float angle, float radius) { }
        public static void DrawSolidArc(Vector3 center, Vector3 normal, Vector3 from, float angle, float radius) { }
        public static void SphereHandleCap(int controlID, Vector3 position, Quaternion rotation, float size, EventType eventType) { }
        public static void ArrowHandleCap(int controlID, Vector3 position, Quaternion rotation, float size, EventType eventType) { }
        public static void Label(Vector3 position, string text) { }
        public static void Label(Vector3 position, string text, GUIStyle style) { }
        public static void Label(Vector3 position, GUIContent content, GUIStyle style) { }
        public static Vector3 PositionHandle(Vector3 position, Quaternion rotation) => position;
        public static Quaternion RotationHandle(Quaternion rotation, Vector3 position) => rotation;
        public static void TransformHandle(ref Vector3 position, ref Quaternion rotation) { }
    }

    public static class HandleUtility
    {
        /// <summary>
        /// Always 1 in this stub; Unity scales the size with the handle's distance from the scene
        /// view camera.
        /// </summary>
        public static float GetHandleSize(Vector3 position) => 1;
        public static void Repaint() { }
    }

    public partial class SceneView : EditorWindow
    {
        public static Action<SceneView> duringSceneGui;
        /// <summary>The host has no scene view.</summary>
        public static SceneView lastActiveSceneView => null;
        public Camera camera { get; }
        public static void RepaintAll() { }
    }

    public class GenericMenu
    {
        public delegate void MenuFunction();
        public delegate void MenuFunction2(object userData);
        readonly List<(string text, bool enabled, Action run)> items = new List<(string, bool, Action)>();

        /// <summary>
        /// The on flag is dropped here, while Unity shows a checkmark beside an item added with on
        /// set to true.
        /// </summary>
        public void AddItem(GUIContent content, bool on, MenuFunction func) => items.Add((content.text, true, () => func()));
        public void AddItem(GUIContent content, bool on, MenuFunction2 func, object userData) => items.Add((content.text, true, () => func(userData)));
        public void AddDisabledItem(GUIContent content) => items.Add((content.text, false, null));
        public void AddDisabledItem(GUIContent content, bool on) => AddDisabledItem(content);
        public void AddSeparator(string path) { }
        public int GetItemCount() => items.Count;
        public void ShowAsContext()
        {
            foreach (var (text, enabled, run) in items.ToArray())
                if (GUIRecorder.Button("MenuItem", text) && enabled) run();
        }
        public void DropDown(Rect position) => ShowAsContext();
    }

    public static class DragAndDrop
    {
        public static string[] paths { get; set; } = new string[0];
        public static UnityEngine.Object[] objectReferences { get; set; } = new UnityEngine.Object[0];
        public static void AcceptDrag() { }
    }

    public static class AssemblyReloadEvents
    {
        public delegate void AssemblyReloadCallback();
        public static event AssemblyReloadCallback beforeAssemblyReload;
        public static event AssemblyReloadCallback afterAssemblyReload;
    }

    public static partial class EditorApplication
    {
        public static event Action<bool> focusChanged;
        /// <summary>
        /// Both lock calls do nothing here, while Unity holds back assembly reloads until the lock
        /// is released.
        /// </summary>
        public static void LockReloadAssemblies() { }
        public static void UnlockReloadAssemblies() { }
    }

    /// <summary>The editor's background-progress list: items by id (the host can print them).</summary>
    public static class Progress
    {
        [Flags] public enum Options { None = 0, Sticky = 1, Indefinite = 2, Synchronous = 4, Managed = 8, Unmanaged = 16 }
        public static readonly Dictionary<int, (string name, string description, float progress)> Items = new Dictionary<int, (string, string, float)>();
        static int nextId;
        /// <summary>
        /// Options and parentId are ignored in this stub, while Unity nests the item under its
        /// parent and applies the options.
        /// </summary>
        public static int Start(string name, string description = null, Options options = Options.None, int parentId = -1)
        {
            Items[++nextId] = (name, description, 0);
            return nextId;
        }
        public static void Report(int id, float progress, string description = null)
        {
            if (Items.TryGetValue(id, out var item)) Items[id] = (item.name, description ?? item.description, progress);
        }
        public static int Remove(int id) { Items.Remove(id); return id; }
        public static bool Exists(int id) => Items.ContainsKey(id);
    }
}

namespace UnityEditor.IMGUI.Controls
{
    public class AdvancedDropdownState { }

    public class AdvancedDropdownItem
    {
        readonly List<AdvancedDropdownItem> children_ = new List<AdvancedDropdownItem>();
        public string name { get; set; }
        public int id { get; set; }
        public Texture2D icon { get; set; }
        public bool enabled { get; set; } = true;
        public IEnumerable<AdvancedDropdownItem> children => children_;
        public AdvancedDropdownItem(string name) { this.name = name; id = name.GetHashCode(); }
        public void AddChild(AdvancedDropdownItem child) => children_.Add(child);
        public void AddSeparator() { }
    }

    public abstract class AdvancedDropdown
    {
        protected Vector2 minimumSize { get; set; }
        protected AdvancedDropdown(AdvancedDropdownState state) { }
        protected abstract AdvancedDropdownItem BuildRoot();
        protected virtual void ItemSelected(AdvancedDropdownItem item) { }

        /// <summary>Offers the items as buttons; the one the host clicked is selected.</summary>
        public void Show(Rect rect)
        {
            IEnumerable<AdvancedDropdownItem> Leaves(AdvancedDropdownItem i) => i.children.Any() ? i.children.SelectMany(Leaves) : new[] { i };
            foreach (var item in Leaves(BuildRoot()).ToArray())
                if (GUIRecorder.Button("MenuItem", item.name) && item.enabled) { ItemSelected(item); return; }
        }
    }
}

namespace UnityEditorInternal
{
    public static class InternalEditorUtility
    {
        public static void RepaintAllViews() { }
    }
}
