// The label and message sources the avatar inspector pieces name (Localization, SDKStrings, Strings, Loc,
// ConfigInspectorNames, Constants, ELocale). No piece of the first commit holds them; texts follow the labels of
// the pieces' twins that spell them out, names used as property paths hold the EyeMovementConfig field they name.
using RaldaVio.Bundles.Configs.Avatar;

namespace RaldaVio.SDK.Editor.Configs
{
    public static class Localization
    {
        public const string BundleType = "Gender";
        public const string FaceAnimation = "Face & Animations";
        public const string CheckMovement = "Check Movement";
        public const string EyeMovementCheck = "Eye Movement Check";
        public const string EyeMovementCheckDescription = "Moves the eyes to test the gaze settings";
        public const string Standard = "Standard";
        public const string StandardAnime = "Standard Anime";
        public const string EyeMovementLeft = nameof(EyeMovementConfig.EyeBoneLeft);
        public const string EyeMovementRight = nameof(EyeMovementConfig.EyeBoneRight);
        public const string EyeMovementLeftHuman = nameof(EyeMovementConfig.EyeBoneLeft);
        public const string EyeMovementRightHuman = nameof(EyeMovementConfig.EyeBoneRight);
    }

    public static class SDKStrings
    {
        public const string Parameter = "Parameter";
        public const string NoAnimator = "No animator";
        public const string ParameterNameAndType = "{0} ({1}) - {2}, synced: {3}";
        public const string AvailableParameters = "Available parameters";
        public const string DefaultValue = "Default value";
        public const string NetworkSync = "Network synced";
        public const string SelectAnimator = "Select Animator";
        public const string EyeMovement = "Eye Movement";
        public const string EyeMovements = "the bone is not a child of the avatar";
        public const string EyeMovementHintBlendshapeProcedural = "Gaze and blinking are driven by eye bones or blendshapes while the avatar is used in game.";
        public const string CameraOffset = "Camera View Offset";
        public const string CameraOffsetHintFirstPerson = "Set the first person camera position of your avatar.";
        public const string Offset = "Offset";
        public const string FirstPersonCameraPosition = "Camera Position";
        public const string OffserVectorX = "(X:";
        public const string OffserVectorY = " Y:";
        public const string OffserVectorZ = " Z:";
        public const string OffserVectorEnd = ")";
        public const string AllowFreeEdit = "Unlocks so you can make changes to camera view";
        public const string DisableFreeEdit = "Saves the changes you have made and locks everything";
        public const string ShowFirstPersonCamera = "Show eyeline display";
        public const string HideFirstPersonCamera = "Hide eyeline display";
        public const string ResetToDefault = "Reset To Default";
        public const string Save = "Save";
    }

    public static partial class Strings
    {
        public const string LIPSYNCH_TITLE = ":";
        public const string AUTO_ASSIGN = "Auto Assign";
        public const string SHOW_LIPSYNCH = "Lip Sync";
        public const string LIPSYNCH_TYPE = "Type";
        public const string TRACK_MESH = "Track Mesh";
        public const string LIPSYNCH_AUTO_ASSIGN = "Auto Assign";
        public const string BLENDSHAPE = "Blendshape";
        public const string SHOW_LIPSYNCH_VISUALIZATION = "Visualize";
        public const string LIPSYNCH_VISUALIZE_VALUE = "Value";
        public const string BONE_REFERENCE = "Jaw Bone";
        public const string JAW_BONE_REF = "Jaw bone ";
        public const string JAW_BONE_ERROR = " is not a child of the avatar";
        public const string JAW_BONE_MISSING_INFO = "Jaw bone is missing";
        public const string ROTATE_AXIS = "Rotate Axis";
        public const string JAW_TRANSFORM = "Angle";
        public const string IS_INVERSE = "Is Inverse";
        public const string SHOW_LIPSYNCH_HELPBOX_SHOW = "Lip sync only works during play mode.";
        public const string VISEMES_ASSIGNMENTS = "Visemes";
        public const string AUTO_ASSIGN_VISEMES = "Auto Assign Visemes";
        public const string LIPSYNCH_SETTINGS = "Viseme";
        public const string ANIMATIONS_TITLE = "Blendshape";
        public const string LIPSYNCH_NO_ASSIGN = "Not assigned";
        public const string X_AXIS_PROPERTY = nameof(EyeMovementConfig.GazeAngleX);
        public const string Y_AXIS_PROPERTY = nameof(EyeMovementConfig.GazeAngleY);
        public const string AXIS_X = "Look Up Angle";
        public const string AXIS_Y = "Look Right And Left Angle";
        public const string UP__DOWN_MOVEMENT = "Angle at which vertical eye movement ends";
        public const string LEFT__RIGHT_MOVEMENT = "Angle at which horizontal eye movement ends";
    }

