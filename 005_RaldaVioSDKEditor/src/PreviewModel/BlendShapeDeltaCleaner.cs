/*
 * Gives each skinned mesh renderer under a root a rebuilt copy of its blend-shape mesh, while
 * keeping the renderer's current blend-shape weights. Clean walks the renderers, builds one copy
 * per distinct source mesh through CreateCleanedMesh, swaps it in with
 * AssignMeshKeepingBlendShapeWeights, and returns every copy it made.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    internal class BlendShapeDeltaCleaner
    {
        private readonly GlbRendererFilter _rendererFilter = new GlbRendererFilter();

        public List<Mesh> Clean(GameObject root)
        {
            // Keyed by source mesh, so renderers sharing one mesh also share one copy, and the
            // returned list holds no duplicates.
            var cleanedMeshes = new Dictionary<Mesh, Mesh>();

            // Passing true includes inactive renderers.
            foreach (var skinnedMeshRenderer in root.GetComponentsInChildren<SkinnedMeshRenderer>(true))
            {
                var sourceMesh = skinnedMeshRenderer.sharedMesh;

                if (sourceMesh == null || sourceMesh.blendShapeCount == 0)
                    continue;

                // Renderers the filter rejects keep their original mesh.
                if (!_rendererFilter.IsExported(skinnedMeshRenderer, root.transform))
                    continue;

                if (!cleanedMeshes.TryGetValue(sourceMesh, out var cleanedMesh))
                {
                    cleanedMeshes.Add(sourceMesh, cleanedMesh = CreateCleanedMesh(sourceMesh));
                }

                AssignMeshKeepingBlendShapeWeights(skinnedMeshRenderer, cleanedMesh);
            }

            return new List<Mesh>(cleanedMeshes.Values);
        }

        /// <summary>
        /// Weights are read by index before the swap and written back after it. The copy has the
        /// same shapes in the same order, so index i means the same shape on both meshes.
        /// </summary>
        private void AssignMeshKeepingBlendShapeWeights(SkinnedMeshRenderer skinnedMeshRenderer, Mesh mesh)
        {
            var weights = new float[mesh.blendShapeCount];

            for (var index = 0; index < weights.Length; index++)
            {
                weights[index] = skinnedMeshRenderer.GetBlendShapeWeight(index);
            }

            skinnedMeshRenderer.sharedMesh = mesh;

            for (var index = 0; index < weights.Length; index++)
            {
                skinnedMeshRenderer.SetBlendShapeWeight(index, weights[index]);
            }
        }

        private Mesh CreateCleanedMesh(Mesh sourceMesh)
        {
            var cleanedMesh = Object.Instantiate(sourceMesh);
            // Instantiate adds a "(Clone)" suffix to the name, so the source name is restored.
            cleanedMesh.name = sourceMesh.name;
            // The copy keeps its geometry but loses its blend shapes, which are then re-added from
            // the source in their original order.
            cleanedMesh.ClearBlendShapes();

            var vertexCount = sourceMesh.vertexCount;
            // Each array is sized to the vertex count to fit the frame-vertex calls, and is
            // refilled for each frame.
            var deltaVertices = new Vector3[vertexCount];
            var deltaNormals = new Vector3[vertexCount];
            var deltaTangents = new Vector3[vertexCount];

            for (var blendShapeIndex = 0; blendShapeIndex < sourceMesh.blendShapeCount; blendShapeIndex++)
            {
                var blendShapeName = sourceMesh.GetBlendShapeName(blendShapeIndex);
                var frameCount = sourceMesh.GetBlendShapeFrameCount(blendShapeIndex);

                for (var frameIndex = 0; frameIndex < frameCount; frameIndex++)
                {
                    var frameWeight = sourceMesh.GetBlendShapeFrameWeight(blendShapeIndex, frameIndex);
                    sourceMesh.GetBlendShapeFrameVertices(
                        blendShapeIndex,
                        frameIndex,
                        deltaVertices,
                        deltaNormals,
                        deltaTangents);

                    ZeroNegligibleDeltas(deltaVertices);
                    ZeroNegligibleDeltas(deltaNormals);
                    ZeroNegligibleDeltas(deltaTangents);

                    // Frames are added in source order with their source weights, so each shape
                    // keeps its frame sequence.
                    cleanedMesh.AddBlendShapeFrame(
                        blendShapeName,
                        frameWeight,
                        deltaVertices,
                        deltaNormals,
                        deltaTangents);
                }
            }

            return cleanedMesh;
        }

        private void ZeroNegligibleDeltas(Vector3[] deltas)
        {
            for (var index = 0; index < deltas.Length; index++)
            {
                if (deltas[index] != Vector3.zero) continue;
                
                deltas[index] = Vector3.zero;
            }
        }
    }
}
