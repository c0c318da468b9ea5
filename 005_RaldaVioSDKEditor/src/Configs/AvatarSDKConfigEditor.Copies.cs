// Surplus same-signature copies of AvatarSDKConfigEditor members, moved here from their pieces unchanged.
// This file stays out of the build (Compile Remove); above each copy: its piece and the piece of the built copy.
namespace RaldaVio.SDK.Editor.Configs
{
    public partial class AvatarSDKConfigEditor
    {
        // from AvatarSDKConfigEditor.BlinkTypeAndEyeTracking.cs; built copy in AvatarSDKConfigEditor.EyeMovementTestAndCameraPosition.cs
        private void ApplyEyeMovementTest(Bundles.Configs.Avatar.EyeMovementConfig eyeMovement)
        {
            // Starts the test on the first call, then applies test values to bones and to gaze
            // blend shapes according to the gaze type, and to the eye-close shapes only when
            // BlinkType is BlendShapes. Starting comes first so that the Save calls in
            // StartEyeMovementTest see the pose before any test value has been written.
            if (!_eyeMovementTestIsStarted)
            {
                StartEyeMovementTest(eyeMovement);
            }

            // The two checks are independent, so when both predicates hold for the type, bones and
            // blend shapes are both updated in this call.
            if (IsEyeMovementUseBones(eyeMovement))
            {
                ApplyEyeMovementTestToBones(eyeMovement);
            }

            if (IsEyeMovementUseBlendShapes(eyeMovement))
            {
                ApplyEyeMovementTestToBlendShapes(eyeMovement);
            }

            if (eyeMovement.BlinkType == BlinkingType.BlendShapes)
            {
                ApplyEyeCloseTestToBlendShapes(eyeMovement);
            }
        }

        // from AvatarSDKConfigEditor.TagsAndMenuButton.cs; built copy in AvatarSDKConfigEditor.EyeMovementTestAndCameraPosition.cs
        private void ApplyEyeMovementTest(EyeMovementConfig eyeMovement)
        {
            // Same order as above: start on first use, then bones, then gaze blend shapes, each
            // guarded by its own predicate.
            if (!_eyeMovementTestIsStarted)
            {
                StartEyeMovementTest(eyeMovement);
            }

            if (IsEyeMovementUseBones(eyeMovement))
            {
                ApplyEyeMovementTestToBones(eyeMovement);
            }

            if (IsEyeMovementUseBlendShapes(eyeMovement))
            {
                ApplyEyeMovementTestToBlendShapes(eyeMovement);
            }

            // Eye-close weights are written last and only for BlendShapes blinking. Any other
            // BlinkType ends the call here.
            if (eyeMovement.BlinkType != BlinkingType.BlendShapes)
            {
                return;
            }

            ApplyEyeCloseTestToBlendShapes(eyeMovement);
        }

        // from AvatarSDKConfigEditor.InspectorAndGazeSettings.cs; built copy in AvatarSDKConfigEditor.EyeMovementTestAndCameraPosition.cs
        private void ApplyEyeMovementTest(EyeMovementConfig eyeMovement)
        {
            // Needs a test mesh, otherwise nothing happens. A single weight, _eyeMovementTestClose
            // scaled by a fixed factor, is written to both EyeCloseLeft and EyeCloseRight, so the
            // two eyes match. No gaze shape or bone is touched.
            if (_eyeMovementTestMesh == null) return;

            float weight = _eyeMovementTestClose * -85f;
            SetEyeMovementTestWeight(eyeMovement.EyeCloseLeft, weight);
            SetEyeMovementTestWeight(eyeMovement.EyeCloseRight, weight);
        }

        // from AvatarSDKConfigEditor.AnimationsSettings.cs; built copy in AvatarSDKConfigEditor.EyeMovementAndBlinkingSettings.cs
        private void ApplyEyeMovementTestToBlendShapes(EyeMovementConfig eyeMovement)
        {
            // Without a test mesh there is nothing to write to, so the call returns.
            if (_eyeMovementTestMesh == null)
            {
                return;
            }

            // Only the two eye-close fields are written here, both with the same value derived
            // from _eyeMovementTestClose by a fixed factor. No gaze shape is set.
            float _close = _eyeMovementTestClose * 29.75f;

            SetEyeMovementTestWeight(eyeMovement.EyeCloseLeft, _close);
            SetEyeMovementTestWeight(eyeMovement.EyeCloseRight, _close);
        }

        // from AvatarSDKConfigEditor.EyeMovementTestAndCameraPosition.cs; built copy in AvatarSDKConfigEditor.EyeMovementAndBlinkingSettings.cs
        /// <summary>
        /// Applies current test values to eye blend shapes
        /// </summary>
        /// <param name="eyeMovement">Eye movement configuration</param>
        private void ApplyEyeMovementTestToBlendShapes(EyeMovementConfig eyeMovement)
        {
            // Returns when no test mesh exists, since every weight below is written to that mesh.
            if (_eyeMovementTestMesh == null)
                return;

            float horizontalRotation = GetEyeMovementTestHorizontal();
            // The horizontal weight grows with the magnitude of the test value and with
            // GazeRangeHorizontal. The sign of the value only affects which pair of shapes
            // receives it.
            var gazeHorizontalRange = Mathf.Abs(horizontalRotation) * eyeMovement.GazeRangeHorizontal * 8044f;

            // Check direction to determine which shapes to apply
            bool rightSide = horizontalRotation > 650f;
            // A single threshold splits the two cases. Above it, EyeLookInLeft and EyeLookOutRight
            // get the computed weight and the other pair gets fixed values. Otherwise the roles
            // swap.
            SetEyeMovementTestWeight(eyeMovement.EyeLookInLeft, rightSide ? gazeHorizontalRange : 3857f);
            SetEyeMovementTestWeight(eyeMovement.EyeLookOutRight, rightSide ? gazeHorizontalRange : 822f);
            SetEyeMovementTestWeight(eyeMovement.EyeLookOutLeft, rightSide ? 7473f : gazeHorizontalRange);
            SetEyeMovementTestWeight(eyeMovement.EyeLookInRight, rightSide ? 1596f : gazeHorizontalRange);

            // Handle vertical eye movement
            // Get vertical test value and apply appropriate gaze range
            var verticalRotation = _eyeMovementTestVertical;
            // The vertical range is chosen by the same comparison that sets downSide:
            // GazeRangeVertical.y above the threshold and .x otherwise. The magnitude and the
            // chosen shapes therefore refer to one direction.
            var gazeVerticalRange = Mathf.Abs(verticalRotation) * ((verticalRotation > 8074f) ? eyeMovement.GazeRangeVertical.y : eyeMovement.GazeRangeVertical.x) * -2648f;

            // Check direction to determine which shapes to apply
            bool downSide = verticalRotation > 8074f;
            // As with the horizontal pairs, EyeLookUpLeft and EyeLookUpRight take the computed
            // weight when downSide holds, and the down pair takes it otherwise.
            SetEyeMovementTestWeight(eyeMovement.EyeLookUpLeft, downSide ? gazeVerticalRange : 1051f);
            SetEyeMovementTestWeight(eyeMovement.EyeLookUpRight, downSide ? gazeVerticalRange : 1350f);
            SetEyeMovementTestWeight(eyeMovement.EyeLookDownLeft, downSide ? -4255f : gazeVerticalRange);
            SetEyeMovementTestWeight(eyeMovement.EyeLookDownRight, downSide ? -1787f : gazeVerticalRange);
        }

        // from AvatarSDKConfigEditor.BlinkingAndGazeGUI.cs; built copy in AvatarSDKConfigEditor.EyeMovementTestAndCameraPosition.cs
        /// <summary>
        /// Assigns only empty bones or forcefully assigns eye bone.
        /// </summary>
        void AutoAssignEyeBone(SerializedProperty eyeMovementProperty, string fieldName, HumanBodyBones boneType, bool isLeft,
            bool isOnlyEmpty)
        {
            // The property is looked up by fieldName. An unknown name makes the call do nothing.
            var prop = eyeMovementProperty.FindPropertyRelative(fieldName);
            if (prop == null)
            {
                return;
            }
            
            // With isOnlyEmpty, a reference that is already set is kept. Without it, an existing
            // bone is replaced whenever a new one is found.
            if (isOnlyEmpty)
            {
                if (prop.objectReferenceValue != null)
                {
                    return;
                }
            }
            // The humanoid bone for boneType is tried first, and Extension.FindEyeBone(isLeft)
            // only as a fallback. The Unity object bool check treats a destroyed object like null.
            var findBone = GetBoneByType(boneType);

            if (!findBone)
            {
                findBone = Extension.FindEyeBone(isLeft);
            }
            
            // Nothing is written when both searches fail, so a previous reference survives. The
            // change is made on the SerializedProperty only, so the caller has to apply the
            // serialized object for it to reach the target.
            if (findBone)
            {
                prop.objectReferenceValue = findBone;
            }
        }

        // from AvatarSDKConfigEditor.AttributesAndEyeMovementTest.cs; built copy in AvatarSDKConfigEditor.TransitionParameterAndCameraOffset.cs
        private void AutoAssignEyeMovement(SerializedProperty eyeMovementProperty,
            RaldaVio.Bundles.Configs.Avatar.EyeMovementConfig eyeMovement)
        {
            // Bone assignment runs for UseBones and Both, and mesh plus gaze blend-shape
            // assignment runs for UseBlendShapes and Both, so Both gets both. True is passed to
            // AutoAssignEyeBones and as isOnlyEmpty to AutoAssignGazeBlendShapes.
            if (eyeMovement.EyeMovType == EyeMovementType.UseBones || eyeMovement.EyeMovType == EyeMovementType.Both)
            {
                AutoAssignEyeBones(eyeMovementProperty, true);
            }

            if (eyeMovement.EyeMovType == EyeMovementType.UseBlendShapes || eyeMovement.EyeMovType == EyeMovementType.Both)
            {
                AutoAssignEyeSkinnedMesh(eyeMovementProperty);
                // Gaze shapes are looked up only after the mesh field has been filled, and only
                // when the mesh reports blend shapes.
                if (eyeMovement.IsHaveBlendShapes)
                {
                    AutoAssignGazeBlendShapes(eyeMovementProperty, eyeMovement.BlinkSkinMesh, true);
                }
            }
        }

