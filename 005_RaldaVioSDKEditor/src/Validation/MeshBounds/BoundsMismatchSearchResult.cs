/*
 * Read-only pair from the finder: mismatch candidates, and each non-null renderer except no-mesh
 * ones, paired with the world bounds to count for it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Validation.MeshBounds
{
    [System.Serializable]
    public class BoundsMismatchSearchResult
    {
        public BoundsMismatchSearchResult(IReadOnlyList<BoundsMismatch> candidates, IReadOnlyList<CountedRenderer> correctedRenderers)
        {
            Candidates = candidates;
            CorrectedRenderers = correctedRenderers;
        }

        public IReadOnlyList<BoundsMismatch> Candidates { get; }
        public IReadOnlyList<CountedRenderer> CorrectedRenderers { get; }
    }
}
