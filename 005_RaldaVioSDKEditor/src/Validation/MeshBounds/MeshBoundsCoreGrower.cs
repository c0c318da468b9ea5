/*
 * Picks, from a list of renderers, a group near an anchor point whose combined bounds still fit
 * within a maximum size. Grow first drops every renderer whose own bounds fail the size check. It
 * then repeatedly asks FindNearest for the closest pending renderer. Before anything is accepted,
 * distance is measured to the anchor; after that, it is measured to the growing core bounds. Each
 * picked renderer is removed from pending whether it joins or not, so every candidate is tried
 * once. Ties are broken toward the mesh with more vertices.
 */
using System.Collections.Generic;
using System.Linq;
using RaldaVio.SDK.Editor.Helpers;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Validation.MeshBounds
{
    #pragma warning disable
    internal class MeshBoundsCoreGrower
    {
        const float DISTANCE_EPSILON = 0.0001f;

        readonly BoundsCalculator _calculator = new BoundsCalculator();

        public HashSet<Renderer> Grow(Vector3 anchor, IReadOnlyList<CountedRenderer> renderers, Vector3 maxSize)
        {
            var sharedBounds = new HashSet<Renderer>();
            var pending = renderers.Where(counted => MeshBoundsHelper.IsBoundsFit(counted.Bounds.size, maxSize)).ToList();

            // Vertex counts are read once here, so the tie-break inside the loop never queries
            // meshes again.
            var vertexCounts = pending.ToDictionary(counted => counted.Renderer, counted => GetVertexCount(counted.Renderer));

            Bounds? coreBounds = null;
            while (pending.Count > 0)
            {
                var nearestIndex = FindNearest(pending, coreBounds, anchor, vertexCounts);
                var nearest = pending[nearestIndex];
                // For the first accepted renderer coreBounds is still null, so that renderer's
                // bounds are combined with no core.
                var combinedBounds = _calculator.Combine(coreBounds, nearest.Bounds).Value;

                if (MeshBoundsHelper.IsBoundsFit(combinedBounds.size, maxSize))
                {
                    coreBounds = combinedBounds;
                    sharedBounds.Add(nearest.Renderer);
                }
                // Rejected candidates are removed too, which guarantees the loop ends after
                // pending.Count passes.
                pending.RemoveAt(nearestIndex);
            }
            return sharedBounds;
        }

        int FindNearest(List<CountedRenderer> pending, Bounds? coreBounds, Vector3 anchor, Dictionary<Renderer, int> vertexCounts)
        {
            int nearestIndex = 0;
            float nearestDistance = float.MaxValue;
            for (var candidateIndex = 0; candidateIndex < pending.Count; candidateIndex++)
            {
                var candidateBounds = pending[candidateIndex].Bounds;
                // Bounds.SqrDistance is zero when the anchor lies inside the bounds, so any
                // renderer containing the anchor counts as nearest.
                float candidateDistance = coreBounds.HasValue ? _calculator.GetGap(candidateBounds, coreBounds.Value) : Mathf.Sqrt(candidateBounds.SqrDistance(anchor));
                // Starting from float.MaxValue, the first finite distance always counts as closer.
                var isCloser = candidateDistance < nearestDistance - DISTANCE_EPSILON;
                // Distances within the epsilon count as equal: 1.00000 and 1.00005 tie, and the
                // renderer with more vertices wins.
                var isTieWithMoreVertices = Mathf.Abs(candidateDistance - nearestDistance) <= DISTANCE_EPSILON && vertexCounts[pending[candidateIndex].Renderer] > vertexCounts[pending[nearestIndex].Renderer];

                if (isCloser || isTieWithMoreVertices)
                {
                    nearestIndex = candidateIndex;
                    nearestDistance = candidateDistance;
                }
            }
            return nearestIndex;
        }

        int GetVertexCount(Renderer renderer)
        {
            // A skinned renderer holds its mesh directly rather than through a MeshFilter; a
            // missing mesh counts as zero vertices.
            if (renderer is SkinnedMeshRenderer skinnedMeshRenderer)
            {
                return skinnedMeshRenderer.sharedMesh != null ? skinnedMeshRenderer.sharedMesh.vertexCount : 0;
            }

            var meshFilter = renderer.GetComponent<MeshFilter>();
            return meshFilter != null && meshFilter.sharedMesh != null ? meshFilter.sharedMesh.vertexCount : 0;
        }
    }
    #pragma warning restore
}
