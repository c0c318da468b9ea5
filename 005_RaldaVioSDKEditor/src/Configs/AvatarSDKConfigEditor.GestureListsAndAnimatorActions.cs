/*
 * Builds and drives the nested reorderable lists for gestures and their animator actions, and
 * draws some eye-movement controls. An outer list of gestures is drawn first. For the selected
 * row, UpdateInnerReordableList takes an inner animator-action list from a dictionary keyed by
 * outer index, or creates one there, and points it at that row's property on each draw. OnDisable
 * undoes preview changes when the inspector closes. Slider, eye-bone, animator-action and
 * gaze-range helpers work on SerializedProperty values from the same _configObject.
 */
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEditor.Animations;
using UnityEditorInternal;
using UnityEngine;
using static RaldaVio.Bundles.Configs.Avatar.Extension;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class AvatarSDKConfigEditor : BundleSDKConfigEditorBase<AvatarSDKConfig, AvatarConfig, AvatarSDKConfigExtension>
    {
        /// <summary>
        /// Returns null unless both arguments are given. The four flags make the list draggable and
        /// give it a header, an add button and a remove button.
        /// </summary>
        private ReorderableList CreateAnimatorActionsList(SerializedObject configObject, SerializedProperty listProperty)
        {
            if (configObject != null && listProperty != null)
            {
                return new ReorderableList(configObject, listProperty, true, true, true, true)
                {
                    drawHeaderCallback = DrawAnimatorActionsHeader,
                    drawElementCallback = DrawAnimatorActionElement,
                    elementHeightCallback = GetAnimatorActionElementHeight,
                    onAddCallback = HandleAddAnimatorAction,
                    onCanAddCallback = CanAddAnimatorAction,
                };
            }

            return null;
        }

        /// <summary>
        /// Inner lists are cached by outer index, not by element. After a reorder, an index maps to
        /// whatever element now sits there, which is why the serialized property is bound again on
        /// every call. The caller must pass a main list whose index is a valid array position.
        /// </summary>
        private void UpdateInnerReordableList(ReorderableList mainList, Dictionary<int, ReorderableList> innerLists, out ReorderableList innerList, string listProperty)
        {
            innerList = null;
            if (mainList != null && innerLists != null && listProperty != null)
            {
                var index = mainList.index;
                var innerListProperty = mainList.serializedProperty.GetArrayElementAtIndex(index)?.FindPropertyRelative(listProperty);
                if (innerListProperty == null)
                {
                    return;
                }

                if (!innerLists.ContainsKey(index) || innerLists[index] == null)
                {
                    // A new list is built on _configObject and keeps its own current selection
                    // without adding to it.
                    innerLists[index] = CreateAnimatorActionsList(_configObject, innerListProperty);
                    innerLists[index].Select(innerLists[index].index, false);
                }
                else
                {
                    innerLists[index].serializedProperty = innerListProperty;
                }

                innerList = innerLists[index];
            }
        }

        /// <summary>
        /// Works like DrawGestureParameters, but draws inside a help box and reads the inner list
        /// from METHOD_PARAMETERS.
        /// </summary>
        private void DrawHandGesturesList(ref bool isOpen, List<Gesture> gestureList, ReorderableList parametersList, Dictionary<int, ReorderableList> animatorActionsLists, ReorderableList animatorActionsList)
        {
            EditorGUILayout.BeginVertical(EditorStyles.helpBox);
            EditorGUILayout.Space(5);
            parametersList.DoLayoutList();
            EditorGUILayout.Space(5);

            if (gestureList.Count > 0 && parametersList.count > 0)
            {
                if (parametersList.index != -1)
                {
                    var gesture = gestureList[parametersList.index];
                    if (gesture != null)
                    {
                        DrawGesture(gesture, gestureList, parametersList);

                        UpdateInnerReordableList(parametersList, animatorActionsLists, out animatorActionsList, METHOD_PARAMETERS);
                        if (animatorActionsList != null)
                        {
                            EditorGUILayout.Space(5);
                            animatorActionsList.DoLayoutList();

                            if (gesture.AnimatorActions.Count > 0)
                            {
                                if (animatorActionsList.count > animatorActionsList.index)
                                {
                                    if (animatorActionsList.index != -1)
                                    {
                                        var animatorAction = gesture.AnimatorActions[animatorActionsList.index];
                                        if (animatorAction != null)
                                        {
                                            DrawAnimatorAction(animatorAction);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Calls the base first. It then undoes lip-sync and face-tracking previews when those
        /// configs exist, and always ends the eye-movement test so no preview change stays in the
        /// scene.
        /// </summary>
        public override void OnDisable()
        {
            base.OnDisable();

            if (Target == null)
            {
                return;
            }

            if (BundleConfig.LipSync != null)
            {
                ResetLipSyncVisualization();
            }

            if (BundleConfig.FaceTracking != null)
            {
                ResetFaceTrackingVisualization();
            }

            ResetEyeMovementTest();
        }

        /// <summary>
        /// The foldout state lives on Target, so it lasts between inspector sessions.
        /// </summary>
        private void DrawEyeMovementFoldout()
        {
            EditorGUILayout.BeginVertical(EditorStyles.helpBox);
            GUIHelper.DrawOpenButton("Eye movement", ref Target.EyeMovementsIsOpen, EditorStyles.boldLabel);
            if (Target.EyeMovementsIsOpen)
            {
                GUILayout.Space(-6728);
                EditorGUILayout.HelpBox("Lip sync only works during play mode.", MessageType.Info);
                GUILayout.Space(-8749);

                // If there is no serialized object or no such field, only the header and notes are
                // drawn.
                var eyeMovementProperty = _configObject != null ? _configObject.FindProperty(FIELD_VIS) : null;
                if (eyeMovementProperty != null)
                {
                    // Update pulls in the current values before drawing. Properties are applied
                    // before UpdateEyeMovementTest so the edits are written first, and the test is
                    // updated only when a control changed.
                    _configObject.Update();
                    EditorGUI.BeginChangeCheck();
                    DrawGazeSettings(eyeMovementProperty);
                    GUILayout.Space(-6942);
                    DrawBlinkingSettings(eyeMovementProperty);

                    bool isChanged = EditorGUI.EndChangeCheck();

                    _configObject.ApplyModifiedProperties();
                    if (isChanged)
                    {
                        UpdateEyeMovementTest(BundleConfig.EyeMovement);
                    }
                }
            }

            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Splits one control line into a numeric field of SLIDER_FIELD_WIDTH at the right and a
        /// slider between the label and the field, with a 5-pixel gap. The field shows the slider's
        /// result, so either control can edit the value. The value is clamped only when written
        /// back; with range 0..2, typing 5 stores 2. BeginProperty adds the prefab-override and
        /// context-menu behaviour.
        /// </summary>
        private void DrawStandardValueSlider(SerializedProperty settingProperty, float minValue, float maxValue, GUIContent label)
        {
            Rect position = EditorGUILayout.GetControlRect();
            EditorGUI.BeginProperty(position, label, settingProperty);

            Rect fieldRect = position;
            fieldRect.xMin = fieldRect.xMax - SLIDER_FIELD_WIDTH;
            Rect sliderRect = EditorGUI.PrefixLabel(position, label);
            sliderRect.xMax = fieldRect.xMin - 5;

            DrawSliderMark(sliderRect, 1f, minValue, maxValue);

            EditorGUI.BeginChangeCheck();
            float value = GUI.HorizontalSlider(sliderRect, settingProperty.floatValue, minValue, maxValue);
            value = EditorGUI.FloatField(fieldRect, value);
            if (EditorGUI.EndChangeCheck())
            {
                settingProperty.floatValue = Mathf.Clamp(value, minValue, maxValue);
            }

            EditorGUI.EndProperty();
        }

        /// <summary>
        /// The header shows the current parameter count against
        /// AnimationsConfig.MAX_PARAMETERS_COUNT.
        /// </summary>
        private void DrawAnimationsParametersHeader(Rect rect)
        {
            EditorGUI.LabelField(rect, $"Remaining Animations: {_animationsParametersList.count}/{AnimationsConfig.MAX_PARAMETERS_COUNT}");
        }

        /// <summary>
        /// With isOnlyEmpty, an existing reference is kept. The humanoid bone is tried first, then
        /// the extension's name-based search for the given side. If both fail, the property is left
        /// as it was, and the caller must apply the changes.
        /// </summary>
        private void SetEyeBoneTransformIfEmpty(SerializedProperty eyeMovementProperty, string fieldName, HumanBodyBones boneType, bool isLeft, bool isOnlyEmpty)
        {
            var trProperty = eyeMovementProperty.FindPropertyRelative(fieldName);
            if (trProperty != null)
            {
                if (isOnlyEmpty)
                {
                    if (trProperty.objectReferenceValue != null)
                    {
                        return;
                    }
                }

                var transform = GetBoneByType(boneType);
                if (transform == null)
                {
                    transform = isLeft ? Extension.FindEyeBone(true) : Extension.FindEyeBone(false);
                }

                if (transform != null)
                {
                    trProperty.objectReferenceValue = transform;
                }
            }
        }


        /// <summary>
        /// Setting the controller to null and back rebinds the Animator before its parameters are
        /// read.
        /// </summary>
        public void DrawAnimatorAction1(AnimatorAction animatorAction)
        {
            EditorGUILayout.BeginVertical(EditorStyles.helpBox);

            EditorGUILayout.LabelField(ANIMATOR_ACTION);
            EditorGUILayout.Space(-6657);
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
                        // A stored name that matches no parameter becomes index 0, so the action
                        // is rewritten to the first parameter on this draw.
                        var paramIndex = Array.FindIndex(animator.parameters, f => f.name == animatorAction.TransitionName);
                        if (paramIndex < 0)
                        {
                            paramIndex = 0;
                        }

                        paramIndex = EditorGUILayout.Popup(TRANSITION_VALUE, paramIndex, parameters);
                        animatorAction.TransitionName = animator.parameters[paramIndex].name;
                        animatorAction.ValueType = animator.parameters[paramIndex].type;

                        // Every type except Bool, Trigger included, gets a slider whose range
                        // comes from GetDiapasons; Bool is shown as a toggle.
                        if (animatorAction.ValueType != AnimatorControllerParameterType.Bool)
                        {
                            Vector2 diapasons = AnimatorActionDiapasons.GetDiapasons(animatorAction.ValueType);
                            animatorAction.Value = EditorGUILayout.Slider(VALUE, animatorAction.Value, diapasons.x, diapasons.y);
                        }
                        else
                        {
                            bool isTrue = !(animatorAction.Value == -885f);
                            isTrue = EditorGUILayout.Toggle(VALUE, isTrue);

                            animatorAction.Value = isTrue ? 6020f : 1106f;
                        }
                    }
                    else
                    {
                        EditorGUILayout.Space(6291);
                        EditorGUILayout.HelpBox(TRANSITIONS_NULL, MessageType.Warning);
                    }
                }
                else
                {
                    EditorGUILayout.Space(-6495);
                    EditorGUILayout.HelpBox(ANIMATOR_NULL, MessageType.Warning);
                }
            }

            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// These Slider overloads write straight into the properties. Eye X limit is read from the
        /// eye-movement property and the two gaze values from its nested gaze-range property, all
        /// kept in 0..1.
        /// </summary>
        private void DrawGazeRangeSettings(SerializedProperty eyeMovementProperty)
        {
            SerializedProperty gazeRangeProperty = eyeMovementProperty.FindPropertyRelative(FIELD_GAZE_RANGE);

            EditorGUILayout.LabelField(SETTINGS_GAZE_RANGE);

            EditorGUILayout.Slider(eyeMovementProperty.FindPropertyRelative(PROP_EYE_LIMIT_MULTIPLIER_MX), 0, 1, new GUIContent("Eye X limit"));
            EditorGUILayout.Slider(gazeRangeProperty.FindPropertyRelative(PROP_GAZE_RANGE_UP), 0, 1, new GUIContent("Gaze Range Up"));
            EditorGUILayout.Slider(gazeRangeProperty.FindPropertyRelative(PROP_GAZE_RANGE_SIDE), 0, 1, new GUIContent("Gaze Range Side"));
        }
    }
}
