// Stand-in for the Meshia mesh simplification package, plainly: Simplify copies the source mesh into the
// destination unchanged (no triangles are removed); the target and options are accepted and not used.
using UnityEngine;

namespace Meshia.MeshSimplification
{
    public enum MeshSimplificationTargetKind { RelativeVertexCount, AbsoluteVertexCount, ScaledTotalError, AbsoluteTotalError, RelativeTriangleCount, AbsoluteTriangleCount }

    public struct MeshSimplificationTarget
    {
        public MeshSimplificationTargetKind Kind;
        public float Value;
    }

    public struct MeshSimplifierOptions
    {
        public bool PreserveBorderEdges, PreserveSurfaceCurvature, UseBarycentricCoordinateInterpolation, EnableSmartLink;
        public float MinNormalDot, VertexLinkDistance, VertexLinkMinNormalDot, VertexLinkColorDistance, VertexLinkUvDistance;

        public static MeshSimplifierOptions Default => new MeshSimplifierOptions
        {
            EnableSmartLink = true, MinNormalDot = 0.2f, VertexLinkDistance = 0.0001f, VertexLinkMinNormalDot = 0.95f,
            VertexLinkColorDistance = 0.01f, VertexLinkUvDistance = 0.001f
        };
    }

    public static class MeshSimplifier
    {
        /// <summary>Copies the mesh unchanged into the destination.</summary>
        public static void Simplify(Mesh mesh, MeshSimplificationTarget target, MeshSimplifierOptions options, Mesh destination)
        {
            destination.Clear();
            destination.indexFormat = mesh.indexFormat;
            destination.vertices = mesh.vertices;
            destination.normals = mesh.normals;
            destination.tangents = mesh.tangents;
            // Only the first UV channel is copied here, so uv2 and later channels of the source
            // are missing from the destination, whereas Meshia carries a mesh's UV channels
            // through simplification.
            destination.uv = mesh.uv;
            destination.colors = mesh.colors;
            destination.boneWeights = mesh.boneWeights;
            destination.bindposes = mesh.bindposes;
            destination.subMeshCount = mesh.subMeshCount;
            for (var i = 0; i < mesh.subMeshCount; i++) destination.SetIndices(mesh.GetIndices(i), mesh.GetTopology(i), i, false);
            for (var s = 0; s < mesh.blendShapeCount; s++)
                for (var f = 0; f < mesh.GetBlendShapeFrameCount(s); f++)
                {
                    var dv = new Vector3[mesh.vertexCount]; var dn = new Vector3[mesh.vertexCount]; var dt = new Vector3[mesh.vertexCount];
                    mesh.GetBlendShapeFrameVertices(s, f, dv, dn, dt);
                    destination.AddBlendShapeFrame(mesh.GetBlendShapeName(s), mesh.GetBlendShapeFrameWeight(s, f), dv, dn, dt);
                }
            destination.RecalculateBounds();
        }
    }
}
