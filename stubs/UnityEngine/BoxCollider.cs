// Stand-in for UnityEngine.BoxCollider (only its type is named).
namespace UnityEngine
{
    public class BoxCollider : Collider { }
}
