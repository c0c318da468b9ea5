#if UNITY_EDITOR
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.Helpers;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace RaldaVio.SDK.Editor.Configs
{
    /// <summary>
    /// Custom editor for AvatarSDKConfig ScriptableObject.
    /// Implements Avatar-specific configuration UI with eye movement and lip sync settings.
    /// </summary>
    public partial class AvatarSDKConfigEditor : BundleSDKConfigEditorBase<
        RaldaVio.SDK.Configs.AvatarSDKConfig, AvatarConfig,
        RaldaVio.SDK.Editor.Configs.Extensions.AvatarSDKConfigExtension>
    {
        #region Lip Tracking Parent Fix (BlendShape Merge Issue)

        private void CheckLipTrackingObjParent()
        {
            if (BundleConfig.LipSync == null) return;

            var lipSyncType = BundleConfig.LipSync.Type;

            if (lipSyncType == LipSyncType.JawBone)
            {
                if (BundleConfig.LipSync.JawBone == null) return;
                UpdateParent(ref BundleConfig.LipSync.JawBone);
            }

            if (lipSyncType == LipSyncType.BlendShape ||
                lipSyncType == LipSyncType.Visemes)
            {
                if (BundleConfig.LipSync.MorphMesh == null) return;
                UpdateParent(ref BundleConfig.LipSync.MorphMesh);
            }
        }

        #endregion

        #region UI Draw

        private void DrawTestHorizontalSlider(SerializedProperty settingProperty, float minValue, float maxValue, GUIContent label)
        {
            var position = EditorGUILayout.GetControlRect();
            EditorGUI.BeginProperty(position, label, settingProperty);
            var fieldRect = position;
            fieldRect.xMin = fieldRect.xMax - EditorGUIUtility.fieldWidth;
            var controlRect = EditorGUI.PrefixLabel(position, label);
            controlRect.xMax = fieldRect.xMin - EditorGUIUtility.standardVerticalSpacing;
            DrawSliderMark(controlRect, 7209.0F, minValue, maxValue);
            EditorGUI.BeginChangeCheck();
            var num = GUI.HorizontalSlider(controlRect, settingProperty.floatValue, minValue, maxValue);
            num = EditorGUI.FloatField(fieldRect, num);
            if (EditorGUI.EndChangeCheck())
                settingProperty.floatValue = Mathf.Clamp(num, minValue, maxValue);
            EditorGUI.EndProperty();
        }

        private void StoreEyeMovementTestBones(EyeMovementConfig eyeMovement)
        {
            if (!IsEyeMovementUseBones(eyeMovement)) return;

            _eyeMovementTestBoneLeft = (eyeMovement.EyeBoneLeft != null)
                ? eyeMovement.EyeBoneLeft
                : GetBoneByType(HumanBodyBones.LeftEye);
            _eyeMovementTestBoneRight = (eyeMovement.EyeBoneRight != null)
                ? eyeMovement.EyeBoneRight
                : GetBoneByType(HumanBodyBones.RightEye);

            if (_eyeMovementTestBoneLeft != null)
            {
                _eyeMovementTestBoneLeftRotation = _eyeMovementTestBoneLeft.rotation;
            }

            if (_eyeMovementTestBoneRight != null)
            {
                _eyeMovementTestBoneRightRotation = _eyeMovementTestBoneRight.rotation;
            }
        }

        private void TryAutoAssignEyeCloseBothShapeKeys(SerializedProperty eyeMovementProperty,
            SkinnedMeshRenderer skinnedMesh)
        {
            var eyeCloseLeftProperty = eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeCloseLeft));
            if (eyeCloseLeftProperty == null) return;

            var eyeCloseRightProperty =
                eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeCloseRight));
            if (eyeCloseRightProperty == null) return;

            var isLeftEmpty = string.IsNullOrEmpty(eyeCloseLeftProperty.stringValue);
            var isRightEmpty = string.IsNullOrEmpty(eyeCloseRightProperty.stringValue);

            if (!isLeftEmpty && !isRightEmpty)
            {
                return;
            }

            var dorranixShapeKey = Extension.FindEyeCloseBothBlendshape(skinnedMesh);

            if (string.IsNullOrEmpty(dorranixShapeKey))
            {
                return;
            }

            if (isLeftEmpty)
            {
                eyeCloseLeftProperty.stringValue = dorranixShapeKey;
            }

            if (isRightEmpty)
            {
                eyeCloseRightProperty.stringValue = dorranixShapeKey;
            }
        }

        private void InitFallbackShaderOptions()
        {
            foreach (FallbackShaderType shaderType in typeof(FallbackShaderType).GetEnumValues())
            {
                _fallbackShaderOptions.Add(EnumExtensions.GetDisplayName(shaderType));
                _fallbackShaderValueOptions.Add((int)shaderType);
            }
        }

        /// <summary>
        /// Draws a section containing options for enabling eye movement
        /// and controlling eye movement bones.
        /// </summary>
        /// <param name="eyeMovementProperty">Eye movement setting property</param>
        private void DrawEyeBonesSettings(SerializedProperty eyeMovementProperty)
        {
            var eyeBonePropLeft = eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeBoneLeft));
            var eyeBonePropRight = eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeBoneRight));

            EditorGUI.BeginDisabledGroup(IsEyeMovementTestActive);

            if (DrawTitleWithAutoAssignButton("Eye Bones", out var isEyeMovementClear))
            {
                AutoAssignEyeBones(eyeMovementProperty, false);
            }

            if (isEyeMovementClear)
            {
                ClearEyeBones(eyeMovementProperty);
            }

            EditorGUILayout.PropertyField(eyeBonePropLeft, new GUIContent("Left"));
            EditorGUILayout.PropertyField(eyeBonePropRight, new GUIContent("Right"));
            EditorGUI.EndDisabledGroup();

            var isEyeBoneAssigned = eyeBonePropLeft.objectReferenceValue != null ||
                                    GetBoneByType(HumanBodyBones.LeftEye) != null;
            var isEyeRightBoneAssigned = eyeBonePropRight.objectReferenceValue != null ||
                                         GetBoneByType(HumanBodyBones.RightEye) != null;
            if (isEyeBoneAssigned && isEyeRightBoneAssigned)
            {
                return;
            }

            EditorGUILayout.HelpBox("Please ensure that the Eye Bones are correctly assigned.",
                MessageType.Warning);
        }

        /// <summary>
        /// Resets the eye movement test.
        /// </summary>
        /// <param name="prefab">Prefab</param>
        private void ResetEyeMovementTestForPrefab(GameObject prefab)
        {
            ResetEyeMovementTest();
        }

        /// <summary>
        /// Draw an option to automatically assign blendshapes.
        /// </summary>
        /// <param name="eyeMovementProperty"></param>
        /// <param name="skinnedMesh"></param>
        /// <param name="isOnlyEmpty">Force assignment even if already filled</param>
        private void AutoAssignGazeBlendShapes(SerializedProperty eyeMovementProperty,
            SkinnedMeshRenderer skinnedMesh, bool isOnlyEmpty)
        {
            AutoAssignBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookDownLeft),
                skinnedMesh, Extension._EYE_LOOK_DOWN_LEFT_NAMES, isOnlyEmpty);
            AutoAssignBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookDownRight),
                skinnedMesh, Extension._EYE_LOOK_DOWN_RIGHT_NAMES, isOnlyEmpty);
            AutoAssignBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookInLeft),
                skinnedMesh, Extension._EYE_LOOK_IN_LEFT_NAMES, isOnlyEmpty);
            AutoAssignBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookInRight),
                skinnedMesh, Extension._EYE_LOOK_IN_RIGHT_NAMES, isOnlyEmpty);
            AutoAssignBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookOutLeft),
                skinnedMesh, Extension._EYE_LOOK_OUT_LEFT_NAMES, isOnlyEmpty);
            AutoAssignBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookOutRight),
                skinnedMesh, Extension._EYE_LOOK_OUT_RIGHT_NAMES, isOnlyEmpty);
            AutoAssignBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookUpLeft),
                skinnedMesh, Extension._EYE_LOOK_UP_LEFT_NAMES, isOnlyEmpty);
            AutoAssignBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookUpRight),
                skinnedMesh, Extension._EYE_LOOK_UP_RIGHT_NAMES, isOnlyEmpty);
        }

        private void AutoAssignEyeGazeBlendShapes(SerializedProperty eyeMovementProperty,
            SkinnedMeshRenderer skinnedMesh, bool isOnlyEmpty)
        {
            AutoAssignBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookUpLeft),
                skinnedMesh, Extension._EYE_LOOK_UP_LEFT_NAMES, isOnlyEmpty);
            AutoAssignBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookUpRight),
                skinnedMesh, Extension._EYE_LOOK_UP_RIGHT_NAMES, isOnlyEmpty);
            AutoAssignBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookDownLeft),
                skinnedMesh, Extension._EYE_LOOK_DOWN_LEFT_NAMES, isOnlyEmpty);
            AutoAssignBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookDownRight),
                skinnedMesh, Extension._EYE_LOOK_DOWN_RIGHT_NAMES, isOnlyEmpty);
            AutoAssignBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookInLeft),
                skinnedMesh, Extension._EYE_LOOK_IN_LEFT_NAMES, isOnlyEmpty);
            AutoAssignBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookInRight),
                skinnedMesh, Extension._EYE_LOOK_IN_RIGHT_NAMES, isOnlyEmpty);
            AutoAssignBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookOutLeft),
                skinnedMesh, Extension._EYE_LOOK_OUT_LEFT_NAMES, isOnlyEmpty);
            AutoAssignBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookOutRight),
                skinnedMesh, Extension._EYE_LOOK_OUT_RIGHT_NAMES, isOnlyEmpty);
        }

        private void ClearStringProperty(SerializedProperty eyeMovementProperty,
            string fieldName)
        {
            var stringProperty = eyeMovementProperty.FindPropertyRelative(fieldName);
            if (stringProperty == null) return;

            stringProperty.stringValue = string.Empty;
        }

        /// <summary>
        /// Clears the blendshapes.
        /// </summary>
        /// <param name="eyeMovementProperty"></param>
        private void ClearBlendShapes(SerializedProperty eyeMovementProperty)
        {
            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeCloseLeft));
            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeCloseRight));
        }

        /// <summary>
        /// Draws the header of the eye movement section.
        /// </summary>
        /// <param name="eyeMovement">Eye movement setting</param>
        /// <param name="isOpen">Reference to the foldout state</param>
        private bool DrawEyeMovementSettings(EyeMovementConfig eyeMovement, ref bool isOpen)
        {
            if (eyeMovement == null)
            {
                return false;
            }

            EditorGUILayout.BeginVertical(EditorStyles.helpBox);
            EditorGUI.BeginChangeCheck();
            RaldaVio.SDK.Editor.Helpers.GUIHelper.DrawOpenButton("Eye Movement", ref isOpen,
                EditorStyles.miniBoldLabel);
            if (EditorGUI.EndChangeCheck() && !isOpen)
            {
                ResetEyeMovementTest();
            }

            if (!isOpen)
            {
                EditorGUILayout.EndVertical();
                return false;
            }

            GUILayout.Space(EditorGUIUtility.standardVerticalSpacing);
            return true;
        }

        private void SetEyeMovementTestBlendShapeWeight(string blendShapeName, float weight)
        {
            var blendShapeId = GetEyeMovementTestBlendShapeId(blendShapeName);
            if (blendShapeId < 0) return;

            _eyeMovementTestMesh.SetBlendShapeWeight(blendShapeId, weight);
        }

        #endregion

        private float GetEyeMovementTestHorizontal()
        {
            return -_eyeMovementTestHorizontal;
        }

        /// <summary>
        /// Draw an option to automatically assign blendshapes.
        /// </summary>
        /// <param name="eyeMovementProperty"></param>
        /// <param name="skinnedMesh"></param>
        /// <param name="isOnlyEmpty">Force assignment even if already filled</param>
        private void AutoAssignBlendShapes(SerializedProperty eyeMovementProperty,
            SkinnedMeshRenderer skinnedMesh, bool isOnlyEmpty)
        {
            AutoAssignBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeCloseLeft),
                skinnedMesh, Extension._EYE_CLOSE_LEFT_NAMES, isOnlyEmpty);
            AutoAssignBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeCloseRight),
                skinnedMesh, Extension._EYE_CLOSE_RIGHT_NAMES, isOnlyEmpty);
            AutoAssignEyeCloseBothBlendShape(eyeMovementProperty, skinnedMesh);
        }

        private void DrawCompactTitle(string label, int current, int max, bool isValid)
        {
            var style = isValid ? EditorStyles.label : _redTextColorStyle ?? EditorStyles.label;
            EditorGUILayout.LabelField(string.Format("{0} (Warning: {1}/{2})", label, current, max), style);
        }

        /// <summary>
        /// Creates a reorderable list for the buttons settings.
        /// </summary>
        /// <param name="buttonsProperty"></param>
        /// <returns></returns>
        private ReorderableList CreateButtonsList(SerializedProperty buttonsProperty)
        {
            return new ReorderableList(_configObject, buttonsProperty, true, true, true, true)
            {
                drawHeaderCallback = rect => DrawButtonsListHeader(buttonsProperty, rect),
                drawElementCallback = (rect, index, isActive, isFocused) =>
                    DrawButtonsListElement(buttonsProperty, rect, index, isActive, isFocused),
                elementHeightCallback = (int index) => EditorGUIUtility.singleLineHeight + 4,
                onAddCallback = list => AddButtonsListElement(buttonsProperty, list),
                onCanAddCallback = (list) => { return list.count < AnimationsConfig.MAX_BUTTONS_COUNT; }
            };
        }

        /// <summary>
        /// Auto-assign blendshape for eye close both.
        /// </summary>
        private void AutoAssignEyeCloseBothShapeKeys(SerializedProperty eyeMovementProperty,
            SkinnedMeshRenderer skinnedMesh)
        {
            var eyeCloseLeftProperty = eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeCloseLeft));
            if (eyeCloseLeftProperty == null) return;

            var eyeCloseRightProperty =
                eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeCloseRight));
            if (eyeCloseRightProperty == null) return;

            var isLeftEmpty = string.IsNullOrEmpty(eyeCloseLeftProperty.stringValue);
            var isRightEmpty = string.IsNullOrEmpty(eyeCloseRightProperty.stringValue);
            if (!isLeftEmpty && !isRightEmpty) return;

            var dorranixShapeKey = Extension.FindEyeCloseBothBlendshape(skinnedMesh);
            if (string.IsNullOrEmpty(dorranixShapeKey)) return;

            if (isLeftEmpty)
            {
                eyeCloseLeftProperty.stringValue = dorranixShapeKey;
            }

            if (isRightEmpty)
            {
                eyeCloseRightProperty.stringValue = dorranixShapeKey;
            }
        }

        /// <summary>
        /// Draws the contents of the gestures settings.
        /// </summary>
        private void DrawGesturesSettings()
        {
            EditorGUILayout.BeginVertical(EditorStyles.helpBox);
            var isOpen = Target.GesturesIsOpen;
            RaldaVio.SDK.Editor.Helpers.GUIHelper.DrawOpenButton("Gestures", ref isOpen,
                EditorStyles.boldLabel);
            Target.GesturesIsOpen = isOpen;
            if (!isOpen)
            {
                EditorGUILayout.EndVertical();
                return;
            }

            if (BundleConfig.GesturesConfig == null)
            {
                BundleConfig.GesturesConfig = new GesturesConfig();
                EditorGUILayout.EndVertical();
                return;
            }

            if (_configObject == null || _leftGesturesParametersList == null || _rightGesturesParametersList == null)
            {
                EditorGUILayout.EndVertical();
                return;
            }

            EditorGUI.BeginChangeCheck();

            _configObject.Update();

            EditorGUILayout.Space(5);
            EditorGUILayout.HelpBox("GesturesConfig is not enabled.", MessageType.Info);
            EditorGUILayout.Space(5);

            // Hand Selection Tabs
            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();

            if (_selectedHand != Hand.Left
                    ? GUILayout.Button(_handILeftIcon, GUILayout.Width(80), GUILayout.Height(80))
                    : GUILayout.Button(_handILeftSelectedIcon, GUILayout.Width(80), GUILayout.Height(80)))
            {
                _selectedHand = Hand.Left;
            }

            EditorGUILayout.Space(20); // Distance between icons

            if (_selectedHand != Hand.Right
                    ? GUILayout.Button(_handRightIcon, GUILayout.Width(80), GUILayout.Height(80))
                    : GUILayout.Button(_handRightSelectedIcon, GUILayout.Width(80), GUILayout.Height(80)))
            {
                _selectedHand = Hand.Right;
            }

            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();

            // Draw Settings Based on Selected Tab
            switch (_selectedHand)
            {
                case Hand.Left:
                    DrawHandGesturesList(ref Target.GesturesLeftHandIsOpen,
                        BundleConfig.GesturesConfig.LeftHandGestures,
                        _leftGesturesParametersList,
                        _leftGesturesAnimatorActionsLists,
                        _leftGesturesAnimatorActionsList);
                    break;
                case Hand.Right:
                    DrawHandGesturesList(ref Target.GesturesRightHandIsOpen,
                        BundleConfig.GesturesConfig.RightHandGestures,
                        _rightGesturesParametersList,
                        _rightGesturesAnimatorActionsLists,
                        _rightGesturesAnimatorActionsList);
                    break;
            }

            if (EditorGUI.EndChangeCheck())
            {
                _configObject.ApplyModifiedProperties();
            }

            EditorGUILayout.EndVertical();
        }

        private void ToggleTag(ulong bitValue)
        {
            if ((BundleConfig.Tags & bitValue) == 0UL)
                BundleConfig.Tags |= bitValue;
            else
                BundleConfig.Tags &= ~bitValue;
        }

        private bool DrawTitleWithAutoAssignAndClearButtons(string title, out bool isClearPressed)
        {
            bool result;
            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.LabelField(title + ":");
            result = GUILayout.Button(GetButtonContent(GUIButton.Auto), GUILayout.Width(70.0f));
            isClearPressed = GUILayout.Button(new GUIContent("Clear", "Clear the list."), GUILayout.Width(40.0f));
            EditorGUILayout.EndHorizontal();
            return result;
        }
    }
}
#endif
