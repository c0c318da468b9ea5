// Stand-in for UnityEngine's physics joints: the joint component types (counted by the avatar checks); no simulation.
namespace UnityEngine
{
    public partial class Joint : Component { }
    public partial class SpringJoint : Joint { }
    public partial class CharacterJoint : Joint { }
    public partial class ConfigurableJoint : Joint { }
    public partial class FixedJoint : Joint { }
    public partial class HingeJoint : Joint { }
}
