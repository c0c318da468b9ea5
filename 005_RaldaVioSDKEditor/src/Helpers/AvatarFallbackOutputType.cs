/*
 * Chooses whether fallback avatar output is meant for upload or for preview.
 */
namespace RaldaVio.SDK.Editor.Helpers
{
    public enum AvatarFallbackOutputType
    {
        Upload = 0,
        Preview = 1,
    }
}