    public static class Loc
    {
        public const string AvatarConfig_EyeMovementSettings = "Gaze";
        public const string AvatarConfig_EyeMovementType = "Type";
        public const string AvatarConfig_BlinkingSettings = "Blinking";
        public const string AvatarConfig_BlinkType = "Type";
        public const string AvatarConfig_BlinkSpeed = "Blink Speed";
        public const string AvatarConfig_BlinkInterval = "Blink Interval";
        public const string AvatarConfig_BlinkDuration = "Blink Duration";
        public const string AvatarConfig_BoneBlinkingInfo = "Bone blinking uses the eyelid bones of the humanoid rig.";
        public const string AvatarConfig_BlinkingSkinMesh = "Skinned Mesh";
        public const string AvatarConfig_NoBlendshapesFoundInSkinMesh = "Selected mesh has no blendshapes for blinking";
        public const string AvatarConfig_BlendshapeDropdownSelection = "Blendshapes";
        public const string AvatarConfig_LeftEyeClosed = "Eye Close Left";
        public const string AvatarConfig_RightEyeClosed = "Eye Close Right";
        public const string AvatarConfig_AutoAssignNotFoundStandardBlendshapes = "One or both blendshapes are not defined";
        public const string AvatarConfig_SingleParamSameNames = "parameter ";
        public const string AvatarConfig_SingleParamMixedNames = "parameters ";
        public const string AvatarConfig_SingleParamPatternStart = "Blendshape shared with ";
        public const string AvatarConfig_SingleParamPatternMiddle = ": ";
        public const string AvatarConfig_SingleParamPatternEnd = "";
        public const string AvatarConfig_MultiParamSameNames = "parameter ";
        public const string AvatarConfig_MultiParamMixedNames = "parameters ";
        public const string AvatarConfig_MultiParamPatternStart = "Blendshapes shared with ";
        public const string AvatarConfig_MultiParamPatternMiddle = ": ";
        public const string AvatarConfig_MultiParamPatternEnd = "";
        public const string Segment_AnimatorActions = nameof(RaldaVio.Bundles.Configs.Gesture.AnimatorActions);
    }

