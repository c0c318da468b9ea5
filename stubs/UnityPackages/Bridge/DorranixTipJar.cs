// Stand-in for the tip jar of the platform's bridge package (served by the back end, not to be had here): a
// component of that type name and nothing more, which the world checks count by its type name.
namespace RaldaVio.Bridge.Components
{
    public class DorranixTipJar : UnityEngine.MonoBehaviour { }
}
