// Stand-in for UnityEngine.BoxCollider and CharacterController's capsule (center, height, radius): their local
// bounds, which the physics queries test.
namespace UnityEngine
{
    public partial class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Bounds LocalBounds() => new Bounds(center, size);
    }

    public partial class CharacterController
    {
        public Vector3 center;
        public float height = 2f, radius = 0.5f;
        internal override Bounds LocalBounds() => new Bounds(center, new Vector3(radius * 2, height, radius * 2));
    }
}
