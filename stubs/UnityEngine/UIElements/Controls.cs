// Stand-in for the UnityEngine.UIElements controls the code uses (Label, Button, TextField, Toggle, Slider,
// FloatField, DropdownField, Vector3Field, HelpBox, Image, ScrollView, GroupBox, TemplateContainer) and StyleSheet.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public interface INotifyValueChanged<T>
    {
        T value { get; set; }
        void SetValueWithoutNotify(T newValue);
    }

    public static class INotifyValueChangedExtensions
    {
        public static bool RegisterValueChangedCallback<T>(this INotifyValueChanged<T> control, EventCallback<ChangeEvent<T>> callback)
        {
            if (!(control is VisualElement e)) return false;
            e.RegisterCallback(callback);
            return true;
        }
        public static bool UnregisterValueChangedCallback<T>(this INotifyValueChanged<T> control, EventCallback<ChangeEvent<T>> callback)
        {
            if (!(control is VisualElement e)) return false;
            e.UnregisterCallback(callback);
            return true;
        }
    }

    public class TextElement : VisualElement
    {
        public virtual string text { get; set; } = "";
        public bool enableRichText { get; set; } = true;
    }

    public class Label : TextElement
    {
        public Label() { }
        public Label(string text) { this.text = text; }
    }

    public class Button : TextElement
    {
        public event Action clicked;
        public Button() : this(null) { }
        public Button(Action clickEvent) { if (clickEvent != null) clicked += clickEvent; }
        protected override void ExecuteDefaultAction(EventBase evt)
        {
            if (evt is ClickEvent && enabledInHierarchy) clicked?.Invoke();
        }
    }

    public class Image : VisualElement
    {
        public Texture image { get; set; }
        public ScaleMode scaleMode { get; set; }
        public Color tintColor { get; set; } = Color.white;
    }

    public class GroupBox : VisualElement
    {
        public string text { get; set; } = "";
    }

    public class TemplateContainer : VisualElement
    {
        public string templateId { get; }
        public TemplateContainer() { }
        public TemplateContainer(string templateId) { this.templateId = templateId; }
    }

    public class Scroller : VisualElement
    {
        public float value { get; set; }
        public float lowValue { get; set; }
        public float highValue { get; set; }
    }

    public enum ScrollViewMode { Vertical, Horizontal, VerticalAndHorizontal }

    public class ScrollView : VisualElement
    {
        readonly VisualElement content = new VisualElement { name = "unity-content-container" };
        public ScrollView() { InsertChild(0, content); }
        public ScrollView(ScrollViewMode mode) : this() { this.mode = mode; }
        public ScrollViewMode mode { get; set; }
        public override VisualElement contentContainer => content ?? this;
        public Scroller verticalScroller { get; } = new Scroller();
        public Scroller horizontalScroller { get; } = new Scroller();
        public Vector2 scrollOffset { get => new Vector2(horizontalScroller.value, verticalScroller.value); set { horizontalScroller.value = value.x; verticalScroller.value = value.y; } }
        /// <summary>
        /// Empty here, so scrollOffset stays where it was; Unity's ScrollTo moves the scrollers
        /// until the child is in view.
        /// </summary>
        public void ScrollTo(VisualElement child) { }
    }

    public enum HelpBoxMessageType { None, Info, Warning, Error }

    public class HelpBox : VisualElement
    {
        public string text { get; set; } = "";
        public HelpBoxMessageType messageType { get; set; }
        public HelpBox() { }
        public HelpBox(string text, HelpBoxMessageType messageType) { this.text = text; this.messageType = messageType; }
    }

    /// <summary>A labelled field holding a value; setting value sends a ChangeEvent when it changes.</summary>
    public abstract class BaseField<TValueType> : VisualElement, INotifyValueChanged<TValueType>
    {
        TValueType value_;
        public string label { get; set; }
        /// <summary>
        /// labelElement here is a separate empty Label that the label property never writes to; in
        /// Unity, setting label puts that text into labelElement.
        /// </summary>
        public Label labelElement { get; } = new Label();
        protected BaseField(string label) { this.label = label; }
        public virtual TValueType value
        {
            get => value_;
            set
            {
                if (EqualityComparer<TValueType>.Default.Equals(value_, value)) return;
                var previous = value_;
                SetValueWithoutNotify(value);
                SendEvent(ChangeEvent<TValueType>.GetPooled(previous, value_));
            }
        }
        public virtual void SetValueWithoutNotify(TValueType newValue) => value_ = newValue;
    }

    public abstract class TextInputBaseField<TValueType> : BaseField<TValueType>
    {
        protected TextInputBaseField(string label) : base(label) { }
        public int maxLength { get; set; } = -1;
        public bool isReadOnly { get; set; }
        public bool isDelayed { get; set; }
        public bool isPasswordField { get; set; }
        public char maskChar { get; set; } = '*';
        public string text => value?.ToString() ?? "";
        /// <summary>
        /// Empty here because no text selection is kept; in Unity it selects all of the field's
        /// text.
        /// </summary>
        public void SelectAll() { }
    }

    public class TextField : TextInputBaseField<string>
    {
        public TextField() : this(null) { }
        public TextField(string label) : base(label) { SetValueWithoutNotify(""); }
        public TextField(string label, int maxLength, bool multiline, bool isPasswordField, char maskChar) : this(label)
        {
            this.maxLength = maxLength; this.multiline = multiline; this.isPasswordField = isPasswordField; this.maskChar = maskChar;
        }
        public bool multiline { get; set; }
    }

    public class FloatField : TextInputBaseField<float>
    {
        public FloatField() : this(null) { }
        public FloatField(string label) : base(label) { }
    }

    public class IntegerField : TextInputBaseField<int>
    {
        public IntegerField() : this(null) { }
        public IntegerField(string label) : base(label) { }
    }

    public class Toggle : BaseField<bool>
    {
        public Toggle() : this(null) { }
        public Toggle(string label) : base(label) { }
        public string text { get; set; }
    }

    public class Slider : BaseField<float>
    {
        public float lowValue { get; set; }
        public float highValue { get; set; } = 10;
        public bool showInputField { get; set; }
        public Slider() : this(null) { }
        public Slider(string label, float start = 0, float end = 10) : base(label) { lowValue = start; highValue = end; }
        public Slider(float start, float end) : this(null, start, end) { }
        public override void SetValueWithoutNotify(float newValue) => base.SetValueWithoutNotify(Mathf.Clamp(newValue, Math.Min(lowValue, highValue), Math.Max(lowValue, highValue)));
    }

    public class Vector3Field : BaseField<Vector3>
    {
        public Vector3Field() : this(null) { }
        public Vector3Field(string label) : base(label) { }
    }

    public class DropdownField : BaseField<string>
    {
        public List<string> choices { get; set; } = new List<string>();
        public DropdownField() : this(null) { }
        public DropdownField(string label) : base(label) { }
        public DropdownField(List<string> choices, int defaultIndex) : this(null, choices, defaultIndex) { }
        public DropdownField(List<string> choices, string defaultValue) : this(null, choices, defaultValue) { }
        public DropdownField(string label, List<string> choices, int defaultIndex) : base(label)
        {
            this.choices = choices ?? new List<string>();
            if (defaultIndex >= 0 && defaultIndex < this.choices.Count) SetValueWithoutNotify(this.choices[defaultIndex]);
        }
        public DropdownField(string label, List<string> choices, string defaultValue) : base(label)
        {
            this.choices = choices ?? new List<string>();
            SetValueWithoutNotify(defaultValue);
        }
        public int index { get => choices.IndexOf(value); set => this.value = value >= 0 && value < choices.Count ? choices[value] : null; }
    }

    public class StyleSheet : ScriptableObject { }
}
