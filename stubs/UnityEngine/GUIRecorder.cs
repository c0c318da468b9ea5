// Stand-in for the IMGUI event loop's input and output: each control drawn in the current frame is recorded
// (kind, label, value) and returns the value the host scripted for it (by label or control name), else the
// value passed in; a button returns true once when the host clicked it by its text. Controls are laid out in one
// column 400 wide, a line each; EditorGUILayout's groups get rects there, which code tests the pointer against.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public static class GUIRecorder
    {
        public class Control
        {
            public string Kind, Label, Value;
            public bool Disabled;
            public Rect Rect;
            public override string ToString() => $"{Kind} \"{Label}\"{(Value == null ? "" : " = " + Value)}{(Disabled ? " (disabled)" : "")}";
        }

        /// <summary>The controls drawn since the last Begin (one window's or inspector's frame).</summary>
        public static List<Control> Controls = new List<Control>();
        /// <summary>Scripted input in order: a click (Value null) on a button by its text or control name, or a
        /// value set into a field by its label or control name. Only the first entry can be taken; taking it
        /// removes it, so input is applied one step after the other, as a user would.</summary>
        public static readonly List<KeyValuePair<string, string>> Input = new List<KeyValuePair<string, string>>();

        static string lastLabel = "";
        /// <summary>The name the next control is known by (GUI.SetNextControlName, or a property's name).</summary>
        public static string nextControlName;

        static float y;
        static Stack<float> groups = new Stack<float>();

        /// <summary>Runs one OnGUI pass (a repaint, else the event given) and returns the controls it drew.</summary>
        public static List<Control> Run(Action onGUI, Event e = null)
        {
            var (outer, outerY, outerGroups) = (Controls, y, groups);
            var mine = Controls = new List<Control>();
            (y, groups) = (0, new Stack<float>());
            lastLabel = "";
            GUI.changed = false;
            GUI.enabled = true;
            Event.current = e ?? new Event { type = EventType.Repaint };
            try { onGUI(); }
            finally { (Controls, y, groups) = (outer, outerY, outerGroups); GUI.enabled = true; }
            return mine;
        }

        /// <summary>A layout group's rect: it starts on the next line and, without a height option, reaches to the
        /// bottom of the view; after one with a height, the next control goes below it.</summary>
        public static Rect BeginGroup(GUILayoutOption[] options)
        {
            var height = GUILayoutUtility.Nominal(options, 400, 0).height;
            groups.Push(y + height);
            return new Rect(0, y, 400, height > 0 ? height : 10000);
        }

        public static void EndGroup() => y = Math.Max(y, groups.Count > 0 ? groups.Pop() : 0);

        static void Add(Control c)
        {
            c.Rect = new Rect(0, y, 400, 18);
            y += 18;
            Controls.Add(c);
        }

        public static string Text(object label) => label is GUIContent c ? (string.IsNullOrEmpty(c.text) ? c.tooltip ?? "" : c.text) : label as string ?? (label as Texture)?.name ?? "";

        static bool Take(bool click, string label, string name, out string value)
        {
            value = null;
            if (!GUI.enabled || Input.Count == 0 || (Input[0].Value == null) != click || Input[0].Key != label && (name == null || Input[0].Key != name)) return false;
            value = Input[0].Value;
            Input.RemoveAt(0);
            return true;
        }

        /// <summary>Records a text label; an unlabelled control that follows is known by it.</summary>
        public static void Label(string kind, object text)
        {
            var s = Text(text);
            if (s != "") lastLabel = s;
            Add(new Control { Kind = kind, Label = s, Disabled = !GUI.enabled });
            nextControlName = null;
        }

        public static bool Button(string kind, object text)
        {
            var s = Text(text);
            var name = nextControlName;
            nextControlName = null;
            var clicked = Take(true, s, name, out _);
            Add(new Control { Kind = kind, Label = s, Disabled = !GUI.enabled });
            if (clicked) GUI.changed = true;
            return clicked;
        }

        /// <summary>Records a field and returns its scripted value (parsed by parse, else by type), else value.</summary>
        public static T Field<T>(string kind, object label, T value, Func<string, T> parse = null, Func<T, string> show = null)
        {
            var s = Text(label);
            if (s == "") s = lastLabel;
            var name = nextControlName;
            nextControlName = null;
            if (Take(false, s, name, out var set))
            {
                var parsed = parse != null ? parse(set) : (T)Parse(set, typeof(T));
                if (!Equals(parsed, value)) GUI.changed = true;
                value = parsed;
            }
            Add(new Control { Kind = kind, Label = s, Value = show != null ? show(value) : Show(value), Disabled = !GUI.enabled });
            return value;
        }

        public static string Show(object value)
        {
            switch (value)
            {
                case null: return "null";
                case float f: return f.ToString(CultureInfo.InvariantCulture);
                case double d: return d.ToString(CultureInfo.InvariantCulture);
                case Object o: return o ? o.name : "None";
                default: return value.ToString();
            }
        }

        public static object Parse(string s, Type type)
        {
            var c = CultureInfo.InvariantCulture;
            if (type == typeof(string)) return s;
            if (type == typeof(bool)) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) || s.Equals("yes", StringComparison.OrdinalIgnoreCase);
            if (type.IsEnum) return Enum.Parse(type, s, true);
            if (type == typeof(Color) && ColorUtility.TryParseHtmlString(s, out var color)) return color;
            if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Vector4) || type == typeof(Color))
            {
                var v = s.Trim('(', ')').Split(',').Select(x => float.Parse(x, c)).Concat(new float[4]).ToArray();
                if (type == typeof(Vector2)) return new Vector2(v[0], v[1]);
                if (type == typeof(Vector3)) return new Vector3(v[0], v[1], v[2]);
                if (type == typeof(Color)) return new Color(v[0], v[1], v[2], v[3]);
                return new Vector4(v[0], v[1], v[2], v[3]);
            }
            return Convert.ChangeType(s, type, c);
        }
    }
}
