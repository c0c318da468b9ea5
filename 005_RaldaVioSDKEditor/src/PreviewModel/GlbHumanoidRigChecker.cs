/*
 * Inspects an export copy of an avatar and collects the problems that would keep its humanoid rig
 * from working, returning them in a GlbRigCheckResult. Check runs the stages in order: it
 * validates the Animator and avatar first, then collects bones, then tests whether the required
 * bones move any exported mesh. After each of those stages it returns early if the result no
 * longer reports IsHumanoid. Only then do the placement, segment-length and scale checks run, and
 * these add issues without stopping.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#nullable enable
namespace RaldaVio.SDK.Editor.PreviewModel
{
    /// <summary>
    ///     Humanoid avatar readiness checker.
    /// </summary>
    internal class GlbHumanoidRigChecker
    {
        /// <summary>
        /// A segment is flagged when it is shorter than this fraction of the vertical span of the
        /// required bones; for example, a span of 1.6 gives a minimum length of 0.016.
        /// </summary>
        private const float MIN_SEGMENT_LENGTH_RATIO = 0.01f;
        /// <summary>
        /// A bone is flagged when the smallest absolute axis of its world scale falls below this
        /// value.
        /// </summary>
        private const float MIN_BONE_SCALE = 0.0001f;

        /// <summary>
        /// Only these bones produce issues when they are absent or disabled, and only these are
        /// tested for mesh movement, scale and height span; other humanoid bones are collected when
        /// present and silently skipped when absent.
        /// </summary>
        private readonly HumanBodyBones[] _requiredBones =
        {
            HumanBodyBones.Hips, HumanBodyBones.Spine, HumanBodyBones.Head,
            HumanBodyBones.LeftUpperLeg, HumanBodyBones.LeftLowerLeg, HumanBodyBones.LeftFoot,
            HumanBodyBones.RightUpperLeg, HumanBodyBones.RightLowerLeg, HumanBodyBones.RightFoot,
            HumanBodyBones.LeftUpperArm, HumanBodyBones.LeftLowerArm, HumanBodyBones.LeftHand,
            HumanBodyBones.RightUpperArm, HumanBodyBones.RightLowerArm, HumanBodyBones.RightHand
        };

        private readonly GlbRendererFilter _rendererFilter = new();

        /// <summary>
        /// Start and end pairs measured by CheckSegmentLengths; the first pair spans the whole
        /// torso from hips to head.
        /// </summary>
        private readonly (HumanBodyBones Start, HumanBodyBones End)[] _segments =
        {
            (HumanBodyBones.Hips, HumanBodyBones.Head), (HumanBodyBones.LeftUpperArm, HumanBodyBones.LeftLowerArm),
            (HumanBodyBones.LeftLowerArm, HumanBodyBones.LeftHand), (HumanBodyBones.RightUpperArm, HumanBodyBones.RightLowerArm),
            (HumanBodyBones.RightLowerArm, HumanBodyBones.RightHand), (HumanBodyBones.LeftUpperLeg, HumanBodyBones.LeftLowerLeg),
            (HumanBodyBones.LeftLowerLeg, HumanBodyBones.LeftFoot), (HumanBodyBones.RightUpperLeg, HumanBodyBones.RightLowerLeg),
            (HumanBodyBones.RightLowerLeg, HumanBodyBones.RightFoot)
        };

        public GlbRigCheckResult Check(GameObject exportCopy)
        {
            var result = new GlbRigCheckResult();

            var animator = exportCopy.GetComponent<Animator>();
            var animatorIssue = GetAnimatorIssue(animator);

            // Bone lookup needs a valid human avatar, so the first animator problem ends the
            // check.
            if (animatorIssue != null)
            {
                result.Issues.Add(animatorIssue);
                return result;
            }

            CollectBones(animator, exportCopy.transform, result);

            // The later stages read positions of the required bones, so they run only while the
            // result still reports humanoid.
            if (!result.IsHumanoid)
                return result;

            CheckBonesMoveMesh(exportCopy, result);

            if (!result.IsHumanoid)
                return result;

            CheckBodyPlacement(result);
            CheckSegmentLengths(result);
            CheckBoneScales(result);
            return result;
        }

        private string? GetAnimatorIssue(Animator? animator)
        {
            if (animator == null)
                return Languages.RigCheckNoAnimator;

            if (animator.avatar == null)
                return Languages.RigCheckNoAvatar;

            if (!animator.avatar.isHuman)
                return Languages.RigCheckNotHuman;

            if (!animator.avatar.isValid)
                return Languages.RigCheckInvalidAvatar;

            return null;
        }

        private void CollectBones(Animator animator, Transform root, GlbRigCheckResult result)
        {
            // Walks every HumanBodyBones value below LastBone, so optional bones are recorded too.
            for (var bone = (HumanBodyBones)0; bone < HumanBodyBones.LastBone; bone++)
            {
                var boneTransform = animator.GetBoneTransform(bone);
                var required = _requiredBones.Contains(bone);

                if (boneTransform == null)
                {
                    if (required)
                        result.Issues.Add(string.Format(Languages.RigCheckMissingBone, bone));

                    continue;
                }

                // Bones that are inactive in the hierarchy or that the filter marks as editor-only
                // are kept out of Bones, the same as bones that are absent.
                if (!boneTransform.gameObject.activeInHierarchy || _rendererFilter.IsEditorOnly(boneTransform, root))
                {
                    if (required)
                        result.Issues.Add(string.Format(Languages.RigCheckDisabledBone, bone, boneTransform.name));

                    continue;
                }

                result.Bones.Add(new GlbHumanoidBone(bone, boneTransform, required));
            }
        }

        private void CheckBonesMoveMesh(GameObject exportCopy, GlbRigCheckResult result)
        {
            var transformsDrivingMesh = CollectMeshDrivingTransforms(exportCopy);

            foreach (var humanoidBone in result.Bones.Where(humanoidBone => humanoidBone.IsRequired))
            {
                // IsChildOf is also true for the transform itself, so a bone passes when a
                // mesh-driving transform is the bone itself or any transform below it.
                var hasMovedMesh = transformsDrivingMesh.Any(transform => transform.IsChildOf(humanoidBone.Transform));

                if (!hasMovedMesh)
                    result.Issues.Add(string.Format(Languages.RigCheckBoneDoesNotMoveMesh, humanoidBone.Bone, humanoidBone.Transform.name));
            }
        }

        private HashSet<Transform> CollectMeshDrivingTransforms(GameObject exportCopy)
        {
            var result = new HashSet<Transform>();
            var root = exportCopy.transform;
            // Passing false excludes renderers that are inactive in the hierarchy.
            var renderers = exportCopy.GetComponentsInChildren<Renderer>(false);

            foreach (var renderer in renderers)
            {
                if (!_rendererFilter.IsExported(renderer, root))
                    continue;

                if (renderer is SkinnedMeshRenderer skinnedRenderer)
                {
                    // A skinned renderer with bones and weights contributes only its weighted
                    // bones; without them it falls through and counts through its own transform,
                    // like a static mesh.
                    if (TryAddWeightedBones(skinnedRenderer, result))
                        continue;
                }

                result.Add(renderer.transform);
            }

            return result;
        }

        private void CheckBodyPlacement(GlbRigCheckResult result)
        {
            var hipsPosition = GetBonePosition(result, HumanBodyBones.Hips);
            var headPosition = GetBonePosition(result, HumanBodyBones.Head);
            // Takes the higher of the two feet, so the hips must lie strictly above both feet and
            // strictly below the head.
            var highestFootHeight = Mathf.Max(GetBonePosition(result, HumanBodyBones.LeftFoot).y, GetBonePosition(result, HumanBodyBones.RightFoot).y);

            if (headPosition.y <= hipsPosition.y || hipsPosition.y <= highestFootHeight)
                result.Issues.Add(Languages.RigCheckHipsTooLow);

            // Compares world x positions; for example, a left upper arm at x 0.2 and a right upper
            // arm at x -0.2 count as swapped and add the facing issue.
            var armsSwapped = GetBonePosition(result, HumanBodyBones.LeftUpperArm).x >= GetBonePosition(result, HumanBodyBones.RightUpperArm).x;
            var legsSwapped = GetBonePosition(result, HumanBodyBones.LeftUpperLeg).x >= GetBonePosition(result, HumanBodyBones.RightUpperLeg).x;

            if (armsSwapped || legsSwapped)
                result.Issues.Add(Languages.RigCheckFacingBackwards);
        }

        private void CheckSegmentLengths(GlbRigCheckResult result)
        {
            // Uses only required bones, so optional bones such as fingers do not widen the span.
            var allHeights = result.Bones.Where(humanoidBone => humanoidBone.IsRequired).Select(humanoidBone => humanoidBone.Transform.position.y).ToArray();
            var allHeight = allHeights.Max() - allHeights.Min();
            var minLength = allHeight * MIN_SEGMENT_LENGTH_RATIO;

            foreach (var (start, end) in _segments)
            {
                var length = Vector3.Distance(GetBonePosition(result, start), GetBonePosition(result, end));

                if (length < minLength)
                    result.Issues.Add(string.Format(Languages.RigCheckSegmentTooShort, start, end, length));
            }
        }

        private void CheckBoneScales(GlbRigCheckResult result)
        {
            foreach (var humanoidBone in result.Bones.Where(humanoidBone => humanoidBone.IsRequired))
            {
                var scale = humanoidBone.Transform.lossyScale;
                // Absolute values let a mirrored negative scale pass; a scale of (1, -1, 0.00005)
                // gives a minimum of 0.00005 and is flagged.
                var minScale = Mathf.Min(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z));

                if (minScale < MIN_BONE_SCALE)
                    result.Issues.Add(string.Format(Languages.RigCheckBoneScaleZero, humanoidBone.Bone, humanoidBone.Transform.name));
            }
        }

        private bool TryAddWeightedBones(SkinnedMeshRenderer skinnedRenderer, HashSet<Transform> meshDrivingTransforms)
        {
            var bones = skinnedRenderer.bones;
            var weights = skinnedRenderer.sharedMesh.GetAllBoneWeights();

            // Returns false so the caller falls back to the renderer transform when there are no
            // bones or no weights to read.
            if (bones.Length == 0 || weights.Length == 0)
                return false;

            var usedBones = new bool[bones.Length];

            foreach (var boneWeight in weights)
            {
                // Entries with zero weight and indices outside the bones array are skipped, so
                // they never mark a bone as used.
                if (boneWeight.weight <= 0f || boneWeight.boneIndex < 0 || boneWeight.boneIndex >= bones.Length)
                    continue;

                usedBones[boneWeight.boneIndex] = true;
            }

            // Adds each bone once, however many vertices it weights; null slots in the bones array
            // are skipped.
            for (var i = 0; i < bones.Length; i++)
            {
                if (usedBones[i] && bones[i] != null)
                    meshDrivingTransforms.Add(bones[i]);
            }

            // Returns true even when every weight was skipped, in which case the renderer adds
            // nothing to the set.
            return true;
        }

        private Vector3 GetBonePosition(GlbRigCheckResult result, HumanBodyBones bone)
        {
            // Gets a world position through the result's own bone lookup rather than the Animator.
            return result.GetBoneTransform(bone).position;
        }
    }
}
