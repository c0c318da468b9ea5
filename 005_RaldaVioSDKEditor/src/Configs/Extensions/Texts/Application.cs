/*
 * Texts of the world scene checks, used both as the issue title (the table itself) and for its entries;
 * the texts are not in the project, so each returns its own name.
 */
namespace RaldaVio.SDK.Editor.Configs.Extensions.Settings
{
    /// <summary>
    /// Holds the texts for the world scene checks. Each property returns its own name, so renaming
    /// a property also changes the text that is shown.
    /// </summary>
    public class Application
    {
        /// <summary>
        /// Lets an instance be used wherever a string is expected, such as an issue title; the
        /// conversion always yields the class name.
        /// </summary>
        public static implicit operator string(Application texts) => nameof(Application);

        /// <summary>
        /// Like every entry below, this is an instance member, so it is read through an Application
        /// object rather than statically.
        /// </summary>
        public string SDKCameraForbidden_Description => nameof(SDKCameraForbidden_Description);
        public string SDKDirectionalLightAmount_Description => nameof(SDKDirectionalLightAmount_Description);
        public string SDKDirectionalLightRequired_Description => nameof(SDKDirectionalLightRequired_Description);
        public string SDKNamespaceInvalidCharacters_Description => nameof(SDKNamespaceInvalidCharacters_Description);
        public string SDKNamespaceInvalidEnd_Description => nameof(SDKNamespaceInvalidEnd_Description);
        public string SDKNamespaceInvalidStart_Description => nameof(SDKNamespaceInvalidStart_Description);
        public string SDKNamespaceIsEmpty_Description => nameof(SDKNamespaceIsEmpty_Description);
        public string SDKNamespaceTooLong_Description => nameof(SDKNamespaceTooLong_Description);
        public string SDKSceneIsEmpty_Description => nameof(SDKSceneIsEmpty_Description);
        public string SDKSceneIsInvalid_Description => nameof(SDKSceneIsInvalid_Description);
        public string SDKTipJarCoWAmount_Description => nameof(SDKTipJarCoWAmount_Description);
        /// <summary>
        /// The FirstDescription suffix is part of the returned text too, because the property's
        /// name is itself the value.
        /// </summary>
        public string SDKTipJarNoUsage_FirstDescription => nameof(SDKTipJarNoUsage_FirstDescription);
        public string SDKWorld360ThumbnailIsMissing_Description => nameof(SDKWorld360ThumbnailIsMissing_Description);
        public string SDKWorldConfigAmount_Description => nameof(SDKWorldConfigAmount_Description);
        public string SDKWorldConfigMissing_Description => nameof(SDKWorldConfigMissing_Description);
        /// <summary>
        /// The two spawn-height entries lack the _Description suffix, and their returned texts
        /// differ from the others in the same way.
        /// </summary>
        public string SDKWorldSpawnBelowRespawnHeight => nameof(SDKWorldSpawnBelowRespawnHeight);
        public string SDKWorldSpawnDropsBelowRespawnHeight => nameof(SDKWorldSpawnDropsBelowRespawnHeight);
        public string SDKWorldsCountCostFree_Description => nameof(SDKWorldsCountCostFree_Description);
        public string SDKWorldsCountTooMuch_Description => nameof(SDKWorldsCountTooMuch_Description);
    }
}
