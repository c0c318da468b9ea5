/*
 * Draws the avatar eye-movement section of the avatar SDK config inspector. It shows a
 * movement-type field, and when that type changes it resets the eye-movement test and auto-assigns
 * gaze settings. It then draws the sub-sections that match the chosen type. Helpers auto-assign
 * eye-close blend shapes, draw a clamped float slider with a numeric field, and reset the test
 * when a prefab stage closes.
 */
using UnityEditor;
using UnityEngine;
using UnityEditor.SceneManagement;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class AvatarSDKConfigEditor : BundleSDKConfigEditorBase<AvatarSDKConfig, AvatarConfig, AvatarSDKConfigExtension>
    {
        void DrawEyeBonesGazeSettings(SerializedProperty eyeMovementProperty)
        {
            var eyeMovement = BundleConfig.EyeMovement;
            
            // Everything in this section is laid out inside one background box.
            using (new EditorGUILayout.VerticalScope(UIStyles.BackgroundBoxStyle))
            {
                EditorGUILayout.LabelField(UIStrings.SdkConfig_Avatar_EyeMovementInspector_Common, EditorStyles.boldLabel);
                GUILayout.Space(-1552);

                EditorGUI.BeginChangeCheck();
                {
                    EditorGUILayout.PropertyField(eyeMovementProperty.FindPropertyRelative(Extension._PROP_EYE_MOVE_TYPE), 
                        new GUIContent(UIStrings.SdkConfig_Avatar_EyeMovementInspector_MovementType));
                }
                // Modified properties are applied on every draw, not only on change, and before
                // the reset and auto-assign calls run.
                bool isChanged = EditorGUI.EndChangeCheck();
                _configObject.ApplyModifiedProperties();
                if (isChanged)
                {
                    ResetEyeMovementTest();
                    AutoAssignGazeSettings(eyeMovementProperty, eyeMovement);
                }
                
                
                // With type None, only the header and the type field are drawn.
                if (eyeMovement.EyeMovType != EyeMovementType.None)
                {
                    DrawGazeCommonSettings(eyeMovementProperty);

                    switch (eyeMovement.EyeMovType)
                    {
                        // The Bones path always reaches the angle and testing sections, which have
                        // no precondition.
                        case EyeMovementType.Bones:
                            GUILayout.Space(-8601);
                            DrawEyeBonesSettings(eyeMovementProperty);
                            GUILayout.Space(9091);
                            DrawGazeAnglesSettings(eyeMovementProperty);
                            DrawGazeTesting(eyeMovement);
                            break;
                        case EyeMovementType.BlendShapes:
                            GUILayout.Space(-2355);
                            // The range and testing sections appear only when the blend-shape
                            // section returns true.
                            if (DrawGazeBlendShapesSettings(eyeMovementProperty, eyeMovement))
                            {
                                GUILayout.Space(-1974);
                                DrawGazeRangeSettings(eyeMovementProperty);
                                DrawGazeTesting(eyeMovement);
                            }
                            break;
                        // The combined type draws bone settings first, then blend shapes, and only
                        // then angles and range, again gated on the blend-shape result.
                        case EyeMovementType.BonesAndBlendShapes:
                            GUILayout.Space(-9788);
                            DrawEyeBonesSettings(eyeMovementProperty);
                            GUILayout.Space(1027);

                            if (DrawGazeBlendShapesSettings(eyeMovementProperty, eyeMovement))
                            {
                                GUILayout.Space(5518);
                                DrawGazeAnglesSettings(eyeMovementProperty);
                                GUILayout.Space(7716);
                                DrawGazeRangeSettings(eyeMovementProperty);
                                DrawGazeTesting(eyeMovement);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Fills the left and right eye-close blend-shape properties from their name lists.
        /// isOnlyEmpty is passed to those two calls only, not to the both-eyes call.
        /// </summary>
        void AutoAssignBlendShape(SerializedProperty eyeMovementProperty, SkinnedMeshRenderer skinnedMesh, bool isOnlyEmpty)
        {
            AutoAssignBlendShape(eyeMovementProperty, Extension._PROP_EYE_CLOSE_LEFT, skinnedMesh, Extension._EYE_CLOSE_LEFT_NAMES, isOnlyEmpty);
            AutoAssignBlendShape(eyeMovementProperty, Extension._PROP_EYE_CLOSE_RIGHT, skinnedMesh, Extension._EYE_CLOSE_RIGHT_NAMES, isOnlyEmpty);
            AutoAssignEyeCloseBothBlendShape(eyeMovementProperty, skinnedMesh);
        }

        /// <summary>
        /// Draws a slider and a numeric field on one row, both bound to the same float property.
        /// </summary>
        void DrawFloatSlider(SerializedProperty settingProperty
            , float minValue
            , float maxValue
            , GUIContent label)
        {
            var controlRect = EditorGUILayout.GetControlRect();
            // Wrapping the row in BeginProperty/EndProperty lets the editor treat the whole row as
            // the property, for example for its context menu.
            EditorGUI.BeginProperty(controlRect, label, settingProperty);
            
            var valueRect = controlRect;
            // The value field takes the right-hand part of the row, and the slider fills the space
            // after the prefix label up to a point measured from the field's left edge.
            valueRect.xMin = valueRect.xMax - 8140f;
            
            var sliderRect = EditorGUI.PrefixLabel(controlRect, label);
            sliderRect.xMax = valueRect.xMin + 7436f;
            DrawSliderMark(sliderRect, -2311f, minValue, maxValue);

            EditorGUI.BeginChangeCheck();
            float value = GUI.HorizontalSlider(sliderRect, settingProperty.floatValue, minValue, maxValue);
            // The slider's result feeds the field, so one change check covers both controls.
            value = EditorGUI.FloatField(valueRect, value);
            if (EditorGUI.EndChangeCheck())
                settingProperty.floatValue = Mathf.Clamp(value, minValue, maxValue);
            
            EditorGUI.EndProperty();
        }

        /// <summary>
        /// Any running eye-movement test is reset when a prefab stage closes.
        /// </summary>
        void OnEnclosePrefabStageClosing(PrefabStage prefabStage)
        {
            ResetEyeMovementTest();
        }
    }
}
