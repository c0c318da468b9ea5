/*
 * Serializable summary of one simplification pass: the limits in force, whether they were applied
 * or clamped, and vertex and triangle totals before and after.
 */
using System;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    [Serializable]
    internal class GlbMeshSimplifyResult
    {
        public bool IsApplied;
        public int MaxTriangleCount;
        public float MaxReduction;
        public bool IsReductionLimited;
        public int SourceTriangleCount;
        public int ResultTriangleCount;
        public int SourceVertexCount;
        public int ResultVertexCount;
    }
}
