/*
 * Members the avatar extension pieces call and no piece defines: the parameterless constructor the inspector
 * base's new() needs, the trail renderer fixes of the trail checks, and the message sources they name.
 */
using RaldaVio.SDK;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    public partial class AvatarSDKConfigExtension
    {
        public AvatarSDKConfigExtension() { }

        // The limits the trail check names: width <= 3, time <= 5
        private void FixTrailRendererStartWidth(TrailRenderer trailRenderer)
        {
            trailRenderer.startWidth = 3f;
            EditorUtility.SetDirty(trailRenderer);
        }

        private void FixTrailRendererTime(TrailRenderer trailRenderer)
        {
            trailRenderer.time = 5f;
            EditorUtility.SetDirty(trailRenderer);
        }
    }

    // The texts are not in the project, so each returns its own name.
    public static class SDKMessages
    {
        public static string AVATAR_VALIDATION_NO_FALLBACKS => nameof(AVATAR_VALIDATION_NO_FALLBACKS);
        public static string AVATAR_VALIDATION_CAMERA_VIEW_POSITION_NOT_CONFIRMED => nameof(AVATAR_VALIDATION_CAMERA_VIEW_POSITION_NOT_CONFIRMED);
        public static string AVATAR_VALIDATION_OFFSET_ABOVE => nameof(AVATAR_VALIDATION_OFFSET_ABOVE);
        public static string AVATAR_VALIDATION_OFFSET_BELOW => nameof(AVATAR_VALIDATION_OFFSET_BELOW);
        public static string AVATAR_VALIDATION_HORIZONTAL_AND_VERTICAL_OFFSET => nameof(AVATAR_VALIDATION_HORIZONTAL_AND_VERTICAL_OFFSET);
        public static string AVATAR_VALIDATION_HORIZONTAL_OFFSET => nameof(AVATAR_VALIDATION_HORIZONTAL_OFFSET);
        public static string AVATAR_VALIDATION_VERTICAL_OFFSET => nameof(AVATAR_VALIDATION_VERTICAL_OFFSET);
        public static string AVATAR_VALIDATION_FACE_TRACKING_PARAMETERS_EXCEEDED => nameof(AVATAR_VALIDATION_FACE_TRACKING_PARAMETERS_EXCEEDED);
        public static string AVATAR_VALIDATION_FACE_TRACKING_PARAMETERS_COUNT => nameof(AVATAR_VALIDATION_FACE_TRACKING_PARAMETERS_COUNT);
        public static string ISSUE_ARMS_AVATAR_SETUP => nameof(ISSUE_ARMS_AVATAR_SETUP);
        public static string ISSUE_ARM_TILTED => nameof(ISSUE_ARM_TILTED);
        public static string ISSUE_TRANSITION_PARAMETERS_BALANCE_TITLE => nameof(ISSUE_TRANSITION_PARAMETERS_BALANCE_TITLE);
        public static string ISSUE_TRANSITION_PARAMETERS_BALANCE_MESSAGE => nameof(ISSUE_TRANSITION_PARAMETERS_BALANCE_MESSAGE);
        public static string ISSUE_TRANSITION_PARAMETERS_NAME_FOUND_MODEL_OR_NON_USED_TITLE => nameof(ISSUE_TRANSITION_PARAMETERS_NAME_FOUND_MODEL_OR_NON_USED_TITLE);
        public static string ISSUE_TRANSITION_PARAMETERS_NAME_FOUND_MODEL_OR_NON_USED_MESSAGE => nameof(ISSUE_TRANSITION_PARAMETERS_NAME_FOUND_MODEL_OR_NON_USED_MESSAGE);
        public static string UNDO_CAMERA_VIEW_OFFSET => nameof(UNDO_CAMERA_VIEW_OFFSET);
    }

    public static class SDKConstants
    {
        // A validation value nothing was recorded for reads as zero (int) and false (bool)
        public const string DEFAULT_DATA_VALUE = "0";
    }

    public static class RichText
    {
        public static string GrayColored(string text) => "<color=grey>" + text + "</color>";
    }

    public static class AvatarTagsHelper
    {
        // The attribute's display type; no texts ship with the project, so it is the attribute's name
        public static string ToDetailedInfo(AvatarAttributeType type) => type.ToString();
    }
}

namespace RaldaVio.Bundles.FallbackControllers.Avatar
{
    // Runtime components of the avatar that the build disables for eye tracking (PrepareComponentsForBuild)
    public class GazeControl : MonoBehaviour { }

    public class CameraViewPosition : MonoBehaviour { }
}
