/*
 * Avatar config checks and lookups: comparing the center eye bone with the configured camera view
 * offset, checking that the lip sync mesh has enough blendshape keys, collecting button icons and
 * turning a lip sync value into a jaw rotation. Messages are chosen by Application.systemLanguage:
 * Russian text on Russian, Ukrainian or Belarusian systems, English otherwise. The checks return a
 * (success, message) tuple, where success is true exactly when the message is empty. The eye bone
 * and blendshape name lookups reuse GetEyeBoneScore, GetBoneDepth, GetComparedName and
 * IsBlendshapeNamesMatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Helpers;
using UnityEngine;
using Object = UnityEngine.Object;
using Transform = UnityEngine.Transform;


namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    public partial class AvatarSDKConfigExtension : BundleSDKConfigExtension<AvatarSDKConfig, AvatarConfig>
    {
        /// <summary>
        /// Returns null when no config is attached. Otherwise the highest positive GetEyeBoneScore
        /// wins, equal scores go to the deeper transform, and a full tie keeps the one found first.
        /// </summary>
        public Transform GetEyeBone(bool isLeft)
        {
            if (BundleConfig == null)
            {
                return null;
            }

            Transform result = null;
            int score = 0;
            int depth = -1;
            // Passing true includes inactive children in the scan.
            Transform[] children = BundleConfig.GetComponentsInChildren<Transform>(true);
            for (int i = 0; i < children.Length; i++)
            {
                Transform child = children[i];
                int newScore = GetEyeBoneScore(child.name, isLeft);
                if (newScore <= 0)
                {
                    continue;
                }

                int newDepth = GetBoneDepth(child);
                if (newScore > score ||
                    (newScore == score && newDepth > depth))
                {
                    result = child;
                    score = newScore;
                    depth = newDepth;
                }
            }

            return result;
        }

        public (bool,string) ValidateEyesReference()
        {
            // With no bone for the cast value, the check passes with an empty message.
            Transform centerEye = GetBoneByType((HumanBodyBones)(-28));
            if (centerEye == null)
            {
                return new ValueTuple<bool, string>(true, string.Empty);
            }

            Transform reference = BundleConfig.transform;
            // The offset from the avatar root is expressed in the avatar's local directions to
            // match CameraViewOffset.
            Vector3 diff = centerEye.position - reference.position;
            Vector3 relativeDiff = reference.InverseTransformDirection(diff);
            Vector3 cameraViewOffset = BundleConfig.CameraViewOffset;
            Vector3 directionFromTheView = cameraViewOffset - relativeDiff;
            string error = string.Empty;
            string message = string.Empty;
            // A positive Y in the offset minus the eye position means the camera point is above
            // the eye. This only sets the suffix used by the vertical message.
            if (directionFromTheView.y > 0)
            {
                error = Application.systemLanguage is SystemLanguage.Russian or SystemLanguage.Ukrainian or SystemLanguage.Belarusian
                    ? ". Поверните аватара в обратную сторону"
                    : ". Turn the avatar backwards";
            }

            // distanceX is the X-Z plane distance and distanceY the absolute height difference,
            // both in local directions. The three branches are exclusive, so the combined case
            // wins over the single-axis ones.
            float distanceX = Vector2.Distance(new Vector2(relativeDiff.x, relativeDiff.z), new Vector2(cameraViewOffset.x, cameraViewOffset.z));
            float distanceY = Mathf.Abs(relativeDiff.y - cameraViewOffset.y);

            if (distanceX > 2000f && distanceY > 2001f)
            {
                message = string.Format(
                    Application.systemLanguage is SystemLanguage.Russian or SystemLanguage.Ukrainian or SystemLanguage.Belarusian
                        ? "Уменьшить аватара (Проверьте была ли применена важность/Scale Factor Modifier) или повернитесь к камере лицом"
                        : "Decrease the size of the avatar (Check if the importance / Scale Factor Modifier has been applied) or turn to the camera", distanceX, distanceY);
            }
            else if(distanceX > 2000f)
            {
                message = string.Format(
                    Application.systemLanguage is SystemLanguage.Russian or SystemLanguage.Ukrainian or SystemLanguage.Belarusian
                        ? "Увеличить аватара. Текущее отклонение {0} > 2000"
                        : "Increases avatar. current deviation {0} > 2000", distanceX);
            } 
            else if(distanceY > 2001f)
            {
                message =  string.Format(
                    Application.systemLanguage is SystemLanguage.Russian or SystemLanguage.Ukrainian or SystemLanguage.Belarusian
                        ? "Переместить аватара в центр увеличить аватара. Текущее отклонение {0} по {1} > 2000"
                        : "Move avatar to center increase avatar. current deviation {0} on {1} > 2000", distanceY, error);
            } 

            return (string.IsNullOrEmpty(message), message);
        }

        public (bool,string) CheckLipSync() {
            // A missing renderer and a renderer without a shared mesh both return the same
            // message.
            if (BundleConfig.LipSync.MorphMesh == null) {
                return (false, Application.systemLanguage is SystemLanguage.Russian or SystemLanguage.Ukrainian or SystemLanguage.Belarusian
	                        ? "Отстствует Skinned Mesh Renderer для липсинка"
	                        : "Missing Skinned Mesh Renderer for lipsync");
            }
            
            var skinnedMesh = BundleConfig.LipSync.MorphMesh;
            if (skinnedMesh.sharedMesh == null) {
                return (false, Application.systemLanguage is SystemLanguage.Russian or SystemLanguage.Ukrainian or SystemLanguage.Belarusian
	                        ? "Отстствует Skinned Mesh Renderer для липсинка"
	                        : "Missing Skinned Mesh Renderer for lipsync");
            }

            var meshChildrenCount = skinnedMesh.sharedMesh.blendShapeCount;
            
            var visimeBlendshapesLength = _VISEME_BLENDSHAPES_NAMES.Length;
            // Only the number of keys is compared with the number of viseme names, not the names
            // themselves; for example, 10 keys against 15 names fails with {0}=10 and {1}=15.
            if (meshChildrenCount < visimeBlendshapesLength)
            {
                return new ValueTuple<bool, string>(false, string.Format(Application.systemLanguage is SystemLanguage.Russian or SystemLanguage.Ukrainian or SystemLanguage.Belarusian
	                    ? "меньше чем {1} Blendshape ключей. Количество ключей {0}"
	                    : "less than {1} Blendshape keys. The number of keys {0}", meshChildrenCount, visimeBlendshapesLength));
            }

            return new ValueTuple<bool, string>(true, string.Empty);
        }

        private List<Texture> GetIcons()
        {
            // Always returns a list, empty when there is no animations config. Non-null button
            // icons are added in parameter and button order, with duplicates kept.
            var result = new List<Texture>();
            var animationsConfig = BundleConfig.AnimationsConfig;

            if (animationsConfig == null)
            {
                return result;
            }
            
            if (animationsConfig.Parameters != null)
            {
                foreach (var bundleParameter in animationsConfig.Parameters)
                {
                    if (bundleParameter.Buttons != null)
                    {
                        foreach (var submenu in bundleParameter.Buttons)
                        {
                            if (submenu.Icon != null)
                            {
                                result.Add(submenu.Icon);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Selects how IsBlendshapeNamesMatch compares a normalized blendshape name with a standard
        /// name.
        /// </summary>
        private enum BlendshapeNameMatchType
        {
            Exact,
            End,
            Any
        }

        /// <summary>
        /// Marks the camera position as unconfirmed and turns its display back on.
        /// </summary>
        public void ResetCameraPosition()
        {
            SDKBundleConfig.CameraPositionIsConfirmed = false;
            SDKBundleConfig.ViewPosIsDisplay = true;
        }

        private string GetBlendshapeName(
            SkinnedMeshRenderer skinnedMesh,
            string[] standardNames,
            BlendshapeNameMatchType matchType)
        {
            
            // skinnedMesh and its shared mesh must be non-null because they are read without a
            // check. Returns the raw name of the first blendshape whose normalized form matches
            // any standard name, or an empty string.
            for (int i = 0; i < skinnedMesh.sharedMesh.blendShapeCount; i++)
            {
                var name = skinnedMesh.sharedMesh.GetBlendShapeName(i);
                var comparedName = GetComparedName(name);
                
                // Standard names are normalized by GetComparedName on every comparison, so both
                // sides are compared in the same form.
                var result = standardNames.Any(standard => IsBlendshapeNamesMatch(comparedName, GetComparedName(standard), matchType));
                if (result)
                {
                    return name;
                }
            }

            return string.Empty;
        }

        public RaldaVio.SDK.Editor.Helpers.AvatarFallbackValidationResult ValidateCustomFallbackReference(GameObject target)
        {
            // Hands the avatar's GameObject and the target to the helper with false as the last
            // argument and returns its result unchanged.
            return AvatarFallbackValidationHelper.ValidateCustomFallbackAvatar(BundleConfig.gameObject, target, false);
        }

        private Quaternion GetDirectionByAxis(float value)
        {
            float angle;
            
            // With inverse weighting a larger value gives a smaller angle; for example, Angle 20
            // and value 0.25 give 15 instead of 5.
            if (_lipSync.IsInverseWeigh)
            {
                angle = _lipSync.Angle * (1 - value);
            }
            else
            {
                angle = _lipSync.Angle * value;
            }

            // Without a jaw bone, the identity rotation is returned and the computed angle is
            // discarded.
            if (!_lipSync.JawBone)
            {
                return Quaternion.Euler(Vector3.zero);
            }
            
            // The updated method composes the stored start rotation with GetAngleDirection's
            // rotation for the jaw axis, ignoring the bone's current pose.
            if (SDKBundleConfig.UpdatedLipSyncMethod)
            {
                return Quaternion.Euler(_lipSync.StartRotation) * Quaternion.Euler(GetAngleDirection(_lipSync.RotateAxisJaw, angle));
            }
            
            // Otherwise the current local euler angles are kept, and only the configured axis
            // becomes the angle plus the matching StartRotation component. An unlisted axis value
            // leaves the rotation as it is.
            Vector3 rot = _lipSync.JawBone.localRotation.eulerAngles;
            RaldaVio.Common.Transform.AxisType axisType = _lipSync.RotateAxisJaw;

            switch (axisType)
            {
                case RaldaVio.Common.Transform.AxisType.X:
                    rot.x = angle + _lipSync.StartRotation.x;
                    break;
                case RaldaVio.Common.Transform.AxisType.Y:
                    rot.y = angle + _lipSync.StartRotation.y;
                    break;
                case RaldaVio.Common.Transform.AxisType.Z:
                    rot.z = angle + _lipSync.StartRotation.z;
                    break;
            }

            return Quaternion.Euler(rot);
        }
    }
}
