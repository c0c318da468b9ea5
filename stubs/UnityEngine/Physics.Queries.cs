// Stand-in for UnityEngine.Ray, RaycastHit, Physics.Raycast(Ray, out RaycastHit, float), Physics.CheckSphere,
// Rigidbody.isKinematic and CharacterController: queries test the world bounds of the scene's enabled, non-trigger
// colliders; a character controller moves its transform by the given motion and stops at other colliders' bounds.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public partial class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
    }

    public partial class CharacterController : Collider
    {
        /// <summary>Moves one axis at a time; a step that would go into or through another solid collider's bounds stops at its face.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            var flags = CollisionFlags.None;
            for (var i = 0; i < 3; i++)
            {
                if (motion[i] == 0) continue;
                var p = transform.position;
                var swept = bounds;
                p[i] += motion[i];
                transform.position = p;
                swept.Encapsulate(bounds);
                foreach (var c in Physics.Solid(~0))
                {
                    var b = bounds;
                    var o = c.bounds;
                    if (c.transform.IsChildOf(transform) || !swept.Intersects(o)) continue;
                    var back = motion[i] > 0 ? o.min[i] - b.max[i] : o.max[i] - b.min[i];
                    // A collider already overlapped before this step does not block it.
                    if (Math.Abs(back) > Math.Abs(motion[i]) + 1e-4f) continue;
                    p[i] += back;
                    transform.position = p;
                    flags |= i != 1 ? CollisionFlags.Sides : motion[i] < 0 ? CollisionFlags.Below : CollisionFlags.Above;
                }
            }
            return flags;
        }
    }

    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public static partial class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        internal static Collider[] Solid(int layerMask) => Object.FindObjectsOfType<Collider>()
            .Where(c => c.enabled && !c.isTrigger && (layerMask & (1 << c.gameObject.layer)) != 0).ToArray();

        /// <summary>The nearest collider whose world bounds the ray enters within maxDistance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            var best = float.MaxValue;
            foreach (var c in Solid(DefaultRaycastLayers))
            {
                var t = Enter(c.bounds, ray.origin, ray.direction, maxDistance);
                if (t >= 0 && t < best)
                {
                    best = t;
                    hitInfo = new RaycastHit { collider = c, point = ray.origin + ray.direction * t, distance = t };
                }
            }
            return hitInfo.collider != null;
        }

        /// <summary>True when a collider's world bounds come within radius of the position.</summary>
        public static bool CheckSphere(Vector3 position, float radius, int layerMask) =>
            Solid(layerMask).Any(c => (c.bounds.ClosestPoint(position) - position).magnitude <= radius);

        static float Enter(Bounds b, Vector3 o, Vector3 d, float max)
        {
            float near = 0f, far = max;
            for (var i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < b.min[i] || o[i] > b.max[i]) return -1;
                    continue;
                }
                float t1 = (b.min[i] - o[i]) / d[i], t2 = (b.max[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : -1;
        }
    }
}
