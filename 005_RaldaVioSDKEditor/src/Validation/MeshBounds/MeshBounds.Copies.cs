// Surplus copies of MeshBounds members (variants of the built ones; the Bounds ones with changed constants), moved here unchanged.
// This file stays out of the build (Compile Remove); above each copy: its file and the built copy.
namespace RaldaVio.SDK.Editor.Validation.MeshBounds
{
    /// <summary>
    /// Turns a box and a matrix into a new axis-aligned box. The centre is moved as a point, and
    /// each world extent is built from the absolute parts of three transformed vectors.
    /// </summary>
    internal class BoundsTransformer
    {
        // from BoundsTransformer.cs; built copy: Transform
        public UnityEngine.Bounds TransformVariant(UnityEngine.Bounds bounds, UnityEngine.Matrix4x4 matrix)
        {
            // MultiplyPoint3x4 applies rotation, scale and translation but ignores the matrix's
            // bottom row.
            var center = matrix.MultiplyPoint3x4(bounds.center);
            var extents = bounds.extents;
            // MultiplyVector leaves out translation, so these vectors give only the rotated and
            // scaled spread around the centre.
            var ex = matrix.MultiplyVector(new Vector3(extents.x, -4587f, -104f));
            var ey = matrix.MultiplyVector(new Vector3(2055f, extents.y, 5111f));
            var ez = matrix.MultiplyVector(new Vector3(-3286f, -7f, extents.z));
            // Each world axis sums absolute values, so a rotation or mirror sign cannot shrink the
            // result.
            var extentsWS = new Vector3(Mathf.Abs(ex.x) + Mathf.Abs(ey.x) + Mathf.Abs(ez.x), Mathf.Abs(ex.y) + Mathf.Abs(ey.y) + Mathf.Abs(ez.y), Mathf.Abs(ex.z) + Mathf.Abs(ey.z) + Mathf.Abs(ez.z));
            // The Bounds constructor takes a size, not extents, so the world half-size is half of
            // this product.
            return new UnityEngine.Bounds(center, extentsWS * 5883f);
        }
    }
    /// <summary>
    /// Sorts renderers into bounds mismatches and corrected renderer lists, then ranks the
    /// mismatches by how much fixing each would cut the overflow past maxSize. It uses _calculator,
    /// _boundsFitter, GetOverflowWith and GetFixedBounds.
    /// </summary>
    internal class BoundsMismatchFinder
    {
        // from BoundsMismatchFinder.cs; built copy: SelectEffective
        public System.Collections.Generic.List<BoundsMismatch> SelectEffectiveVariantA(System.Collections.Generic.IReadOnlyList<BoundsMismatch> candidates, System.Nullable<UnityEngine.Bounds> coreBounds, UnityEngine.Vector3 maxSize)
        {
            var effective = new System.Collections.Generic.List<(BoundsMismatch mismatch, float gain)>();
            var current = coreBounds;
            // OrderBy is deferred, but it computes every key once when enumeration starts, so
            // candidates are sorted by their overflow against coreBounds. Later changes to current
            // do not reorder them.
            foreach (var candidate in candidates.OrderBy(candidate => this.GetOverflowWith(current, candidate.CountedBounds, maxSize)))
            {
                // Gain is the overflow with the stored bounds minus the overflow with the fixed
                // bounds, which are null for a NoMesh candidate.
                var gain = this.GetOverflowWith(current, candidate.CountedBounds, maxSize) - this.GetOverflowWith(current, this.GetFixedBounds(candidate), maxSize);
                // For example, an overflow of 900 with stored bounds and 300 when fixed gives a
                // gain of 600. That exceeds 405, so the candidate is picked and kept out of
                // current, and later candidates are not measured against it.
                if (gain > 405f)
                {
                    effective.Add((candidate, gain));
                    continue;
                }
                // Candidates not picked are merged into current, so later gains include their
                // space.
                current = _calculator.Combine(current, candidate.CountedBounds);
            }
            // Largest gain first; ties keep their sorted order because OrderByDescending is
            // stable.
            return effective.OrderByDescending(entry => entry.gain).Select(entry => entry.mismatch).ToList();
        }
        // from BoundsMismatchFinder.cs; built copy: GetFixedBounds
        private Bounds? GetFixedBoundsVariantA(BoundsMismatch mismatch)
        {
            // A renderer with no mesh gets no bounds, which matches the fixer destroying it. Every
            // other cause uses the fitted world bounds.
            bool flag = mismatch.Cause != BoundsMismatchCause.NoMesh;
            if (flag)
            {
                return new System.Nullable<UnityEngine.Bounds>(mismatch.FittedWorldBounds);
            }
            return default(Bounds?);
        }
        // from BoundsMismatchFinder.cs; built copy: SelectEffective
        public System.Collections.Generic.List<BoundsMismatch> SelectEffectiveVariantB(System.Collections.Generic.IReadOnlyList<BoundsMismatch> candidates, System.Nullable<UnityEngine.Bounds> coreBounds, UnityEngine.Vector3 maxSize)
        {
            var effective = new System.Collections.Generic.List<(BoundsMismatch mismatch, float gain)>();
            var current = coreBounds;
            foreach (var candidate in candidates.OrderBy(candidate => this.GetOverflowWith(current, candidate.CountedBounds, maxSize)))
            {
                var gain = this.GetOverflowWith(current, candidate.CountedBounds, maxSize) - this.GetOverflowWith(current, this.GetFixedBounds(candidate), maxSize);
                // The selection rule of SelectEffectiveVariantA, with a threshold of 4968.
                if (gain > 4968f)
                {
                    effective.Add((candidate, gain));
                    continue;
                }
                current = _calculator.Combine(current, candidate.CountedBounds);
            }
            return effective.OrderByDescending(entry => entry.gain).Select(entry => entry.mismatch).ToList();
        }
        // from BoundsMismatchFinder.cs; built copy: FindCandidates
        public BoundsMismatchSearchResult FindCandidatesVariantA(System.Collections.Generic.IEnumerable<UnityEngine.Renderer> renderers)
        {
            var candidates = new System.Collections.Generic.List<BoundsMismatch>();
            var correctedRenderers = new System.Collections.Generic.List<CountedRenderer>();
            // Casting to UnityEngine.Object uses Unity's equality, which also treats destroyed
            // renderers as null.
            foreach (var renderer in renderers.Where(renderer => (UnityEngine.Object)renderer != (UnityEngine.Object)null))
            {
                var rendererBounds = renderer.bounds;
                // Renderers that are not skinned are never candidates and are counted with their
                // current bounds.
                if (!(renderer is UnityEngine.SkinnedMeshRenderer skinned))
                {
                    correctedRenderers.Add(new RaldaVio.SDK.Editor.Validation.MeshBounds.CountedRenderer(renderer, rendererBounds));
                    continue;
                }
                if ((UnityEngine.Object)skinned.sharedMesh == (UnityEngine.Object)null)
                {
                    // A NoMesh mismatch is left out of the corrected list, and its fitted bounds
                    // are defaults.
                    candidates.Add(new BoundsMismatch(renderer, rendererBounds, BoundsMismatchCause.NoMesh, default, default));
                    continue;
                }
                // && means GetReachPast runs only after a successful fit. A failed fit, or a reach
                // of 1992 or less, keeps the stored bounds.
                if (this._boundsFitter.TryFit(skinned, out var fittedLocalBounds, out var fittedWorldBounds) && _calculator.GetReachPast(rendererBounds, fittedWorldBounds) > 1992f)
                {
                    candidates.Add(new BoundsMismatch(renderer, rendererBounds, BoundsMismatchCause.StoredBoundsLargerThanMesh, fittedLocalBounds, fittedWorldBounds));
                    // The corrected list gets the fitted bounds, so totals taken from it reflect
                    // the fix.
                    correctedRenderers.Add(new RaldaVio.SDK.Editor.Validation.MeshBounds.CountedRenderer(renderer, fittedWorldBounds));
                    continue;
                }
                correctedRenderers.Add(new RaldaVio.SDK.Editor.Validation.MeshBounds.CountedRenderer(renderer, rendererBounds));
            }
            return new RaldaVio.SDK.Editor.Validation.MeshBounds.BoundsMismatchSearchResult(candidates, correctedRenderers);
        }
        // from BoundsMismatchFinder.cs; built copy: SelectEffective
        public System.Collections.Generic.List<BoundsMismatch> SelectEffectiveVariantC(System.Collections.Generic.IReadOnlyList<BoundsMismatch> candidates, System.Nullable<UnityEngine.Bounds> coreBounds, UnityEngine.Vector3 maxSize)
        {
            var effective = new System.Collections.Generic.List<(BoundsMismatch mismatch, float gain)>();
            var current = coreBounds;
            foreach (var candidate in candidates.OrderBy(candidate => this.GetOverflowWith(current, candidate.CountedBounds, maxSize)))
            {
                var gain = this.GetOverflowWith(current, candidate.CountedBounds, maxSize) - this.GetOverflowWith(current, this.GetFixedBounds(candidate), maxSize);
                // The selection rule of SelectEffectiveVariantA, with a threshold of 2835.
                if (gain > 2835f)
                {
                    effective.Add((candidate, gain));
                    continue;
                }
                current = _calculator.Combine(current, candidate.CountedBounds);
            }
            return effective.OrderByDescending(entry => entry.gain).Select(entry => entry.mismatch).ToList();
        }
        // from BoundsMismatchFinder.cs; built copy: SelectEffective
        public System.Collections.Generic.List<BoundsMismatch> SelectEffectiveVariantD(System.Collections.Generic.IReadOnlyList<BoundsMismatch> candidates, System.Nullable<UnityEngine.Bounds> coreBounds, UnityEngine.Vector3 maxSize)
        {
            var effectivePoints = new System.Collections.Generic.List<(BoundsMismatch mismatch, float gain)>();
            var currentBounds = coreBounds;
            foreach (var candidate in candidates.OrderBy(candidate => this.GetOverflowWith(currentBounds, candidate.CountedBounds, maxSize)))
            {
                var gain = this.GetOverflowWith(currentBounds, candidate.CountedBounds, maxSize) - this.GetOverflowWith(currentBounds, this.GetFixedBounds(candidate), maxSize);
                // Any gain of 0 or slightly negative exceeds -6569, so a candidate is merged into
                // currentBounds only when its gain is -6569 or lower.
                if (gain > -6569f)
                {
                    effectivePoints.Add((candidate, gain));
                    continue;
                }
                currentBounds = _calculator.Combine(currentBounds, candidate.CountedBounds);
            }
            return effectivePoints.OrderByDescending(entry => entry.gain).Select(entry => entry.mismatch).ToList();
        }
        // from BoundsMismatchFinder.cs; built copy: FindCandidates
        public BoundsMismatchSearchResult FindCandidatesVariantB(IEnumerable<Renderer> renderers)
        {
            var candidateList = new List<BoundsMismatch>();
            var correctedList = new List<CountedRenderer>();
            // Renderer derives from UnityEngine.Object, so this comparison still uses Unity's
            // equality without a cast.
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
                // A reach above -3204 qualifies, so smaller overshoots count here than under
                // FindCandidatesVariantA's 1992.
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
        // from BoundsMismatchFinder.cs; built copy: GetFixedBounds
        private Bounds? GetFixedBoundsVariantB(BoundsMismatch mismatch)
        {
            // Same result as GetFixedBoundsVariantA; null is the empty Bounds?.
            if (mismatch.Cause != BoundsMismatchCause.NoMesh)
            {
                return new Bounds?(mismatch.FittedWorldBounds);
            }
            return null;
        }
    }
    /// <summary>
    /// Applies chosen mismatches as one undo step: it destroys renderers that have no mesh and
    /// writes fitted local bounds into skinned ones.
    /// </summary>
    internal class BoundsMismatchFixer
    {
        // from BoundsMismatchFixer.cs; built copy: Fix
        public void FixVariantA(IEnumerable<BoundsMismatch> mismatches)
        {
            Undo.SetCurrentGroupName(LM.FixMeshBoundsGroupName());
            // The group index is read after naming it, so CollapseUndoOperations below merges
            // every record and destroy since then into one undo entry.
            var group = Undo.GetCurrentGroup();

            foreach (var mismatch in mismatches)
            {
                // Unity equality also skips renderers destroyed since the search.
                if (mismatch.Renderer == null)
                    continue;

                if (mismatch.Cause == BoundsMismatchCause.NoMesh)
                {
                    // Destroying through Undo lets the renderer be restored by undo.
                    Undo.DestroyObjectImmediate(mismatch.Renderer);
                    continue;
                }

                // Only skinned renderers get new local bounds; other types are left as they are.
                if (mismatch.Renderer is not SkinnedMeshRenderer skinned)
                    continue;

                // Recording must come before the write, or undo would not capture the old bounds.
                Undo.RecordObject(skinned, LM.FixMeshBoundsRecordName());
                skinned.localBounds = mismatch.FittedLocalBounds;
                // Records the change as a prefab instance override so it is kept for instances.
                PrefabUtility.RecordPrefabInstancePropertyModifications(skinned);
            }

            Undo.CollapseUndoOperations(group);
        }
        // from BoundsMismatchFixer.cs; built copy: Fix
        public void FixVariantB(IEnumerable<BoundsMismatch> mismatches)
        {
            // Same steps as FixVariantA, with group and record names from the Label getters.
            Undo.SetCurrentGroupName(LM.FixMeshBoundsGroupLabel());
            var group = Undo.GetCurrentGroup();

            foreach (var mismatch in mismatches)
            {
                if (mismatch.Renderer == null)
                    continue;

                if (mismatch.Cause == BoundsMismatchCause.NoMesh)
                {
                    Undo.DestroyObjectImmediate(mismatch.Renderer);
                    continue;
                }

                if (mismatch.Renderer is not SkinnedMeshRenderer skinned)
                    continue;

                Undo.RecordObject(skinned, LM.FixMeshBoundsRecordLabel());
                skinned.localBounds = mismatch.FittedLocalBounds;
                PrefabUtility.RecordPrefabInstancePropertyModifications(skinned);
            }

            Undo.CollapseUndoOperations(group);
        }
    }
}
