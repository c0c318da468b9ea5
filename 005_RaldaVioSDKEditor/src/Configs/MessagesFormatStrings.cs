/*
 * Message texts of the wearable inspector; the texts are not in the project, so each is its own name.
 */
namespace RaldaVio.SDK.Editor.Configs
{
    public static class MessagesFormatStrings
    {
        public const string AUTOWEAR_NO_SKINNEDMESHRENDERER = nameof(AUTOWEAR_NO_SKINNEDMESHRENDERER);
        public const string AUTOWEAR_NO_BONES = nameof(AUTOWEAR_NO_BONES);
        public const string AUTOWEARING_TOOLTIP = nameof(AUTOWEARING_TOOLTIP);
    }
}
