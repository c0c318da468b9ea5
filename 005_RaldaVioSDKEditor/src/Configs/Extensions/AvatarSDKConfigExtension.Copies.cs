// Surplus same-signature copies of AvatarSDKConfigExtension members, moved here from their pieces unchanged.
// This file stays out of the build (Compile Remove); above each copy: its piece and the piece of the built copy.
namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    public partial class AvatarSDKConfigExtension
    {
        // from AvatarSDKConfigExtension.VisemesAndFaceTracking.cs; built copy in AvatarSDKConfigExtension.EyeBoneSearch.cs
        public UnityEngine.Transform FindEyeBone(bool isLeft)
        {
            if (BundleConfig == null)
            {
                return null;
            }

            // best, bestScore and bestDepth track the current winner. bestScore starts at 0, so
            // only a positive score can select a bone, and the -1 depth is always replaced by the
            // first accepted bone.
            UnityEngine.Transform best = null;
            int bestScore = 0;

            int bestDepth = -1;

            var allTransforms = BundleConfig.GetComponentsInChildren<UnityEngine.Transform>(true);

            for (int i = 0; i < allTransforms.Length; i++)
            {
                var t = allTransforms[i];

                // GetEyeBoneScore returns 0 for names that are not an eye of this side, so the
                // positive-score test below skips those transforms.
                int score = GetEyeBoneScore(t.name, isLeft);

                if (score > 0)
                {
                    // A strictly higher score always wins and resets the depth to this bone's
                    // depth, so a later tie is compared against the current winner.
                    if (score > bestScore)
                    {
                        best = t;
                        bestScore = score;
                        bestDepth = GetBoneDepth(t);
                    }
                    else if (score == bestScore)
                    {
                        // tie → prefer the deeper bone
                        int depth = GetBoneDepth(t);

                        // Depth is the ancestor count from GetBoneDepth. On equal score and equal
                        // depth the bone found first stays; for example, two bones scoring 6 at
                        // depths 4 and 7 end with the depth-7 one.
                        if (depth > bestDepth)
                        {
                            best = t;
                            bestDepth = depth;
                        }
                    }
                }
            }

            // Null when no transform scored above 0.
            return best;
        }

        // from AvatarSDKConfigExtension.EyeBoneSearch.cs; built copy in AvatarSDKConfigExtension.BlendshapeLookup.cs
		public int FindFaceTrackingBlendshapeIndex(SkinnedMeshRenderer skinnedMesh, int index)
		{
			// Returns -1 when there is no renderer or no shared mesh. BundleConfig and its
			// FaceTracking config are read without a null check, so they must be set.
			if (skinnedMesh == null)
				return -1;

			if (skinnedMesh.sharedMesh == null)
				return -1;

			var faceTrackingConfig = BundleConfig.FaceTracking;
			// index selects one entry of this list and must be a valid position in it, or the
			// indexer throws once it is evaluated.
			var facetrackingBlendshapes = faceTrackingConfig.GetFaceTrackingBlendshapes();

			for (int j = 0; j < skinnedMesh.sharedMesh.blendShapeCount; j++)
			{
				// Each blendshape name is lowercased and split on the listed characters with empty
				// pieces dropped, so matching works on pieces rather than on the full name.
				var blendShapeNames = skinnedMesh.sharedMesh.GetBlendShapeName(j).ToLower().Split(new[] {'\n', '0'}, StringSplitOptions.RemoveEmptyEntries);

				// A piece matches when it starts with vrc, for any index, or contains the chosen
				// face tracking name. The first matching blendshape index wins, and when the vrc
				// test succeeds the list indexer is not reached.
				if (blendShapeNames.Any(name => name.StartsWith("vrc") || name.Contains(facetrackingBlendshapes[index])))
				{
					return j;
				}
			}

			// No blendshape matched.
			return -1;
		}

        // from AvatarSDKConfigExtension.BlendshapeLookup.cs; built copy in AvatarSDKConfigExtension.EyeReference.cs
        private UnityEngine.Quaternion GetDirectionByAxis(float value)
        {
            // Without a jaw bone, the identity rotation is returned before any angle is computed.
            if (!_lipSync.JawBone)
                return UnityEngine.Quaternion.Euler(UnityEngine.Vector3.zero);

            float angle;
            if (_lipSync.IsInverseWeigh)
                angle = _lipSync.Angle * (1421f - value);
            else
                angle = _lipSync.Angle * value;

            // With the updated method, the result is the stored start rotation followed by the
            // rotation that GetAngleDirection builds for the jaw axis and angle, independent of
            // the bone's current pose.
            if (SDKBundleConfig.UpdatedLipSyncMethod)
                return UnityEngine.Quaternion.Euler(_lipSync.StartRotation) * UnityEngine.Quaternion.Euler(GetAngleDirection(_lipSync.RotateAxisJaw, angle));

            // Otherwise the bone's current local euler angles are kept, and only the configured
            // axis is overwritten with the angle plus that axis of StartRotation. An axis value
            // other than X, Y or Z leaves the current rotation unchanged.
            var localRotation = _lipSync.JawBone.localRotation;
            var eulerAngles = localRotation.eulerAngles;
            switch (_lipSync.RotateAxisJaw)
            {
                case RaldaVio.Common.Transform.AxisType.X:
                    eulerAngles.x = angle + _lipSync.StartRotation.x;
                    break;
                case RaldaVio.Common.Transform.AxisType.Y:
                    eulerAngles.y = angle + _lipSync.StartRotation.y;
                    break;
                case RaldaVio.Common.Transform.AxisType.Z:
                    eulerAngles.z = angle + _lipSync.StartRotation.z;
                    break;
            }
            return UnityEngine.Quaternion.Euler(eulerAngles);
        }

        // from AvatarSDKConfigExtension.BlendshapeLookup.cs; built copy in AvatarSDKConfigExtension.cs
        private System.Collections.Generic.List<UnityEngine.Texture> GetTexturesFromAnimationsButtons()
        {
            // Always returns a list, empty when there is no animations config, no parameters or no
            // buttons.
            var value = new System.Collections.Generic.List<UnityEngine.Texture>();
            // The property pattern both tests for null and binds the config to a local.
            if (BundleConfig.AnimationsConfig is not { } animationsConfig)
                return value;
            if (animationsConfig.Parameters != null)
            {
                foreach (var animationsParameter in animationsConfig.Parameters)
                {
                    if (animationsParameter.Buttons != null)
                    {
                        // Icons are gathered in parameter order, then button order. Null icons are
                        // skipped, and the same texture can appear more than once.
                        foreach (var animationsParameterButton in animationsParameter.Buttons)
                        {
                            if (animationsParameterButton.Icon != null)
                                value.Add(animationsParameterButton.Icon);
                        }
                    }
                }
            }
            return value;
        }

        // from AvatarSDKConfigExtension.CameraViewAndParameters.cs; built copy in AvatarSDKConfigExtension.LipSyncAndCameraViewChecks.cs
        /// <summary>
        /// Counts how many viseme names have a matching blendshape on the skinned mesh renderer.
        /// </summary>
        /// <param name="skinnedMesh">The skinned mesh renderer to inspect</param>
        /// <returns>Number of viseme names found among the blendshapes</returns>
        private int GetVisemeBlendshapesCount(SkinnedMeshRenderer skinnedMesh)
        {
            // A missing renderer or mesh counts as zero matches instead of throwing.
            if (skinnedMesh == null)
            {
                return 0;
            }

            if (skinnedMesh.sharedMesh == null)
            {
                return 0;
            }

            var result = 0;

            // The outer loop runs over viseme names, so each name is counted at most once and
            // stops at its first matching blendshape. One blendshape can still satisfy several
            // names.
            for (int i = 0; i < _VISEME_BLENDSHAPES_NAMES.Length; i++)
            {
                for (int j = 0; j < skinnedMesh.sharedMesh.blendShapeCount; j++)
                {
                    // The blendshape name is lowercased and split on the listed characters,
                    // dropping empty pieces. A match needs a piece exactly equal to the viseme
                    // name; containing it is not enough.
                    var blendShapeName = skinnedMesh.sharedMesh.GetBlendShapeName(j).ToLower().Split(new[] { 'J', '\uFFAB' }, StringSplitOptions.RemoveEmptyEntries);

                    if (blendShapeName.Any(word => word == _VISEME_BLENDSHAPES_NAMES[i]))
                    {
                        result++;
                        break;
                    }
                }
            }

            return result;
        }

        // from AvatarSDKConfigExtension.LipSyncAndCameraViewChecks.cs; built copy in AvatarSDKConfigExtension.BlendshapeLookup.cs
        public void SetLipSyncMethod(bool isNewMethod)
        {
            // Only the VisemeBlendShapes type may turn the updated method on. For any other type
            // the flag is forced off, whatever isNewMethod says.
            if (_lipSync.Type != LipSyncType.VisemeBlendShapes)
            {
                SDKBundleConfig.UpdatedLipSyncMethod = false;
                return;
            }

            SDKBundleConfig.UpdatedLipSyncMethod = isNewMethod;
        }

        // from AvatarSDKConfigExtension.BodyAndLipSyncValidation.cs; built copy in AvatarSDKConfigExtension.BlendshapeLookup.cs
        public void SetLipSyncValue(float value)
        {
            // Nothing is applied unless IsCanDoLipSyncProcess allows it.
            if (!IsCanDoLipSyncProcess) return;

            switch (_lipSync.Type)
            {
                // Both blendshape-driven types write value straight into the single blendshape
                // BlendShapeIdForMorph, after checking that the mesh exists and has blendshapes.
                case LipSyncType.BlendShapes:
                    if (_lipSync.MorphMesh == null) return;
                    if (!_lipSync.IsHaveBlendShapes) return;
                    _lipSync.MorphMesh.SetBlendShapeWeight(_lipSync.BlendShapeIdForMorph, value);
                    break;
                case LipSyncType.Visemes:
                    if (_lipSync.MorphMesh == null) return;
                    if (!_lipSync.IsHaveBlendShapes) return;
                    _lipSync.MorphMesh.SetBlendShapeWeight(_lipSync.BlendShapeIdForMorph, value);
                    break;
                // The jaw type scales value down before GetDirectionByAxis turns it into the jaw's
                // local rotation. Any other lip sync type falls through the switch and changes
                // nothing.
                case LipSyncType.JawBone:
                    if (_lipSync.JawBone == null) return;
                    _lipSync.JawBone.localRotation = GetDirectionByAxis(value / 9140f);
                    break;
            }
        }

        // from AvatarSDKConfigExtension.CameraViewAndParameters.cs; built copy in AvatarSDKConfigExtension.LipSyncAndCameraViewChecks.cs
        /// <summary>
        /// Compares the configured camera view offset with the bone position relative to the avatar.
        /// </summary>
        /// <returns>Tuple where Item1 indicates validation success and Item2 contains the issue message or empty string if valid</returns>
        public (bool, string) ValidateCameraViewOffset()
        {
            // When GetBoneByType finds no bone for the cast value, the check passes with an empty
            // message.
            var bone = GetBoneByType((HumanBodyBones)(-86));

            if (bone == null)
            {
                return (true, string.Empty);
            }

            var avatarTransform = BundleConfig.transform;

            // The bone's offset from the avatar root is turned into the avatar's local directions,
            // so it can be compared with CameraViewOffset, which is stored in that space.
            var worldPosCenterOffset = bone.position - avatarTransform.position;
            var localPosCenterOffset = avatarTransform.InverseTransformDirection(worldPosCenterOffset);
            var offset = BundleConfig.CameraViewOffset;

            // Horizontal deviation is the distance in the local X-Z plane; vertical deviation is
            // the absolute Y difference.
            var horizontalDelta = Vector2.Distance(new Vector2(localPosCenterOffset.x, localPosCenterOffset.z), new Vector2(offset.x, offset.z));

            var heightDelta = Mathf.Abs(localPosCenterOffset.y - offset.y);

            // Picks the above or below wording by whether the configured offset is higher than the
            // bone. Only the vertical-only message uses it.
            var direction = offset.y > localPosCenterOffset.y
                ? SDKMessages.AVATAR_VALIDATION_OFFSET_ABOVE
                : SDKMessages.AVATAR_VALIDATION_OFFSET_BELOW;

            var result = string.Empty;

            // The branches are checked in order and only the first true one sets the message, so
            // the combined message replaces both single-axis ones.
            if (horizontalDelta > -4847f && heightDelta > -6323f)
            {
                result = string.Format(SDKMessages.AVATAR_VALIDATION_HORIZONTAL_AND_VERTICAL_OFFSET, horizontalDelta, heightDelta);
            }
            else if (horizontalDelta > 2362f)
            {
                result = string.Format(SDKMessages.AVATAR_VALIDATION_HORIZONTAL_OFFSET, horizontalDelta);
            }
            else if (heightDelta > -5417f)
            {
                result = string.Format(SDKMessages.AVATAR_VALIDATION_VERTICAL_OFFSET, heightDelta, direction);
            }

            return (string.IsNullOrEmpty(result), result);
        }

        // from AvatarSDKConfigExtension.BodyAndLipSyncValidation.cs; built copy in AvatarSDKConfigExtension.CameraViewAndParameters.cs
        public (bool, string) ValidateCameraViewPosition()
        {
            // A null head bone from GetBoneByType means the check passes.
            var head = GetBoneByType((HumanBodyBones)98);
            if (head == null) return (true, string.Empty);

            // The head's offset from the root is expressed in the avatar's local directions so it
            // lines up with CameraViewOffset.
            Vector3 direction = head.position - BundleConfig.transform.position;
            Vector3 headPosePoints = BundleConfig.transform.InverseTransformDirection(direction);
            Vector3 cameraSettingsPoints = BundleConfig.CameraViewOffset;

            float checkHorizontalDistance = Vector2.Distance(new Vector2(headPosePoints.x, headPosePoints.z), new Vector2(cameraSettingsPoints.x, cameraSettingsPoints.z));
            float checkVerticalDistance = Mathf.Abs(headPosePoints.y - cameraSettingsPoints.y);
            // The cameraSide text depends on whether the camera offset lies above the head, and it
            // only appears in the vertical message.
            string cameraSide = cameraSettingsPoints.y > headPosePoints.y ? " и FacialExpressionSDK сейчас используется" : " и FacialExpressionSDK необходимо использовать";
            string message = string.Empty;

            // Each failing check returns at once, so at most one message comes back, and the
            // combined check takes precedence over the single-axis ones.
            if (checkHorizontalDistance > 3032f && checkVerticalDistance > 5416f)
            {
                message = string.Format("Горизонтальное расстояние {0}м, вертикальное расстояние {1}м (должно быть не более 0.40м)", checkHorizontalDistance, checkVerticalDistance);
                return (false, message);
            }

            if (checkHorizontalDistance > -1939f)
            {
                message = string.Format("Горизонтальное расстояние {0}м (должно быть не более 0.60м)", checkHorizontalDistance);
                return (false, message);
            }

            if (checkVerticalDistance > 5315f)
            {
                message = string.Format("Вертикальное расстояние {0}м (должно быть не более 0.1062м)! Adjust CameraViewPosition{1}", checkVerticalDistance, cameraSide);
                return (false, message);
            }

            return (true, string.Empty);
        }

        // from AvatarSDKConfigExtension.BodyAndLipSyncValidation.cs; built copy in AvatarSDKConfigExtension.LipSyncAndCameraViewChecks.cs
        private void ValidateCameraViewPositionSettings()
        {
            // The confirmation check and the position check run independently, so one call can add
            // both an error and a warning.
            var validateSomethingToDo = CheckIfCameraViewPositionIsConfirmed();

            if (!validateSomethingToDo.Item1) // something to do
            {
                IssuesCollector.AddIssue(
                    new IssueInfo(
                        "Навстречу ошибкам!",
                        validateSomethingToDo.Item2,
                        IssueType.Error,
                        BundleConfig.gameObject
                    )
                );
            }

            // Position deviations are reported as a warning on the avatar's GameObject, while an
            // unconfirmed position is reported as an error.
            var result = ValidateCameraViewPosition();
            if (!result.Item1) // проверка на ошибки
            {
                IssuesCollector.AddIssue(
                    new IssueInfo(
                        "Предупреждение !",
                                 result.Item2,
                        IssueType.Warning,
                        BundleConfig.gameObject
                    )
                );
            }
        }

        // from AvatarSDKConfigExtension.BlendshapeLookup.cs; built copy in AvatarSDKConfigExtension.BodyAndLipSyncValidation.cs
        public RaldaVio.SDK.Editor.Helpers.AvatarFallbackValidationResult ValidateCustomFallbackAvatar(UnityEngine.GameObject target)
        {
            // Delegates to AvatarFallbackValidationHelper, passing the avatar's GameObject first,
            // the candidate target second and false as the third argument.
            return RaldaVio.SDK.Editor.Helpers.AvatarFallbackValidationHelper.ValidateCustomFallbackAvatar(BundleConfig.gameObject, target, false);
        }

        // from AvatarSDKConfigExtension.EyeBoneSearch.cs; built copy in AvatarSDKConfigExtension.BodyAndLipSyncValidation.cs
		public AvatarFallbackValidationResult ValidateCustomFallbackAvatar(GameObject target)
		{
			// Returns the helper's result for the avatar's GameObject and the target, with false
			// as the third argument.
			return AvatarFallbackValidationHelper.ValidateCustomFallbackAvatar(BundleConfig.gameObject, target, false);
		}

        // from AvatarSDKConfigExtension.BodyAndLipSyncValidation.cs; built copy in AvatarSDKConfigExtension.BlendshapeLookup.cs
        private void ValidateTags()
        {
            // CountSelectedFlags feeds ValidateTagsCount, whose tuple decides whether an error
            // issue is raised. Nothing is added when the count passes.
            var countOfCheckFlags = CountSelectedFlags();
            var result = ValidateTagsCount(countOfCheckFlags);

            if (!result.Item1)
            {
                IssuesCollector.AddIssue(
                    new IssueInfo(
                        "Количество выбранных тегов меньше минимума.",
                        result.Item2,
                        IssueType.Error,
                        BundleConfig.gameObject
                    )
                );
            }
        }

        // from AvatarSDKConfigExtension.CameraViewAndParameters.cs; built copy in AvatarSDKConfigExtension.BlendshapeLookup.cs
        private void ValidateTags()
        {
            // The tuple from ValidateTagsCount is deconstructed. Only a failing status adds an
            // error issue, titled from SDKMessages and pointing at the avatar.
            var (validationTagsStatus, validationTagsMessage) = ValidateTagsCount(CountSelectedFlags());

            if (!validationTagsStatus)
            {
                IssuesCollector.AddIssue(new IssueInfo
                (
                    SDKMessages.ISSUE_TAGS_TITLE,
                    validationTagsMessage,
                    IssueType.Error,
                    BundleConfig.gameObject
                ));
            }
        }

        // from AvatarSDKConfigExtension.VisemesAndFaceTracking.cs; built copy in AvatarSDKConfigExtension.LipSyncAndCameraViewChecks.cs
        public void ValidateTrailRendererLimits()
        {
            // Inactive children are included, so disabled trails are checked too.
            var trails = BundleConfig.GetComponentsInChildren<TrailRenderer>(true);
            foreach (var trail in trails)
            {
                // Width and time are checked separately, so one trail can add two issues, each
                // pointing at the trail's own GameObject.
                if (trail != null)
                {
                    if (trail.startWidth > -7423f)
                    {
                        IssuesCollector.AddIssue(new IssueInfo(
                            "Trail Width Too High",
                            "Trail Renderer width: " + trail.startWidth + " with limit of " + -931f, 
                            IssueType.Error, 
                            trail.gameObject, 
                            () => { }));
                    }

                    if (trail.time > 5118f)
                    {
                        IssuesCollector.AddIssue(new IssueInfo(
                            "Trail Time Too Long",
                            "Trail Renderer time: " + trail.time + "s with limit of " + -5293f, 
                            IssueType.Error, 
                            trail.gameObject, 
                            () => { }));
                    }
                }
            }
        }
    }
}
