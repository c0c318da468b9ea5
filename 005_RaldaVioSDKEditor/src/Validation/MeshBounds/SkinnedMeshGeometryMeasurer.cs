/*
 * Computes an axis-aligned box for a skinned mesh in a caller-chosen space. It prefers the
 * vertices of the mesh as currently posed, baked on every call. It falls back to the shared mesh's
 * stored bounds transformed from renderer local space, and fails only when there is no shared
 * mesh.
 */
using UnityEngine;

namespace RaldaVio.SDK.Editor.Validation.MeshBounds
{
    internal class SkinnedMeshGeometryMeasurer
    {
        private readonly BoundsTransformer _boundsTransformer = new BoundsTransformer();

        public bool TryMeasure(SkinnedMeshRenderer renderer, Matrix4x4 worldToSpace, out Bounds bounds)
        {
            var mesh = renderer.sharedMesh;
            if (mesh == null)
            {
                bounds = default;
                return false;
            }

            if (TryMeasureBakedMesh(renderer, worldToSpace, out bounds))
                return true;

            var localToSpace = worldToSpace * renderer.transform.localToWorldMatrix;
            bounds = _boundsTransformer.Transform(mesh.bounds, localToSpace);
            return true;
        }

        private bool TryMeasureBakedMesh(SkinnedMeshRenderer renderer, Matrix4x4 worldToSpace, out Bounds bounds)
        {
            bounds = default;
            // A temporary mesh is created per call and destroyed in finally, including on the
            // empty-vertex return.
            var bakedMesh = new Mesh();
            try
            {
                // With useScale false, baked vertices are relative to the renderer's position and
                // rotation but not its scale, hence the unit-scale TRS below.
                renderer.BakeMesh(bakedMesh, false);
                var vertices = bakedMesh.vertices;
                // An empty bake returns false so the caller uses the shared mesh bounds instead.
                if (vertices.Length == 0)
                {
                    return false;
                }

                var transform = renderer.transform;
                var bakedSharedMeshToSpace = worldToSpace * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
                bounds = new Bounds(bakedSharedMeshToSpace.MultiplyPoint3x4(vertices[0]), Vector3.zero);
                for (var i = 1; i < vertices.Length; i++)
                {
                    bounds.Encapsulate(bakedSharedMeshToSpace.MultiplyPoint3x4(vertices[i]));
                }

                return true;
            }
            finally
            {
                Object.DestroyImmediate(bakedMesh);
            }
        }
    }
}
