// Stand-in for UnityEngine.BoxCollider (its center and size: Physics.Shapes.cs).
namespace UnityEngine
{
    public partial class BoxCollider : Collider { }
}
