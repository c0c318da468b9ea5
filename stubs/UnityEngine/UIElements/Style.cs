// Stand-in for UnityEngine.UIElements inline styles (IStyle and the Style* value types): values are kept, never drawn.
namespace UnityEngine.UIElements
{
    public enum DisplayStyle { Flex, None }
    public enum StyleKeyword { Undefined, Null, Auto, None, Initial }
    public enum LengthUnit { Pixel, Percent }
    public enum AngleUnit { Degree, Gradian, Radian, Turn }
    public enum Position { Relative, Absolute }
    public enum Visibility { Visible, Hidden }
    public enum Overflow { Visible, Hidden }
    public enum FlexDirection { Column, ColumnReverse, Row, RowReverse }
    public enum Wrap { NoWrap, Wrap, WrapReverse }
    public enum Align { Auto, FlexStart, Center, FlexEnd, Stretch }
    public enum Justify { FlexStart, Center, FlexEnd, SpaceBetween, SpaceAround, SpaceEvenly }
    public enum WhiteSpace { Normal, NoWrap }
    public enum TextOverflow { Clip, Ellipsis }

    public struct Length
    {
        public float value;
        public LengthUnit unit;
        public Length(float value, LengthUnit unit = LengthUnit.Pixel) { this.value = value; this.unit = unit; }
        public static Length Percent(float value) => new Length(value, LengthUnit.Percent);
        public static implicit operator Length(float value) => new Length(value);
        public override string ToString() => unit == LengthUnit.Percent ? value + "%" : value + "px";
    }

    public struct Angle
    {
        public float value;
        public AngleUnit unit;
        public Angle(float value, AngleUnit unit = AngleUnit.Degree) { this.value = value; this.unit = unit; }
        public static Angle Degrees(float value) => new Angle(value);
        public static implicit operator Angle(float value) => new Angle(value);
    }

    public struct Rotate
    {
        public Angle angle;
        public Rotate(Angle angle) { this.angle = angle; }
    }

    /// <summary>
    /// Holds only a texture; Unity's Background can hold a sprite, render texture or vector image
    /// instead.
    /// </summary>
    public struct Background
    {
        public Texture2D texture;
        public static Background FromTexture2D(Texture2D t) => new Background { texture = t };
    }

