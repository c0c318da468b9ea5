// Stand-in for UnityEngine.TrailRenderer: the trail's width at its start, kept as set.
namespace UnityEngine
{
    public partial class TrailRenderer
    {
        public float startWidth { get; set; } = 1;
    }
}
