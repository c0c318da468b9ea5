/*
 * Names the normal-map texture property and the two shader keywords used with it.
 */
namespace RaldaVio.SDK.Editor.PreviewModel
{
    internal static class GlbConstants
    {
        public const string NORMAL_MAP_PROPERTY = "_BumpMap";
        public const string NORMAL_MAP_KEYWORD = "_NORMALMAP";
        public const string SECONDARY_NORMAL_MAP_KEYWORD = "_BUMPMAP";
    }
}
