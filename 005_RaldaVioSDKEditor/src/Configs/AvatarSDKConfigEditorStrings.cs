// The label and message sources the avatar inspector pieces name (Localization, SDKStrings, Strings, Loc,
// ConfigInspectorNames, Constants, ELocale). Their texts are not in the project, so each returns its own name;
// members the pieces use as property paths hold the field they name, a format string the text its twin spells out.
using RaldaVio.Bundles.Configs.Avatar;

namespace RaldaVio.SDK.Editor.Configs
{
    /// <summary>
    /// Mixes two kinds of member. Read-only properties return their own name as text. Constants
    /// built with nameof on EyeMovementConfig serve as property paths and follow a rename of those
    /// fields at compile time.
    /// </summary>
    public static class Localization
    {
        /// <summary>
        /// nameof compiles to a literal, so renaming any of these properties also changes the text
        /// it returns.
        /// </summary>
        public static string BundleType => nameof(BundleType);
        public static string FaceAnimation => nameof(FaceAnimation);
        public static string CheckMovement => nameof(CheckMovement);
        public static string EyeMovementCheck => nameof(EyeMovementCheck);
        public static string EyeMovementCheckDescription => nameof(EyeMovementCheckDescription);
        public static string Standard => nameof(Standard);
        public static string StandardAnime => nameof(StandardAnime);
        /// <summary>
        /// EyeMovementLeft and EyeMovementLeftHuman hold the same text, "EyeBoneLeft", so a lookup
        /// through either finds the same serialized field. The right-eye pair both hold
        /// "EyeBoneRight".
        /// </summary>
        public const string EyeMovementLeft = nameof(EyeMovementConfig.EyeBoneLeft);
        public const string EyeMovementRight = nameof(EyeMovementConfig.EyeBoneRight);
        public const string EyeMovementLeftHuman = nameof(EyeMovementConfig.EyeBoneLeft);
        public const string EyeMovementRightHuman = nameof(EyeMovementConfig.EyeBoneRight);
    }

    /// <summary>
    /// Every member except ParameterNameAndType returns its identifier as text; for example,
    /// NoAnimator gives "NoAnimator".
    /// </summary>
    public static class SDKStrings
    {
        public static string Parameter => nameof(Parameter);
        public static string NoAnimator => nameof(NoAnimator);
        /// <summary>
        /// Has four placeholders, so string.Format needs at least four arguments or it throws
        /// FormatException. Example: "Speed", "Float", "0" and true give "Speed / Float / 0 /
        /// synced: True".
        /// </summary>
        public const string ParameterNameAndType = "{0} / {1} / {2} / synced: {3}";
        public static string AvailableParameters => nameof(AvailableParameters);
        public static string DefaultValue => nameof(DefaultValue);
        public static string NetworkSync => nameof(NetworkSync);
        public static string SelectAnimator => nameof(SelectAnimator);
        public static string EyeMovement => nameof(EyeMovement);
        public static string EyeMovements => nameof(EyeMovements);
        public static string EyeMovementHintBlendshapeProcedural => nameof(EyeMovementHintBlendshapeProcedural);
        public static string CameraOffset => nameof(CameraOffset);
        public static string CameraOffsetHintFirstPerson => nameof(CameraOffsetHintFirstPerson);
        public static string Offset => nameof(Offset);
        public static string FirstPersonCameraPosition => nameof(FirstPersonCameraPosition);
        public static string OffserVectorX => nameof(OffserVectorX);
        public static string OffserVectorY => nameof(OffserVectorY);
        public static string OffserVectorZ => nameof(OffserVectorZ);
        public static string OffserVectorEnd => nameof(OffserVectorEnd);
        public static string AllowFreeEdit => nameof(AllowFreeEdit);
        public static string DisableFreeEdit => nameof(DisableFreeEdit);
        public static string ShowFirstPersonCamera => nameof(ShowFirstPersonCamera);
        public static string HideFirstPersonCamera => nameof(HideFirstPersonCamera);
        public static string ResetToDefault => nameof(ResetToDefault);
        public static string Save => nameof(Save);
    }

