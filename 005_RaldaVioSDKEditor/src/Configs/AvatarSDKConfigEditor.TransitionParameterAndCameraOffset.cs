/*
 * Draws and drives further parts of the avatar config inspector. It covers the reorderable list of
 * animation parameters, the editor for one transition parameter, resetting the lip sync preview,
 * the eye movement panel, the face tracking preview and the first person camera offset, plus
 * helpers that fill in eye bones and blend shapes automatically. _configObject holds the
 * serialized config. Edits made through it only reach the object after ApplyModifiedProperties,
 * and the eye movement panel calls Update before drawing so the properties match the object. The
 * eye movement preview keeps its state in fields: the original blend shape weights and the eye
 * bones with their starting rotations are recorded before the preview changes anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Editor.Helpers;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using static RaldaVio.SDK.Editor.Configs.Extensions.AvatarSDKConfigExtension;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class AvatarSDKConfigEditor : BundleSDKConfigEditorBase<AvatarSDKConfig, AvatarConfig, AvatarSDKConfigExtension>
    {
        private void InitAnimationsParametersList()
        {
            // If the config, its animations config or the Parameters property is missing, the
            // method returns and _animationsParametersList is left as it was.
            var config = (AvatarSDKConfig)target;
            if (config.Config == null || config.Config.AnimationsConfig == null)
                return;

            var parametersProperty = _configObject.FindProperty(nameof(AnimationsConfig.Parameters));
            if (parametersProperty == null)
                return;

            _animationsParametersList = new ReorderableList(_configObject, parametersProperty, true, true, true, true)
            {
                drawHeaderCallback = rect => EditorGUI.LabelField(rect, "Animation Parameters", EditorStyles.boldLabel),
                drawElementCallback =
                    (rect, index, isActive, isFocused) =>
                    {
                        // Each element is drawn with layout calls on the live TransitionParameter,
                        // so the rect argument is not used.
                        DrawTransitionParameter(config.Config.AnimationsConfig.Parameters[index]);
                    },
                elementHeightCallback = (int index) => {
                    var element = parametersProperty.GetArrayElementAtIndex(index);
                    return EditorGUI.GetPropertyHeight(element);
                },
                onReorderCallback = (list) => {
                    _configObject.ApplyModifiedProperties();
                    // Changes are applied first so the new order is stored, and then the element
                    // at the current index is selected again.
                    _animationsParametersList.Select(_animationsParametersList.index);
                },
                onAddCallback = (list) => {
                    parametersProperty.InsertArrayElementAtIndex(parametersProperty.arraySize);
                    _configObject.ApplyModifiedProperties();
                },
                onCanAddCallback = (list) => config.Config.AnimationsConfig.Parameters != null && config.Config.AnimationsConfig.Parameters.Count < AnimationsConfig.MAX_PARAMETERS_COUNT
            };

            _animationsParametersList.Select(_animationsParametersList.index, false);
        }

        public void DrawTransitionParameter(TransitionParameter parameter)
        {
            EditorGUILayout.BeginVertical(GUI.skin.box);

            EditorGUILayout.LabelField(SDKStrings.Parameter);

            EditorGUILayout.Space(5);

            // The range for the default value slider comes from the parameter's value type.
            var diapasons = MenuButtonDiapasons.GetDiapasons(parameter.ValueType);

            var notUsedTransitions = _transitionsHelper.GetNotUsedTransitions(BundleConfig.AnimationsConfig.Parameters);
            // Entry 0 is always the current parameter, followed by each unused transition
            // converted to a TransitionParameter.
            var listTransitions = new List<TransitionParameter> { parameter };
            foreach (ExistedTransitionParameter existedTransition in notUsedTransitions) {
                TransitionParameter transitionParameter = _transitionsHelper.ConvertParameter(existedTransition);
                listTransitions.Add(transitionParameter);
            }

            var popupEntries = new List<string>();

            foreach (var transition in listTransitions) {
                var currentAnimatorName = transition.Animator != null && transition.Animator.runtimeAnimatorController != null ? transition.Animator.runtimeAnimatorController.name : SDKStrings.NoAnimator;
                // Each entry is formatted from the name, value type, animator controller name (or
                // the no-animator text) and the sync flag.
                var result = string.Format(SDKStrings.ParameterNameAndType, transition.Name, transition.ValueType, currentAnimatorName, transition.NetworkSynced);
                popupEntries.Add(result);
            }

            // The popup always starts at index 0, so choosing any other entry counts as a change.
            // On the next draw it shows the current parameter again.
            int selectedIndex = 0;
            int newIndex = EditorGUILayout.Popup(SDKStrings.AvailableParameters, selectedIndex, popupEntries.ToArray());
            if (newIndex != selectedIndex) {
                var existedTransition = listTransitions[newIndex];
                // Name, Animator, ValueType and DefaultValue are copied from the chosen
                // transition. NetworkSynced keeps its current value.
                parameter.Name = existedTransition.Name;
                parameter.Animator = existedTransition.Animator;
                parameter.ValueType = existedTransition.ValueType;
                parameter.DefaultValue = existedTransition.DefaultValue;
            }

            if (parameter.ValueType == TransitionValueType.Bool)
            {
                // A bool default is stored as 1 or 0, and any nonzero value reads as true.
                var isActive = parameter.DefaultValue != 0f;
                isActive = EditorGUILayout.Toggle(SDKStrings.DefaultValue, isActive);
                parameter.DefaultValue = isActive ? 1 : 0;
            }
            else
            {
                parameter.DefaultValue = EditorGUILayout.Slider(SDKStrings.DefaultValue, parameter.DefaultValue, diapasons.x, diapasons.y);
            }

            parameter.NetworkSynced = EditorGUILayout.Toggle(SDKStrings.NetworkSync, parameter.NetworkSynced);

            EditorGUILayout.Space(5);

            // The button appears only when the parameter has both an animator and a controller.
            // Clicking it highlights the animator's GameObject.
            if (parameter.Animator != null && parameter.Animator.runtimeAnimatorController != null)
            {
                if (GUILayout.Button(SDKStrings.SelectAnimator, GUILayout.Height(25)))
                {
                    EditorGUIUtility.PingObject(parameter.Animator.gameObject);
                }
            }

            EditorGUILayout.EndVertical();
        }

        public void ResetLipSyncVisualization()
        {
            // The preview flags are cleared first, so this happens even when a branch below
            // returns early.
            Target.LipSyncValue = 0f;
            Target.LipSyncIsVisualise = false;

            var lipSyncConfig = BundleConfig.LipSync;
            var lipSyncType = lipSyncConfig.Type;
            if (lipSyncType == LipSyncType.BlendShape)
            {
                var mesh = lipSyncConfig.MorphMesh;
                if (mesh == null)
                    return;

                if (mesh.sharedMesh == null)
                    return;

                var blendShapeCount = mesh.sharedMesh.blendShapeCount;

                // Ids outside the mesh's blend shape range are skipped, so SetBlendShapeWeight is
                // only called with a valid index.
                if (lipSyncConfig.BlendShapeIdForMorph >= 0 && lipSyncConfig.BlendShapeIdForMorph < blendShapeCount)
                    mesh.SetBlendShapeWeight(lipSyncConfig.BlendShapeIdForMorph, 0f);
            }
            else if (lipSyncType == LipSyncType.Visemes)
            {
                var mesh = lipSyncConfig.MorphMesh;
                if (mesh == null)
                    return;

                if (mesh.sharedMesh == null)
                    return;

                if (lipSyncConfig.VisemeIds == null)
                    return;

                var blendShapeCount = mesh.sharedMesh.blendShapeCount;

                var visemeIds = lipSyncConfig.VisemeIds;
                for (int i = 0, count = visemeIds.Length; i < count; i++) {
                    var id = visemeIds[i];
                    // Negative or out-of-range viseme ids are skipped instead of stopping the
                    // loop.
                    if (id < 0 || id >= blendShapeCount) continue;

                    mesh.SetBlendShapeWeight(id, 0f);
                }

                // The flags are replaced with a new all-false array, one entry per viseme name.
                // This is only reached when the mesh and the ids both exist.
                Target.visemeLipSyncIsVisualise = new bool[Extension._VISEME_BLENDSHAPES_NAMES.Length];
            }
            else if (lipSyncType == LipSyncType.JawBone)
            {
                if (lipSyncConfig.JawBone == null)
                    return;

                // The jaw is returned to StartRotation, which is read as Euler angles.
                lipSyncConfig.JawBone.localRotation = Quaternion.Euler(lipSyncConfig.StartRotation);
            }
        }

        private void DrawEyeMovementSettings()
        {
            EditorGUILayout.BeginVertical(GUI.skin.box);
            GUIHelper.DrawOpenButton(SDKStrings.EyeMovement, ref Target.EyeMovementsIsOpen, EditorStyles.boldLabel);

            if (!Target.EyeMovementsIsOpen)
            {
                // The vertical group is closed before the early return so that Begin and End calls
                // stay matched.
                EditorGUILayout.EndVertical();
                return;
            }

            GUILayout.Space(10);

            EditorGUILayout.HelpBox(SDKStrings.EyeMovementHintBlendshapeProcedural, MessageType.Info);

            GUILayout.Space(5);

            if (_configObject != null)
            {
                SerializedProperty eyeMovementProperty = _configObject.FindProperty(nameof(AvatarConfig.EyeMovement));

                if (eyeMovementProperty != null)
                {
                    // Update loads the object's current values before drawing. The change check
                    // covers both the gaze and blink blocks.
                    _configObject.Update();
                    EditorGUI.BeginChangeCheck();

                    DrawGazeSettings(eyeMovementProperty);
                    GUILayout.Space(5);
                    DrawBlinkingSettings(eyeMovementProperty);

                    var change = EditorGUI.EndChangeCheck();
                    // Changes are applied on every draw, before the preview refresh, so
                    // UpdateEyeMovementTest reads the edited BundleConfig. The refresh runs only
                    // if something changed.
                    _configObject.ApplyModifiedProperties();
                    if (change)
                    {
                        UpdateEyeMovementTest(BundleConfig.EyeMovement);
                    }
                }
            }

            EditorGUILayout.EndVertical();
        }
        
        private void TrySetupEyeMovementReferenceBone(ref Transform bone)
        {
            // The bone is cleared through ref when CheckParent fails against the avatar root. The
            // name is logged only when a bone was set.
            if (!CheckParent(bone, Target.transform))
            {
                if (bone != null)
                    Debug.Log(SDKStrings.EyeMovement + ": " + bone.name +" - " + SDKStrings.EyeMovements);
                bone = null;
            }
        }

        private void ApplyFaceTrackingVisualisation()
        {
            var tracking = BundleConfig.FaceTracking;

            // The preview uses the first flag that is true. If none is true, i is -1, and only a
            // parameter with Id -1 could match.
            var i = Array.FindIndex(Target.FaceTrackingIsVisualise, r => r);
            foreach (var parameter in tracking.Parameters) {
                if (parameter.Id != i)
                    continue;

                foreach (var blendShape in parameter.Matchs) {
                    // The weight is scaled by Strength relative to BLENDSHAPE_WEIGHT_MAX. For
                    // example, a value of 80 with strength 50, when the maximum is 100, gives 40.
                    // The loop stops after the first matching parameter.
                    blendShape.RendererRef.SetBlendShapeWeight(blendShape.BlendshapeId, Target.FaceTrackingBlendshapeValue * (blendShape.Strength / BLENDSHAPE_WEIGHT_MAX));
                }
                break;
            }
        }

        private void DrawOffsetViewCameraLayout()
        {
            // A confirmed position whose avatar scale has changed since saving causes
            // SetupDefalutCameraViewConfigSettings to run again on this draw.
            if (Target.CameraPositionIsConfirmed && Target.LastValidatedScale != Target.transform.localScale) {
                Extension.SetupDefalutCameraViewConfigSettings();
            }

            BeginSection(SDKStrings.CameraOffset, 4);

            EditorGUILayout.HelpBox(SDKStrings.CameraOffsetHintFirstPerson, MessageType.Info);

            EditorGUILayout.BeginHorizontal();

            // The vector field can only be edited after unlocking, and any change re-runs
            // SetupDefalutCameraViewConfigSettings. When locked, the offset is shown read-only
            // with each component rounded to 2 decimals.
            if (_isEditCameraViewOffset)
            {
                EditorGUI.BeginChangeCheck();
                BundleConfig.CameraViewOffset = EditorGUILayout.Vector3Field(SDKStrings.Offset, BundleConfig.CameraViewOffset, new GUILayoutOption[0]);
                if (EditorGUI.EndChangeCheck())
                {
                    Extension.SetupDefalutCameraViewConfigSettings();
                }
            }
            else
            {
                EditorGUILayout.LabelField(SDKStrings.FirstPersonCameraPosition, $"{SDKStrings.OffserVectorX}{System.Math.Round(BundleConfig.CameraViewOffset.x, 2)}{SDKStrings.OffserVectorY}{System.Math.Round(BundleConfig.CameraViewOffset.y, 2)}{SDKStrings.OffserVectorZ}{System.Math.Round(BundleConfig.CameraViewOffset.z, 2)}{SDKStrings.OffserVectorEnd}");
            }

            EditorGUILayout.BeginVertical(GUILayout.Height(40), GUILayout.Width(80));
            GUILayout.Space(5);
            EditorGUILayout.BeginHorizontal();
            
            // While editing is on, the button shows the lock icon and its tooltip offers to turn
            // editing off.
            Texture buttonIcon = _isEditCameraViewOffset ? _lockIcon : _unlockIcon;
            string buttonTooltip = _isEditCameraViewOffset ? SDKStrings.DisableFreeEdit : SDKStrings.AllowFreeEdit;
            
            bool btn = GUILayout.Button(new GUIContent(buttonIcon, buttonTooltip), GUILayout.Height(15), GUILayout.Width(35));
            
            if (btn)
            {
                // Focus is dropped so a text field that had focus does not keep showing its old
                // text after the mode switch.
                GUI.FocusControl(null);
                _isEditCameraViewOffset = !_isEditCameraViewOffset;
            }

            Texture displayButtonIcon = Target.ViewPosIsDisplay ? _hideIcon : _showIcon;
            string displayButtonTooltip = Target.ViewPosIsDisplay ? SDKStrings.HideFirstPersonCamera : SDKStrings.ShowFirstPersonCamera;

            bool displayBtn = GUILayout.Button(new GUIContent(displayButtonIcon, displayButtonTooltip), GUILayout.Height(15), GUILayout.Width(35));
            if (displayBtn)
            {
                GUI.FocusControl(null);
                Target.ViewPosIsDisplay = !Target.ViewPosIsDisplay;
            }

            EditorGUILayout.EndHorizontal();
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndVertical();
            EditorGUILayout.EndHorizontal();

            if (GUILayout.Button(SDKStrings.ResetToDefault, GUILayout.Height(35)))
            {
                Extension.SetupDefalutCameraViewPosition();
            }

            // Item1 says whether the position has been confirmed, and Item2 holds the message. The
            // position is validated only once confirmed. Until then a warning and a Save button
            // are shown.
            var isDefaultPositionConfigured = Extension.CheckIfCameraViewPositionIsConfirmed();
            if (isDefaultPositionConfigured.Item1)
            {
                var validated = Extension.ValidateCameraViewPosition();
                if (!validated.Item1)
                {
                    GUILayout.Space(5);
                    EditorGUILayout.HelpBox(validated.Item2, MessageType.Warning);
                }
            }
            else
            {
                GUILayout.Space(5);
                EditorGUILayout.HelpBox(isDefaultPositionConfigured.Item2, MessageType.Warning);

                if (GUILayout.Button(SDKStrings.Save, GUILayout.Height(35)))
                {
                    //Apply save to mark that the position values have been set and did not revert to default.
                    Target.CameraPositionIsConfirmed = true;
                    // The scale is stored so the check at the top of this method can detect later
                    // scale changes.
                    Target.LastValidatedScale = Target.transform.localScale;
                }
            }

            EndSection();
        }

        private void AutoAssignEyeBones(SerializedProperty eyeMovementProperty, bool isOnlyEmpty)
        {
            //left
            AutoAssignEyeBone(eyeMovementProperty, nameof(EyeMovementConfig.EyeBoneLeft), HumanBodyBones.LeftEye, true, isOnlyEmpty);
            //Right
            AutoAssignEyeBone(eyeMovementProperty, nameof(EyeMovementConfig.EyeBoneRight), HumanBodyBones.RightEye, false, isOnlyEmpty);
        }

        private void SaveEyeMovementTestWeights(EyeMovementConfig eyeMovement)
        {
            // The dictionary is cleared first so weights from an earlier mesh do not remain. When
            // there are no blend shapes, the method returns with _eyeMovementTestMesh unchanged.
            _eyeMovementTestWeights.Clear();

            if (!eyeMovement.IsHaveBlendShapes)
            {
                return;
            }

            _eyeMovementTestMesh = eyeMovement.BlinkSkinMesh;

            var objs = GetEyeMovementTestBlendShapes(eyeMovement);
            foreach (var item in objs)
            {
                int id = GetEyeMovementTestBlendShapeId(item);
                // Negative ids and ids already recorded are skipped, so each blend shape keeps its
                // first saved weight.
                if (id >= 0 && !_eyeMovementTestWeights.ContainsKey(id))
                {
                    _eyeMovementTestWeights.Add(id, _eyeMovementTestMesh.GetBlendShapeWeight(id));
                }
            }

        }

        private void InitEyeMovementTestBones(EyeMovementConfig eyeMovement)
        {
            if (!IsEyeMovementUseBones(eyeMovement)) {
                return;
            }

            // A configured bone is used when present. Otherwise the humanoid eye bone is looked
            // up, and the world rotation is recorded whenever a bone is found.
            _eyeMovementTestBoneLeft = (null != eyeMovement.EyeBoneLeft) ? eyeMovement.EyeBoneLeft : GetBoneByType(HumanBodyBones.LeftEye);
            if (null != _eyeMovementTestBoneLeft) {
                _eyeMovementTestBoneLeftRotation = _eyeMovementTestBoneLeft.rotation;
            }

            _eyeMovementTestBoneRight = (null != eyeMovement.EyeBoneRight) ? eyeMovement.EyeBoneRight : GetBoneByType(HumanBodyBones.RightEye);
            if (null != _eyeMovementTestBoneRight) {
                _eyeMovementTestBoneRightRotation = _eyeMovementTestBoneRight.rotation;
            }
        }

        private void AutoAssignEyeMovement(SerializedProperty eyeMovementProperty, EyeMovementConfig eyeMovement)
        {
            if (eyeMovement.EyeMovType == EyeMovementType.Bones || eyeMovement.EyeMovType == EyeMovementType.BonesAndBlendShapes)
            {
                // Bones are only filled where the fields are still empty.
                AutoAssignEyeBones(eyeMovementProperty, true);
            }

            if (eyeMovement.EyeMovType == EyeMovementType.BlendShapes || eyeMovement.EyeMovType == EyeMovementType.BonesAndBlendShapes)
            {
                // The skinned mesh is assigned first, so IsHaveBlendShapes is checked after it.
                AutoAssignEyeSkinnedMesh(eyeMovementProperty);

                if (eyeMovement.IsHaveBlendShapes)
                {
                    AutoAssignGazeBlendShapes(eyeMovementProperty, eyeMovement.BlinkSkinMesh, true);
                }
            }
        }

        private void AutoAssignEyeCloseBothBlendShape(SerializedProperty eyeMovementProperty, SkinnedMeshRenderer skinnedMesh)
        {
            var leftProperty = eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeCloseLeft));
            var rightProperty = eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeCloseRight));
            if (leftProperty == null || rightProperty == null)
                return;

            var isLeftEmpty = string.IsNullOrEmpty(leftProperty.stringValue);
            var isRightEmpty = string.IsNullOrEmpty(rightProperty.stringValue);
            // The method returns when both names are already set. When one both-eyes shape is
            // found, it fills only the empty side or sides.
            if (!isLeftEmpty && !isRightEmpty)
                return;

            var blendShapeName = Extension.FindEyeCloseBothBlendshape(skinnedMesh);
            if (string.IsNullOrEmpty(blendShapeName))
                return;

            if (isLeftEmpty)
                leftProperty.stringValue = blendShapeName;

            if (isRightEmpty)
                rightProperty.stringValue = blendShapeName;
        }
    }
}
