using System;
using UnityEngine;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    /// <summary>
    /// Stores one humanoid bone.
    /// </summary>
    [Serializable]
    internal class GlbHumanoidBone
    {
        public GlbHumanoidBone(
            HumanBodyBones bone,
            Transform transform,
            bool isRequired)
        {
            Bone = bone;
            Transform = transform;
            IsRequired = isRequired;
        }
        /// <summary>
        /// Identifies the exported GLB metadata entry, for example <c>Head</c>.
        /// </summary>
        public HumanBodyBones Bone;
        public Transform Transform;
        public bool IsRequired;
    }
}