    /// <summary>
    /// Each AvatarConfig_ key returns its full identifier as text, prefix included.
    /// </summary>
    public static class Loc
    {
        public static string AvatarConfig_EyeMovementSettings => nameof(AvatarConfig_EyeMovementSettings);
        public static string AvatarConfig_EyeMovementType => nameof(AvatarConfig_EyeMovementType);
        public static string AvatarConfig_BlinkingSettings => nameof(AvatarConfig_BlinkingSettings);
        public static string AvatarConfig_BlinkType => nameof(AvatarConfig_BlinkType);
        public static string AvatarConfig_BlinkSpeed => nameof(AvatarConfig_BlinkSpeed);
        public static string AvatarConfig_BlinkInterval => nameof(AvatarConfig_BlinkInterval);
        public static string AvatarConfig_BlinkDuration => nameof(AvatarConfig_BlinkDuration);
        public static string AvatarConfig_BoneBlinkingInfo => nameof(AvatarConfig_BoneBlinkingInfo);
        public static string AvatarConfig_BlinkingSkinMesh => nameof(AvatarConfig_BlinkingSkinMesh);
        public static string AvatarConfig_NoBlendshapesFoundInSkinMesh => nameof(AvatarConfig_NoBlendshapesFoundInSkinMesh);
        public static string AvatarConfig_BlendshapeDropdownSelection => nameof(AvatarConfig_BlendshapeDropdownSelection);
        public static string AvatarConfig_LeftEyeClosed => nameof(AvatarConfig_LeftEyeClosed);
        public static string AvatarConfig_RightEyeClosed => nameof(AvatarConfig_RightEyeClosed);
        public static string AvatarConfig_AutoAssignNotFoundStandardBlendshapes => nameof(AvatarConfig_AutoAssignNotFoundStandardBlendshapes);
        public static string AvatarConfig_SingleParamSameNames => nameof(AvatarConfig_SingleParamSameNames);
        public static string AvatarConfig_SingleParamMixedNames => nameof(AvatarConfig_SingleParamMixedNames);
        public static string AvatarConfig_SingleParamPatternStart => nameof(AvatarConfig_SingleParamPatternStart);
        public static string AvatarConfig_SingleParamPatternMiddle => nameof(AvatarConfig_SingleParamPatternMiddle);
        public static string AvatarConfig_SingleParamPatternEnd => nameof(AvatarConfig_SingleParamPatternEnd);
        public static string AvatarConfig_MultiParamSameNames => nameof(AvatarConfig_MultiParamSameNames);
        public static string AvatarConfig_MultiParamMixedNames => nameof(AvatarConfig_MultiParamMixedNames);
        public static string AvatarConfig_MultiParamPatternStart => nameof(AvatarConfig_MultiParamPatternStart);
        public static string AvatarConfig_MultiParamPatternMiddle => nameof(AvatarConfig_MultiParamPatternMiddle);
        public static string AvatarConfig_MultiParamPatternEnd => nameof(AvatarConfig_MultiParamPatternEnd);
        /// <summary>
        /// Holds "AnimatorActions", the Gesture field name, reached through its full namespace
        /// path. Because it is a const, it can stand where C# needs a compile-time value, such as
        /// an attribute or a switch label.
        /// </summary>
        public const string Segment_AnimatorActions = nameof(RaldaVio.Bundles.Configs.Gesture.AnimatorActions);
    }

