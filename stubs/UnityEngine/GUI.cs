// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUILayout, GUILayoutUtility, GUIUtility, GUIContent,
// GUIStyle, GUISkin, Event): controls are recorded by GUIRecorder and drawn nowhere; layout rects are nominal.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
    public enum ImagePosition { ImageLeft, ImageAbove, ImageOnly, TextOnly }
    public enum TextClipping { Overflow, Clip }
    public enum FocusType { Native, Keyboard, Passive }
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, DragUpdated = 9, DragPerform = 10, DragExited = 15, Ignore = 11, Used = 12, ContextClick = 16 }
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, KeypadEnter = 271 }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public class GUIContent
    {
        public string text = "", tooltip = "";
        public Texture image;
        public static GUIContent none => new GUIContent("");
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(Texture image, string tooltip) { this.image = image; this.tooltip = tooltip; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public GUIContent(string text, Texture image, string tooltip) { this.text = text; this.image = image; this.tooltip = tooltip; }
        public GUIContent(GUIContent src) { text = src.text; tooltip = src.tooltip; image = src.image; }
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
        public Texture2D background;
        public Texture2D[] scaledBackgrounds;
    }

    public class GUIStyle
    {
        public string name = "";
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState(),
            onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState(), onFocused = new GUIStyleState();
        public RectOffset padding = new RectOffset(), margin = new RectOffset(), border = new RectOffset(), overflow = new RectOffset();
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap, richText, stretchWidth = true, stretchHeight;
        public float fixedWidth, fixedHeight;
        public ImagePosition imagePosition;
        public TextClipping clipping;
        public Vector2 contentOffset;
        public static GUIStyle none => new GUIStyle();
        public float lineHeight => fontSize > 0 ? fontSize + 2 : 16;
        public GUIStyle() { }
        public GUIStyle(string name) { this.name = name; }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name; font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
            wordWrap = other.wordWrap; richText = other.richText; stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight;
            fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight; imagePosition = other.imagePosition; clipping = other.clipping; contentOffset = other.contentOffset;
            GUIStyleState C(GUIStyleState s) => new GUIStyleState { textColor = s.textColor, background = s.background, scaledBackgrounds = s.scaledBackgrounds };
            normal = C(other.normal); hover = C(other.hover); active = C(other.active); focused = C(other.focused);
            onNormal = C(other.onNormal); onHover = C(other.onHover); onActive = C(other.onActive); onFocused = C(other.onFocused);
            RectOffset R(RectOffset r) => new RectOffset(r.left, r.right, r.top, r.bottom);
            padding = R(other.padding); margin = R(other.margin); border = R(other.border); overflow = R(other.overflow);
        }
        public static implicit operator GUIStyle(string name) => GUI.skin.GetStyle(name);
        /// <summary>
        /// The size is a guess made without a font: 7 pixels per character of the recorded text
        /// plus horizontal padding, by the line height plus vertical padding. For example, a
        /// two-character text with fontSize 0 and no padding gives 14 by 16. Unity measures with
        /// the style's font.
        /// </summary>
        public Vector2 CalcSize(GUIContent content) => new Vector2(GUIRecorder.Text(content).Length * 7 + padding.horizontal, lineHeight + padding.vertical);
        /// <summary>
        /// The width is ignored, so wrapped text never grows taller here. Unity wraps the text when
        /// wordWrap is set.
        /// </summary>
        public float CalcHeight(GUIContent content, float width) => CalcSize(content).y;
        public void Draw(Rect position, GUIContent content, bool isHover, bool isActive, bool on, bool hasKeyboardFocus) { }
    }

    public class GUISkin : ScriptableObject
    {
        public Font font;
        public GUIStyle box = new GUIStyle("box"), button = new GUIStyle("button"), toggle = new GUIStyle("toggle"), label = new GUIStyle("label"),
            textField = new GUIStyle("textfield"), textArea = new GUIStyle("textarea"), window = new GUIStyle("window"),
            horizontalSlider = new GUIStyle("horizontalslider"), horizontalSliderThumb = new GUIStyle("horizontalsliderthumb") { fixedWidth = 12 },
            verticalScrollbar = new GUIStyle("verticalscrollbar"), verticalScrollbarThumb = new GUIStyle("verticalscrollbarthumb"),
            verticalScrollbarUpButton = new GUIStyle("verticalscrollbarupbutton"), verticalScrollbarDownButton = new GUIStyle("verticalscrollbardownbutton"),
            horizontalScrollbar = new GUIStyle("horizontalscrollbar"), scrollView = new GUIStyle("scrollview");
        /// <summary>
        /// Every call returns a new style with only the name set, not the skin's own field, so
        /// changes to GUI.skin.button are not seen through "button". Unity returns the skin's style
        /// of that name.
        /// </summary>
        public GUIStyle GetStyle(string styleName) => new GUIStyle(styleName);
    }

    public sealed class GUILayoutOption
    {
        public readonly string kind;
        public readonly float value;
        internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
    }

    public class Event
    {
        /// <summary>
        /// Event.current starts as a Repaint event and is never null here. In Unity it is null
        /// outside OnGUI.
        /// </summary>
        public static Event current { get; set; } = new Event { type = EventType.Repaint };
        public EventType type;
        public Vector2 mousePosition, delta;
        public int button, clickCount;
        public KeyCode keyCode;
        public char character;
        public bool shift, control, alt, command;
        public string commandName = "";
        public Event() { }
        /// <summary>
        /// The copy keeps only type, mouse position, delta, button and key code, so clickCount,
        /// character, the modifier flags and commandName start empty. Unity's copy keeps them all.
        /// </summary>
        public Event(Event other) { type = other.type; mousePosition = other.mousePosition; delta = other.delta; button = other.button; keyCode = other.keyCode; }
        public EventType rawType => type;
        public bool isMouse => type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseDrag || type == EventType.MouseMove;
        public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
        public void Use() => type = EventType.Used;
        /// <summary>
        /// Unity filters the type per control ID, while here every control gets the raw type.
        /// </summary>
        public EventType GetTypeForControl(int controlID) => type;
    }

    public static class GUIUtility
    {
        static int nextId;
        public static int hotControl { get; set; }
        public static int keyboardControl { get; set; }
        /// <summary>
        /// IDs come from one counter that is never reset, so the same control gets a new ID on each
        /// pass. Unity hands out IDs in call order for each event, so a control keeps its ID
        /// between Layout and Repaint.
        /// </summary>
        public static int GetControlID(FocusType focus) => ++nextId;
        public static int GetControlID(int hint, FocusType focus) => ++nextId;
        public static int GetControlID(FocusType focus, Rect position) => ++nextId;
        public static int GetControlID(int hint, FocusType focus, Rect position) => ++nextId;
        /// <summary>
        /// This returns normally here, so code after it keeps running. Unity throws
        /// ExitGUIException to leave the current GUI pass.
        /// </summary>
        public static void ExitGUI() { }
    }

    public partial class GUI
    {
        static string focused = "";
        public static GUISkin skin { get; set; } = ScriptableObject.CreateInstance<GUISkin>();
        public static bool changed { get; set; }
        public static bool enabled { get; set; } = true;
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static int depth { get; set; }

        public static void SetNextControlName(string name) => GUIRecorder.nextControlName = name;
        public static string GetNameOfFocusedControl() => focused;
        public static void FocusControl(string name) => focused = name ?? "";
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect, Color color, float borderWidth, float borderRadius) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect, Color color, Vector4 borderWidths, Vector4 borderRadiuses) { }
        public static void Box(Rect position, string text) => GUIRecorder.Label("Box", text);
        public static void Box(Rect position, GUIContent content) => GUIRecorder.Label("Box", content);
        public static void Box(Rect position, string text, GUIStyle style) => GUIRecorder.Label("Box", text);
        public static void Box(Rect position, GUIContent content, GUIStyle style) => GUIRecorder.Label("Box", content);
        public static void Box(Rect position, Texture image, GUIStyle style) { }
        public static void Label(Rect position, string text) => GUIRecorder.Label("Label", text);
        public static void Label(Rect position, string text, GUIStyle style) => GUIRecorder.Label("Label", text);
        public static void Label(Rect position, GUIContent content) => GUIRecorder.Label("Label", content);
        public static void Label(Rect position, GUIContent content, GUIStyle style) => GUIRecorder.Label("Label", content);
        public static void Label(Rect position, Texture image) { }
        public static void Label(Rect position, Texture image, GUIStyle style) { }
        public static bool Button(Rect position, string text) => GUIRecorder.Button("Button", text);
        public static bool Button(Rect position, string text, GUIStyle style) => GUIRecorder.Button("Button", text);
        public static bool Button(Rect position, GUIContent content) => GUIRecorder.Button("Button", content);
        public static bool Button(Rect position, GUIContent content, GUIStyle style) => GUIRecorder.Button("Button", content);
        public static bool Button(Rect position, Texture image) => GUIRecorder.Button("Button", image);
        public static bool Button(Rect position, Texture image, GUIStyle style) => GUIRecorder.Button("Button", image);
        public static bool Toggle(Rect position, bool value, string text) => GUIRecorder.Field("Toggle", text, value);
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) => GUIRecorder.Field("Toggle", text, value);
        public static bool Toggle(Rect position, bool value, GUIContent content) => GUIRecorder.Field("Toggle", content, value);
        public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) => GUIRecorder.Field("Toggle", content, value);
        public static string TextField(Rect position, string text) => GUIRecorder.Field("TextField", "", text);
        public static string TextField(Rect position, string text, GUIStyle style) => GUIRecorder.Field("TextField", "", text);
        /// <summary>
        /// leftValue and rightValue are not applied here. Unity clamps the slider's value into that
        /// range.
        /// </summary>
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) => GUIRecorder.Field("Slider", "", value);
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb) => GUIRecorder.Field("Slider", "", value);
        public static void BeginGroup(Rect position) { }
        public static void BeginGroup(Rect position, GUIStyle style) { }
        public static void EndGroup() { }
        public static void BeginClip(Rect position) { }
        public static void EndClip() { }
        /// <summary>
        /// This returns the scroll position it was given. Unity returns the position after the
        /// user's scrolling.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) => scrollPosition;
        public static void EndScrollView() { }
    }

    public class GUILayout
    {
        public static GUILayoutOption Width(float width) => new GUILayoutOption("Width", width);
        public static GUILayoutOption Height(float height) => new GUILayoutOption("Height", height);
        public static GUILayoutOption MinWidth(float minWidth) => new GUILayoutOption("MinWidth", minWidth);
        public static GUILayoutOption MaxWidth(float maxWidth) => new GUILayoutOption("MaxWidth", maxWidth);
        public static GUILayoutOption MinHeight(float minHeight) => new GUILayoutOption("MinHeight", minHeight);
        public static GUILayoutOption MaxHeight(float maxHeight) => new GUILayoutOption("MaxHeight", maxHeight);
        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption("ExpandWidth", expand ? 1 : 0);
        public static GUILayoutOption ExpandHeight(bool expand) => new GUILayoutOption("ExpandHeight", expand ? 1 : 0);

        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void Label(string text, params GUILayoutOption[] options) => GUIRecorder.Label("Label", text);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Label("Label", text);
        public static void Label(GUIContent content, params GUILayoutOption[] options) => GUIRecorder.Label("Label", content);
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Label("Label", content);
        public static void Label(Texture image, params GUILayoutOption[] options) { }
        public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) { }
        public static void Box(string text, params GUILayoutOption[] options) => GUIRecorder.Label("Box", text);
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Label("Box", text);
        public static void Box(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Label("Box", content);
        public static void Box(Texture image, params GUILayoutOption[] options) { }
        public static void Box(Texture image, GUIStyle style, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) => GUIRecorder.Button("Button", text);
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Button("Button", text);
        public static bool Button(GUIContent content, params GUILayoutOption[] options) => GUIRecorder.Button("Button", content);
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Button("Button", content);
        public static bool Button(Texture image, params GUILayoutOption[] options) => GUIRecorder.Button("Button", image);
        public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Button("Button", image);
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => GUIRecorder.Field("Toggle", text, value);
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Field("Toggle", text, value);
        public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) => GUIRecorder.Field("Toggle", content, value);
        public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Field("Toggle", content, value);
        public static bool Toggle(bool value, Texture image, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Field("Toggle", image, value);
        public static string TextField(string text, params GUILayoutOption[] options) => GUIRecorder.Field("TextField", "", text);
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Field("TextField", "", text);
        public static string TextArea(string text, params GUILayoutOption[] options) => GUIRecorder.Field("TextArea", "", text);
        public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Field("TextArea", "", text);
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) => GUIRecorder.Field("Slider", "", value);
        public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) => Toolbar(selected, texts.Select(t => new GUIContent(t)).ToArray());
        public static int Toolbar(int selected, string[] texts, GUIStyle style, params GUILayoutOption[] options) => Toolbar(selected, texts, options);
        public static int Toolbar(int selected, GUIContent[] contents, params GUILayoutOption[] options)
        {
            var texts = contents.Select(GUIRecorder.Text).ToArray();
            return GUIRecorder.Field("Toolbar", "", selected, s => Array.IndexOf(texts, s) is int i && i >= 0 ? i : int.Parse(s), i => i >= 0 && i < texts.Length ? texts[i] : i.ToString());
        }
        /// <summary>
        /// xCount is ignored and the grid is recorded as a toolbar. Unity lays the buttons out in
        /// xCount columns.
        /// </summary>
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) => Toolbar(selected, texts);

        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginHorizontal(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginVertical(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginArea(Rect screenRect) { }
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) => scrollPosition;
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) => scrollPosition;
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
    }

    public class GUILayoutUtility
    {
        /// <summary>
        /// Every rect sits at (0,0), and only Width, MinWidth, Height and MinHeight change its
        /// size, with a later option winning. So Width(50) followed by MinWidth(80) gives 80 wide,
        /// and MaxWidth and MaxHeight are ignored. Unity computes rects from the layout.
        /// </summary>
        internal static Rect Nominal(GUILayoutOption[] options, float width = 100, float height = 18)
        {
            foreach (var o in options ?? new GUILayoutOption[0])
            {
                if (o.kind == "Width" || o.kind == "MinWidth") width = o.value;
                if (o.kind == "Height" || o.kind == "MinHeight") height = o.value;
            }
            return new Rect(0, 0, width, height);
        }
        public static Rect GetRect(float width, float height) => new Rect(0, 0, width, height);
        public static Rect GetRect(float width, float height, params GUILayoutOption[] options) => Nominal(options, width, height);
        public static Rect GetRect(float width, float height, GUIStyle style, params GUILayoutOption[] options) => Nominal(options, width, height);
        /// <summary>
        /// The maxima are used as the size, and the minima are ignored.
        /// </summary>
        public static Rect GetRect(float minWidth, float maxWidth, float minHeight, float maxHeight, params GUILayoutOption[] options) => Nominal(options, maxWidth, maxHeight);
        public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => Nominal(options);
        /// <summary>
        /// This gives a fixed 100 by 18 rect whatever was drawn last. Unity returns the last layout
        /// control's rect.
        /// </summary>
        public static Rect GetLastRect() => new Rect(0, 0, 100, 18);
    }
}
