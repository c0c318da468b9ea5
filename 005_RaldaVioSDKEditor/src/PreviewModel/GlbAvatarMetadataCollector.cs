using UnityEngine;
using System.Collections.Generic;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    /// <summary>
    /// glTF copy processor that captures avatar metadata from the export copy
    /// before UnityGLTF renders it.
    /// </summary>
    internal class GlbAvatarMetadataCollector : IExportCopyProcessor
    {
        private const string T_POSE_NOT_APPLIED_ISSUE = "The T-pose was not applied.";
        private const string SKELETON_NOT_NORMALIZED_ISSUE = "The skeleton was not normalized.";

        private readonly GlbTPoseProcessor _tPoseProcessor;
        private readonly GlbSkeletonNormalizer _skeletonNormalizer;
        private readonly GlbModelBoundsCalculator _boundsCalculator = new GlbModelBoundsCalculator();
        private readonly GlbHumanoidRigChecker _rigChecker = new GlbHumanoidRigChecker();

        /// <summary>
        /// Metadata collected from the latest avatar export copy that has been
        /// processed.
        /// </summary>
        public GlbAvatarMetadata Metadata { get; private set; } = new GlbAvatarMetadata();

        /// <summary>
        /// Creates a collector without T-pose or skeleton-normalization
        /// contributions.
        /// </summary>
        public GlbAvatarMetadataCollector()
        {
        }

        /// <summary>
        /// Creates the main preview-processor metadata collector.
        /// </summary>
        /// <param name="tPoseProcessor">
        /// Source of the copied-bone T-pose apply result.
        /// </param>
        /// <param name="skeletonNormalizer">
        /// Source of whether copied skeleton metadata was applied.
        /// </param>
        public GlbAvatarMetadataCollector(
            GlbTPoseProcessor tPoseProcessor,
            GlbSkeletonNormalizer skeletonNormalizer)
        {
            _tPoseProcessor = tPoseProcessor;
            _skeletonNormalizer = skeletonNormalizer;
        }

        /// <summary>
        /// Captures metadata from one preview-processor export copy.
        /// </summary>
        /// <param name="exportCopy">
        /// Prepared detached copy about to be rendered by UnityGLTF.
        /// </param>
        /// <param name="createdObjects">
        /// Temporary objects created during export preparation. Metadata collection
        /// does not mutate or transfer ownership of these objects.
        /// </param>
        public void Process(GameObject exportCopy, ICollection<Object> createdObjects)
        {
            GlbAvatarMetadata metadata = new GlbAvatarMetadata();
            metadata.HasBounds = _boundsCalculator.TryCalculate(exportCopy, out metadata.Bounds);
            metadata.Rig = _rigChecker.Check(exportCopy);

            if (_tPoseProcessor != null
                && metadata.Rig.IsHumanoid
                && !_tPoseProcessor.Result.IsApplied)
            {
                metadata.Rig.Issues.Add(
                    _tPoseProcessor.Result.FailureIssue
                    ?? T_POSE_NOT_APPLIED_ISSUE);
            }

            if (_skeletonNormalizer != null
                && metadata.Rig.IsHumanoid
                && !_skeletonNormalizer.Result.IsApplied)
            {
                metadata.Rig.Issues.Add(
                    ("The skeleton was not normalized. " + _skeletonNormalizer.Result.SkipReason)
                        .Trim());
            }

            metadata.IsTPose = _tPoseProcessor != null
                && _tPoseProcessor.Result.IsApplied
                && metadata.Rig.IsHumanoid;
            metadata.AreBonesNormalized = _skeletonNormalizer != null
                && _skeletonNormalizer.Result.IsApplied;

            Metadata = metadata;

            if (!metadata.Rig.IsHumanoid)
            {
                Debug.LogWarning(
                    "Avatar preview model '" + exportCopy.name
                    + "' was not exported as humanoid: "
                    + string.Join(", ", metadata.Rig.Issues));
            }
        }
    }
}
