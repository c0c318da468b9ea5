/*
 * Serializable record of counts from a mesh-combine pass: combined renderers, submeshes, bones,
 * vertices and triangles, baked blend shapes, disabled LOD renderers, renderers stripped of vertex
 * colors, and whether tangents were dropped.
 */
using System;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    [Serializable]
    internal class GlbMeshCombineResult
    {
        public int CombinedRendererCount;
        public int SubMeshCount;
        public int BoneCount;
        public int VertexCount;
        public int TriangleCount;
        public int BakedBlendShapeCount;
        public int DisabledLodRendererCount;
        public int RemovedVertexColorRendererCount;
        public bool AreTangentsRemoved;
    }
}
