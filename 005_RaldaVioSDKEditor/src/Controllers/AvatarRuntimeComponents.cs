using UnityEngine;

namespace RaldaVio.SDK.Editor.Controllers
{
    // Components the platform's avatars carry at run time. The validation names them on its allow-lists, so an
    // avatar holding them keeps them in its bundle; they have no editor behaviour.
    public class CloseUpSoundSource : MonoBehaviour { }
    public class VoiceAmplitudeDetector : MonoBehaviour { }
    public class HandsPositioner : MonoBehaviour { }
    public class BlendShapesHelper : MonoBehaviour { }
    public class IKHelper : MonoBehaviour { }
    public class InitialOrientation : MonoBehaviour { }
    public class GlobalAvatarTransform : MonoBehaviour { }
}
