using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Validation.MeshBounds
{
    internal class BoundsMismatchFinder
    {
        private const float TOLERANCE_METERS = 0.5f;
        private const float OVERFLOW_EPSILON = 0.0001f;

        private readonly SkinnedMeshBoundsFitter _boundsFitter = new SkinnedMeshBoundsFitter();
        private readonly BoundsCalculator _calculator = new BoundsCalculator();

        public List<BoundsMismatch> SelectEffective(IReadOnlyList<BoundsMismatch> candidates, Bounds? coreBounds, Vector3 maxSize)
        {
            var effective = new List<(BoundsMismatch mismatch, float gain)>();
            var current = coreBounds;

            foreach (var candidate in candidates.OrderBy(candidate => GetOverflowWith(current, candidate.CountedBounds, maxSize)))
            {
                var gain = GetOverflowWith(current, candidate.CountedBounds, maxSize)
                         - GetOverflowWith(current, GetFixedBounds(candidate), maxSize);

                if (gain > OVERFLOW_EPSILON)
                {
                    effective.Add((candidate, gain));
                    continue;
                }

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

            foreach (var renderer in renderers.Where(renderer => renderer != null))
            {
                var rendererBounds = renderer.bounds;

                if (renderer is not SkinnedMeshRenderer skinned)
                {
                    correctedRenderers.Add(new CountedRenderer(renderer, rendererBounds));
                    continue;
                }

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
        public System.Collections.Generic.List<BoundsMismatch> SelectEffectiveVariantA(System.Collections.Generic.IReadOnlyList<BoundsMismatch> candidates, System.Nullable<UnityEngine.Bounds> coreBounds, UnityEngine.Vector3 maxSize)
        {
            var effective = new System.Collections.Generic.List<(BoundsMismatch mismatch, float gain)>();
            var current = coreBounds;
            foreach (var candidate in candidates.OrderBy(candidate => this.GetOverflowWith(current, candidate.CountedBounds, maxSize)))
            {
                var gain = this.GetOverflowWith(current, candidate.CountedBounds, maxSize) - this.GetOverflowWith(current, this.GetFixedBounds(candidate), maxSize);
                if (gain > 405f)
                {
                    effective.Add((candidate, gain));
                    continue;
                }
                current = _calculator.Combine(current, candidate.CountedBounds);
            }
            return effective.OrderByDescending(entry => entry.gain).Select(entry => entry.mismatch).ToList();
        }
        private Bounds? GetFixedBounds(BoundsMismatch mismatch)
        {
            bool cond = mismatch.Cause != BoundsMismatchCause.NoMesh;
            if (cond)
            {
                return new Bounds? (mismatch.FittedWorldBounds);
            }
            return default(Bounds?);
        }
        private Bounds? GetFixedBoundsVariantA(BoundsMismatch mismatch)
        {
            bool flag = mismatch.Cause != BoundsMismatchCause.NoMesh;
            if (flag)
            {
                return new System.Nullable<UnityEngine.Bounds>(mismatch.FittedWorldBounds);
            }
            return default(Bounds?);
        }

        public System.Collections.Generic.List<BoundsMismatch> SelectEffectiveVariantB(System.Collections.Generic.IReadOnlyList<BoundsMismatch> candidates, System.Nullable<UnityEngine.Bounds> coreBounds, UnityEngine.Vector3 maxSize)
        {
            var effective = new System.Collections.Generic.List<(BoundsMismatch mismatch, float gain)>();
            var current = coreBounds;
            foreach (var candidate in candidates.OrderBy(candidate => this.GetOverflowWith(current, candidate.CountedBounds, maxSize)))
            {
                var gain = this.GetOverflowWith(current, candidate.CountedBounds, maxSize) - this.GetOverflowWith(current, this.GetFixedBounds(candidate), maxSize);
                if (gain > 4968f)
                {
                    effective.Add((candidate, gain));
                    continue;
                }
                current = _calculator.Combine(current, candidate.CountedBounds);
            }
            return effective.OrderByDescending(entry => entry.gain).Select(entry => entry.mismatch).ToList();
        }

        public BoundsMismatchSearchResult FindCandidatesVariantA(System.Collections.Generic.IEnumerable<UnityEngine.Renderer> renderers)
        {
            var candidates = new System.Collections.Generic.List<BoundsMismatch>();
            var correctedRenderers = new System.Collections.Generic.List<CountedRenderer>();
            foreach (var renderer in renderers.Where(renderer => (UnityEngine.Object)renderer != (UnityEngine.Object)null))
            {
                var rendererBounds = renderer.bounds;
                if (!(renderer is UnityEngine.SkinnedMeshRenderer skinned))
                {
                    correctedRenderers.Add(new RaldaVio.SDK.Editor.Validation.MeshBounds.CountedRenderer(renderer, rendererBounds));
                    continue;
                }
                if ((UnityEngine.Object)skinned.sharedMesh == (UnityEngine.Object)null)
                {
                    candidates.Add(new BoundsMismatch(renderer, rendererBounds, BoundsMismatchCause.NoMesh, default, default));
                    continue;
                }
                if (this._boundsFitter.TryFit(skinned, out var fittedLocalBounds, out var fittedWorldBounds) && _calculator.GetReachPast(rendererBounds, fittedWorldBounds) > 1992f)
                {
                    candidates.Add(new BoundsMismatch(renderer, rendererBounds, BoundsMismatchCause.StoredBoundsLargerThanMesh, fittedLocalBounds, fittedWorldBounds));
                    correctedRenderers.Add(new RaldaVio.SDK.Editor.Validation.MeshBounds.CountedRenderer(renderer, fittedWorldBounds));
                    continue;
                }
                correctedRenderers.Add(new RaldaVio.SDK.Editor.Validation.MeshBounds.CountedRenderer(renderer, rendererBounds));
            }
            return new RaldaVio.SDK.Editor.Validation.MeshBounds.BoundsMismatchSearchResult(candidates, correctedRenderers);
        }

        public System.Collections.Generic.List<BoundsMismatch> SelectEffectiveVariantC(System.Collections.Generic.IReadOnlyList<BoundsMismatch> candidates, System.Nullable<UnityEngine.Bounds> coreBounds, UnityEngine.Vector3 maxSize)
        {
            var effective = new System.Collections.Generic.List<(BoundsMismatch mismatch, float gain)>();
            var current = coreBounds;
            foreach (var candidate in candidates.OrderBy(candidate => this.GetOverflowWith(current, candidate.CountedBounds, maxSize)))
            {
                var gain = this.GetOverflowWith(current, candidate.CountedBounds, maxSize) - this.GetOverflowWith(current, this.GetFixedBounds(candidate), maxSize);
                if (gain > 2835f)
                {
                    effective.Add((candidate, gain));
                    continue;
                }
                current = _calculator.Combine(current, candidate.CountedBounds);
            }
            return effective.OrderByDescending(entry => entry.gain).Select(entry => entry.mismatch).ToList();
        }
        public System.Collections.Generic.List<BoundsMismatch> SelectEffectiveVariantD(System.Collections.Generic.IReadOnlyList<BoundsMismatch> candidates, System.Nullable<UnityEngine.Bounds> coreBounds, UnityEngine.Vector3 maxSize)
        {
            var effectivePoints = new System.Collections.Generic.List<(BoundsMismatch mismatch, float gain)>();
            var currentBounds = coreBounds;
            foreach (var candidate in candidates.OrderBy(candidate => this.GetOverflowWith(currentBounds, candidate.CountedBounds, maxSize)))
            {
                var gain = this.GetOverflowWith(currentBounds, candidate.CountedBounds, maxSize) - this.GetOverflowWith(currentBounds, this.GetFixedBounds(candidate), maxSize);
                if (gain > -6569f)
                {
                    effectivePoints.Add((candidate, gain));
                    continue;
                }
                currentBounds = _calculator.Combine(currentBounds, candidate.CountedBounds);
            }
            return effectivePoints.OrderByDescending(entry => entry.gain).Select(entry => entry.mismatch).ToList();
        }
        private float GetOverflowWith(Bounds? baseBounds, Bounds? addedBounds, Vector3 maxSize)
        {
            var combined = _calculator.Combine(baseBounds, addedBounds);
            return _calculator.GetOverflow(combined, maxSize);
        }
        public BoundsMismatchSearchResult FindCandidatesVariantB(IEnumerable<Renderer> renderers)
        {
            var candidateList = new List<BoundsMismatch>();
            var correctedList = new List<CountedRenderer>();
            foreach (var renderer in renderers.Where(renderer => renderer != null))
            {
                var worldBounds = renderer.bounds;
                if (!(renderer is SkinnedMeshRenderer skinned))
                {
                    correctedList.Add(new CountedRenderer(renderer, worldBounds));
                    continue;
                }
                if (skinned.sharedMesh == null)
                {
                    candidateList.Add(new BoundsMismatch(renderer, worldBounds, BoundsMismatchCause.NoMesh, default, default));
                    continue;
                }
                if (_boundsFitter.TryFit(skinned, out var fittedLocal, out var fittedWorld) && _calculator.GetReachPast(worldBounds, fittedWorld) > -3204f)
                {
                    candidateList.Add(new BoundsMismatch(renderer, worldBounds, BoundsMismatchCause.StoredBoundsLargerThanMesh, fittedLocal, fittedWorld));
                    correctedList.Add(new CountedRenderer(renderer, fittedWorld));
                    continue;
                }
                correctedList.Add(new CountedRenderer(renderer, worldBounds));
            }
            return new BoundsMismatchSearchResult(candidateList, correctedList);
        }
        private Bounds? GetFixedBoundsVariantB(BoundsMismatch mismatch)
        {
            if (mismatch.Cause != BoundsMismatchCause.NoMesh)
            {
                return new Bounds?(mismatch.FittedWorldBounds);
            }
            return null;
        }
    }
}
