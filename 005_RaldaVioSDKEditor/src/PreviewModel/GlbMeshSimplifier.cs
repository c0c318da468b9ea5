/*
 * Caps the total triangle count of an export copy by replacing each exported renderer's mesh with
 * a simplified one. Process first sums triangles and vertices over the renderers that
 * GlbRendererFilter accepts, and stops there when the total is within the cap. Otherwise it picks
 * one shared keep ratio, simplifies every mesh towards it, and records the before and after
 * figures in Result. The new meshes go into createdObjects so that the caller can destroy them.
 */
using System.Collections.Generic;
using System.Linq;
using Meshia.MeshSimplification;
using UnityEditor;
using UnityEngine;
using RaldaVio.SDK.Editor.Helpers;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    internal class GlbMeshSimplifier : IExportCopyProcessor
    {
        /// <summary>
        /// Triangle budget for the whole model, summed over all exported renderers.
        /// </summary>
        private const int MAX_TRIANGLE_COUNT = 100000;
        
        /// <summary>
        /// Largest fraction of triangles that may be removed, so each mesh keeps at least 1 - 0.6 =
        /// 40% of its triangles.
        /// </summary>
        private const float MAX_REDUCTION = 0.6f;
        
        private readonly GlbRendererFilter _rendererFilter = new();
        
        public GlbMeshSimplifyResult Result { get; private set; } = new();
        
        /// <summary>
        /// Counts only submeshes with Triangles topology; line, point and other submeshes add
        /// nothing.
        /// </summary>
        private int GetTriangleCount(Mesh mesh)
        {
            int triangleCount = 0;

            for (int submeshIndex = 0; submeshIndex < mesh.subMeshCount; submeshIndex++)
            {
                if (mesh.GetTopology(submeshIndex) != MeshTopology.Triangles) continue;

                // GetIndexCount returns a uint, so the division by 3U is unsigned and truncates
                // before the cast to int.
                triangleCount += (int)(mesh.GetIndexCount(submeshIndex) / 3U);
            }

            return triangleCount;
        }

        public void Process(GameObject exportCopy, ICollection<UnityEngine.Object> createdObjects)
        {
            // A fresh result on every call keeps figures from an earlier export out of this one.
            Result = new GlbMeshSimplifyResult
            {
                MaxTriangleCount = MAX_TRIANGLE_COUNT,
                MaxReduction = MAX_REDUCTION
            };

            // Disabled objects are excluded, and the filter's IsExported check is applied relative
            // to the copy's root.
            List<Renderer> renderers = exportCopy
                .GetComponentsInChildren<Renderer>(false)
                .Where(renderer => _rendererFilter.IsExported(renderer, exportCopy.transform))
                .ToList();

            Result.SourceTriangleCount = renderers.Sum(renderer => GetTriangleCount(GetMesh(renderer)));
            Result.SourceVertexCount = renderers.Sum(renderer => GetMesh(renderer).vertexCount);
            // The result counts start equal to the source counts, so an early return reports an
            // unchanged model.
            Result.ResultTriangleCount = Result.SourceTriangleCount;
            Result.ResultVertexCount = Result.SourceVertexCount;

            if (Result.SourceTriangleCount <= MAX_TRIANGLE_COUNT)
                return;

            // The keep ratio that would reach the budget exactly. For 250,000 source triangles it
            // is 100,000 / 250,000 = 0.4.
            float targetReduction = (float)MAX_TRIANGLE_COUNT / Result.SourceTriangleCount;
            // The ratio is clamped to at least 0.4. For 400,000 triangles the target of 0.25
            // becomes 0.4, so about 160,000 triangles remain and IsReductionLimited is true.
            float appliedReduction = Mathf.Max(targetReduction, 1f - MAX_REDUCTION);
            Result.IsReductionLimited = appliedReduction > targetReduction;

            foreach (Renderer renderer in renderers)
            {
                Mesh sourceMesh = GetMesh(renderer);
                // Every mesh is scaled by the same ratio and asks for at least one triangle. A
                // 1,001-triangle mesh at 0.4 targets RoundToInt(400.4) = 400.
                int targetTriangleCount = Mathf.Max(1, Mathf.RoundToInt(GetTriangleCount(sourceMesh) * appliedReduction));
                Mesh simplifiedMesh = Simplify(sourceMesh, targetTriangleCount);
                // These meshes are registered so that GlbPreviewModelExporter destroys them in its
                // finally block after saving.
                createdObjects.Add(simplifiedMesh);
                SetMesh(renderer, simplifiedMesh);
            }

            Result.IsApplied = true;
            // Recounting after replacement gives the triangle count the simplifier actually
            // produced, which may differ from the requested targets.
            Result.ResultTriangleCount = renderers.Sum(renderer => GetTriangleCount(GetMesh(renderer)));
            Result.ResultVertexCount = renderers.Sum(renderer => GetMesh(renderer).vertexCount);
        }
        
        /// <summary>
        /// Counting, simplifying and recounting all read the mesh through
        /// AvatarFallbackRendererHelper, so they see the same mesh.
        /// </summary>
        private Mesh GetMesh(Renderer renderer)
        {
            AvatarFallbackRendererHelper.TryGetSourceMesh(renderer, out Mesh mesh);
            return mesh;
        }
        
        /// <summary>
        /// A skinned renderer holds its mesh itself. Any other renderer needs a MeshFilter on the
        /// same GameObject, and without one the renderer is left unchanged.
        /// </summary>
        private void SetMesh(Renderer renderer, Mesh mesh)
        {
            if (renderer is SkinnedMeshRenderer skinnedMeshRenderer)
            {
                skinnedMeshRenderer.sharedMesh = mesh;
                return;
            }

            if (renderer.TryGetComponent(out MeshFilter meshFilter))
            {
                meshFilter.sharedMesh = mesh;
            }
        }
        
        /// <summary>
        /// Asks Meshia for an absolute triangle count rather than a ratio, using the default
        /// options except for smart linking.
        /// </summary>
        private Mesh Simplify(Mesh sourceMesh, int targetTriangleCount)
        {
            MeshSimplificationTarget target = new()
            {
                Kind = MeshSimplificationTargetKind.AbsoluteTriangleCount,
                Value = targetTriangleCount
            };
            MeshSimplifierOptions options = MeshSimplifierOptions.Default;
            
            options.EnableSmartLink = false;

            Mesh simplifiedMesh = new()
            {
                name = sourceMesh.name + aa.ý.ÛÒ()
            };

            // Uploads the mesh while keeping its CPU-side data readable, because the false
            // argument does not mark it no longer readable.
            sourceMesh.UploadMeshData(false);
            MeshSimplifier.Simplify(sourceMesh, target, options, simplifiedMesh);

            // Bind poses are copied from the source so that the skinned renderer keeps the same
            // binding. Bounds are then rebuilt from the simplified vertices.
            simplifiedMesh.bindposes = sourceMesh.bindposes;
            simplifiedMesh.RecalculateBounds();
            
            return simplifiedMesh;
        }
    }
}
