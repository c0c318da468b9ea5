// Stand-in for UnityEngine.Animator, Avatar, AvatarBuilder, HumanTrait, HumanBodyBones and the animator
// controller parameters: a human avatar maps each human bone to a transform name under the animator's object.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    /// <summary>
    /// Building a human avatar maps each bone whose name parses to a HumanBodyBones value and names
    /// some transform under the object, and it marks the avatar valid when every required bone is
    /// mapped; GetBoneTransform then finds the bone again by name.
    /// </summary>
    public enum HumanBodyBones
    {
        Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
        LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand,
        LeftToes, RightToes, LeftEye, RightEye, Jaw,
        LeftThumbProximal, LeftThumbIntermediate, LeftThumbDistal, LeftIndexProximal, LeftIndexIntermediate, LeftIndexDistal,
        LeftMiddleProximal, LeftMiddleIntermediate, LeftMiddleDistal, LeftRingProximal, LeftRingIntermediate, LeftRingDistal,
        LeftLittleProximal, LeftLittleIntermediate, LeftLittleDistal,
        RightThumbProximal, RightThumbIntermediate, RightThumbDistal, RightIndexProximal, RightIndexIntermediate, RightIndexDistal,
        RightMiddleProximal, RightMiddleIntermediate, RightMiddleDistal, RightRingProximal, RightRingIntermediate, RightRingDistal,
        RightLittleProximal, RightLittleIntermediate, RightLittleDistal,
        UpperChest, LastBone
    }

    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    public class AnimatorControllerParameter
    {
        public string name = "";
        public AnimatorControllerParameterType type;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;
        /// <summary>
        /// This hash comes from string.GetHashCode, so it can differ from Unity's, which is
        /// Animator.StringToHash of the name.
        /// </summary>
        public int nameHash => name.GetHashCode();
    }

    public partial class RuntimeAnimatorController : Object
    {
        /// <summary>The parameters an Animator running this controller shows.</summary>
        internal virtual AnimatorControllerParameter[] Parameters => new AnimatorControllerParameter[0];
    }

    public static class HumanTrait
    {
        /// <summary>Human bone names, in HumanBodyBones order, words split by spaces.</summary>
        public static readonly string[] BoneName = Enum.GetNames(typeof(HumanBodyBones)).Where(n => n != "LastBone")
            .Select(n => Regex.Replace(n, "(?<=[a-z])(?=[A-Z])", " ")).ToArray();
        public static int BoneCount => BoneName.Length;
        /// <summary>Hips, spine, head, legs, feet, arms and hands must be mapped; the rest may be.</summary>
        public static bool RequiredBone(int i) => i <= (int)HumanBodyBones.Spine || i == (int)HumanBodyBones.Head || (i >= (int)HumanBodyBones.LeftUpperArm && i <= (int)HumanBodyBones.RightHand);
    }

    public partial class Avatar : Object
    {
        internal readonly Dictionary<HumanBodyBones, string> humanBones = new Dictionary<HumanBodyBones, string>();
        public bool isHuman { get; internal set; }
        public bool isValid { get; internal set; } = true;
        public HumanDescription humanDescription { get; internal set; }
    }

    [Serializable]
    public struct HumanLimit { public bool useDefaultValues; public Vector3 min, max, center; public float axisLength; }

    [Serializable]
    public struct HumanBone { public string boneName, humanName; public HumanLimit limit; }

    [Serializable]
    public struct SkeletonBone { public string name; public Vector3 position; public Quaternion rotation; public Vector3 scale; }

    [Serializable]
    public struct HumanDescription
    {
        public HumanBone[] human;
        public SkeletonBone[] skeleton;
        public float upperArmTwist, lowerArmTwist, upperLegTwist, lowerLegTwist, armStretch, legStretch, feetSpacing;
        public bool hasTranslationDoF;
    }

    public static class AvatarBuilder
    {
        /// <summary>A human avatar; valid when every required bone names a transform under the root.</summary>
        public static Avatar BuildHumanAvatar(GameObject go, HumanDescription description)
        {
            var avatar = new Avatar { isHuman = true, humanDescription = description, name = go.name + "Avatar" };
            var all = go.GetComponentsInChildren<Transform>(true);
            foreach (var bone in description.human ?? new HumanBone[0])
                if (Enum.TryParse((bone.humanName ?? "").Replace(" ", ""), out HumanBodyBones hb) && all.Any(t => t.name == bone.boneName))
                    avatar.humanBones[hb] = bone.boneName;
            avatar.isValid = Enumerable.Range(0, HumanTrait.BoneCount).Where(HumanTrait.RequiredBone).All(i => avatar.humanBones.ContainsKey((HumanBodyBones)i));
            return avatar;
        }
        /// <summary>
        /// The root motion transform name is ignored, and the avatar gets no bone map, isHuman
        /// stays false and isValid stays true.
        /// </summary>
        public static Avatar BuildGenericAvatar(GameObject go, string rootMotionTransformName) => new Avatar { name = go.name + "Avatar" };
    }

    public partial class Animator : Behaviour
    {
        public Avatar avatar { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public bool isHuman => avatar != null && avatar.isHuman;
        public AnimatorControllerParameter[] parameters => runtimeAnimatorController?.Parameters ?? new AnimatorControllerParameter[0];
        public int parameterCount => parameters.Length;

        /// <summary>The transform the avatar maps the bone to, searched by name under this object.</summary>
        public Transform GetBoneTransform(HumanBodyBones bone)
        {
            if (avatar == null || !avatar.isHuman || !avatar.Restored().humanBones.TryGetValue(bone, out var boneName)) return null;
            // If two transforms share the mapped name, the first found in the child search is
            // returned.
            return GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == boneName);
        }
    }
}
