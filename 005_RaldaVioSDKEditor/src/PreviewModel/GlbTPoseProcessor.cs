/*
 * Poses a humanoid export copy into a standard T-pose, with the body turned so the hips line up
 * along +x, spine vertical, arms horizontal, legs straight down and palms and feet oriented.
 * Process checks the rig, records the original bone rotations and foot height, and runs
 * ApplyTPose, which turns the hips, straightens the spine, poses both arms and legs and then lifts
 * the hips to keep the feet at their old height. FindPoseError then re-measures each limb and
 * spine segment. If any is off by more than the tolerance, every saved rotation is restored and a
 * failure is reported. Every rotation passes through Rotate, which keeps the largest angle per
 * correction label for the summary in Result.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    internal class GlbTPoseProcessor : IExportCopyProcessor
    {
        /// <summary>
        /// Tolerance in degrees that FindPoseError allows between a posed segment and its target
        /// direction before the whole pose is rolled back.
        /// </summary>
        private const float MAX_POSE_ERROR_DEGREES = 5;
        /// <summary>
        /// Corrections whose largest angle is below this are left out of Result.Corrections so tiny
        /// adjustments are not reported.
        /// </summary>
        private const float MIN_REPORTED_CORRECTION_DEGREES = .5f;
        /// <summary>
        /// Direction vectors shorter than this are treated as undefined, because FromToRotation and
        /// SignedAngle give no meaningful answer for near-zero vectors.
        /// </summary>
        private const float MIN_DIRECTION_LENGTH = .0001f;
        private const string CORRECTION_FACING = "Body turned to face forward";
        private const string CORRECTION_SPINE = "Spine and neck straightened";
        private const string CORRECTION_ARMS = "Arms raised to horizontal";
        private const string CORRECTION_HANDS = "Hands aligned with the arms, palms down";
        private const string CORRECTION_FINGERS = "Fingers straightened";
        private const string CORRECTION_LEGS = "Legs straightened";
        private const string CORRECTION_FEET = "Feet turned forward";

        /// <summary>
        /// Ordered from hips upward; StraightenSpine and FindPoseError pair each present bone with
        /// the next present one, so a missing UpperChest makes Chest pair directly with Neck.
        /// </summary>
        private readonly HumanBodyBones[] _spineChain = new[]
        {
            HumanBodyBones.Spine,
            HumanBodyBones.Chest,
            HumanBodyBones.UpperChest,
            HumanBodyBones.Neck,
            HumanBodyBones.Head,
        };
        /// <summary>
        /// Left limbs point along -x. The finger rows must stay in index, middle, ring, little
        /// order, because SideBones reads index, middle and little from fixed row positions.
        /// </summary>
        private readonly SideBones _leftSide = new SideBones
        {
            ArmDirection = Vector3.left,
            UpperArm = HumanBodyBones.LeftUpperArm,
            LowerArm = HumanBodyBones.LeftLowerArm,
            Hand = HumanBodyBones.LeftHand,
            UpperLeg = HumanBodyBones.LeftUpperLeg,
            LowerLeg = HumanBodyBones.LeftLowerLeg,
            Foot = HumanBodyBones.LeftFoot,
            Toes = HumanBodyBones.LeftToes,
            Fingers = new[]
            {
                new[] { HumanBodyBones.LeftIndexProximal, HumanBodyBones.LeftIndexIntermediate, HumanBodyBones.LeftIndexDistal },
                new[] { HumanBodyBones.LeftMiddleProximal, HumanBodyBones.LeftMiddleIntermediate, HumanBodyBones.LeftMiddleDistal },
                new[] { HumanBodyBones.LeftRingProximal, HumanBodyBones.LeftRingIntermediate, HumanBodyBones.LeftRingDistal },
                new[] { HumanBodyBones.LeftLittleProximal, HumanBodyBones.LeftLittleIntermediate, HumanBodyBones.LeftLittleDistal },
            },
        };
        private readonly SideBones _rightSide = new SideBones
        {
            ArmDirection = Vector3.right,
            UpperArm = HumanBodyBones.RightUpperArm,
            LowerArm = HumanBodyBones.RightLowerArm,
            Hand = HumanBodyBones.RightHand,
            UpperLeg = HumanBodyBones.RightUpperLeg,
            LowerLeg = HumanBodyBones.RightLowerLeg,
            Foot = HumanBodyBones.RightFoot,
            Toes = HumanBodyBones.RightToes,
            Fingers = new[]
            {
                new[] { HumanBodyBones.RightIndexProximal, HumanBodyBones.RightIndexIntermediate, HumanBodyBones.RightIndexDistal },
                new[] { HumanBodyBones.RightMiddleProximal, HumanBodyBones.RightMiddleIntermediate, HumanBodyBones.RightMiddleDistal },
                new[] { HumanBodyBones.RightRingProximal, HumanBodyBones.RightRingIntermediate, HumanBodyBones.RightRingDistal },
                new[] { HumanBodyBones.RightLittleProximal, HumanBodyBones.RightLittleIntermediate, HumanBodyBones.RightLittleDistal },
            },
        };
        private readonly GlbHumanoidRigChecker _rigChecker = new GlbHumanoidRigChecker();
        /// <summary>
        /// Per correction label, the largest single rotation angle applied during the current
        /// Process call.
        /// </summary>
        private readonly Dictionary<string, float> _largestCorrections = new Dictionary<string, float>();

        public GlbTPoseResult Result { get; private set; } = new GlbTPoseResult();

        public void Process(GameObject exportCopy, ICollection<Object> createdObjects)
        {
            // Result and the correction table are reset first so a reused processor does not carry
            // over results from a previous export copy.
            Result = new GlbTPoseResult();
            _largestCorrections.Clear();

            var rig = _rigChecker.Check(exportCopy);
            // A non-humanoid rig returns with the fresh default result, so IsApplied is never set
            // for it.
            if (!rig.IsHumanoid)
                return;

            var root = rig.GetBoneTransform(HumanBodyBones.Hips);
            var originalRootPosition = root.localPosition;
            // Local rotations of every rig bone plus the hips' local position are all that posing
            // changes, so saving them is enough to undo the pose fully on failure.
            var originalRotations = rig.Bones
                .ToDictionary(humanoidBone => humanoidBone.Transform, humanoidBone => humanoidBone.Transform.localRotation);
            // Measured before posing; KeepFootHeight compares against it after the legs are
            // straightened.
            var originalFootHeight = GetLowestFootHeight(rig);

            ApplyTPose(rig, originalFootHeight);

            var failureIssue = FindPoseError(rig);
            if (failureIssue != null)
            {
                foreach (var transformRotation in originalRotations)
                {
                    transformRotation.Key.localRotation = transformRotation.Value;
                }
                root.localPosition = originalRootPosition;

                // The hips were moved back, so the height change recorded by KeepFootHeight no
                // longer applies.
                Result.HipsHeightChange = 0;
                Result.FailureIssue = "This GLB could not be automatically converted into a neutral A-pose: " + failureIssue;
                return;
            }

            Result.IsApplied = true;
            // Yields lines such as "Legs straightened: 12.3 degrees", one per label, built from
            // the largest angle seen for that label.
            foreach (var correction in _largestCorrections.Where(correction => correction.Value >= MIN_REPORTED_CORRECTION_DEGREES))
            {
                Result.Corrections.Add(string.Format("{0}: {1:0.#} degrees", correction.Key, correction.Value));
            }
        }

        private void ApplyTPose(GlbRigCheckResult rig, float originalFootHeight)
        {
            // The world rotations of the head and feet are captured before anything moves. After
            // the body is turned, they are reapplied pre-multiplied by the facing correction, so
            // the head and feet keep their original orientation relative to the body instead of
            // picking up the bends removed from the spine and legs.
            var head = rig.GetBoneTransform(HumanBodyBones.Head);
            var headRotation = head.rotation;
            var leftFootRotation = rig.GetBoneTransform(_leftSide.Foot).rotation;
            var rightFootRotation = rig.GetBoneTransform(_rightSide.Foot).rotation;
            var facingRotation = TurnToFaceForward(rig);
            StraightenSpine(rig);
            // StraightenSpine never rotates the head itself, because it is last in the chain, but
            // it drags the head along with the neck. This line resets it.
            head.rotation = facingRotation * headRotation;

            PoseArm(rig, _leftSide);
            PoseArm(rig, _rightSide);
            PoseLeg(rig, _leftSide, facingRotation * leftFootRotation);
            PoseLeg(rig, _rightSide, facingRotation * rightFootRotation);
            // Must run last, after the legs have changed how far the feet sit below the hips.
            KeepFootHeight(rig, originalFootHeight);
        }

        private string FindPoseError(GlbRigCheckResult rig)
        {
            // Each entry pairs a bone with its child and the world direction the segment from bone
            // to child must point after posing.
            var checks = new List<(HumanBodyBones Bone, HumanBodyBones Child, Vector3 Direction)>();
            var spineChain = _spineChain.Where(bone => rig.GetBoneTransform(bone) != null).ToList();
            for (var i = 0; i + 1 < spineChain.Count; i++)
            {
                checks.Add((spineChain[i], spineChain[i + 1], Vector3.up));
            }

            foreach (var side in new[] { _leftSide, _rightSide })
            {
                checks.Add((side.UpperArm, side.LowerArm, side.ArmDirection));
                checks.Add((side.LowerArm, side.Hand, side.ArmDirection));
                checks.Add((side.UpperLeg, side.LowerLeg, Vector3.down));
                checks.Add((side.LowerLeg, side.Foot, Vector3.down));
            }

            foreach (var check in checks)
            {
                // For example, an upper arm whose elbow ended up 7 degrees below horizontal gives
                // an error of 7, which exceeds the 5 degree limit and fails the pose.
                var error = Vector3.Angle(GetBonePosition(rig, check.Child) - GetBonePosition(rig, check.Bone), check.Direction);
                if (error > MAX_POSE_ERROR_DEGREES)
                    return string.Format("{0} is {1:0.#} degrees from the expected direction.", check.Bone, error);
            }

            return null;
        }

        private void StraightenSpine(GlbRigCheckResult rig)
        {
            var bones = _spineChain.Select(rig.GetBoneTransform).Where(bone => bone != null).ToList();
            for (var i = 0; i + 1 < bones.Count; i++)
            {
                AlignBone(bones[i], bones[i + 1], Vector3.up, CORRECTION_SPINE);
            }
        }

        private Vector3 GetBonePosition(GlbRigCheckResult rig, HumanBodyBones bone)
        {
            return rig.GetBoneTransform(bone).position;
        }

        private Quaternion TurnToFaceForward(GlbRigCheckResult rig)
        {
            // The hip-to-hip line is flattened onto the ground plane, so any tilt of the pelvis
            // does not affect the turn angle.
            var facing = Vector3.ProjectOnPlane(
                GetBonePosition(rig, _rightSide.UpperLeg) - GetBonePosition(rig, _leftSide.UpperLeg),
                Vector3.up);
            if (facing.magnitude < MIN_DIRECTION_LENGTH)
                return Quaternion.identity;

            // Turns about world up by the signed angle that brings the left-to-right hip line onto
            // +x. Turning the hips carries the whole skeleton below them.
            var correction = Quaternion.AngleAxis(Vector3.SignedAngle(facing, Vector3.right, Vector3.up), Vector3.up);
            Rotate(rig.GetBoneTransform(HumanBodyBones.Hips), correction, CORRECTION_FACING);
            return correction;
        }

        private void PoseArm(GlbRigCheckResult rig, SideBones side)
        {
            var lowerArm = rig.GetBoneTransform(side.LowerArm);
            var hand = rig.GetBoneTransform(side.Hand);
            // Upper arm first, then lower arm: each AlignBone reads world positions, which only
            // settle once the parent has been rotated.
            AlignBone(rig.GetBoneTransform(side.UpperArm), lowerArm, side.ArmDirection, CORRECTION_ARMS);
            AlignBone(lowerArm, hand, side.ArmDirection, CORRECTION_ARMS);
            PoseHand(rig, side, hand);
        }

        private void PoseHand(GlbRigCheckResult rig, SideBones side, Transform hand)
        {
            var middleProximal = rig.GetBoneTransform(side.MiddleProximal);
            if (middleProximal != null)
            {
                // Points the hand along the arm by aiming it at the base of the middle finger.
                AlignBone(hand, middleProximal, side.ArmDirection, CORRECTION_HANDS);
            }

            var indexProximal = rig.GetBoneTransform(side.IndexProximal);
            var littleProximal = rig.GetBoneTransform(side.LittleProximal);
            if (indexProximal == null || littleProximal == null)
                return;

            // The index-to-little knuckle line, with its component along the arm removed, gives
            // the palm's roll around the arm axis.
            var knuckleLine = Vector3.ProjectOnPlane(
                indexProximal.position - littleProximal.position,
                side.ArmDirection);
            if (knuckleLine.magnitude < MIN_DIRECTION_LENGTH)
                return;

            // Rolls the hand about the arm axis until the knuckle line points to +z. Finger
            // straightening is only reached when both knuckles exist and that line has length.
            Rotate(
                hand,
                Quaternion.AngleAxis(
                    Vector3.SignedAngle(knuckleLine, Vector3.forward, side.ArmDirection),
                    side.ArmDirection),
                CORRECTION_HANDS);

            StraightenFingers(rig, side);
        }

        private void StraightenFingers(GlbRigCheckResult rig, SideBones side)
        {
            foreach (var finger in side.Fingers)
            {
                for (var i = 0; i + 1 < finger.Length; i++)
                {
                    var bone = rig.GetBoneTransform(finger[i]);
                    var child = rig.GetBoneTransform(finger[i + 1]);
                    if (bone == null || child == null)
                        break;

                    // The target is the segment's own direction flattened onto the horizontal
                    // plane. This removes vertical bend and keeps the finger's heading, so a fully
                    // vertical segment gives a near-zero target and AlignBone skips it.
                    AlignBone(bone, child, Vector3.ProjectOnPlane(child.position - bone.position, Vector3.up), CORRECTION_FINGERS);
                }
            }
        }

        private void PoseLeg(GlbRigCheckResult rig, SideBones side, Quaternion footRotation)
        {
            var lowerLeg = rig.GetBoneTransform(side.LowerLeg);
            var foot = rig.GetBoneTransform(side.Foot);
            AlignBone(rig.GetBoneTransform(side.UpperLeg), lowerLeg, Vector3.down, CORRECTION_LEGS);
            AlignBone(lowerLeg, foot, Vector3.down, CORRECTION_LEGS);

            // Reapplies the foot's pre-pose world rotation, already turned by the facing
            // correction, undoing the changes the leg alignment made to the foot.
            foot.rotation = footRotation;
            var toes = rig.GetBoneTransform(side.Toes);
            if (toes == null)
                return;

            var toesDirection = Vector3.ProjectOnPlane(toes.position - foot.position, Vector3.up);
            if (toesDirection.magnitude < MIN_DIRECTION_LENGTH)
                return;

            // Turns the foot about world up so its toes point to +z, using the flattened
            // foot-to-toes direction.
            Rotate(foot, Quaternion.AngleAxis(Vector3.SignedAngle(toesDirection, Vector3.forward, Vector3.up), Vector3.up), CORRECTION_FEET);
        }

        private void KeepFootHeight(GlbRigCheckResult rig, float originalFootHeight)
        {
            // For example, feet originally lowest at y 0.08 and at 0.02 after posing give a change
            // of 0.06, so the hips, and every bone below them, rise by 0.06.
            var heightChange = originalFootHeight - GetLowestFootHeight(rig);
            rig.GetBoneTransform(HumanBodyBones.Hips).position += Vector3.up * heightChange;
            Result.HipsHeightChange = heightChange;
        }

        private float GetLowestFootHeight(GlbRigCheckResult rig)
        {
            // The lower of the two feet's world heights stands in for ground contact.
            return Mathf.Min(
                GetBonePosition(rig, _leftSide.Foot).y,
                GetBonePosition(rig, _rightSide.Foot).y);
        }

        private void AlignBone(Transform bone, Transform child, Vector3 direction, string correctionName)
        {
            // AlignBone rotates the bone about its own pivot so the child moves onto the target
            // direction. Bone and child at the same spot, or a near-zero target, leave the bone
            // unchanged.
            var currentDirection = child.position - bone.position;
            if (currentDirection.magnitude < MIN_DIRECTION_LENGTH || direction.magnitude < MIN_DIRECTION_LENGTH)
                return;

            Rotate(bone, Quaternion.FromToRotation(currentDirection, direction), correctionName);
        }

        private void Rotate(Transform bone, Quaternion worldRotation, string correctionName)
        {
            // Pre-multiplying applies the rotation in world space, so every bone below this one
            // rotates with it.
            bone.rotation = worldRotation * bone.rotation;

            // Rotation size in degrees, 0 to 180, regardless of axis.
            var correctionAngle = Quaternion.Angle(Quaternion.identity, worldRotation);
            // An absent label yields 0, so the first rotation under a label is always stored.
            _largestCorrections.TryGetValue(correctionName, out var largestCorrection);
            _largestCorrections[correctionName] = Mathf.Max(largestCorrection, correctionAngle);
        }

        [System.Serializable]
        private class SideBones
        {
            public Vector3 ArmDirection;
            public HumanBodyBones UpperArm;
            public HumanBodyBones LowerArm;
            public HumanBodyBones Hand;
            public HumanBodyBones UpperLeg;
            public HumanBodyBones LowerLeg;
            public HumanBodyBones Foot;
            public HumanBodyBones Toes;
            public HumanBodyBones[][] Fingers;

            /// <summary>
            /// These rely on the finger row order: row 0 is index, row 1 middle, row 3 little.
            /// </summary>
            public HumanBodyBones IndexProximal { get { return Fingers[0][0]; } }
            public HumanBodyBones MiddleProximal { get { return Fingers[1][0]; } }
            public HumanBodyBones LittleProximal { get { return Fingers[3][0]; } }
        }
    }
}
