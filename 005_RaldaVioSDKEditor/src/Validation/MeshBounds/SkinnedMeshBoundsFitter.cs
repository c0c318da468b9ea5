/*
 * Measures a skinned mesh in its root bone's space, using the renderer's own transform when no
 * root bone is set. It then pads the box by a fixed 0.1 m movement margin on every side and maps
 * it back to world space.
 */
using UnityEngine;

namespace RaldaVio.SDK.Editor.Validation.MeshBounds
{
    internal class SkinnedMeshBoundsFitter
    {
        private readonly SkinnedMeshGeometryMeasurer _geometryMeasurer = new SkinnedMeshGeometryMeasurer();
        private readonly BoundsTransformer _boundsTransformer = new BoundsTransformer();
        private const float MOVEMENT_MARGIN_METERS = 0.1f;

        public bool TryFit(SkinnedMeshRenderer renderer, out Bounds localBounds, out Bounds worldBounds)
        {
            var rootBone = renderer.rootBone != null ? renderer.rootBone : renderer.transform;
            if (!_geometryMeasurer.TryMeasure(renderer, rootBone.worldToLocalMatrix, out localBounds))
            {
                worldBounds = default;
                return false;
            }

            // Expand grows the total size, so twice the margin pads each face by one margin.
            localBounds.Expand(GetLocalMargin(rootBone) * 2f);
            worldBounds = _boundsTransformer.Transform(localBounds, rootBone.localToWorldMatrix);
            return true;
        }

        private Vector3 GetLocalMargin(Transform space)
        {
            var lossyScale = space.lossyScale;
            return new Vector3(
                GetLocalLength(lossyScale.x),
                GetLocalLength(lossyScale.y),
                GetLocalLength(lossyScale.z));
        }

        private float GetLocalLength(float scale)
        {
            var absScale = Mathf.Abs(scale);
            // Dividing by the absolute lossy scale converts 0.1 world metres to local units, e.g.
            // scale 0.01 gives 10; a near-zero scale keeps 0.1 instead of dividing by it.
            return absScale <= Mathf.Epsilon ? MOVEMENT_MARGIN_METERS : MOVEMENT_MARGIN_METERS / absScale;
        }
    }
}