    /// <summary>
    /// The const members are serialized field names of EyeMovementConfig and TransitionParameter.
    /// The Text and For properties return their own names.
    /// </summary>
    public static class ConfigInspectorNames
    {
        /// <summary>
        /// The pairing goes by value, not by name: BlinkingClose holds "BlinkDuration",
        /// BlinkingOpen holds "BlinkSpeed" and BlinkingMinutes holds "BlinkInterval".
        /// </summary>
        public const string BlinkingType = nameof(EyeMovementConfig.BlinkType);
        public const string BlinkingClose = nameof(EyeMovementConfig.BlinkDuration);
        public const string BlinkingOpen = nameof(EyeMovementConfig.BlinkSpeed);
        public const string BlinkingMinutes = nameof(EyeMovementConfig.BlinkInterval);
        public const string BlinkingSkinnedMesh = nameof(EyeMovementConfig.BlinkSkinMesh);
        public const string EyeCloseLeft = nameof(EyeMovementConfig.EyeCloseLeft);
        public const string EyeCloseRight = nameof(EyeMovementConfig.EyeCloseRight);
        /// <summary>
        /// Holds "EyeMovType", unlike SDKStrings.EyeMovement and Extension.FIELD_VIS, which both
        /// hold "EyeMovement".
        /// </summary>
        public const string EyeMovement = nameof(EyeMovementConfig.EyeMovType);
        public const string EyeMovementSpeed = nameof(EyeMovementConfig.EyeGazeTransitionSpeed);
        public const string EyeMovementDownMinutes = nameof(EyeMovementConfig.GazeDelay);
        public const string EyeMovementBlendShapeMath = nameof(EyeMovementConfig.GazeBlendShapeWeight);
        /// <summary>
        /// Three TransitionParameter field names: "Name", "Animator" and "ValueType".
        /// </summary>
        public const string NameParameter = nameof(RaldaVio.Bundles.Configs.TransitionParameter.Name);
        public const string ObjectParameter = nameof(RaldaVio.Bundles.Configs.TransitionParameter.Animator);
        public const string TypeParameter = nameof(RaldaVio.Bundles.Configs.TransitionParameter.ValueType);
        public static string TextForBlink => nameof(TextForBlink);
        public static string TextForBlinkType => nameof(TextForBlinkType);
        public static string TextForDurationCloseEye => nameof(TextForDurationCloseEye);
        public static string TextForDurationOpenEye => nameof(TextForDurationOpenEye);
        public static string TextForDurationBetweenType => nameof(TextForDurationBetweenType);
        public static string TextForBlinkAnimationInfo => nameof(TextForBlinkAnimationInfo);
        public static string TextEyeFor => nameof(TextEyeFor);
        public static string TextNoBlendShapes => nameof(TextNoBlendShapes);
        public static string TextForBlinkSkinnedMesh => nameof(TextForBlinkSkinnedMesh);
        public static string TextForEyeCloseLeft => nameof(TextForEyeCloseLeft);
        public static string TextForEyeCloseRight => nameof(TextForEyeCloseRight);
        public static string TextEyeNotAssigned => nameof(TextEyeNotAssigned);
        public static string TextForGaze => nameof(TextForGaze);
        public static string TextForGazeType => nameof(TextForGazeType);
        public static string ForCommonRandomSpeed => nameof(ForCommonRandomSpeed);
        public static string ForCommonRandomDelay => nameof(ForCommonRandomDelay);
        public static string ForCommonBlendShapeWeight => nameof(ForCommonBlendShapeWeight);
        public static string TextRoundBlendShape => nameof(TextRoundBlendShape);
        public static string TextForTags => nameof(TextForTags);
        public static string TestDebugParameters => nameof(TestDebugParameters);
    }

