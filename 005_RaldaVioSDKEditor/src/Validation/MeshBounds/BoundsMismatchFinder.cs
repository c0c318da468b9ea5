/*
 * Finds skinned renderers whose bounds are misleading and picks which fixes actually shrink how
 * far the combined bounds exceed a size limit. FindCandidates flags skinned renderers with no
 * mesh, or whose renderer bounds reach too far past fitted bounds, and lists every renderer's
 * bounds to count, using fitted bounds for flagged ones. SelectEffective walks those candidates,
 * keeps each whose fix lowers the overflow, and folds the rest into the running bounds. It returns
 * the kept ones ordered by gain, largest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Validation.MeshBounds
{
    internal class BoundsMismatchFinder
    {
        /// <summary>
        /// Renderer bounds must reach more than this past the fitted world bounds before a skinned
        /// renderer is flagged.
        /// </summary>
        private const float TOLERANCE_METERS = 0.5f;
        /// <summary>
        /// Gains at or below this count as no improvement.
        /// </summary>
        private const float OVERFLOW_EPSILON = 0.0001f;

        private readonly SkinnedMeshBoundsFitter _boundsFitter = new SkinnedMeshBoundsFitter();
        private readonly BoundsCalculator _calculator = new BoundsCalculator();

        public List<BoundsMismatch> SelectEffective(IReadOnlyList<BoundsMismatch> candidates, Bounds? coreBounds, Vector3 maxSize)
        {
            var effective = new List<(BoundsMismatch mismatch, float gain)>();
            // Running bounds that later candidates are measured against; it starts from the core
            // bounds and may be null.
            var current = coreBounds;

            // OrderBy computes its keys once, when enumeration starts, so candidates are sorted by
            // overflow against the core bounds alone.
            foreach (var candidate in candidates.OrderBy(candidate => GetOverflowWith(current, candidate.CountedBounds, maxSize)))
            {
                // Overflow with stored bounds minus overflow with fixed bounds; for example 3
                // minus 1 gives a gain of 2. A no-mesh candidate's fixed bounds are null, so its
                // gain is what removing it saves.
                var gain = GetOverflowWith(current, candidate.CountedBounds, maxSize)
                         - GetOverflowWith(current, GetFixedBounds(candidate), maxSize);

                if (gain > OVERFLOW_EPSILON)
                {
                    effective.Add((candidate, gain));
                    continue;
                }

                // A candidate not worth fixing keeps its stored bounds in the total, so later
                // gains are measured with it included.
                current = _calculator.Combine(current, candidate.CountedBounds);
            }

            return effective.OrderByDescending(entry => entry.gain)
                            .Select(entry => entry.mismatch)
                            .ToList();
        }

        public BoundsMismatchSearchResult FindCandidates(IEnumerable<Renderer> renderers)
        {
            var candidates = new List<BoundsMismatch>();
            var correctedRenderers = new List<CountedRenderer>();

            // Null renderers are skipped, and renderers that are not skinned keep their own
            // bounds.
            foreach (var renderer in renderers.Where(renderer => renderer != null))
            {
                var rendererBounds = renderer.bounds;

                if (renderer is not SkinnedMeshRenderer skinned)
                {
                    correctedRenderers.Add(new CountedRenderer(renderer, rendererBounds));
                    continue;
                }

                // A no-mesh renderer becomes a candidate but is left out of the counted renderers.
                if (skinned.sharedMesh == null)
                {
                    candidates.Add(new BoundsMismatch(
                        renderer,
                        rendererBounds,
                        BoundsMismatchCause.NoMesh,
                        default,
                        default));
                    continue;
                }

                // If fitting fails or the reach is within tolerance, the renderer keeps its own
                // bounds.
                if (_boundsFitter.TryFit(skinned, out var fittedLocalBounds, out var fittedWorldBounds) &&
                    _calculator.GetReachPast(rendererBounds, fittedWorldBounds) > TOLERANCE_METERS)
                {
                    candidates.Add(new BoundsMismatch(
                        renderer,
                        rendererBounds,
                        BoundsMismatchCause.StoredBoundsLargerThanMesh,
                        fittedLocalBounds,
                        fittedWorldBounds));
                    correctedRenderers.Add(new CountedRenderer(renderer, fittedWorldBounds));
                }
                else
                {
                    correctedRenderers.Add(new CountedRenderer(renderer, rendererBounds));
                }
            }

            return new BoundsMismatchSearchResult(candidates, correctedRenderers);
        }
        /// <summary>
        /// Null means the renderer adds nothing once fixed, because the fix removes it.
        /// </summary>
        private Bounds? GetFixedBounds(BoundsMismatch mismatch)
        {
            bool cond = mismatch.Cause != BoundsMismatchCause.NoMesh;
            if (cond)
            {
                return new Bounds? (mismatch.FittedWorldBounds);
            }
            return default(Bounds?);
        }

        private float GetOverflowWith(Bounds? baseBounds, Bounds? addedBounds, Vector3 maxSize)
        {
            var combined = _calculator.Combine(baseBounds, addedBounds);
            return _calculator.GetOverflow(combined, maxSize);
        }
    }
}