    public static class ConfigInspectorNames
    {
        public const string BlinkingType = nameof(EyeMovementConfig.BlinkType);
        public const string BlinkingClose = nameof(EyeMovementConfig.BlinkDuration);
        public const string BlinkingOpen = nameof(EyeMovementConfig.BlinkSpeed);
        public const string BlinkingMinutes = nameof(EyeMovementConfig.BlinkInterval);
        public const string BlinkingSkinnedMesh = nameof(EyeMovementConfig.BlinkSkinMesh);
        public const string EyeCloseLeft = nameof(EyeMovementConfig.EyeCloseLeft);
        public const string EyeCloseRight = nameof(EyeMovementConfig.EyeCloseRight);
        public const string EyeMovement = nameof(EyeMovementConfig.EyeMovType);
        public const string EyeMovementSpeed = nameof(EyeMovementConfig.GazeSpeed);
        public const string EyeMovementDownMinutes = nameof(EyeMovementConfig.GazeDelay);
        public const string EyeMovementBlendShapeMath = nameof(EyeMovementConfig.GazeBlendShapeWeight);
        public const string NameParameter = nameof(RaldaVio.Bundles.Configs.TransitionParameter.Name);
        public const string ObjectParameter = nameof(RaldaVio.Bundles.Configs.TransitionParameter.Animator);
        public const string TypeParameter = nameof(RaldaVio.Bundles.Configs.TransitionParameter.ValueType);
        public const string TextForBlink = "Blinking";
        public const string TextForBlinkType = "Type";
        public const string TextForDurationCloseEye = "Close Duration";
        public const string TextForDurationOpenEye = "Open Duration";
        public const string TextForDurationBetweenType = "Interval";
        public const string TextForBlinkAnimationInfo = "Bone blinking uses the eyelid bones of the humanoid rig.";
        public const string TextEyeFor = "Skinned Mesh";
        public const string TextNoBlendShapes = "Selected mesh has no blendshapes for blinking";
        public const string TextForBlinkSkinnedMesh = "Blendshapes";
        public const string TextForEyeCloseLeft = "Eye Close Left";
        public const string TextForEyeCloseRight = "Eye Close Right";
        public const string TextEyeNotAssigned = "One or both blendshapes are not defined";
        public const string TextForGaze = "Gaze";
        public const string TextForGazeType = "Type";
        public const string ForCommonRandomSpeed = "Speed";
        public const string ForCommonRandomDelay = "Delay";
        public const string ForCommonBlendShapeWeight = "Blendshape Weight";
        public const string TextRoundBlendShape = "Weight of the gaze blendshapes";
        public const string TextForTags = "Tags";
        public const string TestDebugParameters = "Parameters updated";
    }

    public static class Constants
    {
        public const string EYE_MOVEMENT_BLINK_TYPE = "Blinking";
        public const string EYE_MOVEMENT_BLINK_TYPE_LABEL = "Type";
        public const string EYE_MOVEMENT_BLINK_CLOSE_THRESH = "Close Threshold";
        public const string EYE_MOVEMENT_BLINK_DURATION_LABEL = "Blink Duration";
        public const string EYE_MOVEMENT_BLINK_INTERVAL_LABEL = "Blink Interval";
        public const string EYE_MOVEMENT_VRM_BLINK_WARNING = "Bone blinking uses the eyelid bones of the humanoid rig.";
        public const string EYE_MOVEMENT_BLINK_SKIN_MESH_LABEL = "Skinned Mesh";
        public const string EYE_MOVEMENT_BLINK_BLENDSHAPES = "Blendshapes";
        public const string EYE_MOVEMENT_BLINK_BLENDSHAPES_LABEL_CLOSE_LEFT = "Eye Close Left";
        public const string EYE_MOVEMENT_BLINK_BLENDSHAPES_LABEL_CLOSE_RIGHT = "Eye Close Right";
        public const string EYE_MOVEMENT_BLINK_WARNING = "One or both blendshapes are not defined";
        public const string EYE_MOVEMENT_NEED_BLENDSHAPES_WARNING = "Selected mesh has no blendshapes for blinking";
        public const string EYE_MOVEMENT_LEFT_RIGHT_DISTANCE = "Left/Right Distance";
        public const string EYE_MOVEMENT_UP_DOWN_DISTANCE = "Up/Down Distance";
        public const string EYE_MOVEMENT_EYE_GAZE_SPEED_LABEL = "Gaze Speed";
        public const string EYE_MOVEMENT_EYE_GAZE_SPEED_TOOLTIP = "Speed of the gaze transition";
        public const string EYE_MOVEMENT_TESTING_HORIZONTAL_PARAMETER = "Horizontal";
        public const string EYE_MOVEMENT_TESTING_VERTICAL_PARAMETER = "Vertical";
    }

    public enum ELocale
    {
        AvatarSdk_Gaze_Title,
        AvatarSdk_Gaze_Type
    }

    public static class ELocaleExtensions
    {
        // No translation table ships with the project: a key reads as its own name.
        public static string Get(this ELocale key) => key.ToString();
    }
}