    /// <summary>
    /// All members are properties, so none can appear where C# demands a constant. Each returns its
    /// uppercase identifier as text.
    /// </summary>
    public static class Constants
    {
        public static string EYE_MOVEMENT_BLINK_TYPE => nameof(EYE_MOVEMENT_BLINK_TYPE);
        public static string EYE_MOVEMENT_BLINK_TYPE_LABEL => nameof(EYE_MOVEMENT_BLINK_TYPE_LABEL);
        public static string EYE_MOVEMENT_BLINK_CLOSE_THRESH => nameof(EYE_MOVEMENT_BLINK_CLOSE_THRESH);
        public static string EYE_MOVEMENT_BLINK_DURATION_LABEL => nameof(EYE_MOVEMENT_BLINK_DURATION_LABEL);
        public static string EYE_MOVEMENT_BLINK_INTERVAL_LABEL => nameof(EYE_MOVEMENT_BLINK_INTERVAL_LABEL);
        public static string EYE_MOVEMENT_VRM_BLINK_WARNING => nameof(EYE_MOVEMENT_VRM_BLINK_WARNING);
        public static string EYE_MOVEMENT_BLINK_SKIN_MESH_LABEL => nameof(EYE_MOVEMENT_BLINK_SKIN_MESH_LABEL);
        public static string EYE_MOVEMENT_BLINK_BLENDSHAPES => nameof(EYE_MOVEMENT_BLINK_BLENDSHAPES);
        public static string EYE_MOVEMENT_BLINK_BLENDSHAPES_LABEL_CLOSE_LEFT => nameof(EYE_MOVEMENT_BLINK_BLENDSHAPES_LABEL_CLOSE_LEFT);
        public static string EYE_MOVEMENT_BLINK_BLENDSHAPES_LABEL_CLOSE_RIGHT => nameof(EYE_MOVEMENT_BLINK_BLENDSHAPES_LABEL_CLOSE_RIGHT);
        public static string EYE_MOVEMENT_BLINK_WARNING => nameof(EYE_MOVEMENT_BLINK_WARNING);
        public static string EYE_MOVEMENT_NEED_BLENDSHAPES_WARNING => nameof(EYE_MOVEMENT_NEED_BLENDSHAPES_WARNING);
        public static string EYE_MOVEMENT_LEFT_RIGHT_DISTANCE => nameof(EYE_MOVEMENT_LEFT_RIGHT_DISTANCE);
        public static string EYE_MOVEMENT_UP_DOWN_DISTANCE => nameof(EYE_MOVEMENT_UP_DOWN_DISTANCE);
        public static string EYE_MOVEMENT_EYE_GAZE_SPEED_LABEL => nameof(EYE_MOVEMENT_EYE_GAZE_SPEED_LABEL);
        public static string EYE_MOVEMENT_EYE_GAZE_SPEED_TOOLTIP => nameof(EYE_MOVEMENT_EYE_GAZE_SPEED_TOOLTIP);
        public static string EYE_MOVEMENT_TESTING_HORIZONTAL_PARAMETER => nameof(EYE_MOVEMENT_TESTING_HORIZONTAL_PARAMETER);
        public static string EYE_MOVEMENT_TESTING_VERTICAL_PARAMETER => nameof(EYE_MOVEMENT_TESTING_VERTICAL_PARAMETER);
    }

    /// <summary>
    /// Keys whose text, through Get, is the member identifier.
    /// </summary>
    public enum ELocale
    {
        AvatarSdk_Gaze_Title,
        AvatarSdk_Gaze_Type
    }

    // No translation table ships with the project: a key reads as itself.
    public static class LocalizationExtensions
    {
        /// <summary>
        /// ToString gives the member name, so ELocale.AvatarSdk_Gaze_Type.Get() returns
        /// "AvatarSdk_Gaze_Type". A cast number with no member, such as (ELocale)5, returns "5".
        /// </summary>
        public static string Get(this ELocale key) => key.ToString();

        /// <summary>
        /// Returns the very string it is given. As an extension method it can also be called on a
        /// null string, which comes back as null.
        /// </summary>
        public static string ToLoc(this string key) => key;
    }

    public static class I18n
    {
        /// <summary>
        /// Returns key unchanged, null included.
        /// </summary>
        public static string TranslateStatic(string key) => key;
    }
}

namespace RaldaVio.Bundles.Configs.Avatar
{
    // Names of the avatar inspector's animator action and gaze range fields (AvatarSDKConfigEditor.GestureListsAndAnimatorActions.cs)
    public static class Extension
    {
        /// <summary>
        /// Holds "EyeMovement", the AvatarConfig field that the eye settings sit under.
        /// </summary>
        public const string FIELD_VIS = nameof(AvatarConfig.EyeMovement);
        /// <summary>
        /// Holds "AnimatorActions", the same text as Loc.Segment_AnimatorActions.
        /// </summary>
        public const string METHOD_PARAMETERS = nameof(Gesture.AnimatorActions);
        /// <summary>
        /// Holds "GazeRangeVertical", while PROP_EYE_LIMIT_MULTIPLIER_MX below holds
        /// "GazeRangeHorizontal".
        /// </summary>
        public const string FIELD_GAZE_RANGE = nameof(EyeMovementConfig.GazeRangeVertical);
        /// <summary>
        /// "y" here and "x" on the next line are written by hand rather than with nameof, so no
        /// compiler check ties them to a field and a rename elsewhere leaves them as they are.
        /// </summary>
        public const string PROP_GAZE_RANGE_UP = "y";
        public const string PROP_GAZE_RANGE_SIDE = "x";
        public const string PROP_EYE_LIMIT_MULTIPLIER_MX = nameof(EyeMovementConfig.GazeRangeHorizontal);
        /// <summary>
        /// From here on, properties that return their own name as text.
        /// </summary>
        public static string SETTINGS_GAZE_RANGE => nameof(SETTINGS_GAZE_RANGE);
        public static string ANIMATOR_ACTION => nameof(ANIMATOR_ACTION);
        public static string ANIMATOR_OBJECT => nameof(ANIMATOR_OBJECT);
        public static string TRANSITION_VALUE => nameof(TRANSITION_VALUE);
        public static string VALUE => nameof(VALUE);
        public static string TRANSITIONS_NULL => nameof(TRANSITIONS_NULL);
        public static string ANIMATOR_NULL => nameof(ANIMATOR_NULL);
    }
}