    public struct StyleEnum<T> where T : struct
    {
        public T value;
        public StyleKeyword keyword;
        public StyleEnum(T v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleEnum(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleEnum<T>(T v) => new StyleEnum<T>(v);
        public static implicit operator StyleEnum<T>(StyleKeyword k) => new StyleEnum<T>(k);
        public static bool operator ==(StyleEnum<T> a, StyleEnum<T> b) => a.value.Equals(b.value) && a.keyword == b.keyword;
        public static bool operator !=(StyleEnum<T> a, StyleEnum<T> b) => !(a == b);
        public override bool Equals(object o) => o is StyleEnum<T> s && s == this;
        public override int GetHashCode() => value.GetHashCode();
    }

    /// <summary>
    /// This struct, like StyleLength, StyleFloat and StyleInt here, defines no == or Equals
    /// override, though Unity's versions do, so only StyleEnum values can be compared with == in
    /// this stub.
    /// </summary>
    public struct StyleColor
    {
        public Color value;
        public StyleKeyword keyword;
        public StyleColor(Color v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleColor(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleColor(Color v) => new StyleColor(v);
        public static implicit operator StyleColor(StyleKeyword k) => new StyleColor(k);
    }

    public struct StyleLength
    {
        public Length value;
        public StyleKeyword keyword;
        public StyleLength(Length v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleLength(float v) : this(new Length(v)) { }
        public StyleLength(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleLength(Length v) => new StyleLength(v);
        public static implicit operator StyleLength(float v) => new StyleLength(v);
        public static implicit operator StyleLength(StyleKeyword k) => new StyleLength(k);
    }

    public struct StyleFloat
    {
        public float value;
        public StyleKeyword keyword;
        public StyleFloat(float v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleFloat(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleFloat(float v) => new StyleFloat(v);
        public static implicit operator StyleFloat(StyleKeyword k) => new StyleFloat(k);
    }

    public struct StyleInt
    {
        public int value;
        public StyleKeyword keyword;
        public StyleInt(int v) { value = v; keyword = StyleKeyword.Undefined; }
        public static implicit operator StyleInt(int v) => new StyleInt(v);
        public static implicit operator StyleInt(StyleKeyword k) => new StyleInt { keyword = k };
    }

    public struct StyleBackground
    {
        public Background value;
        public StyleKeyword keyword;
        public StyleBackground(Texture2D v) { value = Background.FromTexture2D(v); keyword = StyleKeyword.Undefined; }
        public StyleBackground(Background v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleBackground(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleBackground(Texture2D v) => new StyleBackground(v);
        public static implicit operator StyleBackground(Background v) => new StyleBackground(v);
        public static implicit operator StyleBackground(StyleKeyword k) => new StyleBackground(k);
    }

    public struct StyleRotate
    {
        public Rotate value;
        public StyleKeyword keyword;
        public StyleRotate(Rotate v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleRotate(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleRotate(Rotate v) => new StyleRotate(v);
        public static implicit operator StyleRotate(StyleKeyword k) => new StyleRotate(k);
    }

    /// <summary>An element's inline style.</summary>
    public class IStyle
    {
        /// <summary>
        /// IStyle is a class of plain properties here, while Unity's IStyle is an interface over
        /// the element's inline style; a property never set reads as its type's default (keyword
        /// Undefined and a zero value), while Unity's inline style gives keyword Null for it.
        /// </summary>
        public StyleEnum<DisplayStyle> display { get; set; }
        public StyleEnum<Visibility> visibility { get; set; }
        public StyleEnum<Position> position { get; set; }
        public StyleEnum<Overflow> overflow { get; set; }
        public StyleEnum<FlexDirection> flexDirection { get; set; }
        public StyleEnum<Wrap> flexWrap { get; set; }
        public StyleEnum<Align> alignItems { get; set; }
        public StyleEnum<Align> alignSelf { get; set; }
        public StyleEnum<Justify> justifyContent { get; set; }
        public StyleEnum<TextAnchor> unityTextAlign { get; set; }
        public StyleEnum<FontStyle> unityFontStyleAndWeight { get; set; }
        public StyleEnum<WhiteSpace> whiteSpace { get; set; }
        public StyleEnum<TextOverflow> textOverflow { get; set; }
        public StyleLength width { get; set; }
        public StyleLength height { get; set; }
        public StyleLength minWidth { get; set; }
        public StyleLength minHeight { get; set; }
        public StyleLength maxWidth { get; set; }
        public StyleLength maxHeight { get; set; }
        public StyleLength left { get; set; }
        public StyleLength top { get; set; }
        public StyleLength right { get; set; }
        public StyleLength bottom { get; set; }
        public StyleLength fontSize { get; set; }
        public StyleLength marginLeft { get; set; }
        public StyleLength marginRight { get; set; }
        public StyleLength marginTop { get; set; }
        public StyleLength marginBottom { get; set; }
        public StyleLength paddingLeft { get; set; }
        public StyleLength paddingRight { get; set; }
        public StyleLength paddingTop { get; set; }
        public StyleLength paddingBottom { get; set; }
        public StyleLength borderTopLeftRadius { get; set; }
        public StyleLength borderTopRightRadius { get; set; }
        public StyleLength borderBottomLeftRadius { get; set; }
        public StyleLength borderBottomRightRadius { get; set; }
        public StyleFloat borderLeftWidth { get; set; }
        public StyleFloat borderRightWidth { get; set; }
        public StyleFloat borderTopWidth { get; set; }
        public StyleFloat borderBottomWidth { get; set; }
        public StyleFloat flexGrow { get; set; }
        public StyleFloat flexShrink { get; set; }
        public StyleFloat opacity { get; set; }
        public StyleColor color { get; set; }
        public StyleColor backgroundColor { get; set; }
        public StyleColor unityBackgroundImageTintColor { get; set; }
        public StyleColor borderLeftColor { get; set; }
        public StyleColor borderRightColor { get; set; }
        public StyleColor borderTopColor { get; set; }
        public StyleColor borderBottomColor { get; set; }
        public StyleBackground backgroundImage { get; set; }
        public StyleRotate rotate { get; set; }
    }
}
