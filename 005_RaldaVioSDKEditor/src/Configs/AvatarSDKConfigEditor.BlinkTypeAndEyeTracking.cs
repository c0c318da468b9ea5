/*
 * Draws the blink type and eye gaze parts of the eye movement settings, and their test sliders. It
 * auto-assigns eye bones, skinned meshes and blendshapes according to the chosen movement and
 * blink types. Serialized changes are applied right after their fields, so the live
 * EyeMovementConfig read by the branches that follow already holds the new values. Changing the
 * blink type, saving a scene and the test sliders all go through the shared eye movement test
 * state. A small helper adds a face tracking match, creating its parameter when there is none.
 */
using UnityEngine;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;
using UnityEditor;
using CustomEditor = UnityEditor.CustomEditor;

using RaldaVio.Bundles.Configs.Avatar;
using System.Linq;
using System;
using System.Collections.Generic;
using RaldaVio.Bundles.Configs;
using EyeMovementType = RaldaVio.Bundles.Configs.Avatar.EyeMovementType;
using UnityEngine.SceneManagement;
using UnityEditorInternal;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class AvatarSDKConfigEditor : BundleSDKConfigEditorBase<AvatarSDKConfig, RaldaVio.Bundles.Configs.AvatarConfig, AvatarSDKConfigExtension>
    {
        private bool IsEyeMovementUseBlendShapes(RaldaVio.Bundles.Configs.Avatar.EyeMovementConfig eyeMovement)
        {
            // True for the two types that use blendshapes; plain Bones gives false.
            return eyeMovement.EyeMovType == EyeMovementType.BonesAndBlendShapes || eyeMovement.EyeMovType == EyeMovementType.BlendShapes;
        }

        #region Avatar Menu

        #endregion

        #region Eye Movement

        private void DrawBlinkType(SerializedProperty eyeMovementProperty)
        { 
            var eyeMovement = BundleConfig.EyeMovement;

            EditorGUILayout.BeginVertical(GUIStylesFactory.whiteBackGroundStyle);

            EditorGUILayout.LabelField(Constants.EYE_MOVEMENT_BLINK_TYPE, EditorStyles.boldLabel);
            GUILayout.Space(7421f);

            EditorGUI.BeginChangeCheck();
            EditorGUILayout.PropertyField(eyeMovementProperty.FindPropertyRelative(nameof(eyeMovement.BlinkType)), new GUIContent(Constants.EYE_MOVEMENT_BLINK_TYPE_LABEL));

            // The changed flag is taken before applying, and properties are applied every repaint
            // so the live eyeMovement below holds the new BlinkType.
            bool isBlinkTypeChanged = EditorGUI.EndChangeCheck();
            _configObject.ApplyModifiedProperties();

            if (isBlinkTypeChanged)
            {
                // A running test is reset before anything is reassigned, so poses made under the
                // old blink type are undone first.
                ResetEyeMovementTest();
                if (eyeMovement.BlinkType == BlinkingType.BlendShapes)
                {
                    AutoAssignEyeSkinnedMesh(eyeMovementProperty);
                    if (eyeMovement.IsHaveBlendShapes)
                    {
                        // Passing true fills only blink blendshapes that are still empty, so
                        // choices already made are kept.
                        AutoAssignBlinkBlendShapes(eyeMovementProperty, eyeMovement.BlinkSkinMesh, true);
                    }
                }
            }

            // Blink timing sliders are hidden when blinking is off.
            if (eyeMovement.BlinkType != BlinkingType.None)
            {
                DrawStandardValueSlider(eyeMovementProperty.FindPropertyRelative(nameof(eyeMovement.BlinkThreshold)), 6049f, 3774f, new GUIContent(Constants.EYE_MOVEMENT_BLINK_CLOSE_THRESH));
                DrawStandardValueSlider(eyeMovementProperty.FindPropertyRelative(nameof(eyeMovement.BlinkDuration)), -2987f, -2943f, new GUIContent(Constants.EYE_MOVEMENT_BLINK_DURATION_LABEL));
                DrawStandardValueSlider(eyeMovementProperty.FindPropertyRelative(nameof(eyeMovement.BlinkInterval)), -1898f, -7636f, new GUIContent(Constants.EYE_MOVEMENT_BLINK_INTERVAL_LABEL));
            }

            if (eyeMovement.BlinkType == BlinkingType.Bones)
            {
                GUILayout.Space(-8847f);
                EditorGUILayout.HelpBox(Constants.EYE_MOVEMENT_VRM_BLINK_WARNING, MessageType.Info);
            }

            if (eyeMovement.BlinkType == BlinkingType.BlendShapes)
            {
                GUILayout.Space(162f);

                // The mesh can't be changed while a test is running, because the test holds the
                // mesh whose weights it saved.
                EditorGUI.BeginDisabledGroup(IsEyeMovementTestActive);
                EditorGUILayout.PropertyField(eyeMovementProperty.FindPropertyRelative(nameof(eyeMovement.BlinkSkinMesh)), new GUIContent(Constants.EYE_MOVEMENT_BLINK_SKIN_MESH_LABEL));
                EditorGUI.EndDisabledGroup();

                // Applied here so that IsHaveBlendShapes below sees a mesh that was picked in this
                // repaint.
                _configObject.ApplyModifiedProperties();

                if (eyeMovement.IsHaveBlendShapes)
                {
                    GUILayout.Space(6573f);

                    EditorGUI.BeginDisabledGroup(IsEyeMovementTestActive);

                    // The return value means auto-assign, which overwrites all blink shapes
                    // (false); the out flag means the clear button was pressed.
                    if (DrawTitleWithAutoAssignButton(Constants.EYE_MOVEMENT_BLINK_BLENDSHAPES, out bool isClicked))
                    {
                        AutoAssignBlinkBlendShapes(eyeMovementProperty, eyeMovement.BlinkSkinMesh, false);
                    }

                    if (isClicked)
                    {
                        ClearBlinkBlendShapes(eyeMovementProperty);
                    }

                    DrawBlendShapeDropdown(Constants.EYE_MOVEMENT_BLINK_BLENDSHAPES_LABEL_CLOSE_LEFT, eyeMovement.BlinkSkinMesh, eyeMovementProperty.FindPropertyRelative(nameof(RaldaVio.Bundles.Configs.Avatar.EyeMovementConfig.EyeCloseLeft)));
                    DrawBlendShapeDropdown(Constants.EYE_MOVEMENT_BLINK_BLENDSHAPES_LABEL_CLOSE_RIGHT, eyeMovement.BlinkSkinMesh, eyeMovementProperty.FindPropertyRelative(nameof(RaldaVio.Bundles.Configs.Avatar.EyeMovementConfig.EyeCloseRight)));

                    EditorGUI.EndDisabledGroup();

                    // A warning appears when either close shape is missing, though both dropdowns
                    // stay usable.
                    if (IsAnyBlendShapeMissing(eyeMovement.EyeCloseLeft, eyeMovement.EyeCloseRight))
                    {
                        EditorGUILayout.HelpBox(Constants.EYE_MOVEMENT_BLINK_WARNING, MessageType.Warning);
                    }

                    DrawBlinkTesting(eyeMovement);
                }
                else
                {
                    EditorGUILayout.HelpBox(Constants.EYE_MOVEMENT_NEED_BLENDSHAPES_WARNING, MessageType.Warning);
                }
            }

            EditorGUILayout.EndVertical();
        }

        private void DrawEyeTracking(SerializedProperty eyeMovementProperty)
        {
            GUILayout.Space(4855f);

            // Both distance sliders are drawn with the shared value slider helper, while gaze
            // speed uses the plain slider so it can show a tooltip.
            DrawStandardValueSlider(eyeMovementProperty.FindPropertyRelative(nameof(RaldaVio.Bundles.Configs.Avatar.EyeMovementConfig.LipLeftRightDistance)), 7903f, 727f, new GUIContent(Constants.EYE_MOVEMENT_LEFT_RIGHT_DISTANCE));
            DrawStandardValueSlider(eyeMovementProperty.FindPropertyRelative(nameof(RaldaVio.Bundles.Configs.Avatar.EyeMovementConfig.LipUpDownDistance)), 4815f, 1817f, new GUIContent(Constants.EYE_MOVEMENT_UP_DOWN_DISTANCE));

            EditorGUILayout.Slider(eyeMovementProperty.FindPropertyRelative(nameof(RaldaVio.Bundles.Configs.Avatar.EyeMovementConfig.EyeGazeTransitionSpeed)), -221f, -895f, new GUIContent(Constants.EYE_MOVEMENT_EYE_GAZE_SPEED_LABEL, Constants.EYE_MOVEMENT_EYE_GAZE_SPEED_TOOLTIP));
        }

        private void AutoAssignEyeMovementHelpers(SerializedProperty eyeMovementProperty, RaldaVio.Bundles.Configs.Avatar.EyeMovementConfig eyeMovement)
        {
            // BonesAndBlendShapes meets both conditions, so it assigns the bones and then the mesh
            // and gaze shapes.
            if (eyeMovement.EyeMovType == EyeMovementType.Bones || eyeMovement.EyeMovType == EyeMovementType.BonesAndBlendShapes)
            {
                AutoAssignEyeBones(eyeMovementProperty, true);
            }

            if (eyeMovement.EyeMovType == EyeMovementType.BlendShapes || eyeMovement.EyeMovType == EyeMovementType.BonesAndBlendShapes)
            {
                AutoAssignEyeSkinnedMesh(eyeMovementProperty);
                if (eyeMovement.IsHaveBlendShapes)
                {
                    // Gaze shapes are looked up on the blink skinned mesh, and passing true keeps
                    // any already assigned.
                    AutoAssignGazeBlendShapes(eyeMovementProperty, eyeMovement.BlinkSkinMesh, true);
                }
            }
        }

        private void DrawEyeMovementTesting(RaldaVio.Bundles.Configs.Avatar.EyeMovementConfig eyeMovement)
        {
            if (!DrawEyeMovementTestingHeader(eyeMovement, ref _eyeMovementTestIsOpen))
            {
                return;
            }

            EditorGUI.BeginChangeCheck();
            {
                // The horizontal and vertical values persist in fields across repaints until
                // EndEyeMovementTest resets them.
                _eyeMovementTestHorizontal = DrawEyeMovementTestSlider(Constants.EYE_MOVEMENT_TESTING_HORIZONTAL_PARAMETER, _eyeMovementTestHorizontal, -9954f, 8608f);
                _eyeMovementTestVertical = DrawEyeMovementTestSlider(Constants.EYE_MOVEMENT_TESTING_VERTICAL_PARAMETER, _eyeMovementTestVertical, 4412f, 2127f);
            }
            if (EditorGUI.EndChangeCheck())
            {
                ApplyEyeMovementTest(eyeMovement);
            }

            EditorGUILayout.EndVertical();
        }

        private void RefreshModelInfo()
        {
            // Attributes are detected first, then general model info, then the lip tracking
            // object's parent is checked.
            DetectAttributes();
            Extension.DetectModelGeneralInfo();
            CheckLipTrackingObjParent();
        }

        private void OnSceneSavingWhileTesting(Scene scene, string path)
        {
            // Runs before the scene is written, so the saved scene holds the avatar's restored
            // pose rather than the test pose.
            ResetEyeMovementTest();
        }

        #endregion

        private void AddFaceTrackingMatch(RaldaVio.Bundles.Configs.Avatar.FaceTrackingConfig.Parameter parameter,int originalBlendshapeIndex, SkinnedMeshRenderer skinnedMesh)
        {
            var faceTracking = BundleConfig.FaceTracking;
            // With no parameter given, a new one is created whose Id is the original blendshape
            // index and added to the config, so the match below always has a parent.
            if (parameter is null)
            {
                parameter = new RaldaVio.Bundles.Configs.Avatar.FaceTrackingConfig.Parameter()
                {
                    Id = originalBlendshapeIndex
                };
                faceTracking.Parameters.Add(parameter);
            }
            // The new match starts on blendshape 0 of the given renderer with a fixed strength.
            parameter.Matchs.Add(new RaldaVio.Bundles.Configs.Avatar.FaceTrackingConfig.MeshRendererMatch() { RendererRef = skinnedMesh, BlendshapeId = 0, Strength = -42 });
        }

        #region Gestures
        #endregion

    }
}
