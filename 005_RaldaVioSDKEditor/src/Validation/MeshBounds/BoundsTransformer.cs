/*
 * Maps an axis-aligned box through a matrix to the axis-aligned box enclosing it. The center moves
 * as a point, and the absolute per-axis parts of each transformed half-axis are summed.
 */
using UnityEngine;

namespace RaldaVio.SDK.Editor.Validation.MeshBounds
{
    internal class BoundsTransformer
    {
        public Bounds Transform(Bounds bounds, Matrix4x4 matrix)
        {
            var center = matrix.MultiplyPoint3x4(bounds.center);

            var extents = bounds.extents;
            var ex = matrix.MultiplyVector(new Vector3(extents.x, 0f, 0f));
            var ey = matrix.MultiplyVector(new Vector3(0f, extents.y, 0f));
            var ez = matrix.MultiplyVector(new Vector3(0f, 0f, extents.z));

            // For example, a 90° turn about Y with extents (1, 0, 2) gives ex of magnitude 1 along
            // z and ez of 2 along x, so the extents become (2, 0, 1).
            var extentsWS = new Vector3(
                Mathf.Abs(ex.x) + Mathf.Abs(ey.x) + Mathf.Abs(ez.x),
                Mathf.Abs(ex.y) + Mathf.Abs(ey.y) + Mathf.Abs(ez.y),
                Mathf.Abs(ex.z) + Mathf.Abs(ey.z) + Mathf.Abs(ez.z));

            // Bounds takes a full size, so the extents are doubled.
            return new Bounds(center, extentsWS * 2f);
        }
    }
}
