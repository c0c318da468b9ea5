/*
 * Texts and the invalid-name pattern the world checks use and no piece defines. The texts are not in
 * the project, so each is its own name; the pattern is the complement of the valid-name pattern of
 * ValidateAssemblyString.
 */
namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    public partial class WorldSDKConfigExtension
    {
        private const string ASSEMBLY_NAME_ERROR = nameof(ASSEMBLY_NAME_ERROR);
        private const string ASSEMBLY_NAME_TOO_LONG = nameof(ASSEMBLY_NAME_TOO_LONG);
        private const string ASSEMBLY_DOT_AT_THE_END_ERROR = nameof(ASSEMBLY_DOT_AT_THE_END_ERROR);
        private const string ASSEMBLY_INVALID_STRING = nameof(ASSEMBLY_INVALID_STRING);
        private const string POINTLESS_RESPAWN_HEIGHT = nameof(POINTLESS_RESPAWN_HEIGHT);
        private const string FAR_CLIPPING_PANE_WARNING_MESSAGE = nameof(FAR_CLIPPING_PANE_WARNING_MESSAGE);
        private const string WorldsInvalidCharactersPattern = "[^a-zA-Z0-9.]";
    }
}
