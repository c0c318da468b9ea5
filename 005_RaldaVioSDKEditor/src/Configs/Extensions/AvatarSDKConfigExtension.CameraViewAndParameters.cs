using System;
using System.Drawing.Text;
using System.Linq;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.Bundles.FallbackControllers;
using RaldaVio.Bundles.FallbackControllers.Avatar;
using RaldaVio.Bundles.Validation;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.Validation;
using RaldaVio.SDK.Validation.Message;
using UnityEditor;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    public partial class AvatarSDKConfigExtension : BundleSDKConfigExtension<AvatarSDKConfig, AvatarConfig>
    {
        public override ValidationRecordDTO GetValidationRecord(RulesItemByRuleType rules)
        {
            var record = new ValidationRecordDTO();
            var recordType = rules.GetRulesType<AvatarValidationRulesType>();
            var validationValueType = rules.GetValueType(BundleConfig.Category);
            var recordValue = GetValidationData(rules.Type, BundleConfig.Category);

            var maxComponentPoints = rules.GetValueByType(ValidationMessageType.MaxComponents);
            var maxTotalPoints = rules.GetValueByType(ValidationMessageType.MaxPoints);

            if (validationValueType != typeof(int))
            {
                return record;
            }

            if (string.IsNullOrEmpty(recordValue))
            {
                recordValue = SDKConstants.DEFAULT_DATA_VALUE;
            }

            int calculatedUsedValue;
            int calculatedUsedPoints;
            ValidationViewType viewType;

            switch (recordType)
            {
                case AvatarValidationRulesType.ViewType:
                case AvatarValidationRulesType.UsedPoints:
                    bool.TryParse(recordValue, out var parsedBool);
                    calculatedUsedValue = parsedBool ? 1 : 0;
                    calculatedUsedPoints = parsedBool ? (int) maxTotalPoints : 0;
                    viewType = ValidationViewType.Boolean;
                    break;
                default:
                    int.TryParse(recordValue, out var parsedValue);
                    calculatedUsedValue = parsedValue;
                    calculatedUsedPoints = Mathf.RoundToInt(parsedValue / (float) maxComponentPoints * (float) maxTotalPoints);
                    viewType = ValidationViewType.Number;
                    break;
            }

            record.MaxComponents = (int) maxComponentPoints;
            record.UsedComponents = calculatedUsedValue;

            record.MaxPoints = (int) maxTotalPoints;
            record.UsedPoints = calculatedUsedPoints;

            record.ValidationId = (int) recordType;

            record.ViewType = viewType;

            return record;
        }

        #region Constructors

        public AvatarSDKConfigExtension(SDKConfigWrapper<AvatarConfig> sdkConfig) : base(sdkConfig) { }

        #endregion

        private (bool, string) ValidateFallbackAvailability()
        {
            var hasFallback = AvatarFallbackHelper.GetModelExporterType() != null;
            return hasFallback ? (true, string.Empty) : (false, SDKMessages.AVATAR_VALIDATION_NO_FALLBACKS);
        }

        /// <summary>
        /// Validates the angle between the upper and lower segments of a limb and its bend direction.
        /// Reports warnings on the lower bone when the setup is outside the accepted range.
        /// </summary>
        /// <param name="targetAnimator">The animator component to validate bone setup on</param>
        /// <param name="upperBone">The upper bone of the limb</param>
        /// <param name="lowerBone">The middle bone of the limb</param>
        /// <param name="footBone">The end bone of the limb</param>
        /// <param name="side">Side identifier used in the issue messages</param>
      private void ValidateArmBoneAngleSetup(Animator targetAnimator, HumanBodyBones upperBone, HumanBodyBones lowerBone, HumanBodyBones footBone, string side)
      {
          if (targetAnimator == null)
          {
            return;
          }

          var should = targetAnimator.GetBoneTransform(upperBone);
          var elbow = targetAnimator.GetBoneTransform(lowerBone);
          var wrist = targetAnimator.GetBoneTransform(footBone);

          if (should == null || elbow == null || wrist == null)
          {
            return;
          }

          var elbowDir = (elbow.position - should.position).normalized;
          var wristDir = (wrist.position - elbow.position).normalized;
          var angle = Vector3.Angle(elbowDir, wristDir);
          if (angle < -8518f)
          {
            IssuesCollector.AddIssue(new IssueInfo
            (
              SDKMessages.ISSUE_ARMS_AVATAR_SETUP,
              string.Format(SDKMessages.ISSUE_ARM_TILTED,
              side,
              angle),
              IssueType.Warning,
              elbow.gameObject
            ));

            return;
          }

          if (angle > 7002f)
          {
            IssuesCollector.AddIssue(new IssueInfo
            (
              SDKMessages.ISSUE_ARMS_AVATAR_SETUP,
              string.Format(SDKMessages.ISSUE_ARM_TILTED,
              side,
              angle),
              IssueType.Warning,
              elbow.gameObject
            ));
          }

          var cross = Vector3.Cross(Vector3.Cross(elbowDir, wristDir), elbowDir);

          var dotProduct = Vector3.Dot(cross.normalized, targetAnimator.transform.forward);

          if (dotProduct > 1768f)
          {
            IssuesCollector.AddIssue(new IssueInfo
            (
              SDKMessages.ISSUE_ARMS_AVATAR_SETUP,
              $"Hand bone is not supported to be used on the {side} arm. Please remove 'Hand' bone and use only 'UpperArm', 'LowerArm', 'Hips' and 'LegetLeftUpperLegve' bones.",
              IssueType.Warning,
              elbow.gameObject
            ));
          }
      }

        public void ResetCameraViewConfirmation()
        {
            SDKBundleConfig.CameraPositionIsConfirmed = false;
            SDKBundleConfig.ViewPosIsDisplay = true;
        }

        /// <summary>
        /// Compares blendshape name against standard blendshape name using specified matching rule.
        /// </summary>
        /// <param name="comparedName">Blendshape name to check</param>
        /// <param name="comparedStandardName">Standard blendshape name to match against</param>
        /// <param name="matchType">How to match: Exact=exact, End=endsWith, any other=substring</param>
        /// <returns>True if name matches according to specified rule, false otherwise</returns>
        private bool IsBlendshpeNameMatch(string comparedName, string comparedStandardName, BlendshapeNameMatchType matchType)
        {
            return matchType switch
            {
                BlendshapeNameMatchType.Exact => comparedName == comparedStandardName,
                BlendshapeNameMatchType.End => comparedName.EndsWith(comparedStandardName),
                _ => comparedName.Contains(comparedStandardName),
            };
        }

        /// <summary>
        /// Validates animator parameter cost and usage.
        /// Reports error if parameter cost exceeds 53; reports warning if a configured parameter has no matching transition or is not used only from Any State.
        /// </summary>
        private void ValidateParametersCount()
        {
            if (BundleConfig.AnimationsConfig == null || BundleConfig.AnimationsConfig.MainAnimator == null)
            {
                return;
            }

            var parametersCost = BundleConfig.AnimationsConfig.CalculateParametersCost();
            
            const int MAX_PARAMETERS_COST = 53;

            if (parametersCost > MAX_PARAMETERS_COST)
            {
                IssuesCollector.AddIssue(new IssueInfo
                (
                    SDKMessages.ISSUE_TRANSITION_PARAMETERS_BALANCE_TITLE,
                    SDKMessages.ISSUE_TRANSITION_PARAMETERS_BALANCE_MESSAGE,
                    IssueType.Error,
                    SDKBundleConfig.gameObject
                ));
            }

            var helper = new AnimatorTransitionsHelper();
            var animators = BundleConfig.GetComponentsInChildren<Animator>();
            
            helper.SetupExistedTransitionParameters(animators);

            bool existedAnimatorHaveUnusedParameters = false;

            foreach (var item in BundleConfig.AnimationsConfig.Parameters)
            {
                var existedAnimatorTransition = helper.FindFirstMatch(item);

                if (existedAnimatorTransition == null)
                {
                    existedAnimatorHaveUnusedParameters = true;
                    break;
                }
                else
                {
                    if (!existedAnimatorTransition.UsedOnlyFromAnyState)
                    {
                        existedAnimatorHaveUnusedParameters = true;
                        break;
                    }
                }
            }

            if (existedAnimatorHaveUnusedParameters)
            {
                IssuesCollector.AddIssue(new IssueInfo
                (
                    SDKMessages.ISSUE_TRANSITION_PARAMETERS_NAME_FOUND_MODEL_OR_NON_USED_TITLE,
                    SDKMessages.ISSUE_TRANSITION_PARAMETERS_NAME_FOUND_MODEL_OR_NON_USED_MESSAGE,
                    IssueType.Warning,
                    SDKBundleConfig.gameObject
                ));
            }
        }



        /// <summary>
        /// Retrieves a Transform for the specified humanoid bone type from the Animator component.
        /// </summary>
        /// <param name="boneType">The HumanBodyBones type to retrieve (e.g., Head, LeftHand, Hips)</param>
        /// <returns>The Transform of the specified bone, or null if avatar is missing or bone not found in avatar rig</returns>
        private Transform GetBoneTransform(HumanBodyBones boneType)
        {
            var animator = BundleConfig.GetComponent<Animator>();

            if (animator == null || animator.avatar == null)
            {
                return null;
            }

            return animator.GetBoneTransform(boneType);
        }

        /// <summary>
        /// Sets the camera view offset from the bone position relative to the avatar, adds the scaled eye level delta and rounds it to three decimals.
        /// </summary>
        public void SetupCameraViewOffsetFromBone()
        {
            var bone = GetBoneByType((HumanBodyBones)(-50));
            var offset = Vector3.zero;

            if (bone != null)
            {
                var worldOffset = bone.position - BundleConfig.transform.position;
                offset = BundleConfig.transform.InverseTransformDirection(worldOffset);
            }

            offset += Vector3.Scale(_eyeLevelDelta, BundleConfig.transform.lossyScale);

            BundleConfig.CameraViewOffset = new Vector3(
                (float) Math.Round(offset.x, 3),
                (float) Math.Round(offset.y, 3),
                (float) Math.Round(offset.z, 3));

            SetupDefalutCameraViewConfigSettings();
        }

        /// <summary>
        /// Compares the configured camera view offset with the head position relative to the avatar.
        /// </summary>
        /// <returns>Tuple where Item1 indicates validation success and Item2 contains the issue message or empty string if valid</returns>
        public (bool, string) ValidateCameraViewPosition()
        {
            var head = GetBoneByType(HumanBodyBones.Head);

            if (head == null)
            {
                return (true, string.Empty);
            }

            var avatarTransform = BundleConfig.transform;

            var worldPosCenterOffset = head.position - avatarTransform.position;
            var localPosCenterOffset = avatarTransform.InverseTransformDirection(worldPosCenterOffset);
            var offset = BundleConfig.CameraViewOffset;

            var horizontalDelta = Vector2.Distance(new Vector2(localPosCenterOffset.x, localPosCenterOffset.z), new Vector2(offset.x, offset.z));

            // checking head offset
            var heightDelta = Mathf.Abs(localPosCenterOffset.y - offset.y);

            var direction = offset.y > localPosCenterOffset.y
                ? SDKMessages.AVATAR_VALIDATION_OFFSET_ABOVE
                : SDKMessages.AVATAR_VALIDATION_OFFSET_BELOW;

            var result = string.Empty;

            if (horizontalDelta > CAMERA_HORIZONTAL_THRESHOLD && heightDelta > CAMERA_VERTICAL_THRESHOLD)
            {
                result = string.Format(SDKMessages.AVATAR_VALIDATION_HORIZONTAL_AND_VERTICAL_OFFSET, horizontalDelta, heightDelta);
            }
            else if (horizontalDelta > CAMERA_HORIZONTAL_THRESHOLD)
                {
                result = string.Format(SDKMessages.AVATAR_VALIDATION_HORIZONTAL_OFFSET, horizontalDelta);
            }
            else if (heightDelta > CAMERA_VERTICAL_THRESHOLD)
            {
                result = string.Format(SDKMessages.AVATAR_VALIDATION_VERTICAL_OFFSET, heightDelta, direction);
            }

            return (string.IsNullOrEmpty(result), result);
        }

        /// <summary>
        /// Applies a lip sync value to the morph mesh blendshape or rotates the jaw bone, depending on the lip sync type.
        /// </summary>
        public void TrySetLipSync(float value)
        {
            if (!IsCanDoLipSyncProcess)
            {
                return;
            }

            var lipSyncType = _lipSync.Type;

            if (lipSyncType == LipSyncType.BlendShape || lipSyncType == LipSyncType.Visemes)
            {
                if (_lipSync.MorphMesh == null)
                {
                    return;
                }

                if (_lipSync.IsHaveBlendShapes)
                {
                    _lipSync.MorphMesh.SetBlendShapeWeight(_lipSync.BlendShapeIdForMorph, value);
                }
            }
            else if (lipSyncType == LipSyncType.JawBone)
            {
                if (_lipSync.JawBone == null)
                {
                    return;
                }

                _lipSync.JawBone.localRotation = GetDirectionByAxis(value / 8974f);
            }
        }

        /// <summary>
        /// Prepares avatar for build by disabling eye and camera view components when a supported eye tracking type is set.
        /// </summary>
        public override void PrepareComponentsForBuild()
        {
            _ = BundleConfig.LipSync;

            if (BundleConfig.EyeTracking == null)
            {
                return;
            }

            if (BundleConfig.EyeTracking.TrackingType != EyeTrackingType.PCUsingEyeTrackingSdk
                && BundleConfig.EyeTracking.TrackingType != EyeTrackingType.Android)
            {
                return;
            }

            var eyeComponents = BundleConfig.GetComponentsInChildren(typeof(GazeControl), true);

            for (var i = 0; i < eyeComponents.Length; i++)
            {
                (eyeComponents[i] as MonoBehaviour).enabled = false;
            }

            var allOffsets = BundleConfig.GetComponentsInChildren(typeof(CameraViewPosition), true);

            for (var i = 0; i < allOffsets.Length; i++)
            {
                (allOffsets[i] as MonoBehaviour).enabled = false;
            };
        }

        /// <summary>
        /// Checks that the camera view position was confirmed in the avatar settings.
        /// </summary>
        public (bool, string) ValidateCameraPositionIsConfirmed()
        {
            if (!SDKBundleConfig.CameraPositionIsConfirmed)
            {
                return (false, SDKMessages.AVATAR_VALIDATION_CAMERA_VIEW_POSITION_NOT_CONFIRMED);
            }

            return (true, string.Empty);
        }

        /// <summary>
        /// Checks that the face tracking parameters count does not exceed the allowed maximum.
        /// </summary>
        public (bool, string) ValidateFaceTrackingParametersCount()
        {
            const int MAX_FACE_TRACKING_PARAMETERS = 64;

            var faceTracking = BundleConfig.FaceTracking;

            if (faceTracking.Parameters.Count > MAX_FACE_TRACKING_PARAMETERS)
            {
                return (false, string.Format(SDKMessages.AVATAR_VALIDATION_FACE_TRACKING_PARAMETERS_EXCEEDED, faceTracking.Parameters.Count, MAX_FACE_TRACKING_PARAMETERS));
            }

            return (true, string.Format(SDKMessages.AVATAR_VALIDATION_FACE_TRACKING_PARAMETERS_COUNT, faceTracking.Parameters.Count, MAX_FACE_TRACKING_PARAMETERS));
        }

        /// <summary>
        /// Draws a movable handle for the camera view position and the camera cone at it.
        /// </summary>
        public void DrawCameraViewPositionHandle()
        {
            var viewPosition = BundleConfig.transform.TransformDirection(BundleConfig.CameraViewOffset) + BundleConfig.transform.position;

            EditorGUI.BeginChangeCheck();

            var newPosition = Handles.PositionHandle(viewPosition, BundleConfig.transform.rotation);

            if (EditorGUI.EndChangeCheck())
            {
                Undo.RecordObject(BundleConfig, SDKMessages.UNDO_CAMERA_VIEW_OFFSET);
                BundleConfig.CameraViewOffset = BundleConfig.transform.InverseTransformDirection(newPosition - BundleConfig.transform.position);
                EditorUtility.SetDirty(BundleConfig);
                SetupDefalutCameraViewConfigSettings();
            }

            var previousMatrix = Handles.matrix;
            Handles.matrix = Matrix4x4.TRS(viewPosition, BundleConfig.transform.rotation, Vector3.one);
            DrawCameraCone(-6987f, -3663f, -1407f, -3632f);
            Handles.matrix = previousMatrix;
        }
    }
}
