// The members of the hidden string table (aa.ý) the wearable checks call: each returns its own name, an
// opaque token. Nothing is decoded.
namespace aa
{
    internal static partial class ý
    {
        public static string ðь() => "ðь";
        public static string ð后() => "ð后";
        public static string ðΡ() => "ðΡ";
        public static string ð手() => "ð手";
        public static string ケ世() => "ケ世";
        public static string ケ年() => "ケ年";
        public static string ケえ() => "ケえ";
        public static string ケь() => "ケь";
    }
}
