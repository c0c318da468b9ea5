// Stand-in for UnityEngine.Avatar (continued): an avatar read back from a saved scene or prefab keeps its human
// description only, so the bone map is made again from it on first use.
using System;

namespace UnityEngine
{
    public partial class Avatar
    {
        internal Avatar Restored()
        {
            if (humanBones.Count == 0)
                foreach (var bone in humanDescription.human ?? new HumanBone[0])
                    if (Enum.TryParse((bone.humanName ?? "").Replace(" ", ""), out HumanBodyBones hb)) humanBones[hb] = bone.boneName;
            return this;
        }
    }
}
