// The host's UI part: runs the open windows and inspectors each frame, applies scripted input (clicks, field
// values, dialog answers, a drag and drop) one step after the other, selects an object to inspect, and prints
// what each window and inspector shows (UI Toolkit tree; IMGUI controls recorded in the last frame).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;
using Object = UnityEngine.Object;

namespace EditorHost
{
    public static partial class Host
    {
        /// <summary>The inspectors shown for the selected object (custom editors of its components).</summary>
        public static readonly List<Editor> Inspectors = new List<Editor>();

        static void OnStartUI()
        {
            AssetDatabase.Importers[".uxml"] = (file, type) => type.IsAssignableFrom(typeof(VisualTreeAsset)) ? VisualTreeAsset.Load(file) : null;
            AssetDatabase.Importers[".uss"] = (file, type) => type.IsAssignableFrom(typeof(StyleSheet)) ? ScriptableObject.CreateInstance<StyleSheet>() : null;
            Resources.ObjectSources.Add(() => Inspectors.ToArray());
            // The parts' folders (next to build/) hold the SDK's views and images as they stand in a project.
            var root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "..", ".."));
            AssetDatabase.SDKFolders.AddRange(Directory.GetDirectories(root, "0*_*"));
            EditorApplication.update += UIFrame;
        }

        /// <summary>One frame of the editor's UI: scheduled UI Toolkit work, then each window and inspector.</summary>
        static void UIFrame()
        {
            Guard(IVisualElementScheduledItem.Tick, "scheduled UI work");
            foreach (var window in EditorWindow.OpenWindows.ToArray())
                if (window) Guard(window.RunFrame, window.GetType().Name);
            // As the engine's inspector, rebuilt when the inspected object's components change.
            if (inspected.go && !inspected.go.GetComponents<Component>().SequenceEqual(inspected.components))
                ShowInspectors(inspected.go);
            foreach (var editor in Inspectors.ToArray())
                if (editor && editor.InspectorElement == null)
                    Guard(() => editor.LastControls = GUIRecorder.Run(editor.OnInspectorGUI), editor.GetType().Name + ".OnInspectorGUI");
        }

        /// <summary>Selects the object at a hierarchy path and shows the custom inspectors of its components.</summary>
        public static bool Inspect(string path)
        {
            Start();
            var go = GameObject.Find(path);
            if (go == null)
            {
                Debug.LogError("[Host] No object " + path + " in the open scene");
                return false;
            }
            Selection.activeGameObject = go;
            ShowInspectors(go);
            return true;
        }

        /// <summary>The inspected object and the components its inspectors were made for.</summary>
        static (GameObject go, Component[] components) inspected;

        static void ShowInspectors(GameObject go)
        {
            foreach (var old in Inspectors) Object.DestroyImmediate(old);
            Inspectors.Clear();
            inspected = (go, go.GetComponents<Component>());
            foreach (var c in inspected.components)
            {
                if (Editor.EditorTypeFor(c.GetType()) == null) continue;
                Guard(() =>
                {
                    var editor = Editor.CreateEditor(c);
                    Inspectors.Add(editor);
                    editor.InspectorElement = editor.CreateInspectorGUI();
                }, "inspector of " + c.GetType().Name);
            }
        }

        /// <summary>Closes every window and inspector (tests start clean).</summary>
        public static void CloseAll()
        {
            foreach (var w in EditorWindow.OpenWindows.ToArray()) Guard(w.Close, "closing " + w.GetType().Name);
            foreach (var e in Inspectors) Object.DestroyImmediate(e);
            Inspectors.Clear();
            inspected = default;
            GUIRecorder.Input.Clear();
            EditorUtility.Answers.Clear();
            DragAndDrop.paths = new string[0];
        }

        // ---- scripted input ----

        static IEnumerable<VisualElement> Roots() =>
            EditorWindow.OpenWindows.AsEnumerable().Reverse().Where(w => w).Select(w => w.rootVisualElement)
                .Concat(Inspectors.Where(e => e && e.InspectorElement != null).Select(e => e.InspectorElement));

        static bool Shown(VisualElement e) => e == null || e.style.display != DisplayStyle.None && Shown(e.parent);

        static string TextOf(VisualElement e) => e is TextElement t ? t.text : e is Toggle g ? g.text : null;

        /// <summary>The shown UI Toolkit element known by this text (its name, its text or its field label).</summary>
        public static VisualElement FindElement(string key, bool field)
        {
            var found = Roots().SelectMany(r => r.SelfAndDescendants()).Where(e => Shown(e) && (e.name == key || (field ? LabelOf(e) == key : TextOf(e) == key)));
            if (field) found = found.Where(e => ValueProperty(e) != null);
            return found.OrderBy(e => e.enabledInHierarchy ? 0 : 1).FirstOrDefault();
        }

        static string LabelOf(VisualElement e) => e.GetType().GetProperty("label")?.GetValue(e) as string;
        static System.Reflection.PropertyInfo ValueProperty(VisualElement e) =>
            e.GetType().GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(INotifyValueChanged<>)) ? e.GetType().GetProperty("value") : null;

        /// <summary>Clicks a UI Toolkit element as the mouse would: enter, down, up, click, leave.</summary>
        public static void Click(VisualElement e)
        {
            if (!e.enabledInHierarchy)
            {
                Debug.LogWarning("[Host] " + (!string.IsNullOrEmpty(e.name) ? e.name : TextOf(e)) + " is disabled");
                return;
            }
            e.SendEvent(new MouseEnterEvent());
            e.SendEvent(new PointerEnterEvent());
            e.SendEvent(new MouseDownEvent());
            e.SendEvent(new PointerDownEvent());
            e.SendEvent(new MouseUpEvent());
            e.SendEvent(new PointerUpEvent());
            e.SendEvent(new ClickEvent());
            e.SendEvent(new MouseLeaveEvent());
            e.SendEvent(new PointerLeaveEvent());
        }

        /// <summary>Types a value into a UI Toolkit field: focus, set (sends its change event), leave.</summary>
        public static void SetValue(VisualElement e, string value)
        {
            var p = ValueProperty(e);
            e.Focus();
            p.SetValue(e, GUIRecorder.Parse(value, p.PropertyType));
            e.Blur();
        }

        /// <summary>Puts the pointer over a UI Toolkit element (enter events; it stays there).</summary>
        public static void Hover(VisualElement e)
        {
            e.SendEvent(new MouseEnterEvent());
            e.SendEvent(new PointerEnterEvent());
        }

        const string HoverStep = "\0hover", DragStep = "\0drag", DropStep = "\0drop";

        /// <summary>Lets go of the held drag over the IMGUI control drawn with this text in the focused window (a
        /// repaint with the pointer at its rect, then a DragExited event there); the drag is over then.</summary>
        static void Drop(string text)
        {
            var window = EditorWindow.focusedWindow;
            var control = window ? window.LastControls.FirstOrDefault(c => c.Label == text) : null;
            if (control == null) Debug.LogWarning("[Host] Nothing shown to drop on: " + text);
            else foreach (var type in new[] { EventType.Repaint, EventType.DragExited }) // the pointer goes there, then lets go
                GUIRecorder.Run(() => MonoBehaviour.Invoke(window, "OnGUI"), new Event { type = type, mousePosition = control.Rect.center });
            DragAndDrop.paths = new string[0];
        }

        /// <summary>Applies scripted input in order: "--click TEXT", "--hover TEXT", "--set NAME=VALUE", "--answer yes|no",
        /// "--drag PATH" (adds a file or folder to the drag held over the editor), "--drop TEXT". Each step goes to a
        /// UI Toolkit element when one is shown, else to the IMGUI controls of the next frames; frames are pumped
        /// after each step.</summary>
        public static void RunInput(IList<(string kind, string value)> steps, int framesPerStep)
        {
            Start();
            foreach (var (kind, value) in steps.Where(s => s.kind == "--answer")) EditorUtility.Answers.Enqueue(value);
            var pending = steps.Where(s => s.kind != "--answer").Select(s => s.kind == "--set"
                ? new KeyValuePair<string, string>(s.value.Split('=')[0], s.value.Substring(s.value.IndexOf('=') + 1))
                : new KeyValuePair<string, string>(s.value, s.kind == "--hover" ? HoverStep : s.kind == "--drag" ? DragStep : s.kind == "--drop" ? DropStep : null)).ToList();
            while (pending.Count > 0)
            {
                var step = pending[0];
                if (step.Value == DragStep || step.Value == DropStep)
                {
                    pending.RemoveAt(0);
                    Guard(() => { if (step.Value == DropStep) Drop(step.Key); else DragAndDrop.paths = DragAndDrop.paths.Append(step.Key).ToArray(); }, "input " + step.Key);
                    Frames(framesPerStep);
                    continue;
                }
                var element = FindElement(step.Key, step.Value != null && step.Value != HoverStep);
                if (element != null)
                {
                    pending.RemoveAt(0);
                    Guard(() => { if (step.Value == null) Click(element); else if (step.Value == HoverStep) Hover(element); else SetValue(element, step.Value); }, "input " + step.Key);
                    Frames(framesPerStep);
                    continue;
                }
                // IMGUI: controls take the input from the head of the list, in order, as they are drawn.
                GUIRecorder.Input.Clear();
                GUIRecorder.Input.AddRange(pending);
                Frames(1);
                var taken = pending.Count - GUIRecorder.Input.Count;
                GUIRecorder.Input.Clear();
                if (taken == 0)
                {
                    Debug.LogWarning("[Host] Nothing shown to " + (step.Value == null ? "click: " : "set: ") + step.Key);
                    taken = 1;
                }
                pending.RemoveRange(0, taken);
                Frames(framesPerStep);
            }
        }

        /// <summary>Runs frames, giving background work (web requests) a moment between them.</summary>
        public static void Frames(int count)
        {
            for (var i = 0; i < count; i++)
            {
                Pump(1);
                System.Threading.Thread.Sleep(10);
            }
        }

        // ---- what the UI shows ----

        /// <summary>What each open window and inspector shows.</summary>
        public static string DescribeUI()
        {
            var sb = new StringBuilder();
            foreach (var w in EditorWindow.OpenWindows.Where(w => w))
            {
                sb.AppendLine($"Window \"{w.titleContent?.text}\" ({w.GetType().Name}):");
                Describe(sb, w.rootVisualElement, 1);
                foreach (var c in w.LastControls) sb.AppendLine("  " + c);
            }
            if (Selection.activeGameObject != null) sb.AppendLine($"Inspector: {Selection.activeGameObject.name}");
            foreach (var e in Inspectors.Where(e => e))
            {
                sb.AppendLine($"  {e.target?.GetType().Name} ({e.GetType().Name}):");
                if (e.InspectorElement != null) Describe(sb, e.InspectorElement, 2);
                foreach (var c in e.LastControls) sb.AppendLine("    " + c);
            }
            if (EditorUtility.ProgressBar is (string, string, float) bar) sb.AppendLine($"Progress bar: {bar.title}: {bar.info} ({bar.progress:P0})");
            foreach (var p in Progress.Items.Values) sb.AppendLine($"Progress: {p.name}: {p.description} ({p.progress:P0})");
            return sb.ToString();
        }

        /// <summary>One line per shown element that has a text or a value, is a control, or is listened to (a
        /// button or checkbox built from plain elements): type, name, text, value (a password field's masked);
        /// hidden elements are left out.</summary>
        public static void Describe(StringBuilder sb, VisualElement e, int depth)
        {
            if (e.style.display == DisplayStyle.None) return;
            var text = TextOf(e);
            var value = ValueProperty(e)?.GetValue(e);
            if (e is TextField { isPasswordField: true } password) value = new string(password.maskChar, password.value.Length);
            var line = !string.IsNullOrEmpty(text) || value != null || e.GetType() != typeof(VisualElement) || e.HasCallbacks;
            if (line)
            {
                sb.Append(' ', depth * 2).Append(e.GetType().Name);
                if (!string.IsNullOrEmpty(e.name)) sb.Append(" #").Append(e.name);
                if (!string.IsNullOrEmpty(text)) sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
                if (value != null) sb.Append(" = ").Append(GUIRecorder.Show(value));
                if (!e.enabledInHierarchy) sb.Append(" (disabled)");
                sb.AppendLine();
            }
            foreach (var c in e.Children()) Describe(sb, c, line ? depth + 1 : depth);
        }
    }
}
