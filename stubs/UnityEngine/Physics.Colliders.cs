// Stand-in for UnityEngine.Collider (MeshCollider, TerrainCollider, SphereCollider, CapsuleCollider), Rigidbody and Cloth, and Physics.Raycast:
// a ray hits an enabled, non-trigger collider of the open scenes whose layer is in the mask when it crosses the
// collider's world bounds (a box test: mesh colliders use their mesh's bounds, terrain colliders the terrain's size).
using System;
using System.Linq;

namespace UnityEngine
{
    public partial class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Bounds bounds => Renderer.TransformBounds(transform.localToWorldMatrix, LocalBounds());
        internal virtual Bounds LocalBounds() => new Bounds();
    }

    public partial class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        internal override Bounds LocalBounds() => sharedMesh != null ? sharedMesh.bounds : new Bounds();
    }

    public partial class TerrainCollider : Collider
    {
        internal override Bounds LocalBounds()
        {
            var size = GetComponent<Terrain>()?.terrainData?.size ?? Vector3.zero;
            return new Bounds(size / 2f, size);
        }
    }

    public partial class SphereCollider : Collider { }

    public partial class CapsuleCollider : Collider { }

    public partial class Rigidbody : Component { }

    public partial class Cloth : Component
    {
        /// <summary>The cloth's particles: the vertices of its skinned mesh (no simulation runs).</summary>
        public Vector3[] vertices => GetComponent<SkinnedMeshRenderer>()?.sharedMesh?.vertices ?? new Vector3[0];
    }

    public static partial class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var dir = direction.normalized;
            return Object.FindObjectsOfType<Collider>().Any(c => c.enabled && !c.isTrigger && c.gameObject.activeInHierarchy
                && (layerMask & (1 << c.gameObject.layer)) != 0 && Hits(c.bounds, origin, dir, maxDistance));
        }

        static bool Hits(Bounds b, Vector3 o, Vector3 d, float max)
        {
            float near = 0f, far = max;
            for (var i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < b.min[i] || o[i] > b.max[i]) return false;
                    continue;
                }
                float t1 = (b.min[i] - o[i]) / d[i], t2 = (b.max[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far;
        }
    }
}
