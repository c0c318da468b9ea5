// Stand-in for URP's UniversalAdditionalLightData: the component URP adds beside a light (only its type is named).
namespace UnityEngine.Rendering.Universal
{
    public class UniversalAdditionalLightData : MonoBehaviour { }
}
