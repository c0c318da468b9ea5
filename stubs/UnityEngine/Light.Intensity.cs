// Stand-in for UnityEngine.Light.intensity: kept, never lit.
namespace UnityEngine
{
    public partial class Light
    {
        public float intensity { get; set; } = 1;
    }
}
