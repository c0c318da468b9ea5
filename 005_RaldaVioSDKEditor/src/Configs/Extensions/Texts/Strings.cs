/*
 * Issue and message texts of the world checks; the texts are not in the project, so each returns its own name.
 */
namespace RaldaVio.SDK.Editor.Helpers.Other
{
    public static partial class Strings
    {
        /// <summary>
        /// Strings is partial, so more members may be declared in other pieces of the class, and a
        /// duplicate name across pieces would not compile. Every property returns its own
        /// identifier, so long messages such as this one read as a single run-together word.
        /// Renaming a property changes the text shown.
        /// </summary>
        public static string MakeSureThatTheObjectHasTheTerrainLayerToOtherwiseTheSpawnPointWillBeConsideredIncorrect => nameof(MakeSureThatTheObjectHasTheTerrainLayerToOtherwiseTheSpawnPointWillBeConsideredIncorrect);
        public static string AllowableNameChars => nameof(AllowableNameChars);
        public static string AssembliesError => nameof(AssembliesError);
        public static string BundleIsUploading => nameof(BundleIsUploading);
        public static string CheckRequired => nameof(CheckRequired);
        public static string CheckRulesForAssemblies => nameof(CheckRulesForAssemblies);
        public static string Correct => nameof(Correct);
        public static string EmptySceneDescription => nameof(EmptySceneDescription);
        public static string InputStringCantBeEmptyOrNull => nameof(InputStringCantBeEmptyOrNull);
        /// <summary>
        /// The trailing digits belong to the identifier and therefore to the returned text. No
        /// number is formatted into it.
        /// </summary>
        public static string MaximumAllowableNameLength12 => nameof(MaximumAllowableNameLength12);
        public static string NameCantEndWithUnderscore => nameof(NameCantEndWithUnderscore);
        public static string NameShouldStartsWithALetter => nameof(NameShouldStartsWithALetter);
        public static string NoWalkableSurfaceDescription => nameof(NoWalkableSurfaceDescription);
        public static string NotAllowableNameChars => nameof(NotAllowableNameChars);
        /// <summary>
        /// The '0' here is a literal character of the name and not a {0} placeholder. String.Format
        /// on this text returns it unchanged.
        /// </summary>
        public static string ObjectLimitReached0Pcs => nameof(ObjectLimitReached0Pcs);
        public static string Pcssettings => nameof(Pcssettings);
        public static string RemoveTheDonotteleportComponentOrComeupWithAnotherSpawnpoint => nameof(RemoveTheDonotteleportComponentOrComeupWithAnotherSpawnpoint);
        public static string SceneInvalidDescription => nameof(SceneInvalidDescription);
        /// <summary>
        /// ScriptingAssemblyCheckRequired, ScriptingAssemblyInvalid and ScriptingAssemblyValid are
        /// the three messages ValidateScriptingAssembly returns, one per branch.
        /// </summary>
        public static string ScriptingAssemblyCheckRequired => nameof(ScriptingAssemblyCheckRequired);
        public static string ScriptingAssemblyInvalid => nameof(ScriptingAssemblyInvalid);
        public static string ScriptingAssemblyValid => nameof(ScriptingAssemblyValid);
        public static string SpawnPointIsLowerThanRespawn => nameof(SpawnPointIsLowerThanRespawn);
        public static string ThereCanBeOnlyOne => nameof(ThereCanBeOnlyOne);
        public static string WarningScriptingAssemblyName12 => nameof(WarningScriptingAssemblyName12);
        public static string WorldConfigCantBeFound => nameof(WorldConfigCantBeFound);
        public static string WorldIdForUploadIsIncorrect => nameof(WorldIdForUploadIsIncorrect);
        public static string WorldLimitExceededDescription => nameof(WorldLimitExceededDescription);
        public static string YouCanUse3x3KmOr5X5X8KmWorldsOnlyInNftMode => nameof(YouCanUse3x3KmOr5X5X8KmWorldsOnlyInNftMode);
        public static string YouNeedToPlaceTheSpawnpointOnTheTerrainInOrderToSetTheFlagLeaveTheSpawnpointSlightlyAboveGround => nameof(YouNeedToPlaceTheSpawnpointOnTheTerrainInOrderToSetTheFlagLeaveTheSpawnpointSlightlyAboveGround);
        /// <summary>
        /// From here a second alphabetical run begins. Several of its entries pair with a
        /// description in the first run: EmptySceneTitle with EmptySceneDescription,
        /// SceneInvalidTitle with SceneInvalidDescription, NoWalkableSurface with
        /// NoWalkableSurfaceDescription, and WorldLimitExceeded with WorldLimitExceededDescription.
        /// </summary>
        public static string BlockchainNotAvailable => nameof(BlockchainNotAvailable);
        /// <summary>
        /// DoNotTeleportLayer, PortalLayer, SpawnLayer and TerrainLayer return strings such as
        /// "SpawnLayer", not layer numbers.
        /// </summary>
        public static string DoNotTeleportLayer => nameof(DoNotTeleportLayer);
        public static string EmptySceneTitle => nameof(EmptySceneTitle);
        public static string FallingSpotFound => nameof(FallingSpotFound);
        public static string InvalidWorldIdInBundleConfig => nameof(InvalidWorldIdInBundleConfig);
        public static string NoWalkableSurface => nameof(NoWalkableSurface);
        public static string ObjectCouldCauseRespawn => nameof(ObjectCouldCauseRespawn);
        public static string PortalLayer => nameof(PortalLayer);
        public static string SceneInvalidTitle => nameof(SceneInvalidTitle);
        public static string SpawnLayer => nameof(SpawnLayer);
        public static string SpawnPointMissing => nameof(SpawnPointMissing);
        public static string SpawnPointTooLow => nameof(SpawnPointTooLow);
        public static string TerrainLayer => nameof(TerrainLayer);
        public static string ThereMustBeOnlyOneWorldSdkConfig => nameof(ThereMustBeOnlyOneWorldSdkConfig);
        public static string WorldLimitExceeded => nameof(WorldLimitExceeded);
        public static string WorldSdkConfigMissing => nameof(WorldSdkConfigMissing);
        public static string WrongPositionSpawnpoint => nameof(WrongPositionSpawnpoint);
    }
}
