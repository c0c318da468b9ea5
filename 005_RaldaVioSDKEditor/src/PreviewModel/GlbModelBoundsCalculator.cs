/*
 * Computes a world-space axis-aligned box around every vertex of the exported renderers in an
 * export copy. Skinned renderers contribute their currently posed vertices, taken from a temporary
 * baked mesh, while other renderers contribute the raw vertices of their source mesh. Each vertex
 * is moved into world space with its renderer's transform before the box grows to include it.
 */
using UnityEngine;
using RaldaVio.SDK.Editor.Helpers;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    internal class GlbModelBoundsCalculator
    {
        private readonly GlbRendererFilter _rendererFilter = new();
        
        private Vector3[] GetCurrentVertices(Renderer renderer)
        {
            AvatarFallbackRendererHelper.TryGetSourceMesh(renderer, out Mesh sourceMesh);

            // A skinned mesh's stored vertices ignore the current pose and blend shapes, so those
            // renderers are baked instead.
            return renderer is not SkinnedMeshRenderer skinnedMeshRenderer
                ? sourceMesh.vertices
                : CopySkinnedVertices(skinnedMeshRenderer);
        }
        
        private Vector3[] CopySkinnedVertices(SkinnedMeshRenderer renderer)
        {
            Mesh bakedMesh = new Mesh();

            try
            {
                // The true argument makes the baked vertices include the renderer's scale.
                renderer.BakeMesh(bakedMesh, true);
                return bakedMesh.vertices;
            }
            finally
            {
                // The temporary mesh is destroyed even if baking throws, so no mesh object is left
                // behind.
                Object.DestroyImmediate(bakedMesh);
            }
        }
        
        public bool TryCalculate(GameObject exportCopy, out Bounds bounds)
        {
            bounds = default;
            bool hasVertex = false;
            Transform root = exportCopy.transform;

            foreach (Renderer renderer in exportCopy.GetComponentsInChildren<Renderer>(false))
            {
                if (!_rendererFilter.IsExported(renderer, root)) continue;

                Matrix4x4 worldMatrix = renderer.transform.localToWorldMatrix;
                Vector3[] vertices = GetCurrentVertices(renderer);
                
                for (int i = 0; i < vertices.Length; i++)
                {
                    Vector3 worldVertex = worldMatrix.MultiplyPoint3x4(vertices[i]);
                    
                    // The first vertex seeds a zero-size box. Encapsulating into a default Bounds
                    // would pull the world origin into the result.
                    if (!hasVertex)
                    {
                        bounds = new Bounds(worldVertex, Vector3.zero);
                        hasVertex = true;
                        continue;
                    }

                    bounds.Encapsulate(worldVertex);
                }
            }

            // Returns false, with bounds left at default, when no exported renderer supplies a
            // single vertex.
            return hasVertex;
        }
    }
}
