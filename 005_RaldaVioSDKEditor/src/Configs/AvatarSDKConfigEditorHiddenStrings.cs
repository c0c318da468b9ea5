// Two more obfuscated string tables the avatar inspector pieces call (P in AvatarSDKConfigEditor.Gestures.cs,
// L in AvatarSDKConfigEditor.FallbackAvatar.cs) are not in the project: as with aa.ý, each member returns its own name,
// an opaque token. Nothing is decoded.
namespace RaldaVio.SDK.Editor.Configs
{
    /// <summary>
    /// Read-only properties, so callers write P.Name with no parentheses. Every access returns a
    /// string literal, and the class keeps no state.
    /// </summary>
    internal static class P
    {
        /// <summary>
        /// Each literal matches its identifier character for character, so renaming a member
        /// without changing its literal makes the name and the text differ.
        /// </summary>
        public static string ILL => "ILL";
        public static string Tau => "Tau";
        /// <summary>
        /// Cyrillic and Latin look-alike letters are different characters. A name typed with Latin
        /// letters will not bind to this member, nor will it equal this member's text.
        /// </summary>
        public static string АЛ => "АЛ";
        public static string Гл => "Гл";
        public static string ИД => "ИД";
        public static string ИФ => "ИФ";
        public static string ИлФ => "ИлФ";
        public static string Иня => "Иня";
        public static string ЙЯ => "ЙЯ";
        public static string КИ => "КИ";
        public static string Кл => "Кл";
        public static string ЛЁЛ => "ЛЁЛ";
        public static string НО => "НО";
        public static string Пэр => "Пэр";
        public static string ФА => "ФА";
        public static string ФЛ => "ФЛ";
        public static string иЛ => "иЛ";
        public static string кА => "кА";
        public static string шФ => "шФ";
        public static string эФ => "эФ";
        public static string элЛ => "элЛ";
    }
}

namespace RaldaVio.Internal
{
    /// <summary>
    /// Sits in RaldaVio.Internal rather than the editor namespace, so callers need that namespace
    /// imported or written out. Its members are parameterless methods, called as L.Name().
    /// </summary>
    internal static class L
    {
        /// <summary>
        /// Each call returns the same literal and changes nothing. Names that look alike on screen
        /// are still distinct identifiers when their characters differ.
        /// </summary>
        public static string ΩJ() => "ΩJ";
        public static string Ωn() => "Ωn";
        public static string ΩÏ() => "ΩÏ";
        public static string ΩÝ() => "ΩÝ";
        public static string Ωó() => "Ωó";
        public static string Ωú() => "Ωú";
        public static string ΩΜ() => "ΩΜ";
        public static string Ωδ() => "Ωδ";
        public static string Ωφ() => "Ωφ";
        public static string ΩО() => "ΩО";
        public static string ΩФ() => "ΩФ";
        public static string Ωа() => "Ωа";
        public static string Ωґ() => "Ωґ";
        public static string Ωぬ() => "Ωぬ";
        public static string Ωの() => "Ωの";
        public static string Ωサ() => "Ωサ";
        public static string Ωタ() => "Ωタ";
        public static string Ω之() => "Ω之";
        public static string Ω二() => "Ω二";
        public static string Ω人() => "Ω人";
        public static string Ω其() => "Ω其";
        public static string Ω分() => "Ω分";
        public static string Ω力() => "Ω力";
        public static string Ω和() => "Ω和";
        public static string Ω因() => "Ω因";
        public static string Ω外() => "Ω外";
        public static string Ω多() => "Ω多";
        public static string Ω成() => "Ω成";
        public static string Ω所() => "Ω所";
        public static string Ω时() => "Ω时";
        public static string Ω电() => "Ω电";
        public static string Ω要() => "Ω要";
        public static string Ω这() => "Ω这";
        public static string Ω部() => "Ω部";
        public static string Ω间() => "Ω间";
        public static string せタ() => "せタ";
        public static string 位そ() => "位そ";
        public static string 可í() => "可í";
        public static string 学() => "学";
    }
}