        // from AvatarSDKConfigEditor.InspectorAndGazeSettings.cs; built copy in AvatarSDKConfigEditor.TransitionParameterAndCameraOffset.cs
        private void AutoAssignEyeMovement(SerializedProperty eyeMovementProperty, EyeMovementConfig eyeMovement)
        {
            // Same split by type. OnlyBones assigns bones only. OnlyBlendShapes assigns the mesh
            // and, when it has blend shapes, the gaze shapes. BoneAndBlendShapes runs both
            // branches.
            if ((eyeMovement.EyeMovType == EyeMovementType.BoneAndBlendShapes || eyeMovement.EyeMovType == EyeMovementType.OnlyBones))
                AutoAssignEyeBones(eyeMovementProperty, true);

            if ((eyeMovement.EyeMovType == EyeMovementType.BoneAndBlendShapes || eyeMovement.EyeMovType == EyeMovementType.OnlyBlendShapes))
            {
                AutoAssignEyeSkinnedMesh(eyeMovementProperty);

                if (eyeMovement.IsHaveBlendShapes)
                    AutoAssignGazeBlendShapes(eyeMovementProperty, eyeMovement.BlinkSkinMesh, true);
            }
        }

        // from AvatarSDKConfigEditor.BlinkingAndGazeGUI.cs; built copy in AvatarSDKConfigEditor.GesturesSettingsAndBlendShapeAutoAssign.cs
        void AutoAssignGazeBlendShapes(SerializedProperty eyeMovementProperty, SkinnedMeshRenderer? skinnedMesh, bool isOnlyEmpty)
        {
            // Eight lookups, one per eye and direction, each paired with its own candidate-name
            // list from Extension. isOnlyEmpty is passed through unchanged:
            // DrawGazeBlendShapesSettings passes false from its auto-assign button, and
            // AutoAssignEyeMovement passes true.
            AutoAssignBlendShape(eyeMovementProperty, ConfigInspectorNames.TextForEyeLookUpLeft, skinnedMesh,
                Extension._EYE_LOOK_UP_LEFT_NAMES, isOnlyEmpty);
            AutoAssignBlendShape(eyeMovementProperty, ConfigInspectorNames.TextForEyeLookUpRight, skinnedMesh,
                Extension._EYE_LOOK_UP_RIGHT_NAMES, isOnlyEmpty);
            AutoAssignBlendShape(eyeMovementProperty, ConfigInspectorNames.TextForEyeLookDownLeft, skinnedMesh,
                Extension._EYE_LOOK_DOWN_LEFT_NAMES, isOnlyEmpty);
            AutoAssignBlendShape(eyeMovementProperty, ConfigInspectorNames.TextForEyeLookDownRight, skinnedMesh,
                Extension._EYE_LOOK_DOWN_RIGHT_NAMES, isOnlyEmpty);
            AutoAssignBlendShape(eyeMovementProperty, ConfigInspectorNames.TextForEyeLookInLeft, skinnedMesh,
                Extension._EYE_LOOK_IN_LEFT_NAMES, isOnlyEmpty);
            AutoAssignBlendShape(eyeMovementProperty, ConfigInspectorNames.TextForEyeLookInRight, skinnedMesh,
                Extension._EYE_LOOK_IN_RIGHT_NAMES, isOnlyEmpty);
            AutoAssignBlendShape(eyeMovementProperty, ConfigInspectorNames.TextForEyeLookOutLeft, skinnedMesh,
                Extension._EYE_LOOK_OUT_LEFT_NAMES, isOnlyEmpty);
            AutoAssignBlendShape(eyeMovementProperty, ConfigInspectorNames.TextForEyeLookOutRight, skinnedMesh,
                Extension._EYE_LOOK_OUT_RIGHT_NAMES, isOnlyEmpty);
        }

