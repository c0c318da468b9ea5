// Stand-in for UnityEngine.Component.GetComponent(string): the GameObject's component of that type name.
namespace UnityEngine
{
    public partial class Component
    {
        public Component GetComponent(string type) => gameObject.GetComponent(type);
    }
}
