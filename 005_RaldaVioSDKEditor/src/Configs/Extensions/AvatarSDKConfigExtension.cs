/*
 * Editor-side checks and helpers for an avatar bundle config. They read the avatar's animators,
 * skinned meshes, face-tracking parameters and tag bits, and they report through IssuesCollector
 * or return (isValid, message) tuples. Lip sync is previewed by writing either a blendshape weight
 * or a jaw bone rotation through the shared _lipSync state. Blendshapes are matched to features by
 * comparing normalized names against fixed candidate lists. There are also helpers for bone
 * lookup, hierarchy depth and drawing a camera frustum with Handles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;
using Newtonsoft.Json;
using RaldaVio.Helpers;
using RaldaVio.Common;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.UI;
using RaldaVio.SDK.Tools;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.SDK.Helpers;
using Animator = UnityEngine.Animator;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    public partial class AvatarSDKConfigExtension : BundleSDKConfigExtension<AvatarSDKConfig, AvatarConfig>
    {
	    /// <summary>
	    /// Size limits in bytes: 200 * 1024 * 1024 = 209,715,200 for the bundle, and 500 MiB below
	    /// for its uncompressed content.
	    /// </summary>
	    public override long BundleMaxSize { get; set; } = 200 * 1024 * 1024;
        public override long UncompressedMaxSize { get; set; } = 500 * 1024 * 1024;

        /// <summary>
        /// Offset of 0.1 units up (y) and 0.1 units forward (z).
        /// </summary>
        private readonly Vector3 _eyeLevelDelta = new Vector3(0, 0.1f, 0.1f);
        /// <summary>
        /// Upper bound used by ValidateTagsCount; counts from 1 to this value pass.
        /// </summary>
        public const int TAGS_MAX_COUNT = 3;

        /// <summary>
        /// Fifteen viseme blendshape names; the second list below is identical except that its last
        /// three entries are v_i, v_o and v_u.
        /// </summary>
        public readonly string[] _VISEME_BLENDSHAPES_NAMES = new[]
        {
           "v_sil",
           "v_pp",
           "v_ff",
           "v_th",
           "v_dd",
           "v_kk",
           "v_ch",
           "v_ss",
           "v_nn",
           "v_rr",
           "v_aa",
           "v_e",
           "v_ih",
           "v_oh",
           "v_ou"
        };

        public readonly string[] _VISEME_BLENDSHAPES_NAMES1 = new[]
        {
           "v_sil",
           "v_pp",
           "v_ff",
           "v_th",
           "v_dd",
           "v_kk",
           "v_ch",
           "v_ss",
           "v_nn",
           "v_rr",
           "v_aa",
           "v_e",
           "v_i",
           "v_o",
           "v_u"
        };

        /// <summary>
        /// Candidate blendshape names for each eye-look direction, five per direction, compared
        /// against a mesh's blendshape names.
        /// </summary>
        public readonly string[] _EYE_LOOK_UP_LEFT_NAMES = new[] {"left_eye_up", "eye_l_up", "left_eye_ball_up", "eye_blendshape_yl_plus ", "eye.l_up" };
        public readonly string[] _EYE_LOOK_UP_RIGHT_NAMES = new[] {"right_eye_up", "eye_r_up", "right_eye_ball_up", "eye_blendshape_yl_minus", "eye.r_up" };
        public readonly string[] _EYE_LOOK_DOWN_LEFT_NAMES = new[] {"left_eye_down", "eye_l_down", "left_eye_ball_down", "eye_blendshape_yr_plus", "eye.l_down"  };
        public readonly string[] _EYE_LOOK_DOWN_RIGHT_NAMES = new[] {"right_eye_down", "eye_r_down", "right_eye_ball_down", "eye_blendshape_yr_minus", "eye.r_down"  };
        public readonly string[] _EYE_LOOK_IN_LEFT_NAMES = new[] {"left_eye_in", "eye_l_in", "left_eye_ball_in", "eye_blendshape_zl_minus", "eye.l_in"  };
        public readonly string[] _EYE_LOOK_IN_RIGHT_NAMES = new[] {"right_eye_in", "eye_r_in", "right_eye_ball_in", "eye_blendshape_zl_plus", "eye.r_in"  };
        public readonly string[] _EYE_LOOK_OUT_LEFT_NAMES = new[] {"left_eye_out", "eye_l_out", "left_eye_ball_out", "eye_blendshape_zr_minus", "eye.l_out"  };
        public readonly string[] _EYE_LOOK_OUT_RIGHT_NAMES = new[] {"right_eye_out", "eye_r_out", "right_eye_ball_out", "eye_blendshape_zr_plus", "eye.r_out"  };

        /// <summary>
        /// Candidate names for a per-eye blink, plus a list for a single shape that closes both
        /// eyes.
        /// </summary>
        public readonly string[] _EYE_CLOSE_LEFT_NAMES = new[] { "left_eye_blink", "eye_l_blink", "left_eye_close", "Natural_Viewpoint_Left", "Close_L", "eye.l_blink" };
        public readonly string[] _EYE_CLOSE_RIGHT_NAMES = new[] { "right_eye_blink", "eye_r_blink", "right_eye_close", "Natural_Viewpoint_Right", "Close_R", "eye.r_blink"  };
        public readonly string[] _EYE_CLOSE_BOTH_NAMES = new[] { "eye_close", "eye.close", "eye_blink", "Close"  };


        private readonly string[] _EYE_BONE_IGNORED_NAMES = new[] { "def", "ini", "bind", "twist", "end", "base", "shell", "lens", "wet" };

        private readonly string[] _EYE_MESH_NAMES = new[] { "eye", "eyeball", "cornea"};

        /// <summary>
        /// A JawBone setup counts as enabled when a jaw Transform is assigned, through Unity's
        /// object-to-bool check. BlendShape and Visemes setups count as enabled when blendshapes
        /// were found. Any other type is disabled.
        /// </summary>
        public bool IsEnableLipSync
        {
            get
            {
                switch (_lipSync.Type)
                {
                    case LipSyncType.JawBone:
                        return _lipSync.JawBone;
                    case LipSyncType.BlendShape:
                    case LipSyncType.Visemes:
                        return _lipSync.IsHaveBlendShapes;
                }

                return false;
            }
        }

        void CheckAvatarAttributes()
        {
            // Stays -1 when there is no animations config or main animator, in which case no check
            // below runs.
            int cost = -1;
            if (BundleConfig.AnimationsConfig != null && BundleConfig.AnimationsConfig.MainAnimator != null)
            {
                cost = BundleConfig.AnimationsConfig.CalculateParametersCost();
                if (cost > 112)//256-((128/8)*11)=112
                {
                    IssuesCollector.AddIssue(new IssueInfo("Animation Parameters", $"Animation Parameters cost: {cost}/112, max: 112. Please decrease system use or transitions parameters count.", IssueType.Error, SDKBundleConfig.gameObject));
                }

                // Collects the transitions in every Animator under the config, the root included,
                // so that each SDK parameter can be looked up.
                AnimatorTransitionsHelper animTransHelper = new();

                var animators = BundleConfig.GetComponentsInChildren<Animator>();

                animTransHelper.SetupExistedTransitionParameters(animators);

                bool showWarning = false;

                // Stops at the first parameter that either has no transition or has one that is
                // not driven only from Any State. One warning covers all of them.
                foreach (TransitionParameter transitionParameter in BundleConfig.AnimationsConfig.Parameters)
                {
                    var matchedTransition = animTransHelper.FindFirstMatch(transitionParameter);

                    if (matchedTransition == null)
                    {
                        showWarning = true;
                        break;
                    }

                    if (!matchedTransition.UsedOnlyFromAnyState)
                    {
                        showWarning = true;
                        break;
                    }

                }

                if (showWarning)
                {
                    IssuesCollector.AddIssue(new IssueInfo("Animation Parameters", "SDK transitions don't used ONLY from ANY STATE", IssueType.Warning, SDKBundleConfig.gameObject));

                }

            }
        }

        /// <summary>
        /// For blendshape modes, value is written directly as the blendshape weight. For JawBone it
        /// is divided by 100 first, so 50 becomes a 0.5 rotation factor. Without a mesh,
        /// blendshapes or a jaw bone it does nothing.
        /// </summary>
        public void UpdateLipSyncValue(float value)
        {
            if (!IsCanDoLipSyncProcess)
                return;

            LipSyncType type = _lipSync.Type;

            if (type == LipSyncType.BlendShape || type == LipSyncType.Visemes)
            {
                if (!_lipSync.MorphMesh)
                    return;

                if (!_lipSync.IsHaveBlendShapes)
                    return;

                _lipSync.MorphMesh.SetBlendShapeWeight(_lipSync.BlendShapeIdForMorph, value);
                return;
            }

            if (type == LipSyncType.JawBone)
            {
                if (!_lipSync.JawBone)
                    return;

                  _lipSync.JawBone.localRotation = GetDirectionByAxis(value / 100.0f);

                  return;
            }

        }

        /// <summary>
        /// Same steps and result as UpdateLipSyncValue.
        /// </summary>
        public void UpdateLipSyncValue2(float value)
        {
            if (!IsCanDoLipSyncProcess)
                return;

            LipSyncType type = _lipSync.Type;

            if (type == LipSyncType.BlendShape || type == LipSyncType.Visemes)
            {
                if (!_lipSync.MorphMesh)
                    return;

                if (!_lipSync.IsHaveBlendShapes)
                    return;

                _lipSync.MorphMesh.SetBlendShapeWeight(_lipSync.BlendShapeIdForMorph, value);
                return;
            }

            if (type == LipSyncType.JawBone)
            {
                if (!_lipSync.JawBone)
                    return;

                _lipSync.JawBone.localRotation = GetDirectionByAxis(value / 100.0f);

                return;
            }

        }

        /// <summary>
        /// Returns null when the config's own object has no Animator or the Animator has no avatar.
        /// Otherwise it returns whatever GetBoneTransform gives for that bone, which is null when
        /// the bone is not mapped.
        /// </summary>
        Transform GetBoneByType(HumanBodyBones boneType)
        {
            Animator animator = BundleConfig.GetComponent<Animator>();

            if (animator == null)
                return null;

            if (animator.avatar == null)
                return null;

            return animator.GetBoneTransform(boneType);
        }

        public override AttributeDTO GetAttribute(int attributeType)
        {
            // The int is cast without a range check, so the caller must pass a valid
            // AvatarAttributeType value.
            AvatarAttributeType type = (AvatarAttributeType)attributeType;

            return new AttributeDTO(
                AvatarTagsHelper.ToDetailedInfo(type),
                AvatarAttributeTypeHelper.ConvertToTrait(type),
                GetAttributeValueByType(type));
        }

        /// <summary>
        /// Returns the first blendshape, in mesh order, whose normalized name matches any
        /// candidate, or an empty string when none does. Exact needs equality. Any accepts a
        /// substring match in either direction, so under Any an empty compared name would match
        /// every candidate. sharedMesh must be non-null.
        /// </summary>
        private string FindBestLevel2BlendshapeName(SkinnedMeshRenderer skinnedMesh, string[] standardNames, BlendshapeNameMatchType matchType = BlendshapeNameMatchType.Any)
        {
            for (int i = 0; i < skinnedMesh.sharedMesh.blendShapeCount; i++)
            {
                string name = skinnedMesh.sharedMesh.GetBlendShapeName(i);

                string comparedName = GetComparedName(name);


                if (standardNames.Any(x =>
                {

                    switch (matchType)
                    {
                        case BlendshapeNameMatchType.Exact:
                               return comparedName == x;
                        case BlendshapeNameMatchType.Any:
                               return comparedName.Contains(x) || x.Contains(comparedName);
                    }
                    return false;

                }))
                {
                    return name;

                }

            }

            return string.Empty;
        }

        /// <summary>
        /// Camera frustum parameters: 60 degree vertical FOV, 2 unit far plane and a 1.778 (about
        /// 16:9) aspect.
        /// </summary>
        private const float FOV = 60f;
        private const float NEAR_WIDTH = 0.1f;
        private const float FAR_PLANE = 2f;
        private const float ASPECT = 1.778f;
        private const float CAMERA_HORIZONTAL_THRESHOLD = 0.3f;
        private const float CAMERA_VERTICAL_THRESHOLD = 0.5f;

        private const string EYE_BONE_NAME = "eye";
        private const string LEFT_BONE_NAME = "left";
        private const string RIGHT_BONE_NAME = "right";
        private const string LEFT_BONE_LETTER = "l";
        private const string RIGHT_BONE_LETTER = "r";
        /// <summary>
        /// Weights for scoring eye-bone names: a full side word scores 4, while a side letter or an
        /// exact eye name scores 2.
        /// </summary>
        private const int EYE_BONE_SIDE_NAME_SCORE = 4;
        private const int EYE_BONE_SIDE_LETTER_SCORE = 2;
        private const int EYE_BONE_EXACT_NAME_SCORE = 2;

        /// <summary>
        /// Counts ancestors up to the scene root: a root object gives 0, and its direct child gives
        /// 1.
        /// </summary>
        private int DeepLevel(Transform bone)
        {
            int deep = 0;
            Transform parent = bone.parent;

            while (parent != null)
            {
                deep++;
                parent = parent.parent;

            }

            return deep;
        }

        /// <summary>
        /// Draws the near side as one horizontal segment at the origin and the far plane as a
        /// rectangle, then joins each near end to the two far corners on its side. Points are given
        /// to Handles as is, so they are in whatever space Handles.matrix holds.
        /// </summary>
        void DrawCameraCone(float fov, float nearWidth, float farPlane, float aspectRatio)
        {
            Vector3 nearLeft = new Vector3(-nearWidth * 0.5f, 0, 0);
            Vector3 nearRight = new Vector3(nearWidth * 0.5f, 0, 0);


            // Far plane height from the vertical FOV: with fov 60 and farPlane 2, height = 2 *
            // tan(30°) * 2 ≈ 2.309, and width ≈ 2.309 * 1.778 ≈ 4.106.
            float height = 2f * Mathf.Tan(fov * 0.5f * Mathf.Deg2Rad) * farPlane;
            float width = height * aspectRatio;

            Vector3 farTopLeft = new Vector3(-width * 0.5f, height * 0.5f, farPlane);
            Vector3 farTopRight = new Vector3(width * 0.5f, height * 0.5f, farPlane);
            Vector3 farBottomLeft = new Vector3(-width * 0.5f, -height * 0.5f, farPlane);
            Vector3 farBottomRight = new Vector3(width * 0.5f, -height * 0.5f, farPlane);

            Handles.color = Color.blue;

            Handles.DrawLine(nearLeft, nearRight);

            Handles.DrawLine(farTopLeft, farTopRight);
            Handles.DrawLine(farTopRight, farBottomRight);
            Handles.DrawLine(farBottomRight, farBottomLeft);
            Handles.DrawLine(farBottomLeft, farTopLeft);

            Handles.DrawLine(nearLeft, farTopLeft);
            Handles.DrawLine(nearLeft, farBottomLeft);
            Handles.DrawLine(nearRight, farTopRight);
            Handles.DrawLine(nearRight, farBottomRight);
        }

        public (SkinnedMeshRenderer, string) DetectSkinnedMeshWithBlendShapes()
        {

            SkinnedMeshRenderer targetMesh = null;
            string messageValue = string.Empty;

            SkinnedMeshRenderer[] skinnedMeshRenderers = BundleConfig.GetComponentsInChildren<SkinnedMeshRenderer>();

            // The loop does not break, so when several renderers have blendshapes the last one in
            // GetComponentsInChildren order wins.
            for (int i = 0; i < skinnedMeshRenderers.Length; i++)
            {
                SkinnedMeshRenderer skinnedMeshRenderer = skinnedMeshRenderers[i];

                if (skinnedMeshRenderer.sharedMesh)
                {
                    if (skinnedMeshRenderer.sharedMesh.blendShapeCount > 0)
                    {
                        targetMesh = skinnedMeshRenderer;
                    }
                }
            }

            if (targetMesh == null)
            {
                // The gray "None" text is only set when no renderer qualifies. On success the
                // message stays empty.
                messageValue = RichText.GrayColored("None");
            }

            return (targetMesh, messageValue);

        }

        /// <summary>
        /// Returns the index of the first blendshape that has a name part equal to the
        /// face-tracking name at index, or -1 when none matches or the mesh is missing. index must
        /// be valid for the face-tracking name array.
        /// </summary>
        public int FindFaceTrackingBlendshape(SkinnedMeshRenderer skinnedMesh, int index)
        {

            if (skinnedMesh == null)
                return -1;

            if (skinnedMesh.sharedMesh == null)
                return -1;

            string[] blendshapes = BundleConfig.FaceTracking.GetFaceTrackingBlendshapes();

            for (int i = 0; i < skinnedMesh.sharedMesh.blendShapeCount; i++)
            {
                string blendshapeName =  skinnedMesh.sharedMesh.GetBlendShapeName(i).ToLower();

                // The blendshape name is lowercased and split on '_' and '-'. "Mouth_Smile-L"
                // gives "mouth", "smile" and "l", and it matches the entry "smile". The entry
                // itself is not lowercased, so it only matches if it is stored in lowercase.
                if (blendshapeName.Split(new char[]{'_', '-'}, StringSplitOptions.RemoveEmptyEntries).Any(blendshapePart => blendshapes[index].Equals(blendshapePart.Trim())))
                {
                    return i;
                }

            }
            return -1;

        }

        /// <summary>
        /// Finds blendshapes driven by more than one face-tracking parameter. Matches with no
        /// renderer or a negative blendshape id are skipped. If parameters 3 and 7 both target
        /// blendshape 12 on the same renderer, the result is {(renderer, 12): [3, 7]}.
        /// </summary>
        public Dictionary<(SkinnedMeshRenderer, int), List<int>> GetFaceTrackingSharedBlendshapes()
        {
            Dictionary<(SkinnedMeshRenderer, int), List<int>> sharedBlendshapesUsage = new();

            foreach (FaceTrackingConfig.Parameter parameter in BundleConfig.FaceTracking.Parameters)
            {
                foreach (FaceTrackingConfig.MeshRendererMatch match in parameter.Matchs)
                {
                    if (match.RendererRef == null) continue;
                    if (match.BlendshapeId < 0) continue;

                    var key = (match.RendererRef, match.BlendshapeId);

                    if (!sharedBlendshapesUsage.TryGetValue(key, out var parameterIdList))
                    {
                        parameterIdList = new List<int>();
                        sharedBlendshapesUsage.Add(key, parameterIdList);
                    }

                    // A parameter that matches the same blendshape twice is added twice, so it
                    // alone can push the count above 1.
                    parameterIdList.Add(parameter.Id);
                }
            }

            return sharedBlendshapesUsage
                    .Where(usage => usage.Value.Count > 1)
                    .ToDictionary(usage => usage.Key, usage => usage.Value);
        }

        private (bool exporterExist, string warningMessage) ValidateModelExporter()
        {

            if (AvatarFallbackHelper.GetModelExporterType() != null)
            {
                return (true, string.Empty);
            }

            // Returned when AvatarFallbackHelper finds no model exporter type.
            return (false, "Please import  GLTFUtility to validate avatar.");

        }

        /// <summary>
        /// Gathers every non-null button icon across all animation parameters, keeping duplicates.
        /// Null configs, parameter lists and button lists each yield an empty contribution.
        /// </summary>
        private List<Texture> GetTexturesFromAnimationsButtons()
        {
            List<Texture> textures = new List<Texture>();

            var animationsConfig = BundleConfig.AnimationsConfig;

            if (animationsConfig == null)
                return textures;

            if (animationsConfig.Parameters != null)
            {
                foreach (var parameter in animationsConfig.Parameters)
                {
                    if (parameter.Buttons != null)
                    {
                        foreach (MenuButton button in parameter.Buttons)
                        {
                            if (button.Icon != null)
                            {
                                textures.Add(button.Icon);
                            }
                        }
                    }

                }

            }

            return textures;

        }

        public (bool isValid, string message) Validate()
        {
            // At most 38 face-tracking parameters are allowed. Both outcomes return a message
            // showing count/max, and BundleConfig.FaceTracking must be non-null.
            const int maxCount = 38;
            FaceTrackingConfig faceTracking = BundleConfig.FaceTracking;

            if(faceTracking.Parameters.Count > maxCount)
            {
                return (false, $"Invalid FaceTracking parameters count: {faceTracking.Parameters.Count}/{maxCount}");
            }
            else
            {
                return (true, $"Valid FaceTracking parameters count: {faceTracking.Parameters.Count}/{maxCount}");
            }
        }
        
        /// <summary>
        /// Runs the leg check for each leg on humanoid rigs only. It returns early when there is no
        /// Animator or the rig is not human.
        /// </summary>
        private void SetupIK()
        {
            //only for humans
            Animator animator = BundleConfig.GetComponent<Animator>();

            if (animator == null)
                return;

            if (animator.isHuman == false)
                return;

            CheckLeg(animator, HumanBodyBones.LeftUpperLeg, HumanBodyBones.LeftLowerLeg, HumanBodyBones.LeftFoot, "Left Leg");
            CheckLeg(animator, HumanBodyBones.RightUpperLeg, HumanBodyBones.RightLowerLeg, HumanBodyBones.RightFoot, "Right Leg");

        }

        public int GetAvataTagsCount()
        {
            ulong value = BundleConfig.Tags;
            int count = 0;
            // The mask clears bits 0, 5 and 6, so those tag bits never count toward the total.
            value = 0xFFFFFFFFFFFFFF9EUL & value;

            // Each pass clears the lowest set bit, so the loop runs once per remaining tag. For
            // example, 0b1011 masks to 0b1010 and gives 2.
            while (value != 0)
            {
                count++;
                value &= value - 1;
            }

            return count;

        }

        /// <summary>
        /// Zero tags is invalid, one to TAGS_MAX_COUNT is valid with an empty message, and anything
        /// above is invalid.
        /// </summary>
        public (bool isValid, string message) ValidateTagsCount(int count)
        {
            if (count == 0)
            {
                return (false, $"Avatar must have at leat 1 tag.");
            }

            if (count <= TAGS_MAX_COUNT)
            {
                return (true, string.Empty);
            }

            return (false, $"Avatar tags count ({count}) is to large, max is {TAGS_MAX_COUNT}.");
        }

        /// <summary>
        /// Builds the note shown next to a shared blendshape, where the number is the count of
        /// parameters driving it.
        /// </summary>
        public string GetDetailsFromSharedBlendshape(int sharedBlendshapesCount)
        {
            return $"(Stands for {sharedBlendshapesCount} FaceTracking parameters !)";
        }
    }
}
