/*
 * Holds the English text for each humanoid rig check failure. Texts with braces are composite
 * format strings, so their placeholders must be filled before the message is shown.
 */
namespace RaldaVio.SDK.Editor.PreviewModel
{
    /// <summary>
    /// Humanoid rig check messages; they end up in the GLB extras issues and in the report.
    /// </summary>
    internal static class Languages
    {
        public const string RigCheckNoAnimator = "The avatar has no Animator.";
        public const string RigCheckNoAvatar = "The Animator has no Avatar.";
        public const string RigCheckNotHuman = "The Avatar is not humanoid.";
        public const string RigCheckInvalidAvatar = "The humanoid Avatar is not valid.";
        /// <summary>
        /// {0} is the only placeholder; the bone text is filled in by the code that reports the
        /// check.
        /// </summary>
        public const string RigCheckMissingBone = "Required humanoid bone {0} is not mapped.";
        public const string RigCheckDisabledBone = "Required humanoid bone {0} ('{1}') is inactive or EditorOnly.";
        public const string RigCheckBoneDoesNotMoveMesh = "Required humanoid bone {0} ('{1}') does not move any exported mesh.";
        public const string RigCheckHipsTooLow = "The hips are not above the feet and below the head.";
        public const string RigCheckFacingBackwards = "Left and right bones are swapped; the avatar faces backwards.";
        /// <summary>
        /// {2:0.###} prints the length with at most three decimals; for example 0.01234 becomes
        /// "0.012".
        /// </summary>
        public const string RigCheckSegmentTooShort = "The bone segment {0} to {1} is too short ({2:0.###} m).";
        public const string RigCheckBoneScaleZero = "Required humanoid bone {0} ('{1}') has a zero scale.";
    }
}