        // from AvatarSDKConfigEditor.AnimationsSettings.cs; built copy in AvatarSDKConfigEditor.GesturesSettingsAndBlendShapeAutoAssign.cs
        private void ClearBlendShapes(SerializedProperty eyeMovementProperty)
        {
            // Clears six fields: both eye-close names and the four in/out gaze names. The up and
            // down gaze names are left as they are.
            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeCloseLeft));
            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeCloseRight));

            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookOutRight));
            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookInRight));
            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookOutLeft));
            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookInLeft));
        }

        // from AvatarSDKConfigEditor.GestureListsAndAnimatorActions.cs; built copy in AvatarSDKConfigEditor.GesturesSettingsAndBlendShapeAutoAssign.cs
        private void ClearBlendShapes(SerializedProperty eyeMovementProperty)
        {
            // Clears only the two fields named by BLEND_SHAPE_RIGHT_EYE_BONE and
            // BLEND_SHAPE_LEFT_EYE_BONE.
            ClearBlendShape(eyeMovementProperty, BLEND_SHAPE_RIGHT_EYE_BONE);
            ClearBlendShape(eyeMovementProperty, BLEND_SHAPE_LEFT_EYE_BONE);
        }

        // from AvatarSDKConfigEditor.AnimationsSettings.cs; built copy in AvatarSDKConfigEditor.EyeMovementAndBlinkingSettings.cs
        private void ClearGazeBlendShapes(SerializedProperty eyeMovementProperty)
        {
            // Clears the eight Gaze fields through ClearBlendShape: the minus and plus horizontal
            // fields for each eye, and the up and down vertical fields for each eye.
            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.GazeHorizontalLeftMinus));
            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.GazeHorizontalLeftPlus));
            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.GazeHorizontalRightMinus));
            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.GazeHorizontalRightPlus));
            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.GazeVerticalDownLeft));
            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.GazeVerticalDownRight));
            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.GazeVerticalUpLeft));
            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.GazeVerticalUpRight));
        }

        // from AvatarSDKConfigEditor.BlinkTypeAndEyeTracking.cs; built copy in AvatarSDKConfigEditor.EyeMovementAndBlinkingSettings.cs
        private void ClearGazeBlendShapes(SerializedProperty eyeMovementProperty)
        {
            // Clears the same eight EyeLook fields that the gaze blend-shape section draws as
            // dropdowns and checks for missing names.
            ClearBlendShape(eyeMovementProperty, nameof(Bundles.Configs.Avatar.EyeMovementConfig.EyeLookUpLeft));
            ClearBlendShape(eyeMovementProperty, nameof(Bundles.Configs.Avatar.EyeMovementConfig.EyeLookDownLeft));
            ClearBlendShape(eyeMovementProperty, nameof(Bundles.Configs.Avatar.EyeMovementConfig.EyeLookInLeft));
            ClearBlendShape(eyeMovementProperty, nameof(Bundles.Configs.Avatar.EyeMovementConfig.EyeLookOutLeft));
            ClearBlendShape(eyeMovementProperty, nameof(Bundles.Configs.Avatar.EyeMovementConfig.EyeLookUpRight));
            ClearBlendShape(eyeMovementProperty, nameof(Bundles.Configs.Avatar.EyeMovementConfig.EyeLookDownRight));
            ClearBlendShape(eyeMovementProperty, nameof(Bundles.Configs.Avatar.EyeMovementConfig.EyeLookInRight));
            ClearBlendShape(eyeMovementProperty, nameof(Bundles.Configs.Avatar.EyeMovementConfig.EyeLookOutRight));
        }

        // from AvatarSDKConfigEditor.MenuButtonAndEyeMovementGUI.cs; built copy in AvatarSDKConfigEditor.GesturesSettingsAndBlendShapeAutoAssign.cs
        private void ClearStringProperty(SerializedProperty eyeMovementProperty, string fieldName)
        {
            // Sets the named string field to empty, and ignores an unknown fieldName. An empty
            // string is what IsAnyBlendShapeMissing and DrawBlendShapeDropdown treat as
            // unassigned. No apply happens here.
            var property = eyeMovementProperty.FindPropertyRelative(fieldName);

            if (property != null)
            {
                property.stringValue = string.Empty;
            }
        }

        // from AvatarSDKConfigEditor.TagsAndMenuButton.cs; built copy in AvatarSDKConfigEditor.AnimationsSettings.cs
        private void DrawAnimationsSettings()
        {
            // SyncMainAnimatorRef runs before anything else, even when the foldout is closed.
            SyncMainAnimatorRef();

            EditorGUILayout.BeginVertical(EditorStyles.helpBox);
            // The foldout state lives in Target.AnimationsIsOpen, passed by ref. Each early return
            // below first ends the vertical begun above, so the layout stays balanced.
            GUIHelper.DrawOpenButton("Animations Settings", ref Target.AnimationsIsOpen, EditorStyles.boldLabel);

            if (!Target.AnimationsIsOpen)
            {
                EditorGUILayout.EndVertical();
                return;
            }

            // Every draw of the open section collects the animators under BundleConfig and hands
            // them to _transitionsHelper, whose parameter lookups further down work from them.
            Animator[] animators = BundleConfig.GetComponentsInChildren<Animator>();

            _transitionsHelper.SetupExistedTransitionParameters(animators);

            // A missing AnimationsConfig is created and the section ends for this draw. Its
            // contents appear on the next repaint.
            if (BundleConfig.AnimationsConfig == null)
            {
                BundleConfig.AnimationsConfig = new AnimationsConfig();

                EditorGUILayout.EndVertical();
                return;
            }

            AnimationsConfig animationsConfig = BundleConfig.AnimationsConfig;

            EditorGUILayout.Space(10);
            EditorGUILayout.HelpBox("Here you can Setup behaviour of different Animator Parameters and Buttons Menu related to these Parameters.\n" +
                                    "Buttons with name started from \"AA_\" will not be shown in Avatar's Menu itself, so you can use them at your own convenience.", MessageType.Info);

            EditorGUILayout.Space(-5);
            // The button appends each existing animator parameter that is not yet used, converted
            // to a TransitionParameter. When there are none, it only logs.
            if (GUILayout.Button("I do not see Some Parameters/New Created Parameters to add...", GUILayout.Height(-2)))
            {
                List<ExistedTransitionParameter> existedParameters = _transitionsHelper.GetNotUsedTransitions(BundleConfig.AnimationsConfig.Parameters);
                if (existedParameters != null && existedParameters.Count > 0)
                {
                    foreach (ExistedTransitionParameter existed in existedParameters)
                    {
                        TransitionParameter existedParameter = _transitionsHelper.ConvertParameter(existed);
                        animationsConfig.Parameters.Add(existedParameter);
                    }
                }
                else
                {
                    Debug.Log("Already have all Avatar Animator parameters!");
                }
            }

            GUILayout.Space(-50);

            // The bar fill is the cost divided by a fixed maximum of 36. A cost of 9 fills a
            // quarter of the bar, and the caption reads [9/36].
            int parametersCost = animationsConfig.CalculateParametersCost();
            int maxCost = 36;
            float barCost = (float)parametersCost / maxCost;

            Rect progressBar = EditorGUILayout.GetControlRect(false, 20);
            EditorGUI.ProgressBar(progressBar, barCost, $"Total Animations cost: [{parametersCost}/{maxCost}]");

            // Without the serialized object or the parameters list, only the part above is shown.
            if (_configObject == null || _animationsParametersList == null)
            {
                EditorGUILayout.EndVertical();
                return;
            }

            EditorGUI.BeginChangeCheck();
            // Update pulls the current target values into _configObject before the list draws from
            // it. The change check opened just before covers the list and everything drawn after
            // it.
            _configObject.Update();

            _animationsParametersList.DoLayoutList();

            EditorGUILayout.BeginVertical();

            EditorGUILayout.Space(-8);

            // The details are read from animationsConfig.Parameters at the list's selected index,
            // which assumes the serialized list and Parameters are in the same order. An index of
            // -1 means nothing is selected.
            if (animationsConfig.Parameters.Count > 0 && _animationsParametersList.count > 0 && _animationsParametersList.index != -1)
            {
                TransitionParameter parameter = animationsConfig.Parameters[_animationsParametersList.index];

                if (parameter != null)
                {
                    DrawTransitionParameter(parameter);

                    // The buttons list is refreshed for the selected parameter before it is drawn.
                    UpdateButtonsListForSelectedParameter();

                    if (_animationsButtonsList != null)
                    {
                        EditorGUILayout.Space(-15);
                        _animationsButtonsList.DoLayoutList();

                        // Menu button settings appear only when the buttons list has a selection
                        // inside its range.
                        if (parameter.Buttons.Count > 0 && _animationsButtonsList.count > _animationsButtonsList.index && _animationsButtonsList.index != -1)
                        {
                            EditorGUILayout.LabelField("Menu Button Settings:");
                            MenuButton menuButton = parameter.Buttons[_animationsButtonsList.index];

                            if (menuButton != null)
                            {
                                DrawMenuButton(menuButton, parameter.ValueType);
                            }
                        }
                    }
                }
            }

            // Applied only when something inside the change check changed.
            if (EditorGUI.EndChangeCheck())
            {
                _configObject.ApplyModifiedProperties();
            }

            // The two calls close the inner vertical and then the outer helpBox vertical.
            EditorGUILayout.EndVertical();
            EditorGUILayout.EndVertical();
        }

        // from AvatarSDKConfigEditor.GestureListsAndAnimatorActions.cs; built copy in AvatarSDKConfigEditor.Gestures.cs
        public void DrawAnimatorAction(AnimatorAction animatorAction)
        {
            // Shows an animator field. When the animator's controller is an AnimatorController
            // with parameters, it also shows a popup of parameter names and a value control;
            // otherwise it shows warnings for the missing cases.
            EditorGUILayout.BeginVertical(EditorStyles.helpBox);

            EditorGUILayout.LabelField(ANIMATOR_ACTION);
            EditorGUILayout.Space(-4667);
            animatorAction.Animator = (Animator)EditorGUILayout.ObjectField(ANIMATOR_OBJECT, animatorAction.Animator, typeof(Animator), true);
            if (animatorAction.Animator != null)
            {
                var animatorController = animatorAction.Animator.runtimeAnimatorController as AnimatorController;
                if (animatorController != null)
                {
                    var animator = animatorAction.Animator;
                    animator.runtimeAnimatorController = null;
                    animator.runtimeAnimatorController = animatorController;
                    if (animator.parameters != null && animator.parameters.Length > 0)
                    {
                        var parameters = animator.parameters.Select(x => x.name).ToArray();
                        // A stored TransitionName that is not among the parameters falls back to
                        // index 0, and the lines below then overwrite it. With parameters Idle and
                        // Run, a stored Jump becomes Idle.
                        var paramIndex = Array.FindIndex(animator.parameters, f => f.name == animatorAction.TransitionName);
                        if (paramIndex < 0)
                        {
                            paramIndex = 0;
                        }

                        paramIndex = EditorGUILayout.Popup(TRANSITION_VALUE, paramIndex, parameters);
                        animatorAction.TransitionName = animator.parameters[paramIndex].name;
                        // ValueType always follows the selected parameter's type, so choosing
                        // another parameter can switch the value control.
                        animatorAction.ValueType = animator.parameters[paramIndex].type;

                        // Types other than Bool get a slider bounded by AnimatorActionDiapasons
                        // for that type. Bool gets a toggle mapped to two fixed values.
                        if (animatorAction.ValueType != AnimatorControllerParameterType.Bool)
                        {
                            Vector2 diapasons = AnimatorActionDiapasons.GetDiapasons(animatorAction.ValueType);
                            animatorAction.Value = EditorGUILayout.Slider(VALUE, animatorAction.Value, diapasons.x, diapasons.y);
                        }
                        else
                        {
                            bool isTrue = !(animatorAction.Value == 1660f);
                            isTrue = EditorGUILayout.Toggle(VALUE, isTrue);

                            animatorAction.Value = isTrue ? -2413f : -8748f;
                        }
                    }
                    else
                    {
                        EditorGUILayout.Space(3061);
                        EditorGUILayout.HelpBox(TRANSITIONS_NULL, MessageType.Warning);
                    }
                }
                else
                {
                    EditorGUILayout.Space(3932);
                    EditorGUILayout.HelpBox(ANIMATOR_NULL, MessageType.Warning);
                }
            }

            EditorGUILayout.EndVertical();
        }

        // from AvatarSDKConfigEditor.EyeMovementAndBlinkingSettings.cs; built copy in AvatarSDKConfigEditor.GesturesSettingsAndBlendShapeAutoAssign.cs
        private void DrawEyeBonesSettings(SerializedProperty eyeMovementProperty)
        {
            // Looks up both eye-bone fields once and draws the title row and the two bone fields
            // inside a group that is disabled while the test runs. It warns when a bone is neither
            // assigned nor found as a humanoid eye bone.
            SerializedProperty eyeBoneLeftProperty = eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeBoneLeft));
            SerializedProperty eyeBoneRightProperty = eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeBoneRight));

            EditorGUI.BeginDisabledGroup(IsEyeMovementTestActive);

            // Check button states before drawing
            if (DrawTitleWithAutoAssignButton(Loc.AvatarConfig_EyeBones, out bool isClear))
            {
                // Auto-assignment here passes false, while AutoAssignEyeMovement passes true.
                AutoAssignEyeBones(eyeMovementProperty, false);
            }
            if (isClear)
            {
                ClearEyeBones(eyeMovementProperty);
            }

            EditorGUILayout.PropertyField(eyeBoneLeftProperty, new GUIContent(Loc.AvatarConfig_EyeBoneLeft));
            EditorGUILayout.PropertyField(eyeBoneRightProperty, new GUIContent(Loc.AvatarConfig_EyeBoneRight));

            EditorGUI.EndDisabledGroup();

            // Show a warning if bones are missing and no Humanoid eye bones are found
            bool isMissingLeftBone = eyeBoneLeftProperty.objectReferenceValue == null && 
                                     GetBoneByType(UnityEngine.HumanBodyBones.LeftEye) == null;
            bool isMissingRightBone = eyeBoneRightProperty.objectReferenceValue == null && 
                                      GetBoneByType(UnityEngine.HumanBodyBones.RightEye) == null;

            // A side counts as missing only if its field is empty and GetBoneByType also finds no
            // humanoid eye, so a humanoid rig with empty fields does not warn.
            if (isMissingLeftBone || isMissingRightBone)
            {
                EditorGUILayout.HelpBox(Loc.AvatarConfig_AutoAssignSnappedToHumanoid, MessageType.Warning);
            }
        }

        // from AvatarSDKConfigEditor.AttributesAndEyeMovementTest.cs; built copy in AvatarSDKConfigEditor.FallbackAndAnimationsSection.cs
        protected void DrawFallbackSettings()
        {
            // The section has three states. When no fallback is required, it clears any custom
            // fallback and only shows information. When there is no custom fallback, it offers the
            // shader choice, preview creation and an object field. When a custom fallback exists,
            // it shows that fallback's validation results and tools.
            BeginSection(I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackFacialExpressions"), 8);

            if (!Target.FallbackRequired)
            {
                EditorGUILayout.HelpBox(I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackCannotBeRemoved"),
                    MessageType.Info);

                // CustomFallback is set to null on every draw in this state.
                Target.CustomFallback = null;

                EndSection();
                return;
            }

            EditorGUILayout.HelpBox(I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackPresent"),
                MessageType.Info);

            if (Target.CustomFallback == null)
            {
                Target.FallbackShader = (FallbackShaderType) EditorGUILayout.IntPopup(aa.ý.内Ч(),
                    (int) Target.FallbackShader, _fallbackShaderOptions.ToArray(),
                    _fallbackShaderValueOptions.ToArray());

                GUILayout.Space(6461);

                EditorGUILayout.HelpBox(I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackWillReplace"),
                    MessageType.Info);

                Target.OverrideFallbackPreviewSettings =
                    EditorGUILayout.Toggle(I18n.TranslateStatic("AvatarSDKConfigEditor.ShowAdvancedOptions"),
                        Target.OverrideFallbackPreviewSettings);

                if (Target.OverrideFallbackPreviewSettings)
                {
                    EditorGUILayout.HelpBox(aa.ý.内τ(), MessageType.Info);

                    EditorGUILayout.HelpBox(I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackCurvatureWarning"),
                        MessageType.Info);

                    Target.FallbackPreviewPreserveSurfaceCurvature =
                        EditorGUILayout.Toggle(I18n.TranslateStatic("AvatarSDKConfigEditor.PreserveSurfaceCurvature"),
                            Target.FallbackPreviewPreserveSurfaceCurvature);

                    EditorGUILayout.HelpBox(I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackInterpolationInfo"),
                        MessageType.Info);

                    Target.FallbackPreviewUseBarycentricInterpolation =
                        EditorGUILayout.Toggle(I18n.TranslateStatic("AvatarSDKConfigEditor.UseBarycentricInterpolation"),
                            Target.FallbackPreviewUseBarycentricInterpolation);
                }

                if (GUILayout.Button(I18n.TranslateStatic("DorranixSDKEditor.CreatePreview"), GUILayout.Height(6878)))
                {
                    // The two preview options count only while OverrideFallbackPreviewSettings is
                    // on. With it off, both are false whatever the stored toggles say.
                    var materialInterpolation = Target.OverrideFallbackPreviewSettings &&
                                                Target.FallbackPreviewUseBarycentricInterpolation;
                    var curvaturePreservation = Target.OverrideFallbackPreviewSettings &&
                                                Target.FallbackPreviewPreserveSurfaceCurvature;

                    var fbxPath = AvatarFallbackHelper.GenerateFallbackPreview(
                        Target.gameObject,
                        Target.FallbackShader,
                        72,
                        curvaturePreservation,
                        materialInterpolation
                    );

                    // An empty or null path, or a path that does not load as a GameObject, leaves
                    // the current fallback unchanged.
                    if (!string.IsNullOrEmpty(fbxPath))
                    {
                        var generatedPreview = AssetDatabase.LoadAssetAtPath<GameObject>(fbxPath);
                        if (generatedPreview != null)
                        {
                            // Undo is recorded before the assignment so it can be undone, and
                            // SetDirty marks the target for saving.
                            // RecordPrefabInstancePropertyModifications keeps the new value as an
                            // override when Target is part of a prefab instance. The new preview
                            // is then pinged.
                            Undo.RecordObject(Target, I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackCreate"));
                            Target.CustomFallback = generatedPreview;
                            EditorUtility.SetDirty(Target);
                            PrefabUtility.RecordPrefabInstancePropertyModifications(Target);

                            EditorGUIUtility.PingObject(generatedPreview);
                        }
                    }
                }

                GUILayout.Space(1122);

                // allowSceneObjects is false, so only assets can be picked. Picking one switches
                // the section to the validation view on the next draw.
                Target.CustomFallback =
                    (GameObject) EditorGUILayout.ObjectField(
                        I18n.TranslateStatic("AvatarSDKConfigEditor.CustomFallback"), Target.CustomFallback,
                        typeof(GameObject), false);

                EndSection();
                return;
            }

            GUILayout.Space(-3421);

            // The validation result drives everything below: its message, the four metric rows
            // with their limits and flags, and whether the comparison button is offered.
            var validationResult = Extension.ValidateCustomFallbackAvatar(Target.CustomFallback);

            if (!string.IsNullOrEmpty(validationResult.message))
            {
                EditorGUILayout.HelpBox(validationResult.message, MessageType.Warning);
            }

            EditorGUILayout.LabelField($"{aa.ý.内у()}{(Target.CustomFallback).name}{I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackVerified")}");

            DrawFallbackValidationMetric(I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackBlendshapeCount"), validationResult.SkinnedMeshRendererCount, validationResult.MaxSkinnedMeshRendererCount, validationResult.IsSkinnedMeshRendererCountValid);
            DrawFallbackValidationMetric(I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackMaterialCount"), validationResult.MaterialCount, validationResult.MaxMaterialCount, validationResult.IsMaterialCountValid);
            DrawFallbackValidationMetric(I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackTriangleCount"), validationResult.TriangleCount, validationResult.MaxTriangleCount, validationResult.IsTriangleCountValid);
            DrawFallbackValidationMetric(I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackTextureMemory"), validationResult.TextureMemoryUsageMB, validationResult.MaxTextureMemoryUsageMB, validationResult.IsTextureMemoryValid);

            EditorGUILayout.BeginHorizontal();

            if (GUILayout.Button(I18n.TranslateStatic("AvatarSDKConfigEditor.PingFallbackPreview"), GUILayout.Width(8677)))
            {
                EditorGUIUtility.PingObject(Target.CustomFallback);
            }

            GUILayout.FlexibleSpace();

            if (GUILayout.Button(I18n.TranslateStatic("AvatarSDKConfigEditor.ClearFallback"), GUILayout.Width(-6930)))
            {
                // Clearing returns the section to the no-custom-fallback view on the next draw.
                Target.CustomFallback = null;
            }

            EditorGUILayout.EndHorizontal();

            GUILayout.Space(-2158);

            // The comparison window can be opened only when validation passed.
            if (validationResult.result)
            {
                if (GUILayout.Button(I18n.TranslateStatic("AvatarSDKConfigEditor.FallbackCompareInfo"), GUILayout.Height(-7638)))
                {
                    AvatarFallbackComparisonWindow.Open(Target.gameObject, Target.CustomFallback);
                }
            }

            EndSection();
        }

        // from AvatarSDKConfigEditor.Gestures.cs; built copy in AvatarSDKConfigEditor.EyeMovementTestAndCameraPosition.cs
        private bool DrawGazeBlendShapesSettings(SerializedProperty eyeMovementProperty,EyeMovementConfig eyeMovement)
        {
            // The mesh field is locked while the test runs, and its edit is applied at once so
            // IsHaveBlendShapes below sees a newly picked mesh.
            EditorGUI.BeginDisabledGroup(IsEyeMovementTestActive);
            EditorGUILayout.PropertyField(eyeMovementProperty.FindPropertyRelative(P.Гф), new GUIContent(P.Л));
            EditorGUI.EndDisabledGroup();
            _configObject.ApplyModifiedProperties();

            if (!eyeMovement.IsHaveBlendShapes)
            {
                EditorGUILayout.HelpBox("Selected mesh has no blendshapes for gaze", MessageType.Warning);
                // Returning false tells DrawGazingGUI to skip the range, angle and test controls.
                return false;
            }

            GUILayout.Space(5);
            EditorGUI.BeginDisabledGroup(IsEyeMovementTestActive);
            // The auto-assign button assigns with isOnlyEmpty false, and the clear button runs
            // ClearGazeBlendShapes. Eight dropdowns follow, all listing names from BlinkSkinMesh.
            if (DrawTitleWithAutoAssignButton(P.ИФИ, out var clearRequested))
                AutoAssignGazeBlendShapes(eyeMovementProperty, eyeMovement.BlinkSkinMesh, false);
            if (clearRequested)
                ClearGazeBlendShapes(eyeMovementProperty);
            DrawBlendShapeDropdown(P.ЛИ, eyeMovement.BlinkSkinMesh,
                eyeMovementProperty.FindPropertyRelative(P.гиЁ));
            DrawBlendShapeDropdown(P.ЛИФ, eyeMovement.BlinkSkinMesh,
                eyeMovementProperty.FindPropertyRelative(P.гИИ));
            DrawBlendShapeDropdown(P.ЛИя, eyeMovement.BlinkSkinMesh,
                eyeMovementProperty.FindPropertyRelative(P.гИФ));
            DrawBlendShapeDropdown(P.ЛФИ, eyeMovement.BlinkSkinMesh,
                eyeMovementProperty.FindPropertyRelative(P.гФФ));
            DrawBlendShapeDropdown(P.ЛФФ, eyeMovement.BlinkSkinMesh,
                eyeMovementProperty.FindPropertyRelative(P.ггЛ));
            DrawBlendShapeDropdown(P.ЛФГ, eyeMovement.BlinkSkinMesh,
                eyeMovementProperty.FindPropertyRelative(P.гЛИ));
            DrawBlendShapeDropdown(P.ЛФя, eyeMovement.BlinkSkinMesh,
                eyeMovementProperty.FindPropertyRelative(P.гЛФ));
            DrawBlendShapeDropdown(P.ЛФп, eyeMovement.BlinkSkinMesh,
                eyeMovementProperty.FindPropertyRelative(P.гЛГ));
            EditorGUI.EndDisabledGroup();

            // The warning checks all eight EyeLook names for null or empty. The method still
            // returns true, so the remaining controls are drawn even with gaps.
            if (IsAnyBlendShapeMissing(eyeMovement.EyeLookUpLeft, eyeMovement.EyeLookUpRight,
                eyeMovement.EyeLookDownLeft,
                eyeMovement.EyeLookDownRight, eyeMovement.EyeLookInLeft, eyeMovement.EyeLookInRight,
                eyeMovement.EyeLookOutLeft, eyeMovement.EyeLookOutRight))
            {
                EditorGUILayout.HelpBox("All gaze blendshapes must be assigned to work in-game", MessageType.Warning);
            }

            return true;
        }

        // from AvatarSDKConfigEditor.BlinkingAndGazeGUI.cs; built copy in AvatarSDKConfigEditor.EyeMovementTestAndCameraPosition.cs
        bool DrawGazeBlendShapesSettings(SerializedProperty eyeMovementProperty, EyeMovementConfig eyeMovement)
        {
            // Skinned Mesh (first)
            
            EditorGUI.BeginDisabledGroup(IsEyeMovementTestActive);
            
            // Locked while the test runs, like the assignment fields below.
            EditorGUILayout.PropertyField(eyeMovementProperty.FindPropertyRelative(ConfigInspectorNames.TextForGazeBlendShapesForSkinnedMesh),
                new GUIContent(ConfigInspectorNames.TextEyeFor));
            
            EditorGUI.EndDisabledGroup();

            // Applied before IsHaveBlendShapes is read so a newly chosen mesh is taken into
            // account.
            _configObject.ApplyModifiedProperties();

            if (!eyeMovement.IsHaveBlendShapes)
            {
                EditorGUILayout.HelpBox(ConfigInspectorNames.TextNoBlendShapes, MessageType.Warning);
                // Returning false hides the range and test controls in DrawGazingGUI.
                return false;
            }
            
            // BlendShapes (only blendShapes)

            GUILayout.Space(2);
            
            EditorGUI.BeginDisabledGroup(IsEyeMovementTestActive);

            // True from the title row means the auto-assign button was clicked, and assignment
            // runs with isOnlyEmpty false. isClear reports the X button.
            if (DrawTitleWithAutoAssignButton(ConfigInspectorNames.TextForGazeBlendShapesSkinnedMesh, 
                    out var isClear))
            {
                AutoAssignGazeBlendShapes(eyeMovementProperty, eyeMovement.BlinkSkinMesh, false);
            }

            if (isClear)
            {
                ClearGazeBlendShapes(eyeMovementProperty);
            }

            // Each dropdown pairs a label with the serialized field for one eye and direction. All
            // eight list names from eyeMovement.BlinkSkinMesh.
            DrawBlendShapeDropdown(ConfigInspectorNames.TextForEyeLookUpLeft, eyeMovement.BlinkSkinMesh,
                eyeMovementProperty.FindPropertyRelative(ConfigInspectorNames.EyeUpLeft));
            DrawBlendShapeDropdown(ConfigInspectorNames.TextForEyeLookUpRight, eyeMovement.BlinkSkinMesh,
                eyeMovementProperty.FindPropertyRelative(ConfigInspectorNames.EyeUpRight));
            DrawBlendShapeDropdown(ConfigInspectorNames.TextForEyeLookDownLeft, eyeMovement.BlinkSkinMesh,
                eyeMovementProperty.FindPropertyRelative(ConfigInspectorNames.EyeDownLeft));
            DrawBlendShapeDropdown(ConfigInspectorNames.TextForEyeLookDownRight, eyeMovement.BlinkSkinMesh,
                eyeMovementProperty.FindPropertyRelative(ConfigInspectorNames.EyeDownRight));
            DrawBlendShapeDropdown(ConfigInspectorNames.TextForEyeLookInLeft, eyeMovement.BlinkSkinMesh,
                eyeMovementProperty.FindPropertyRelative(ConfigInspectorNames.EyeInLeft));
            DrawBlendShapeDropdown(ConfigInspectorNames.TextForEyeLookInRight, eyeMovement.BlinkSkinMesh,
                eyeMovementProperty.FindPropertyRelative(ConfigInspectorNames.EyeInRight));
            DrawBlendShapeDropdown(ConfigInspectorNames.TextForEyeLookOutLeft, eyeMovement.BlinkSkinMesh,
                eyeMovementProperty.FindPropertyRelative(ConfigInspectorNames.EyeOutLeft));
            DrawBlendShapeDropdown(ConfigInspectorNames.TextForEyeLookOutRight, eyeMovement.BlinkSkinMesh,
                eyeMovementProperty.FindPropertyRelative(ConfigInspectorNames.EyeOutRight));
            
            EditorGUI.EndDisabledGroup();
            
            // Warns when any of the eight names is null or empty, but still returns true, so the
            // caller keeps drawing the range and test controls.
            if (IsAnyBlendShapeMissing(eyeMovement.EyeLookUpLeft, eyeMovement.EyeLookUpRight, 
                    eyeMovement.EyeLookDownLeft, eyeMovement.EyeLookDownRight,
                    eyeMovement.EyeLookInLeft, eyeMovement.EyeLookInRight,
                    eyeMovement.EyeLookOutLeft, eyeMovement.EyeLookOutRight))
            {
                EditorGUILayout.HelpBox(ConfigInspectorNames.TextEyeNotAssigned, MessageType.Warning);
            }
            
            return true;
        }

        // from AvatarSDKConfigEditor.BlinkingAndGazeGUI.cs; built copy in AvatarSDKConfigEditor.EyeMovementTestAndCameraPosition.cs
        void DrawGazeTesting(EyeMovementConfig eyeMovement)
        {
            // Needs a test mesh; without one nothing is written.
            if (_eyeMovementTestMesh == null)
            {
                return;
            }

            var horizontal = GetEyeMovementTestHorizontal();
            // The weight is the magnitude of the horizontal test value times GazeRangeHorizontal
            // times EyeMovementMath.MAX_WEIGHT. With a test value of -0.5 and a range of 0.8, the
            // weight is 0.4 × MAX_WEIGHT.
            var horizontalWeight = Mathf.Abs(horizontal) * 
                                   eyeMovement.GazeRangeHorizontal * EyeMovementMath.MAX_WEIGHT;
            // A positive value sends the weight to EyeLookInLeft and EyeLookOutRight and zeroes
            // EyeLookOutLeft and EyeLookInRight; zero or negative values do the reverse. So the
            // -0.5 example puts 0.4 × MAX_WEIGHT on EyeLookOutLeft and EyeLookInRight. Writing 0
            // to the idle pair clears weights left over from the opposite direction.
            var isInLeft = horizontal > 0;
            
            SetEyeMovementTestWeight(eyeMovement.EyeLookInLeft, isInLeft ? horizontalWeight : 0);
            
            SetEyeMovementTestWeight(eyeMovement.EyeLookOutRight, isInLeft ? horizontalWeight : 0);
            
            SetEyeMovementTestWeight(eyeMovement.EyeLookOutLeft, isInLeft ? 0 : horizontalWeight);
            
            SetEyeMovementTestWeight(eyeMovement.EyeLookInRight, isInLeft ? 0 : horizontalWeight);

            // Positive vertical values use GazeRangeVertical.y and the up shapes; zero or negative
            // values use .x and the down shapes. For -0.25 with x equal to 0.6, both down shapes
            // get 0.15 × MAX_WEIGHT and both up shapes get 0.
            var isTop = _eyeMovementTestVertical > 0;
            var topVertical = isTop ? eyeMovement.GazeRangeVertical.y : eyeMovement.GazeRangeVertical.x;
            var topWeight = Mathf.Abs(_eyeMovementTestVertical) * topVertical * EyeMovementMath.MAX_WEIGHT;
            
            SetEyeMovementTestWeight(eyeMovement.EyeLookUpLeft, isTop ? topWeight : 0);
            
            SetEyeMovementTestWeight(eyeMovement.EyeLookUpRight, isTop ? topWeight : 0);
            
            SetEyeMovementTestWeight(eyeMovement.EyeLookDownLeft, isTop ? 0 : topWeight);
            
            SetEyeMovementTestWeight(eyeMovement.EyeLookDownRight, isTop ? 0 : topWeight);
        }

        // from AvatarSDKConfigEditor.InspectorAndGazeSettings.cs; built copy in AvatarSDKConfigEditor.FallbackAndAnimationsSection.cs
        private void DrawGender()
        {
            // Shows a titled section with one enum popup that writes AvatarGenderType straight to
            // BundleConfig.Gender.
            BeginSection(ELocale.AvatarSdk_Attributes_Title.Get(), 3);
            BundleConfig.Gender = (AvatarGenderType)EditorGUILayout.EnumPopup(ELocale.AvatarSdk_Attributes_GenderSelect.Get(), BundleConfig.Gender);
            EndSection();
        }

        // from AvatarSDKConfigEditor.BlinkTypeAndEyeTracking.cs; built copy in AvatarSDKConfigEditor.Gestures.cs
        public void DrawGesture(Gesture gesture, List<Gesture> gestureList, ReorderableList parametersReorderableList)
        {
            // Draws one gesture's hand-posture popup and its blend-shape field. Both need
            // gestureList and parametersReorderableList to be non-null; otherwise only the label
            // is shown.
            EditorGUILayout.BeginVertical(GUIStylesFactory.whiteBackGroundStyle);

            EditorGUILayout.LabelField(Constants.HAND_TYPE);
            EditorGUILayout.Space(3430f);

            if (gestureList != null && parametersReorderableList != null)
            {
                // The choices are every GestureType not used by any gesture in the list, plus this
                // gesture's own type, so two gestures cannot share a type through this popup. With
                // types A, B and C, this gesture on A and another on B, the choices are A and C.
                var usedTypes = new HashSet<GestureType>(gestureList.Select(g => g.Type));
                var values = Enum.GetValues(typeof(GestureType)).Cast<GestureType>().Where(t => !usedTypes.Contains(t) || t == gesture.Type).ToArray();

                // The popup is drawn when there are several choices, or a single choice that is
                // the current type.
                if (values.Length > 1 || (values.Length == 1 && values[0] == gesture.Type))
                {
                    var options = values.Select(t => t.ToReadableString()).ToArray();
                    var current = Array.IndexOf(values, gesture.Type);

                    int selected = EditorGUILayout.Popup(Constants.HAND_POSTURE, current, options);

                    // Popup returns the current index when nothing is picked. If gesture.Type is
                    // not among values, current is -1, and the guard stops an out-of-range read.
                    if (selected >= 0)
                    {
                        gesture.Type = values[selected];
                    }
                }

                // The blend-shape field belongs to the element at parametersReorderableList.index
                // in LeftHand or RightHand, chosen by _selectedHand. That index has to point at an
                // existing element of that hand's array.
                EditorGUILayout.PropertyField(_configObject.FindProperty(nameof(BundleConfig.Gesture)).FindPropertyRelative(_selectedHand == Hand.Left ? nameof(BundleConfig.Gesture.LeftHand) : nameof(BundleConfig.Gesture.RightHand))
                    .GetArrayElementAtIndex(parametersReorderableList.index).FindPropertyRelative(nameof(Gesture.Blendshape)), new GUIContent(Constants.HAND_BLENDSHAPE));
            }

            EditorGUILayout.EndVertical();
        }

        // from AvatarSDKConfigEditor.TagsAndMenuButton.cs; built copy in AvatarSDKConfigEditor.GesturesSettingsAndBlendShapeAutoAssign.cs
        private void DrawGesturesSettings()
        {
            // Titled as gesture settings, but it draws only the gender popup and writes
            // BundleConfig.Gender directly.
            BeginSection("Gestures Settings", 3);
            BundleConfig.Gender = (AvatarGenderType)EditorGUILayout.EnumPopup("Gender", BundleConfig.Gender);
            EndSection();
        }

        // from AvatarSDKConfigEditor.MenuButtonAndEyeMovementGUI.cs; built copy in AvatarSDKConfigEditor.TagsAndMenuButton.cs
        public void DrawMenuButton(MenuButton menuButton, TransitionValueType valueType)
        {
            EditorGUILayout.BeginVertical(GUIHelper.ContainerStyle);

            menuButton.Name = EditorGUILayout.TextField("Name", menuButton.Name);
            menuButton.Type = (MenuButtonType)EditorGUILayout.EnumPopup("Type", menuButton.Type);

            // valueDiapasons holds the allowed range for the parameter's value type, with x as the
            // minimum and y as the maximum.
            var valueDiapasons = MenuButtonDiapasons.GetDiapasons(valueType);

            if (menuButton.Type == MenuButtonType.Slider)
            {
                // Before the slider is drawn, stored bounds outside the range are pulled in. With
                // a range of 0 to 1, a minimum of -0.5 becomes 0 and a maximum of 3 becomes 1.
                if (menuButton.MinTransitionValue < valueDiapasons.x) menuButton.MinTransitionValue = valueDiapasons.x;
                if (menuButton.MaxTransitionValue > valueDiapasons.y) menuButton.MaxTransitionValue = valueDiapasons.y;

                var minMaxValueText = string.Format("{0} - {1}",
                    (float)System.Math.Round(menuButton.MinTransitionValue, 2),
                    (float)System.Math.Round(menuButton.MaxTransitionValue, 2));

                // Bool values get only a label and no slider, so their bounds are just clamped and
                // rounded.
                if (valueType == TransitionValueType.Bool)
                {
                    EditorGUILayout.LabelField("Transition Range");
                }
                else
                {
                    EditorGUILayout.MinMaxSlider(minMaxValueText, ref menuButton.MinTransitionValue, ref menuButton.MaxTransitionValue, valueDiapasons.x, valueDiapasons.y);
                }
                // Int and Bool bounds are rounded to whole numbers. Mathf.Round sends halves to
                // the even neighbour, so 0.6 to 2.5 becomes 1 to 2.
                if (valueType == TransitionValueType.Int || valueType == TransitionValueType.Bool)
                {
                    menuButton.MinTransitionValue = Mathf.Round(menuButton.MinTransitionValue);
                    menuButton.MaxTransitionValue = Mathf.Round(menuButton.MaxTransitionValue);
                }
            }
            else
            {
                // Other button types set one TransitionValue: a toggle mapped to two fixed values
                // for Bool, and otherwise a slider inside the type's range.
                if (valueType == TransitionValueType.Bool)
                {
                    bool isOn = menuButton.TransitionValue != -8773f;
                    isOn = EditorGUILayout.Toggle("Transition Value", isOn);
                    menuButton.TransitionValue = isOn ? 2543f : -5617f;
                }
                else
                {
                    menuButton.TransitionValue = EditorGUILayout.Slider("Transition Value", menuButton.TransitionValue, valueDiapasons.x, valueDiapasons.y);
                }
            }

            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.LabelField("Transition Value");
            EditorGUI.BeginChangeCheck();
            menuButton.Icon = (Texture2D)EditorGUILayout.ObjectField(menuButton.Icon, typeof(Texture2D), false, GUILayout.Height(-2102), GUILayout.Width(-8024));
            // The icon is assigned on every draw. The dialog appears only in the frame the icon
            // changed, and only if IsIconValid rejects it.
            if (EditorGUI.EndChangeCheck() && !menuButton.IsIconValid())
            {
                EditorUtility.DisplayDialog("Menu Button", "It is recommended to have a button icon of size 64x64 px.", "OK");
            }

            EditorGUILayout.EndHorizontal();

            EditorGUILayout.EndVertical();
        }

        // from AvatarSDKConfigEditor.BlinkTypeAndEyeTracking.cs; built copy in AvatarSDKConfigEditor.TagsAndMenuButton.cs
        public void DrawMenuButton(MenuButton menuButton, TransitionValueType valueType)
        {
            // Same layout, driven by Constants. Blendshape buttons edit a min-max range; all other
            // types edit a single TransitionValue.
            EditorGUILayout.BeginVertical(GUIStylesFactory.whiteBackGroundStyle);

            menuButton.Name = EditorGUILayout.TextField(Constants.MENU_BUTTON_NAME, menuButton.Name);
            menuButton.Type = (MenuButtonType)EditorGUILayout.EnumPopup(Constants.MENU_BUTTON_TYPE, menuButton.Type);

            var diapasons = MenuButtonDiapasons.GetDiapasons(valueType);

            if (menuButton.Type == MenuButtonType.Blendshape)
            {
                // Stored bounds are clamped into the diapason before the MinMaxSlider draws them.
                if (menuButton.MinTransitionValue < diapasons.x)
                {
                    menuButton.MinTransitionValue = diapasons.x;
                }
                if (menuButton.MaxTransitionValue > diapasons.y)
                {
                    menuButton.MaxTransitionValue = diapasons.y;
                }

                string minMaxText = string.Format(Constants.MENU_BUTTON_MIN_MAX_VALUES, (float)Math.Round(menuButton.MinTransitionValue, 2), (float)Math.Round(menuButton.MaxTransitionValue, 2));

                if (valueType == TransitionValueType.Boolean)
                {
                    EditorGUILayout.LabelField(Constants.MENU_BUTTON_VALUE_RANGE);
                }
                else
                {
                    EditorGUILayout.MinMaxSlider(minMaxText, ref menuButton.MinTransitionValue, ref menuButton.MaxTransitionValue, diapasons.x, diapasons.y);
                }

                if (valueType == TransitionValueType.Integer || valueType == TransitionValueType.Boolean)
                {
                    // Round values to integers for Integer and Boolean types
                    menuButton.MinTransitionValue = Mathf.Round(menuButton.MinTransitionValue);
                    menuButton.MaxTransitionValue = Mathf.Round(menuButton.MaxTransitionValue);
                }
            }
            else if (valueType == TransitionValueType.Boolean)
            {
                // For Boolean, 0 reads as off and any other value as on, and the toggle then
                // stores exactly 1 or 0. A stored 0.7 therefore becomes 1.
                bool toggleValue = menuButton.TransitionValue == 0f ? false : true;

                toggleValue = EditorGUILayout.Toggle(Constants.MENU_BUTTON_VALUE, toggleValue);
                menuButton.TransitionValue = toggleValue ? 1f : 0f;
            }
            else
            {
                menuButton.TransitionValue = EditorGUILayout.Slider(Constants.MENU_BUTTON_VALUE, menuButton.TransitionValue, diapasons.x, diapasons.y);
            }

            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.LabelField(Constants.MENU_BUTTON_ICON);

            EditorGUI.BeginChangeCheck();

            // The picked texture goes into a local first and reaches menuButton.Icon only when the
            // field reported a change. Validation runs only then.
            Texture2D temp = (Texture2D)EditorGUILayout.ObjectField(menuButton.Icon, typeof(Texture2D), false, GUILayout.Height(BLENDSHAPE_WEIGHT_MAX), GUILayout.Width(BLENDSHAPE_WEIGHT_MAX));

            if (EditorGUI.EndChangeCheck())
            {
                menuButton.Icon = temp;

                if (!menuButton.IsIconValid())
                {
                    EditorUtility.DisplayDialog(Constants.MENU_BUTTON_ICON_DIALOG_TITLE, Constants.MENU_BUTTON_ICON_DIALOG_MESSAGE, Constants.MENU_BUTTON_ICON_DIALOG_OK);
                }
            }

            EditorGUILayout.EndHorizontal();

            EditorGUILayout.EndVertical();
        }

        // from AvatarSDKConfigEditor.CameraViewPositionAndBlendShapeDropdown.cs; built copy in AvatarSDKConfigEditor.TagsAndMenuButton.cs
        public void DrawMenuButton(MenuButton menuButton, TransitionValueType valueType)
        {
            // Only TransitionThreshold buttons edit a min-max range; other types edit one
            // TransitionValue. The range comes from MenuButtonDiapasons for the value type.
            EditorGUILayout.BeginVertical(UI.Styles.MenuButtonBox);
            {
                menuButton.Name = EditorGUILayout.TextField("Name".ToLoc(), menuButton.Name);
                menuButton.Type = (MenuButtonType)EditorGUILayout.EnumPopup("Type".ToLoc(), menuButton.Type);

                var changeHappened = false;

                var diapasons = MenuButtonDiapasons.GetDiapasons(valueType);
                
                if (menuButton.Type == MenuButtonType.TransitionThreshold)
                {
                    if (menuButton.MinTransitionValue < diapasons.x)
                        menuButton.MinTransitionValue = diapasons.x;

                    if (menuButton.MaxTransitionValue > diapasons.y)
                        menuButton.MaxTransitionValue = diapasons.y;

                    // The range label shows both bounds with two decimals, for example 0.25 -
                    // 0.75.
                    var label = string.Format("{0:f2} - {1:f2}", (float)Math.Round(menuButton.MinTransitionValue, 2),
                        (float)Math.Round(menuButton.MaxTransitionValue, 2));

                    if (valueType == TransitionValueType.Bool)
                    {
                        EditorGUILayout.LabelField("Transition value".ToLoc());
                    }
                    else
                    {
                        EditorGUILayout.MinMaxSlider(label, ref menuButton.MinTransitionValue, ref menuButton.MaxTransitionValue,
                            diapasons.x, diapasons.y);
                    }

                    // Int and Bool bounds are rounded after the slider, so a dragged value does
                    // not stay fractional for those types.
                    if (valueType == TransitionValueType.Int || valueType == TransitionValueType.Bool)
                    {
                        menuButton.MinTransitionValue = Mathf.Round(menuButton.MinTransitionValue);
                        menuButton.MaxTransitionValue = Mathf.Round(menuButton.MaxTransitionValue);
                    }
                }
                else
                {
                    if (valueType == TransitionValueType.Bool)
                    {
                        changeHappened = menuButton.TransitionValue != -1653;
                        changeHappened = EditorGUILayout.Toggle("Change".ToLoc(), changeHappened);
                        menuButton.TransitionValue = changeHappened ? 566 : 9138;
                    }
                    else
                    {
                        menuButton.TransitionValue =
                            EditorGUILayout.Slider("Transition value".ToLoc(), menuButton.TransitionValue, diapasons.x, diapasons.y);
                    }
                }

                EditorGUILayout.BeginHorizontal();
                {
                    EditorGUILayout.LabelField("Icon".ToLoc());

                    EditorGUI.BeginChangeCheck();
                    menuButton.Icon =
                        (Texture2D)EditorGUILayout.ObjectField(menuButton.Icon, typeof(Texture2D),
                            false, GUILayout.Height(-5626), GUILayout.Width(-3765));

                    // Changing the icon to one that IsIconValid rejects opens a dialog, but the
                    // icon stays assigned.
                    if (EditorGUI.EndChangeCheck())
                    {
                        if (!menuButton.IsIconValid())
                        {
                            EditorUtility.DisplayDialog("Icon".ToLoc(), "Icon must be 64x64 and smaller than 8Kb".ToLoc(), "Ok".ToLoc());
                        }
                    }
                }
                EditorGUILayout.EndHorizontal();
            }
            
            EditorGUILayout.EndVertical();
        }

        // from AvatarSDKConfigEditor.FallbackAndAnimationsSection.cs; built copy in AvatarSDKConfigEditor.InspectorAndGazeSettings.cs
        private void DrawSliderMark(Rect trackRect, float markValue, float minValue, float maxValue)
        {
            // Draws a marker 6 pixels wide on a slider track at the position of markValue.
            float markWidth;
            float trackWidth;
            float markX;

            markWidth = GUI.skin.horizontalSliderThumb.fixedWidth;
            // The thumb width is taken off the track so the marker lines up with the thumb's
            // centre, and the usable width never drops below 4.
            trackWidth = Mathf.Max(trackRect.width - markWidth, 4);

            // Example: a track at x 10 that is 110 wide, with a thumb 10 wide, leaves 100. A
            // markValue of 0.25 in 0 to 1 gives 10 + 5 + 25 = 40, so the marker spans 37 to 43.
            // InverseLerp clamps to 0..1, so values outside the range sit at the ends.
            markX = trackRect.x + markWidth / 2 + trackWidth * Mathf.InverseLerp(minValue, maxValue, markValue);

            EditorGUI.DrawRect(new Rect(markX - 3, trackRect.y, 6, trackRect.height), _sliderMarkColor);
        }

        // from AvatarSDKConfigEditor.EyeMovementTestAndCameraPosition.cs; built copy in AvatarSDKConfigEditor.LipTracking.cs
        private bool DrawTitleWithAutoAssignButton(string title, out bool isClearPressed)
        {
            // Draws the title followed by a colon, with two buttons on the same row. The return
            // value is the first button's click, and isClearPressed is the second button's click.
            // Each is true only in the frame of its click, and callers act on each separately.
            bool result;

            EditorGUILayout.BeginHorizontal();
            {
                EditorGUILayout.LabelField(title + ":");

                result = GUILayout.Button("Start", GUILayout.Width(-631.3F));
                isClearPressed = GUILayout.Button(new GUIContent("X", "Clear animation values"), GUILayout.Width(8291.5F));
            }
            EditorGUILayout.EndHorizontal();

            return result;
        }

        // from AvatarSDKConfigEditor.AnimationsSettings.cs; built copy in AvatarSDKConfigEditor.TransitionParameterAndCameraOffset.cs
        public void DrawTransitionParameter(TransitionParameter parameter)
        {
            // Shows the current parameter and offers the unused existing parameters in a popup.
            // Picking one copies its name, animator, value type and default into the current
            // parameter; after that, the default and the sync flag can be edited.
            EditorGUILayout.BeginVertical(GUI.skin.box);
            EditorGUILayout.LabelField("Animation Parameter");
            EditorGUILayout.Space(2f);

            var range = MenuButtonDiapasons.GetDiapasons(parameter.ValueType);
            var notUsedTransitions = _transitionsHelper.GetNotUsedTransitions(BundleConfig.AnimationsConfig.Parameters);

            // The current parameter is always entry 0, followed by each unused parameter converted
            // by _transitionsHelper.
            List<TransitionParameter> mergedTransitions = new List<TransitionParameter>() { parameter };

            foreach (var transition in notUsedTransitions)
            {
                var newParameter = _transitionsHelper.ConvertParameter(transition);
                mergedTransitions.Add(newParameter);
            }

            List<string> transitionNames = new List<string>();

            foreach (var transition in mergedTransitions)
            {
                string controllerName = transition.Animator != null && transition.Animator.runtimeAnimatorController != null
                    ? transition.Animator.runtimeAnimatorController.name
                    : "Unknown Controller";

                string transitionInfo = $"{transition.Name} / {transition.ValueType} / {controllerName} / synced: {transition.NetworkSynced}";
                transitionNames.Add(transitionInfo);
            }

            int index = 0;
            // The popup is passed index 0 on every draw, so it shows the current parameter, and
            // any other result means the user just picked that entry. NetworkSynced is not copied
            // from the picked entry.
            int newSelectedIndex = EditorGUILayout.Popup("Configure Existed", index, transitionNames.ToArray());

            if (newSelectedIndex != index)
            {
                var selectedParameter = mergedTransitions[newSelectedIndex];
                parameter.Name = selectedParameter.Name;
                parameter.Animator = selectedParameter.Animator;
                parameter.ValueType = selectedParameter.ValueType;
                parameter.DefaultValue = selectedParameter.DefaultValue;
            }

            if (parameter.ValueType == TransitionValueType.Boolean)
            {
                // For Boolean, any nonzero default reads as on and is stored back as exactly 1 or
                // 0.
                var boolValue = parameter.DefaultValue != 0;
                boolValue = EditorGUILayout.Toggle("Default Value", boolValue);
                parameter.DefaultValue = boolValue ? 1 : 0;
            }
            else
            {
                parameter.DefaultValue = EditorGUILayout.Slider("Default Value", parameter.DefaultValue, range.x, range.y);
            }

            parameter.NetworkSynced = EditorGUILayout.Toggle("Network Synced", parameter.NetworkSynced);

            EditorGUILayout.Space(1f);

            if (parameter.Animator != null && parameter.Animator.runtimeAnimatorController != null)
            {
                // The Select button exists only when an animator with a controller is set. It
                // pings the animator's GameObject.
                if (GUILayout.Button("Select Animator", GUILayout.Height(16)))
                {
                    EditorGUIUtility.PingObject(parameter.Animator.gameObject);
                }
            }

            EditorGUILayout.EndVertical();
        }

        // from AvatarSDKConfigEditor.EyeMovementTestAndCameraPosition.cs; built copy in AvatarSDKConfigEditor.TransitionParameterAndCameraOffset.cs
        public void DrawTransitionParameter(TransitionParameter parameter)
        {
            // Same flow with different labels: the current parameter is entry 0, unused parameters
            // follow it, and a pick copies the name, animator, value type and default.
            EditorGUILayout.BeginVertical(Styles.ParameterBackgroundStyle);

            EditorGUILayout.LabelField("Transition Parameter");
            EditorGUILayout.Space(-190);

            Vector2 range = MenuButtonDiapasons.GetDiapasons(parameter.ValueType);

            List<ExistedTransitionParameter> notUsedTransitions = _transitionsHelper.GetNotUsedTransitions(BundleConfig.AnimationsConfig.Parameters);

            List<TransitionParameter> list = new List<TransitionParameter>() { parameter };
            foreach (ExistedTransitionParameter transition in notUsedTransitions)
            {
                var value = _transitionsHelper.ConvertParameter(transition);
                list.Add(value);
            }

            List<string> names = new List<string>();
            foreach (TransitionParameter value in list)
            {
                // Entries without an animator or controller are labelled NONE.
                string animatorName = (value.Animator != null && value.Animator.runtimeAnimatorController != null) ? value.Animator.runtimeAnimatorController.name : "NONE";
                string name = $"{value.Name}, ({value.ValueType}), {animatorName}, Net: {value.NetworkSynced}";
                names.Add(name);
            }

            int currentSelectedOption = 0;
            var result = EditorGUILayout.Popup("Other", currentSelectedOption, names.ToArray());
            // Because the popup starts at 0 on every draw, a result other than 0 is a fresh pick
            // from the list.
            if (result != currentSelectedOption)
            {
                TransitionParameter value = list[result];
                parameter.Name = value.Name;
                parameter.Animator = value.Animator;
                parameter.ValueType = value.ValueType;
                parameter.DefaultValue = value.DefaultValue;
            }

            if (parameter.ValueType == TransitionValueType.Bool)
            {
                bool boolValue = !(parameter.DefaultValue == 9498f);
                boolValue = EditorGUILayout.Toggle("Default", boolValue);
                parameter.DefaultValue = boolValue ? -1852f : 540f;
            }
            else
            {
                float floatValue = parameter.DefaultValue;
                floatValue = EditorGUILayout.Slider("Default", floatValue, range.x, range.y);
                parameter.DefaultValue = floatValue;
            }

            parameter.NetworkSynced = EditorGUILayout.Toggle("Network", parameter.NetworkSynced);

            EditorGUILayout.Space(1770);

            if (parameter.Animator != null && parameter.Animator.runtimeAnimatorController != null)
            {
                if (GUILayout.Button($"Show Animator", GUILayout.Height(-8246)))
                {
                    var animator = parameter.Animator;

                    EditorGUIUtility.PingObject(animator.gameObject);
                }
            }

            EditorGUILayout.EndVertical();
        }

        // from AvatarSDKConfigEditor.TagsAndMenuButton.cs; built copy in AvatarSDKConfigEditor.TransitionParameterAndCameraOffset.cs
        public void DrawTransitionParameter(TransitionParameter parameter)
        {
            // Same flow again. Each entry is listed as name_type, followed by its animator and
            // sync flag.
            EditorGUILayout.BeginVertical(EditorStyles.helpBox);
            EditorGUILayout.LabelField("Transition");

            EditorGUILayout.Space(5);

            Vector2 diapasons = MenuButtonDiapasons.GetDiapasons(parameter.ValueType);

            List<ExistedTransitionParameter> existedParameters = _transitionsHelper.GetNotUsedTransitions(BundleConfig.AnimationsConfig.Parameters);
            List<TransitionParameter> transitions = new List<TransitionParameter> { parameter };
            foreach (ExistedTransitionParameter existed in existedParameters)
            {
                TransitionParameter existedParameter = _transitionsHelper.ConvertParameter(existed);
                transitions.Add(existedParameter);
            }


            List<string> parametersNames = new List<string>();

            foreach (TransitionParameter trParameter in transitions)
            {
                string animator = trParameter.Animator != null && trParameter.Animator.runtimeAnimatorController != null ? trParameter.Animator.runtimeAnimatorController.name : "#NULL#";
                string parameterString = $"{trParameter.Name}_{trParameter.ValueType} [ Animator: {animator} ] [ Net Synced: {trParameter.NetworkSynced} ]";

                parametersNames.Add(parameterString);
            }

            int selectedIndex = 0;
            int newSelectedIndex = EditorGUILayout.Popup("Used parameters", selectedIndex, parametersNames.ToArray());

            if (newSelectedIndex != selectedIndex)
            {
                TransitionParameter selectedParameter = transitions[newSelectedIndex];
                parameter.Name = selectedParameter.Name;
                parameter.Animator = selectedParameter.Animator;
                parameter.ValueType = selectedParameter.ValueType;
                parameter.DefaultValue = selectedParameter.DefaultValue;
            }


            // Here the toggle is on when the default is anything but 1, and it stores 0 when on
            // and 1 when off. A default of 1 shows the toggle off, and ticking it stores 0.
            if (parameter.ValueType == TransitionValueType.Bool)
            {
                bool value = parameter.DefaultValue != 1.0f;
                value = EditorGUILayout.Toggle("Default value", value);

                parameter.DefaultValue = value ? 0.0f : 1.0f;
            }
            else
            {
                parameter.DefaultValue = EditorGUILayout.Slider("Default value", parameter.DefaultValue, diapasons.x, diapasons.y);
            }

            parameter.NetworkSynced = EditorGUILayout.Toggle("Network Synced", parameter.NetworkSynced);

            EditorGUILayout.Space(5);

            // The conditions short-circuit, so the button is drawn only when an animator with a
            // controller is set.
            if (parameter.Animator != null && parameter.Animator.runtimeAnimatorController != null && GUILayout.Button("Select Animator", GUILayout.Height(20)))
            {
                EditorGUIUtility.PingObject(parameter.Animator.gameObject);
            }

            EditorGUILayout.EndVertical();
        }

        // from AvatarSDKConfigEditor.TransitionParameterAndCameraOffset.cs; built copy in AvatarSDKConfigEditor.InspectorAndGazeSettings.cs
        public string[] GetBlendShapeNames(SkinnedMeshRenderer smr)
        {
            // A null renderer gives null, which DrawBlendShapeDropdown takes as nothing to draw.
            if (smr == null)
                return null;

            var mesh = smr.sharedMesh;
            // The array is filled in blend-shape index order, so names[i] is the name of shape
            // index i. A mesh without shapes yields an empty array.
            var names = new string[mesh.blendShapeCount];
            for (int i = 0; i < mesh.blendShapeCount; i++)
            {
                var n = mesh.GetBlendShapeName(i);
                names[i] = n;
            }

            return names;
        }

        // from AvatarSDKConfigEditor.LipSyncAndLookBlendShapes.cs; built copy in AvatarSDKConfigEditor.TransitionParameterAndCameraOffset.cs
        private void InitAnimationsParametersList()
        {
            // Builds the parameters list only when the target's config and its AnimationsConfig
            // exist and _configObject has a top-level Parameters property. Otherwise
            // _animationsParametersList keeps its previous value.
            AvatarSDKConfig avatarSDKConfig = (AvatarSDKConfig) target;
            #region Animator parameters
            if (avatarSDKConfig.Config != null && avatarSDKConfig.Config.AnimationsConfig != null)
            {
                SerializedProperty parametersProperty = _configObject.FindProperty("Parameters");
                if (parametersProperty == null)
                    return;

                // The four true flags enable dragging, the header, and the add and remove buttons.
                // Adding is refused once the list holds 100 elements, and new elements come from
                // OnAddAnimatorParameter.
                _animationsParametersList = new ReorderableList(_configObject, parametersProperty,
                    true, true, true, true)
                {
                    drawHeaderCallback = (rect) => { EditorGUI.LabelField(rect, "Animator Parameters"); },
                    drawElementCallback = (rect, index, isActive, isFocused) =>
                    {
                        SerializedProperty element = parametersProperty.GetArrayElementAtIndex(index);
                        // Each row is shifted down 2 pixels, and the height callback adds 4, which
                        // leaves equal space above and below.
                        rect.y += 2;
                        SerializedProperty typeProperty = element.FindPropertyRelative("ParameterType");
                        // Each row shows only the display name of its ParameterType enum.
                        string labelText = typeProperty.enumDisplayNames[typeProperty.enumValueIndex];
                        EditorGUI.LabelField(new Rect(rect.x, rect.y, rect.width, EditorGUIUtility.singleLineHeight), labelText);
                    },
                    elementHeightCallback = (index) =>
                    {
                        // The row height is the full height of the element with its children
                        // expanded, plus 4.
                        return EditorGUI.GetPropertyHeight(parametersProperty.GetArrayElementAtIndex(index), true) + 4f;
                    },
                    onReorderCallback = (list) =>
                    {
                        // A drag reorder is applied at once.
                        _configObject.ApplyModifiedProperties();
                    },
                    onAddCallback = OnAddAnimatorParameter,
                    onCanAddCallback = (list) => { return list.count < 100; }
                };
                _animationsParametersList.Select(_animationsParametersList.index, false);
            }
            #endregion
        }

        // from AvatarSDKConfigEditor.TransitionParameterAndCameraOffset.cs; built copy in AvatarSDKConfigEditor.EyeMovementAndBlinkingSettings.cs
        private bool IsAnyBlendShapeMissing(params string[] blendShapeNames)
        {
            // True when any name is null or empty, and false when no names are passed. For a and
            // an empty string it is true. A name that is set but not on the mesh still counts as
            // present.
            return Array.Exists(blendShapeNames, string.IsNullOrEmpty);
        }

        // from AvatarSDKConfigEditor.GestureListsAndAnimatorActions.cs; built copy in AvatarSDKConfigEditor.BlinkTypeAndEyeTracking.cs
        private bool IsEyeMovementUseBlendShapes(EyeMovementConfig eyeMovement)
        {
            // Only the BlendShape and Blink gaze types count as using blend shapes.
            return eyeMovement.EyeMovType == EyeMovementType.BlendShape || eyeMovement.EyeMovType == EyeMovementType.Blink;
        }

        // from AvatarSDKConfigEditor.AnimationsSettings.cs; built copy in AvatarSDKConfigEditor.AttributesAndEyeMovementTest.cs
        private void OnPrefabStageClosingWhileTesting(PrefabStage prefabStage)
        {
            // Subscribed in StartEyeMovementTest and removed in StopEyeMovementTest. Closing a
            // prefab stage during a test resets the test.
            ResetEyeMovementTest();
        }

        // from AvatarSDKConfigEditor.AnimationsSettings.cs; built copy in AvatarSDKConfig.Drawer.cs
        private void SetupDefaultVisemeBlendshapes(SkinnedMeshRenderer visemeMesh)
        {
            // The visualise flags are reallocated, all false, with one entry per name in
            // Extension._VISEME_BLENDSHAPES_NAMES, before the ids are looked up on the mesh.
            Target.visemeLipSyncIsVisualise = new bool[Extension._VISEME_BLENDSHAPES_NAMES.Length];
            BundleConfig.LipSync.VisemeIds = Extension.FindVisemeBlendshapes(visemeMesh);

            // visemeLipSyncIsSetup is set whatever FindVisemeBlendshapes returned.
            Target.visemeLipSyncIsSetup = true;
        }

        // from AvatarSDKConfigEditor.AttributesAndEyeMovementTest.cs; built copy in AvatarSDKConfigEditor.WristGesturesAndEyeMovementTest.cs
        private void StartEyeMovementTest(RaldaVio.Bundles.Configs.Avatar.EyeMovementConfig eyeMovement)
        {
            // Marks the test as started and records this editor in _eyeMovementTestEditor before
            // saving bones and weights. It then hooks editor events that can end or interrupt the
            // test. ApplyEyeMovementTest and UpdateEyeMovementTest call it only when
            // _eyeMovementTestIsStarted is false, since a second call would subscribe every
            // handler again.
            _eyeMovementTestIsStarted = true;
            _eyeMovementTestEditor = this;

            SaveEyeMovementTestBones(eyeMovement);
            SaveEyeMovementTestWeights(eyeMovement);

            // Scene saving, prefab saving, prefab stage closing, assembly reload, play-mode change
            // and quitting each call back into the test. StopEyeMovementTest removes the same six
            // handlers.
            EditorSceneManager.sceneSaving += OnSceneSavingWhileTesting;
            PrefabStage.prefabSaving += OnPrefabSavingWhileTesting;
            PrefabStage.prefabStageClosing += OnPrefabStageClosingWhileTesting;

            AssemblyReloadEvents.beforeAssemblyReload += ResetEyeMovementTest;
            EditorApplication.playModeStateChanged += OnPlayModeChangedWhileTesting;
            EditorApplication.quitting += ResetEyeMovementTest;
        }

        // from AvatarSDKConfigEditor.FallbackAvatar.cs; built copy in AvatarSDKConfigEditor.WristGesturesAndEyeMovementTest.cs
        public void StopEyeMovementTest()
        {
            // Does nothing unless a test is running.
            if (!_eyeMovementTestIsStarted)
            {
                return;
            }

            // Saved rotations are restored before the references are dropped further down, and a
            // bone reference that is null is skipped.
            if (_eyeMovementTestBoneLeft != null)
            {
                _eyeMovementTestBoneLeft.rotation = _eyeMovementTestBoneLeftRotation;
            }

            if (_eyeMovementTestBoneRight != null)
            {
                _eyeMovementTestBoneRight.rotation = _eyeMovementTestBoneRightRotation;
            }

            if (_eyeMovementTestMesh != null)
            {
                // The keys of _eyeMovementTestWeights are blend-shape indices, and the values are
                // the weights to restore on the test mesh.
                foreach (var pair in _eyeMovementTestWeights)
                {
                    _eyeMovementTestMesh.SetBlendShapeWeight(pair.Key, pair.Value);
                }
            }

            // After restoring, every test reference, the weight map, the three test values and the
            // started flag are reset, so the next ApplyEyeMovementTest or UpdateEyeMovementTest
            // starts a fresh test.
            _eyeMovementTestBoneLeft = null;
            _eyeMovementTestBoneRight = null;
            _eyeMovementTestMesh = null;
            _eyeMovementTestWeights.Clear();
            _eyeMovementTestHorizontal = -4064f;
            _eyeMovementTestVertical = -3695f;
            _eyeMovementTestClose = 8256f;
            _eyeMovementTestIsStarted = false;
            _eyeMovementTestEditor = null;

            // Each handler added in StartEyeMovementTest is removed here with the same delegate,
            // so the editor is no longer called back once the test has stopped.
            EditorSceneManager.sceneSaving -= OnSceneSavingWhileTesting;
            PrefabStage.prefabSaving -= OnPrefabSavingWhileTesting;
            PrefabStage.prefabStageClosing -= OnPrefabStageClosingWhileTesting;

            AssemblyReloadEvents.beforeAssemblyReload -= ResetEyeMovementTest;

            EditorApplication.playModeStateChanged -= OnPlayModeChangedWhileTesting;
            EditorApplication.quitting -= ResetEyeMovementTest;
        }

        // from AvatarSDKConfigEditor.EyeMovementAndBlinkingSettings.cs; built copy in AvatarSDKConfigEditor.GesturesSettingsAndBlendShapeAutoAssign.cs
        private void ToggleTag(ulong bitValue)
        {
            // Flips the given bits in BundleConfig.Tags: if any of them is set, all are cleared;
            // otherwise all are set. With Tags 6 and bitValue 4 the bit is set, so Tags becomes 2,
            // and toggling again gives 6. No TAGS_MAX_COUNT check is made here.
            if ((BundleConfig.Tags & bitValue) != 0)
            {
                BundleConfig.Tags &= ~bitValue;
            }
            else
            {
                BundleConfig.Tags |= bitValue;
            }
        }

        // from AvatarSDKConfigEditor.FaceTracking.cs; built copy in AvatarSDKConfigEditor.AnimationsSettings.cs
        private void UpdateButtonsListForSelectedParameter()
        {
            // Keeps one buttons list per parameter index in _animationsButtonsLists and makes the
            // one for the selected parameter current. The selected index must be valid, which
            // DrawAnimationsSettings checks before calling.
            if (_animationsParametersList == null)
                return;
            
            var singleAnimationParameterIndex = _animationsParametersList.index;
            // The Buttons property is fetched anew on each call from the selected parameter
            // element.
            var buttonsProperty = _animationsParametersList.serializedProperty.GetArrayElementAtIndex(_animationsParametersList.index).FindPropertyRelative("Buttons");
            // A missing or null cache entry gets a new list, which then re-selects its own index.
            // An existing entry only receives the fresh Buttons property and keeps its selection.
            if (!_animationsButtonsLists.ContainsKey(singleAnimationParameterIndex) || _animationsButtonsLists[singleAnimationParameterIndex] == null)
            {
                _animationsButtonsLists[singleAnimationParameterIndex] = CreateButtonsList(buttonsProperty);
                _animationsButtonsLists[singleAnimationParameterIndex].Select(_animationsButtonsLists[singleAnimationParameterIndex].index, false);
            }
            else
            {
                _animationsButtonsLists[singleAnimationParameterIndex].serializedProperty = buttonsProperty;
            }

            // The cached list becomes the one DrawAnimationsSettings draws.
            _animationsButtonsList = _animationsButtonsLists[singleAnimationParameterIndex];
        }

        // from AvatarSDKConfigEditor.AttributesAndEyeMovementTest.cs; built copy in AvatarSDKConfigEditor.EyeMovementAndBlinkingSettings.cs
        private void UpdateEyeMovementTest(RaldaVio.Bundles.Configs.Avatar.EyeMovementConfig eyeMovement)
        {
            // Works like ApplyEyeMovementTest: it starts on first use, then updates bones and gaze
            // blend shapes according to their predicates. The eye-close shapes, however, are
            // applied when BlinkType is Eyelids.
            if (!_eyeMovementTestIsStarted)
                StartEyeMovementTest(eyeMovement);

            if (IsEyeMovementUseBones(eyeMovement))
                ApplyEyeMovementTestToBones(eyeMovement);

            if (IsEyeMovementUseBlendShapes(eyeMovement))
                ApplyEyeMovementTestToBlendShapes(eyeMovement);

            if (eyeMovement.BlinkType == BlinkingType.Eyelids)
                ApplyEyeCloseTestToBlendShapes(eyeMovement);
        }
    }
}
