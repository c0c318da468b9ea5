// Stand-in for the XR Interaction Toolkit: a grabbable object marker component.
namespace UnityEngine.XR.Interaction.Toolkit.Interactables
{
    public class XRGrabInteractable : MonoBehaviour { }
}