namespace RaldaVio.SDK.Editor.Helpers.Other
{
    // The lip sync texts of the avatar inspector (AvatarSDKConfigEditor.LipTracking.cs), with the world checks' texts
    public static partial class Strings
    {
        /// <summary>
        /// The class is partial, so other parts may add members, and a name must be unique across
        /// all parts.
        /// </summary>
        public static string LIPSYNCH_TITLE => nameof(LIPSYNCH_TITLE);
        public static string AUTO_ASSIGN => nameof(AUTO_ASSIGN);
        public static string SHOW_LIPSYNCH => nameof(SHOW_LIPSYNCH);
        public static string LIPSYNCH_TYPE => nameof(LIPSYNCH_TYPE);
        public static string TRACK_MESH => nameof(TRACK_MESH);
        public static string LIPSYNCH_AUTO_ASSIGN => nameof(LIPSYNCH_AUTO_ASSIGN);
        public static string BLENDSHAPE => nameof(BLENDSHAPE);
        public static string SHOW_LIPSYNCH_VISUALIZATION => nameof(SHOW_LIPSYNCH_VISUALIZATION);
        public static string LIPSYNCH_VISUALIZE_VALUE => nameof(LIPSYNCH_VISUALIZE_VALUE);
        public static string BONE_REFERENCE => nameof(BONE_REFERENCE);
        public static string JAW_BONE_REF => nameof(JAW_BONE_REF);
        public static string JAW_BONE_ERROR => nameof(JAW_BONE_ERROR);
        public static string JAW_BONE_MISSING_INFO => nameof(JAW_BONE_MISSING_INFO);
        public static string ROTATE_AXIS => nameof(ROTATE_AXIS);
        public static string JAW_TRANSFORM => nameof(JAW_TRANSFORM);
        public static string IS_INVERSE => nameof(IS_INVERSE);
        public static string SHOW_LIPSYNCH_HELPBOX_SHOW => nameof(SHOW_LIPSYNCH_HELPBOX_SHOW);
        public static string VISEMES_ASSIGNMENTS => nameof(VISEMES_ASSIGNMENTS);
        public static string AUTO_ASSIGN_VISEMES => nameof(AUTO_ASSIGN_VISEMES);
        public static string LIPSYNCH_SETTINGS => nameof(LIPSYNCH_SETTINGS);
        public static string ANIMATIONS_TITLE => nameof(ANIMATIONS_TITLE);
        public static string LIPSYNCH_NO_ASSIGN => nameof(LIPSYNCH_NO_ASSIGN);
        /// <summary>
        /// These two constants are EyeMovementConfig field names, "GazeAngleX" and "GazeAngleY".
        /// AXIS_X and AXIS_Y below are label keys that return their own names.
        /// </summary>
        public const string X_AXIS_PROPERTY = nameof(EyeMovementConfig.GazeAngleX);
        public const string Y_AXIS_PROPERTY = nameof(EyeMovementConfig.GazeAngleY);
        public static string AXIS_X => nameof(AXIS_X);
        public static string AXIS_Y => nameof(AXIS_Y);
        /// <summary>
        /// The double underscores are part of the identifiers, so the texts carry them too, as in
        /// "UP__DOWN_MOVEMENT".
        /// </summary>
        public static string UP__DOWN_MOVEMENT => nameof(UP__DOWN_MOVEMENT);
        public static string LEFT__RIGHT_MOVEMENT => nameof(LEFT__RIGHT_MOVEMENT);
    }
}
