/*
 * Issue texts of the older bundle checks, kept under short names; the texts are not in the project,
 * so each member returns its own name.
 */
namespace RaldaVio.SDK.Editor.Utils
{
    /// <summary>
    /// These members are methods, unlike the property-based text classes, so callers write
    /// ReflectionHelpers.ab() with parentheses. Each returns a compile-time constant string equal
    /// to the method name.
    /// </summary>
    public static class ReflectionHelpers
    {
        /// <summary>
        /// The names run in alphabetical order with gaps (as to ay, bd, bj, bk, bn and br are
        /// absent). A new member can take one of those names without a clash.
        /// </summary>
        public static string ab() => nameof(ab);
        public static string ac() => nameof(ac);
        public static string ad() => nameof(ad);
        public static string ae() => nameof(ae);
        public static string af() => nameof(af);
        public static string ag() => nameof(ag);
        public static string ah() => nameof(ah);
        public static string ai() => nameof(ai);
        public static string aj() => nameof(aj);
        public static string ak() => nameof(ak);
        public static string al() => nameof(al);
        public static string am() => nameof(am);
        public static string an() => nameof(an);
        public static string ao() => nameof(ao);
        public static string ap() => nameof(ap);
        public static string aq() => nameof(aq);
        public static string ar() => nameof(ar);
        public static string az() => nameof(az);
        public static string ba() => nameof(ba);
        public static string bb() => nameof(bb);
        public static string bc() => nameof(bc);
        public static string be() => nameof(be);
        public static string bf() => nameof(bf);
        public static string bg() => nameof(bg);
        public static string bh() => nameof(bh);
        public static string bi() => nameof(bi);
        public static string bl() => nameof(bl);
        public static string bm() => nameof(bm);
        public static string bo() => nameof(bo);
        public static string bp() => nameof(bp);
        public static string bq() => nameof(bq);
        public static string bs() => nameof(bs);
        public static string bt() => nameof(bt);
        /// <summary>
        /// x and y come after the two-letter names. Because nameof yields the method name, x()
        /// returns "x".
        /// </summary>
        public static string x() => nameof(x);
        public static string y() => nameof(y);
    }
}
