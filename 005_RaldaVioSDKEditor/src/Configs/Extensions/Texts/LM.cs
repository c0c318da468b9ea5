/*
 * The localisation lookup of the bundle checks: LM.Get(key) gives the text of a LocalizationSDK key.
 * The translation table is not in the project, so each key's text is its own name.
 */
namespace Raldavio.TranslationSystem
{
    /// <summary>
    /// Each member name is the text that LM.Get returns, so renaming a member changes the message
    /// users see, and adding a key needs no other step.
    /// </summary>
    public enum LocalizationSDK
    {
        AvatarBundleConfig_AudioSourceLoopIsOn_ErrorMessage,
        AvatarBundleConfig_AudioSourceLoopIsOn_ErrorTitle,
        AvatarBundleConfig_AudioSourceLoopIsOn_RecommendationText,
        AvatarBundleConfig_ClipPosition_ErrorMessage,
        AvatarBundleConfig_DetectBundleObjectConfigComponents_ErrorMessage,
        AvatarBundleConfig_DetectBundleObjectConfigComponents_ErrorTitle,
        AvatarBundleConfig_EmitOnAwakeIsOn_ErrorTitle,
        AvatarBundleConfig_EmitOnAwakeIsOn_RecommendationText,
        AvatarBundleConfig_MeshBoundsValidation_ErrorMessage,
        AvatarBundleConfig_MeshBoundsValidation_ErrorTitle,
        AvatarBundleConfig_TextureCompressionValidation_ErrorMessage,
        AvatarBundleConfig_TextureCompressionValidation_ErrorTitle,
        AvatarBundleConfig_ValidateConfigSettings_ErrorMessageDescriptionCantBeBlank,
        AvatarBundleConfig_ValidateConfigSettings_ErrorMessageDescriptionComeMinimumSymbols,
        AvatarBundleConfig_ValidateConfigSettings_ErrorMessageNameCantBeBlank,
        AvatarBundleConfig_ValidateConfigSettings_ErrorMessagePreviewTextureCantBeBlank,
        AvatarBundleConfig_ValidateConfigSettings_ErrorTitleDescription,
        AvatarBundleConfig_ValidateConfigSettings_ErrorTitleNameOfYourAvatar,
        AvatarBundleConfig_ValidateConfigSettings_ErrorTitlePreviewTextureCantBeBlank,
        /// <summary>
        /// These keys begin with 'Avatarbundle' rather than 'AvatarBundle'. Enum names are
        /// case-sensitive, so they are separate keys, and their texts keep that spelling.
        /// </summary>
        AvatarbundleConfig_MeshBoundsValidation_DebugObjectName,
        AvatarbundleConfig_MeshBoundsValidation_DebugObjectNameClone,
        /// <summary>
        /// Each half is a key of its own. Get returns the half's name, for example
        /// "AvatarbundleConfig_exceededUncompresslimit_Firstpart", with no value put into it.
        /// </summary>
        AvatarbundleConfig_exceededUncompresslimit_Firstpart,
        AvatarbundleConfig_exceededUncompresslimit_Secondpart,
        BuildAndUpload_WindowBuildAndUpload_WindowPopUpInfoErrorTitle,
        Exceptions_SDKConfigExtension_BundleSizeExceedsMaximumSizeLimit_Firstpart,
        Exceptions_SDKConfigExtension_BundleSizeExceedsMaximumSizeLimit_Secondpart,
        Exceptions_SDKConfigExtension_ThisExceedsTheLimit,
    }

    public static class LM
    {
        /// <summary>
        /// Get returns Enum.ToString, which for a declared member is its name. For example,
        /// LM.Get(LocalizationSDK.Exceptions_SDKConfigExtension_ThisExceedsTheLimit) gives
        /// "Exceptions_SDKConfigExtension_ThisExceedsTheLimit". An integer cast to the enum outside
        /// the declared members gives its digits instead.
        /// </summary>
        public static string Get(LocalizationSDK key) => key.ToString();
    }
}
