/*
 * Holds the result of a humanoid rig check, pairing bones with transforms and listing issues. The
 * rig counts as humanoid only when no issue was recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    [Serializable]
    internal class GlbRigCheckResult
    {
        public bool IsHumanoid => Issues.Count == 0;
        public List<GlbHumanoidBone> Bones = new List<GlbHumanoidBone>();
        public List<string> Issues = new List<string>();

        public Transform GetBoneTransform(HumanBodyBones bone)
        {
            // Returns the transform of the first matching entry, or null when the bone is not
            // listed.
            var humanoidBone = Bones.FirstOrDefault(humanoidBone => humanoidBone.Bone == bone);
            return humanoidBone?.Transform;
        }
    }
}
