// Stand-in for UnityEngine.Component.name: a component's name is its GameObject's name.
namespace UnityEngine
{
    public partial class Component
    {
        public override string name
        {
            get => gameObjectRef != null ? gameObjectRef.name : base.name;
            set { if (gameObjectRef != null) gameObjectRef.name = value; else base.name = value; }
        }
    }
}
