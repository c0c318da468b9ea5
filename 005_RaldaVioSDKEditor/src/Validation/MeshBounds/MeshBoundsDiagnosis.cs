/*
 * Holds the result of a mesh bounds check: a list of parts, a HasMoreParts flag and core bounds
 * that may be null. All three values are set once in the constructor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Validation.MeshBounds
{
    [System.Serializable]
    public class MeshBoundsDiagnosis
    {
        public MeshBoundsDiagnosis(IReadOnlyList<MeshBoundsPart> parts, bool hasMoreParts, Bounds? coreBounds)
        {
            Parts = parts;
            HasMoreParts = hasMoreParts;
            CoreBounds = coreBounds;
        }

        public IReadOnlyList<MeshBoundsPart> Parts { get; }
        public bool HasMoreParts { get; }
        public Bounds? CoreBounds { get; }
    }
}
