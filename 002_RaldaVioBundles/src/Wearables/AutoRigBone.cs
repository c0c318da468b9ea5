/*
 * Links a humanoid bone id to a scene transform; WearableConfig keeps a list of these as its
 * auto-rig setup.
 */
using System;
using UnityEngine;

namespace RaldaVio.Bundles.Wearables
{
    [Serializable]
    public struct AutoRigBone
    {
        public HumanBodyBones Bone;
        public Transform BoneTransform;

        public AutoRigBone(HumanBodyBones bone, Transform boneTransform)
        {
            Bone = bone;
            BoneTransform = boneTransform;
        }
    }
}
