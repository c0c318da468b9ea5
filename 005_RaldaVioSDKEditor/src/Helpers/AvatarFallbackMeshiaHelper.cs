/*
 * Reduces a combined mesh to a fixed triangle budget using Meshia's MeshSimplifier and returns the
 * result. The simplifier options mix library defaults, captured once in static fields, with the
 * per-call settings. The input mesh is prepared in place first, then simplified into a fresh mesh
 * that receives the caller's bindposes.
 */
using Meshia.MeshSimplification;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Helpers
{
    public static class AvatarFallbackMeshiaHelper
    {
        /// <summary>
        /// Per-call knobs. A null argument is replaced by an instance whose target is
        /// FALLBACK_TRIANGLES and whose flags are false.
        /// </summary>
        public class MeshiaSettings
        {
            public int TargetTriangles = AvatarFallbackValidationHelper.FALLBACK_TRIANGLES;
            public bool PreserveSurfaceCurvature;
            public bool UseBarycentricCoordinateInterpolation;
        }

        /// <summary>
        /// Copied from MeshSimplifierOptions.Default when the class initializes, so callers cannot
        /// change these per call.
        /// </summary>
        private static readonly bool PreserveBorderEdges = MeshSimplifierOptions.Default.PreserveBorderEdges;
        private static readonly float MinNormalDot = MeshSimplifierOptions.Default.MinNormalDot;
        private static readonly float VertexLinkDistance = MeshSimplifierOptions.Default.VertexLinkDistance;
        private static readonly float VertexLinkMinNormalDot = MeshSimplifierOptions.Default.VertexLinkMinNormalDot;
        private static readonly float VertexLinkUvDistance = MeshSimplifierOptions.Default.VertexLinkUvDistance;
        private const bool ENABLE_SMART_LINK = false;

        public static Mesh SimplifyMesh(Mesh combined, string outputName, Matrix4x4[] bindposes, MeshiaSettings settings)
        {
            MeshSimplificationTarget meshSimplificationTarget = default;
            MeshSimplifierOptions simplificationOptions = default;

            settings = settings ?? new MeshiaSettings();

            meshSimplificationTarget = new MeshSimplificationTarget();
            // Absolute count: a TargetTriangles of 5000 asks for about 5000 triangles however
            // large the source mesh is.
            meshSimplificationTarget.Kind = MeshSimplificationTargetKind.AbsoluteTriangleCount;
            meshSimplificationTarget.Value = settings.TargetTriangles;

            simplificationOptions = new MeshSimplifierOptions();
            simplificationOptions.PreserveBorderEdges = PreserveBorderEdges;
            simplificationOptions.PreserveSurfaceCurvature = settings.PreserveSurfaceCurvature;
            simplificationOptions.UseBarycentricCoordinateInterpolation = settings.UseBarycentricCoordinateInterpolation;
            simplificationOptions.MinNormalDot = MinNormalDot;
            simplificationOptions.EnableSmartLink = ENABLE_SMART_LINK;
            simplificationOptions.VertexLinkDistance = VertexLinkDistance;
            simplificationOptions.VertexLinkMinNormalDot = VertexLinkMinNormalDot;
            simplificationOptions.VertexLinkUvDistance = VertexLinkUvDistance;


            Mesh transformedMesh = new Mesh();
            transformedMesh.name = outputName + "_T_0";

            // These recalculations overwrite the caller's mesh, not a copy.
            combined.RecalculateNormals();
            combined.RecalculateTangents();
            combined.RecalculateBounds();

            // Gives each vertex a UV entry. Missing or mismatched UVs become an all-zero array of
            // vertexCount entries.
            if (combined.uv == null || combined.uv.Length != combined.vertexCount)
                combined.uv = new Vector2[combined.vertexCount];

            // A mesh with zero submeshes skips simplification, and the prepared input itself is
            // returned.
            if (combined.subMeshCount > 0)
            {
                combined.UploadMeshData(false);
                MeshSimplifier.Simplify(combined, meshSimplificationTarget, simplificationOptions, transformedMesh);


                // Puts the caller's bindposes on the output mesh so it can still be skinned to the
                // same bones.
                transformedMesh.bindposes = bindposes;
                combined = transformedMesh;
            }
            return combined;
        }
    }
}
