// Stand-in for UnityEditor's immediate-mode editor GUI (EditorGUILayout, EditorGUI, EditorStyles,
// EditorGUIUtility, MessageType): each control is recorded by GUIRecorder and returns the host's scripted
// value for it, else the value passed in. Nothing is drawn; rects are nominal, the layout groups' GUIRecorder's.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public enum MessageType { None, Info, Warning, Error }

    /// <summary>
    /// Each style here carries only its name and a bold or word-wrap flag; Unity's built-in editor
    /// styles also carry fonts, padding and backgrounds.
    /// </summary>
    public static class EditorStyles
    {
        public static GUIStyle label = new GUIStyle("label"), boldLabel = new GUIStyle("boldLabel") { fontStyle = FontStyle.Bold },
            miniLabel = new GUIStyle("miniLabel"), miniBoldLabel = new GUIStyle("miniBoldLabel") { fontStyle = FontStyle.Bold },
            largeLabel = new GUIStyle("largeLabel"), whiteLargeLabel = new GUIStyle("whiteLargeLabel"), helpBox = new GUIStyle("helpBox"),
            textField = new GUIStyle("textField"), textArea = new GUIStyle("textArea"), popup = new GUIStyle("popup"),
            toolbarButton = new GUIStyle("toolbarButton"), foldout = new GUIStyle("foldout"), miniButton = new GUIStyle("miniButton"),
            wordWrappedLabel = new GUIStyle("wordWrappedLabel") { wordWrap = true }, centeredGreyMiniLabel = new GUIStyle("centeredGreyMiniLabel");
    }

    public static partial class EditorGUIUtility
    {
        public static float singleLineHeight => 18;
        public static float standardVerticalSpacing => 2;
        public static float labelWidth { get; set; } = 150;
        public static float fieldWidth { get; set; } = 50;
        /// <summary>
        /// A fixed width in this stub, where Unity reports the width of the view now being drawn; R
        /// and GetControlRect build their rects from it.
        /// </summary>
        public static float currentViewWidth => 400;
        /// <summary>
        /// Always true here; Unity answers by the editor skin in use.
        /// </summary>
        public static bool isProSkin => true;
        public static bool wideMode { get; set; } = true;
        /// <summary>
        /// A fixed 1920 by 1080 rect rather than the main editor window's real position.
        /// </summary>
        public static Rect GetMainWindowPosition() => new Rect(0, 0, 1920, 1080);
        /// <summary>
        /// Empty here; Unity highlights the object in the Project or Hierarchy window.
        /// </summary>
        public static void PingObject(Object obj) { }
        public static void PingObject(int targetInstanceID) { }
        public static void AddCursorRect(Rect position, MouseCursor mouse) { }
        public static void AddCursorRect(Rect position, MouseCursor mouse, int controlID) { }
        /// <summary>
        /// The icon name is ignored and an empty GUIContent is returned, where Unity loads the
        /// named built-in icon.
        /// </summary>
        public static GUIContent IconContent(string name) => new GUIContent();
        /// <summary>
        /// The text is used as given, with no localization as Unity applies.
        /// </summary>
        public static GUIContent TrTextContent(string text, string tooltip = null) => new GUIContent(text, tooltip);
        /// <summary>An asset under "Assets/Editor Default Resources/", else at the path itself.</summary>
        public static Object Load(string path) => AssetDatabase.LoadAssetAtPath("Assets/Editor Default Resources/" + path, typeof(Object)) ?? AssetDatabase.LoadAssetAtPath(path, typeof(Object));
    }

    public enum MouseCursor { Arrow, Text, ResizeVertical, ResizeHorizontal, Link, SlideArrow, ResizeUpRight, ResizeUpLeft, MoveArrow, RotateArrow, ScaleArrow, ArrowPlus, ArrowMinus, Pan, Orbit, Zoom, FPS, CustomCursor, SplitResizeUpDown, SplitResizeLeftRight }

    public class EditorGUI
    {
        static readonly Stack<bool> changeChecks = new Stack<bool>();
        static readonly Stack<bool> disabled = new Stack<bool>();
        public static int indentLevel { get; set; }
        /// <summary>
        /// Only stored: no control in this stub reads it, whereas Unity's fields show a mixed-value
        /// dash while it is set.
        /// </summary>
        public static bool showMixedValue { get; set; }

        public static void BeginChangeCheck() { changeChecks.Push(GUI.changed); GUI.changed = false; }
        public static bool EndChangeCheck()
        {
            var changed = GUI.changed;
            GUI.changed = (changeChecks.Count > 0 && changeChecks.Pop()) | changed;
            return changed;
        }
        public static void BeginDisabledGroup(bool disable) { disabled.Push(GUI.enabled); GUI.enabled &= !disable; }
        public static void EndDisabledGroup() => GUI.enabled = disabled.Count == 0 || disabled.Pop();

        public struct DisabledScope : IDisposable
        {
            public DisabledScope(bool disabled) => BeginDisabledGroup(disabled);
            public void Dispose() => EndDisabledGroup();
        }
        public class ChangeCheckScope : IDisposable
        {
            bool done, changed_;
            public ChangeCheckScope() => BeginChangeCheck();
            public bool changed { get { if (!done) { done = true; changed_ = EndChangeCheck(); } return changed_; } }
            public void Dispose() { if (!done) { done = true; changed_ = EndChangeCheck(); } }
        }
        public class IndentLevelScope : IDisposable
        {
            readonly int by;
            public IndentLevelScope(int increment = 1) { by = increment; indentLevel += by; }
            public void Dispose() => indentLevel -= by;
        }

        /// <summary>
        /// The Rect overloads ignore position and record the control just as the layout ones do, so
        /// code that places controls by rect gets no placement.
        /// </summary>
        public static void LabelField(Rect position, string label) => GUIRecorder.Label("Label", label);
        public static void LabelField(Rect position, string label, GUIStyle style) => GUIRecorder.Label("Label", label);
        public static void LabelField(Rect position, GUIContent label) => GUIRecorder.Label("Label", label);
        public static void LabelField(Rect position, GUIContent label, GUIStyle style) => GUIRecorder.Label("Label", label);
        public static void LabelField(Rect position, string label, string label2) => GUIRecorder.Label("Label", label + " " + label2);
        public static void LabelField(Rect position, GUIContent label, GUIContent label2) => GUIRecorder.Label("Label", GUIRecorder.Text(label) + " " + GUIRecorder.Text(label2));
        public static void LabelField(Rect position, string label, string label2, GUIStyle style) => LabelField(position, label, label2);
        public static void LabelField(Rect position, GUIContent label, GUIContent label2, GUIStyle style) => LabelField(position, label, label2);
        public static Rect PrefixLabel(Rect totalPosition, GUIContent label) { GUIRecorder.Label("Label", label); return totalPosition; }
        public static Rect PrefixLabel(Rect totalPosition, GUIContent label, GUIStyle style) => PrefixLabel(totalPosition, label);
        public static Rect PrefixLabel(Rect totalPosition, int id, GUIContent label) => PrefixLabel(totalPosition, label);
        public static void HelpBox(Rect position, string message, MessageType type) => GUIRecorder.Label("HelpBox " + type, message);
        /// <summary>
        /// Records nothing, while Unity fills the rect with the color.
        /// </summary>
        public static void DrawRect(Rect rect, Color color) { }
        public static void ProgressBar(Rect position, float value, string text) => GUIRecorder.Label("ProgressBar " + GUIRecorder.Show(value), text);
        public static bool Foldout(Rect position, bool foldout, string content) => GUIRecorder.Field("Foldout", content, foldout);
        public static bool Foldout(Rect position, bool foldout, GUIContent content) => GUIRecorder.Field("Foldout", content, foldout);
        public static bool Foldout(Rect position, bool foldout, string content, bool toggleOnLabelClick) => GUIRecorder.Field("Foldout", content, foldout);
        public static bool Foldout(Rect position, bool foldout, GUIContent content, bool toggleOnLabelClick) => GUIRecorder.Field("Foldout", content, foldout);
        public static bool DropdownButton(Rect position, GUIContent content, FocusType focusType) => GUIRecorder.Button("DropdownButton", content);
        public static bool DropdownButton(Rect position, GUIContent content, FocusType focusType, GUIStyle style) => GUIRecorder.Button("DropdownButton", content);
        public static float FloatField(Rect position, float value) => GUIRecorder.Field("FloatField", "", value);
        public static float FloatField(Rect position, string label, float value) => GUIRecorder.Field("FloatField", label, value);
        public static float FloatField(Rect position, GUIContent label, float value) => GUIRecorder.Field("FloatField", label, value);
        public static int IntField(Rect position, int value) => GUIRecorder.Field("IntField", "", value);
        public static int IntField(Rect position, string label, int value) => GUIRecorder.Field("IntField", label, value);
        public static string TextField(Rect position, string text) => GUIRecorder.Field("TextField", "", text);
        public static string TextField(Rect position, string label, string text) => GUIRecorder.Field("TextField", label, text);
        public static string TextField(Rect position, GUIContent label, string text) => GUIRecorder.Field("TextField", label, text);
        public static bool Toggle(Rect position, bool value) => GUIRecorder.Field("Toggle", "", value);
        public static bool Toggle(Rect position, string label, bool value) => GUIRecorder.Field("Toggle", label, value);
        public static bool Toggle(Rect position, GUIContent label, bool value) => GUIRecorder.Field("Toggle", label, value);
        public static float Slider(Rect position, float value, float leftValue, float rightValue) => Mathf.Clamp(GUIRecorder.Field("Slider", "", value), leftValue, rightValue);
        public static float Slider(Rect position, string label, float value, float leftValue, float rightValue) => Mathf.Clamp(GUIRecorder.Field("Slider", label, value), leftValue, rightValue);
        public static float Slider(Rect position, GUIContent label, float value, float leftValue, float rightValue) => Mathf.Clamp(GUIRecorder.Field("Slider", label, value), leftValue, rightValue);
        public static int Popup(Rect position, int selectedIndex, string[] displayedOptions) => EditorGUILayout.Popup("", selectedIndex, displayedOptions);
        public static int Popup(Rect position, string label, int selectedIndex, string[] displayedOptions) => EditorGUILayout.Popup(label, selectedIndex, displayedOptions);
        public static int Popup(Rect position, GUIContent label, int selectedIndex, GUIContent[] displayedOptions) => EditorGUILayout.Popup(label, selectedIndex, displayedOptions);
        public static Enum EnumPopup(Rect position, Enum selected) => EditorGUILayout.EnumPopup("", selected);
        public static Enum EnumPopup(Rect position, string label, Enum selected) => EditorGUILayout.EnumPopup(label, selected);
        public static Enum EnumPopup(Rect position, GUIContent label, Enum selected) => EditorGUILayout.EnumPopup(label, selected);
        public static Object ObjectField(Rect position, Object obj, Type objType, bool allowSceneObjects) => EditorGUILayout.ObjectField("", obj, objType, allowSceneObjects);
        public static Object ObjectField(Rect position, string label, Object obj, Type objType, bool allowSceneObjects) => EditorGUILayout.ObjectField(label, obj, objType, allowSceneObjects);
        public static Object ObjectField(Rect position, GUIContent label, Object obj, Type objType, bool allowSceneObjects) => EditorGUILayout.ObjectField(label, obj, objType, allowSceneObjects);
        public static bool PropertyField(Rect position, SerializedProperty property) => EditorGUILayout.PropertyField(property, null, false);
        public static bool PropertyField(Rect position, SerializedProperty property, bool includeChildren) => EditorGUILayout.PropertyField(property, null, includeChildren);
        public static bool PropertyField(Rect position, SerializedProperty property, GUIContent label) => EditorGUILayout.PropertyField(property, label, false);
        public static bool PropertyField(Rect position, SerializedProperty property, GUIContent label, bool includeChildren) => EditorGUILayout.PropertyField(property, label, includeChildren);
        /// <summary>
        /// Always one line tall, where Unity adds the rows of expanded children and any property
        /// drawer's own height.
        /// </summary>
        public static float GetPropertyHeight(SerializedProperty property) => EditorGUIUtility.singleLineHeight;
        public static float GetPropertyHeight(SerializedProperty property, bool includeChildren) => EditorGUIUtility.singleLineHeight;
        public static float GetPropertyHeight(SerializedProperty property, GUIContent label) => EditorGUIUtility.singleLineHeight;
        public static float GetPropertyHeight(SerializedProperty property, GUIContent label, bool includeChildren) => EditorGUIUtility.singleLineHeight;
        /// <summary>
        /// Returns the label unchanged, and EndProperty does nothing; Unity uses this pair to mark
        /// prefab overrides in bold and to give the property its context menu.
        /// </summary>
        public static GUIContent BeginProperty(Rect totalPosition, GUIContent label, SerializedProperty property) => label;
        public static void EndProperty() { }
    }

    public class EditorGUILayout
    {
        static Rect R => new Rect(0, 0, EditorGUIUtility.currentViewWidth, EditorGUIUtility.singleLineHeight);

        /// <summary>
        /// Every rect starts at 0,0 and reserves no layout space, so successive controls get the
        /// same position instead of being stacked as Unity's layout does.
        /// </summary>
        public static Rect GetControlRect(params GUILayoutOption[] options) => R;
        public static Rect GetControlRect(bool hasLabel, params GUILayoutOption[] options) => R;
        public static Rect GetControlRect(bool hasLabel, float height, params GUILayoutOption[] options) => new Rect(0, 0, EditorGUIUtility.currentViewWidth, height);
        public static Rect GetControlRect(bool hasLabel, float height, GUIStyle style, params GUILayoutOption[] options) => GetControlRect(hasLabel, height);
        public static void Space() { }
        public static void Space(float width) { }
        public static void Space(float width, bool expand) { }
        public static void Separator() { }

        public static Rect BeginHorizontal(params GUILayoutOption[] options) => GUIRecorder.BeginGroup(options);
        public static Rect BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.BeginGroup(options);
        public static void EndHorizontal() => GUIRecorder.EndGroup();
        public static Rect BeginVertical(params GUILayoutOption[] options) => GUIRecorder.BeginGroup(options);
        public static Rect BeginVertical(GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.BeginGroup(options);
        public static void EndVertical() => GUIRecorder.EndGroup();
        /// <summary>
        /// No view is opened and the position comes back as passed, so nothing ever scrolls.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) => scrollPosition;
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) => scrollPosition;
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
        /// <summary>
        /// Recorded as a plain Foldout; style, menuAction and menuIcon are ignored, so there is no
        /// header menu button.
        /// </summary>
        public static bool BeginFoldoutHeaderGroup(bool foldout, string content, GUIStyle style = null, Action<Rect> menuAction = null, GUIStyle menuIcon = null) => GUIRecorder.Field("Foldout", content, foldout);
        public static bool BeginFoldoutHeaderGroup(bool foldout, GUIContent content, GUIStyle style = null, Action<Rect> menuAction = null, GUIStyle menuIcon = null) => GUIRecorder.Field("Foldout", content, foldout);
        public static void EndFoldoutHeaderGroup() { }

        /// <summary>
        /// Unlike BeginHorizontal and BeginVertical above, these scopes open no GUIRecorder group
        /// and Dispose closes none, while Unity's scopes begin and end the matching layout group;
        /// controls inside a scope are therefore not grouped.
        /// </summary>
        public class HorizontalScope : IDisposable
        {
            public Rect rect => R;
            public HorizontalScope(params GUILayoutOption[] options) { }
            public HorizontalScope(GUIStyle style, params GUILayoutOption[] options) { }
            public void Dispose() { }
        }
        public class VerticalScope : IDisposable
        {
            public Rect rect => R;
            public VerticalScope(params GUILayoutOption[] options) { }
            public VerticalScope(GUIStyle style, params GUILayoutOption[] options) { }
            public void Dispose() { }
        }
        public class ScrollViewScope : IDisposable
        {
            public Vector2 scrollPosition { get; }
            /// <summary>
            /// Keeps the position as passed; nothing scrolls.
            /// </summary>
            public ScrollViewScope(Vector2 scrollPosition, params GUILayoutOption[] options) { this.scrollPosition = scrollPosition; }
            public void Dispose() { }
        }

        public static void LabelField(string label, params GUILayoutOption[] options) => GUIRecorder.Label("Label", label);
        public static void LabelField(string label, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Label("Label", label);
        public static void LabelField(GUIContent label, params GUILayoutOption[] options) => GUIRecorder.Label("Label", label);
        public static void LabelField(GUIContent label, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Label("Label", label);
        public static void LabelField(string label, string label2, params GUILayoutOption[] options) => GUIRecorder.Label("Label", label + " " + label2);
        public static void LabelField(string label, string label2, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Label("Label", label + " " + label2);
        public static void LabelField(GUIContent label, GUIContent label2, params GUILayoutOption[] options) => GUIRecorder.Label("Label", GUIRecorder.Text(label) + " " + GUIRecorder.Text(label2));
        public static void LabelField(GUIContent label, GUIContent label2, GUIStyle style, params GUILayoutOption[] options) => LabelField(label, label2, options);
        public static void PrefixLabel(string label) => GUIRecorder.Label("Label", label);
        public static void PrefixLabel(GUIContent label) => GUIRecorder.Label("Label", label);
        public static void HelpBox(string message, MessageType type) => GUIRecorder.Label("HelpBox " + type, message);
        public static void HelpBox(string message, MessageType type, bool wide) => GUIRecorder.Label("HelpBox " + type, message);
        public static void SelectableLabel(string text, params GUILayoutOption[] options) => GUIRecorder.Label("Label", text);
        public static void SelectableLabel(string text, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Label("Label", text);
        public static bool DropdownButton(GUIContent content, FocusType focusType, params GUILayoutOption[] options) => GUIRecorder.Button("DropdownButton", content);
        public static bool DropdownButton(GUIContent content, FocusType focusType, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Button("DropdownButton", content);
        /// <summary>
        /// toggleOnLabelClick and any style are ignored.
        /// </summary>
        public static bool Foldout(bool foldout, string content, bool toggleOnLabelClick = false) => GUIRecorder.Field("Foldout", content, foldout);
        public static bool Foldout(bool foldout, GUIContent content, bool toggleOnLabelClick = false) => GUIRecorder.Field("Foldout", content, foldout);
        public static bool Foldout(bool foldout, string content, GUIStyle style) => GUIRecorder.Field("Foldout", content, foldout);
        public static bool Foldout(bool foldout, string content, bool toggleOnLabelClick, GUIStyle style) => GUIRecorder.Field("Foldout", content, foldout);
        public static bool Foldout(bool foldout, GUIContent content, bool toggleOnLabelClick, GUIStyle style) => GUIRecorder.Field("Foldout", content, foldout);

        public static bool Toggle(bool value, params GUILayoutOption[] options) => GUIRecorder.Field("Toggle", "", value);
        public static bool Toggle(bool value, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Field("Toggle", "", value);
        public static bool Toggle(string label, bool value, params GUILayoutOption[] options) => GUIRecorder.Field("Toggle", label, value);
        public static bool Toggle(string label, bool value, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Field("Toggle", label, value);
        public static bool Toggle(GUIContent label, bool value, params GUILayoutOption[] options) => GUIRecorder.Field("Toggle", label, value);
        public static bool Toggle(GUIContent label, bool value, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Field("Toggle", label, value);
        public static bool ToggleLeft(string label, bool value, params GUILayoutOption[] options) => GUIRecorder.Field("Toggle", label, value);
        public static bool ToggleLeft(GUIContent label, bool value, params GUILayoutOption[] options) => GUIRecorder.Field("Toggle", label, value);
        public static string TextField(string text, params GUILayoutOption[] options) => GUIRecorder.Field("TextField", "", text);
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Field("TextField", "", text);
        public static string TextField(string label, string text, params GUILayoutOption[] options) => GUIRecorder.Field("TextField", label, text);
        public static string TextField(string label, string text, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Field("TextField", label, text);
        public static string TextField(GUIContent label, string text, params GUILayoutOption[] options) => GUIRecorder.Field("TextField", label, text);
        public static string TextField(GUIContent label, string text, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Field("TextField", label, text);
        public static string TextArea(string text, params GUILayoutOption[] options) => GUIRecorder.Field("TextArea", "", text);
        public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Field("TextArea", "", text);
        public static string PasswordField(string label, string password, params GUILayoutOption[] options) => GUIRecorder.Field("PasswordField", label, password, null, _ => "***");
        public static int IntField(int value, params GUILayoutOption[] options) => GUIRecorder.Field("IntField", "", value);
        public static int IntField(string label, int value, params GUILayoutOption[] options) => GUIRecorder.Field("IntField", label, value);
        public static int IntField(GUIContent label, int value, params GUILayoutOption[] options) => GUIRecorder.Field("IntField", label, value);
        public static float FloatField(float value, params GUILayoutOption[] options) => GUIRecorder.Field("FloatField", "", value);
        public static float FloatField(string label, float value, params GUILayoutOption[] options) => GUIRecorder.Field("FloatField", label, value);
        public static float FloatField(GUIContent label, float value, params GUILayoutOption[] options) => GUIRecorder.Field("FloatField", label, value);
        public static float Slider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) => Mathf.Clamp(GUIRecorder.Field("Slider", "", value), leftValue, rightValue);
        public static float Slider(string label, float value, float leftValue, float rightValue, params GUILayoutOption[] options) => Mathf.Clamp(GUIRecorder.Field("Slider", label, value), leftValue, rightValue);
        public static float Slider(GUIContent label, float value, float leftValue, float rightValue, params GUILayoutOption[] options) => Mathf.Clamp(GUIRecorder.Field("Slider", label, value), leftValue, rightValue);
        public static void Slider(SerializedProperty property, float leftValue, float rightValue, params GUILayoutOption[] options) => Slider(property, leftValue, rightValue, (GUIContent)null, options);
        public static void Slider(SerializedProperty property, float leftValue, float rightValue, string label, params GUILayoutOption[] options) => Slider(property, leftValue, rightValue, new GUIContent(label), options);
        public static void Slider(SerializedProperty property, float leftValue, float rightValue, GUIContent label, params GUILayoutOption[] options)
        {
            GUIRecorder.nextControlName = GUIRecorder.nextControlName ?? property.name;
            var value = Mathf.Clamp(GUIRecorder.Field("Slider", label == null ? property.displayName : label.text, property.floatValue), leftValue, rightValue);
            if (value != property.floatValue) property.floatValue = value;
        }
        public static int IntSlider(string label, int value, int leftValue, int rightValue, params GUILayoutOption[] options) => Mathf.Clamp(GUIRecorder.Field("Slider", label, value), leftValue, rightValue);
        public static void MinMaxSlider(string label, ref float minValue, ref float maxValue, float minLimit, float maxLimit, params GUILayoutOption[] options) => MinMaxSlider(new GUIContent(label), ref minValue, ref maxValue, minLimit, maxLimit, options);
        public static void MinMaxSlider(ref float minValue, ref float maxValue, float minLimit, float maxLimit, params GUILayoutOption[] options) => MinMaxSlider(GUIContent.none, ref minValue, ref maxValue, minLimit, maxLimit, options);
        public static void MinMaxSlider(GUIContent label, ref float minValue, ref float maxValue, float minLimit, float maxLimit, params GUILayoutOption[] options)
        {
            var v = GUIRecorder.Field("MinMaxSlider", label, new Vector2(minValue, maxValue), s => (Vector2)GUIRecorder.Parse(s, typeof(Vector2)), x => GUIRecorder.Show(x.x) + ".." + GUIRecorder.Show(x.y));
            minValue = Mathf.Clamp(v.x, minLimit, maxLimit);
            maxValue = Mathf.Clamp(v.y, minValue, maxLimit);
        }
        public static Vector2 Vector2Field(string label, Vector2 value, params GUILayoutOption[] options) => GUIRecorder.Field("Vector2Field", label, value);
        public static Vector3 Vector3Field(string label, Vector3 value, params GUILayoutOption[] options) => GUIRecorder.Field("Vector3Field", label, value);
        public static Vector3 Vector3Field(GUIContent label, Vector3 value, params GUILayoutOption[] options) => GUIRecorder.Field("Vector3Field", label, value);
        public static Color ColorField(string label, Color value, params GUILayoutOption[] options) => GUIRecorder.Field("ColorField", label, value);
        public static Color ColorField(GUIContent label, Color value, params GUILayoutOption[] options) => GUIRecorder.Field("ColorField", label, value);

        public static int Popup(int selectedIndex, string[] displayedOptions, params GUILayoutOption[] options) => Popup("", selectedIndex, displayedOptions);
        public static int Popup(int selectedIndex, string[] displayedOptions, GUIStyle style, params GUILayoutOption[] options) => Popup("", selectedIndex, displayedOptions);
        public static int Popup(string label, int selectedIndex, string[] displayedOptions, params GUILayoutOption[] options) => Choice("Popup", label, selectedIndex, displayedOptions);
        public static int Popup(string label, int selectedIndex, string[] displayedOptions, GUIStyle style, params GUILayoutOption[] options) => Choice("Popup", label, selectedIndex, displayedOptions);
        public static int Popup(GUIContent label, int selectedIndex, string[] displayedOptions, params GUILayoutOption[] options) => Choice("Popup", label, selectedIndex, displayedOptions);
        public static int Popup(GUIContent label, int selectedIndex, GUIContent[] displayedOptions, params GUILayoutOption[] options) => Choice("Popup", label, selectedIndex, displayedOptions.Select(GUIRecorder.Text).ToArray());
        public static int IntPopup(string label, int selectedValue, string[] displayedOptions, int[] optionValues, params GUILayoutOption[] options)
        {
            var index = Choice("IntPopup", label, Array.IndexOf(optionValues, selectedValue), displayedOptions);
            return index >= 0 && index < optionValues.Length ? optionValues[index] : selectedValue;
        }
        public static int IntPopup(GUIContent label, int selectedValue, GUIContent[] displayedOptions, int[] optionValues, params GUILayoutOption[] options) => IntPopup(label.text, selectedValue, displayedOptions.Select(GUIRecorder.Text).ToArray(), optionValues);
        public static Enum EnumPopup(Enum selected, params GUILayoutOption[] options) => EnumPopup("", selected);
        public static Enum EnumPopup(Enum selected, GUIStyle style, params GUILayoutOption[] options) => EnumPopup("", selected);
        public static Enum EnumPopup(string label, Enum selected, params GUILayoutOption[] options) => GUIRecorder.Field("EnumPopup", label, selected, s => (Enum)Enum.Parse(selected.GetType(), s, true));
        public static Enum EnumPopup(string label, Enum selected, GUIStyle style, params GUILayoutOption[] options) => EnumPopup(label, selected);
        public static Enum EnumPopup(GUIContent label, Enum selected, params GUILayoutOption[] options) => EnumPopup(label.text, selected);
        /// <summary>
        /// Recorded as an EnumPopup rather than Unity's multi-select flags list; since scripted
        /// text goes through Enum.Parse, a comma-separated list such as "A, B" still yields a
        /// combined value.
        /// </summary>
        public static Enum EnumFlagsField(string label, Enum enumValue, params GUILayoutOption[] options) => EnumPopup(label, enumValue);
        /// <summary>
        /// displayedOptions are ignored: the mask is recorded and scripted as a plain int, where
        /// Unity shows a list of checkable options.
        /// </summary>
        public static int MaskField(string label, int mask, string[] displayedOptions, params GUILayoutOption[] options) => GUIRecorder.Field("MaskField", label, mask);

        /// <summary>A choice among options: scripted as the option's text or its index.</summary>
        static int Choice(string kind, object label, int selectedIndex, string[] options) =>
            GUIRecorder.Field(kind, label, selectedIndex, s => Array.IndexOf(options, s) is int i && i >= 0 ? i : int.Parse(s), i => i >= 0 && i < options.Length ? options[i] : i.ToString());

        public static Object ObjectField(Object obj, Type objType, bool allowSceneObjects, params GUILayoutOption[] options) => ObjectField("", obj, objType, allowSceneObjects);
        /// <summary>
        /// allowSceneObjects is ignored: a hierarchy path is resolved by FindObject even when it is
        /// false, which Unity's field does not allow.
        /// </summary>
        public static Object ObjectField(string label, Object obj, Type objType, bool allowSceneObjects, params GUILayoutOption[] options) => GUIRecorder.Field("ObjectField", label, obj, s => FindObject(s, objType));
        public static Object ObjectField(GUIContent label, Object obj, Type objType, bool allowSceneObjects, params GUILayoutOption[] options) => GUIRecorder.Field("ObjectField", label, obj, s => FindObject(s, objType));
        public static void ObjectField(SerializedProperty property, Type objType, params GUILayoutOption[] options) => ObjectField(property, objType, null, options);
        public static void ObjectField(SerializedProperty property, Type objType, GUIContent label, params GUILayoutOption[] options)
        {
            GUIRecorder.nextControlName = GUIRecorder.nextControlName ?? property.name;
            var value = GUIRecorder.Field("ObjectField", label == null ? property.displayName : label.text, property.objectReferenceValue, s => FindObject(s, objType));
            if (value != property.objectReferenceValue) property.objectReferenceValue = value;
        }

        /// <summary>An object named by the host: an asset path ("Assets/...") or a hierarchy path in the open scene; "None" is null.</summary>
        public static Object FindObject(string path, Type type)
        {
            if (string.IsNullOrEmpty(path) || path == "None") return null;
            // A path under Assets/ or Packages/ loads an asset; any other text is looked up with
            // GameObject.Find, then, for a component type, the component of that type on the found
            // object, or null.
            if (path.StartsWith("Assets/") || path.StartsWith("Packages/")) return AssetDatabase.LoadAssetAtPath(path, type);
            var go = GameObject.Find(path);
            if (go == null || type == typeof(GameObject) || type == typeof(Object)) return go;
            return go.GetComponent(type);
        }

        public static bool PropertyField(SerializedProperty property, params GUILayoutOption[] options) => PropertyField(property, null, false);
        public static bool PropertyField(SerializedProperty property, bool includeChildren, params GUILayoutOption[] options) => PropertyField(property, null, includeChildren);
        public static bool PropertyField(SerializedProperty property, GUIContent label, params GUILayoutOption[] options) => PropertyField(property, label, false);
        /// <summary>
        /// No PropertyDrawer or decorator attribute is consulted: every property is drawn by its
        /// propertyType alone, unlike Unity, which uses a custom drawer when one exists.
        /// </summary>
        public static bool PropertyField(SerializedProperty property, GUIContent label, bool includeChildren, params GUILayoutOption[] options)
        {
            var text = string.IsNullOrEmpty(label?.text) ? (label == null ? property.displayName : "") : label.text;
            GUIRecorder.nextControlName = GUIRecorder.nextControlName ?? property.name;
            var kind = property.propertyType;
            if (kind == SerializedPropertyType.Generic)
            {
                property.isExpanded = GUIRecorder.Field("Foldout", text, property.isExpanded);
                if (!includeChildren || !property.isExpanded) return property.isExpanded;
                var child = property.Copy();
                var end = property.GetEndProperty();
                using (new EditorGUI.IndentLevelScope())
                    for (var enter = true; child.NextVisible(enter) && !SerializedProperty.EqualContents(child, end); enter = false)
                        PropertyField(child, true);
                return false;
            }
            var before = property.boxedValue;
            var type = property.DeclaredType ?? typeof(Object);
            var value = kind == SerializedPropertyType.ObjectReference
                ? GUIRecorder.Field<object>("ObjectField", text, before, s => FindObject(s, type))
                : GUIRecorder.Field(kind.ToString() + "Field", text, before, s => GUIRecorder.Parse(s, type));
            if (!Equals(value, before)) property.boxedValue = value;
            return false;
        }
    }
}
