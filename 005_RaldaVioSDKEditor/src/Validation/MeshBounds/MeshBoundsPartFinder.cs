using System;
using System.Collections.Generic;
using System.Linq;
using RaldaVio.SDK.Editor.Helpers;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Validation.MeshBounds
{
    /// <summary>
    /// Orchestrates the two analysis passes over a root's mesh renderers: the
    /// main pass (Find), which groups the renderers outside the resting core; and a
    /// child re-analysis pass (FindChildParts), one level deep, that re-groups an
    /// oversized part's OWN renderers one level deeper.
    /// </summary>
    internal class MeshBoundsPartFinder
    {
        #region Fields
        private readonly BoundsCalculator _calculator = new BoundsCalculator();
        private readonly MeshBoundsCoreGrower _coreGrower = new MeshBoundsCoreGrower();
        private const int MAX_PARTS = 5;
        private const int MAX_CHILD_PARTS = 3;
        private const float TOLERANCE_METERS = 0.5f;
        #endregion Fields

        #region Main function

        public MeshBoundsDiagnosis Find(
            Transform root,
            IReadOnlyList<CountedRenderer> renderers,
            Vector3 maxSize)
        {
            var coreRenderers = _coreGrower.Grow(root.position, renderers, maxSize);
            var coreBounds = _calculator.Combine(
                renderers.Where(counted => coreRenderers.Contains(counted.Renderer))
                         .Select(counted => counted.Bounds));
            if (!coreBounds.HasValue)
            {
                return new MeshBoundsDiagnosis(new List<MeshBoundsPart>(), false, null);
            }

            var grouper = new OutlierGrouper(root, renderers, coreRenderers, maxSize);
            var outliers = renderers.Where(counted => !coreRenderers.Contains(counted.Renderer));
            var ranked = grouper.Group(outliers, root, compactOnly: false)
                                 .Select(group => CreatePart(
                                     group.Key, group.Value, coreBounds.Value, maxSize, grouper))
                                 .OrderByDescending(part => _calculator.GetReachPast(part.Bounds, coreBounds.Value))
                                 .ToList();
            return new MeshBoundsDiagnosis(ranked.Take(MAX_PARTS).ToList(), ranked.Count > MAX_PARTS, coreBounds.Value);
        }

        #endregion Main function

        #region Private functions

        private MeshBoundsPart CreatePart(
            Transform node,
            List<CountedRenderer> renderers,
            Bounds coreBounds,
            Vector3 maxSize,
            OutlierGrouper childGrouper)
        {
            var bounds = _calculator.Combine(renderers.Select(counted => counted.Bounds)).Value;
            if (!MeshBoundsHelper.IsBoundsFit(bounds.size, maxSize))
            {
                var childDiagnosis = childGrouper == null || renderers.Count <= 1
                    ? null
                    : FindChildParts(node, renderers, coreBounds, maxSize, childGrouper);
                return new MeshBoundsPart(
                    node, renderers, bounds, MeshBoundsCause.PartLargerThanLimit, 0, childDiagnosis);
            }

            var gap = _calculator.GetGap(bounds, coreBounds);
            if (gap > TOLERANCE_METERS)
            {
                return new MeshBoundsPart(
                    node, renderers, bounds, MeshBoundsCause.FarFromRest, gap, null);
            }

            return new MeshBoundsPart(
                node, renderers, bounds, MeshBoundsCause.ReachesPastRest,
                _calculator.GetReachPast(bounds, coreBounds), null);
        }

        /// <summary>
        /// One-level-deep re-analysis, measured against the SAME resting coreBounds
        /// as the main pass: re-groups an oversized part's OWN renderers one level
        /// deeper. Scoped to the part's own renderers, never the whole model. Top 3
        /// by the same ReachPast severity, each diagnosed against the same resting core.
        /// </summary>
        private MeshBoundsDiagnosis FindChildParts(
            Transform partNode,
            List<CountedRenderer> renderers,
            Bounds coreBounds,
            Vector3 maxSize,
            OutlierGrouper grouper)
        {
            var ranked = grouper.Group(renderers, partNode, compactOnly: true)
                                 .Select(group => CreatePart(
                                     group.Key, group.Value, coreBounds, maxSize, childGrouper: null))
                                 .OrderByDescending(child => _calculator.GetReachPast(child.Bounds, coreBounds))
                                 .ToList();
            return new MeshBoundsDiagnosis(ranked.Take(MAX_CHILD_PARTS).ToList(), ranked.Count > MAX_CHILD_PARTS, coreBounds);
        }

        #endregion Private functions
    }
}
