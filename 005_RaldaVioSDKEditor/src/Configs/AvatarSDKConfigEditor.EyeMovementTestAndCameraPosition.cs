/*
 * Provides the avatar inspector's eye-movement testing, the gaze blend-shape assignment UI, the
 * animation parameter list and the camera view offset section. The gaze and blink test sliders
 * store their values in editor fields, and any change calls ApplyEyeMovementTest. That method
 * starts a test session on its first call and then pushes the values to bones, gaze blend shapes
 * and eye-close blend shapes, depending on the config's types. Blend-shape lookups read
 * _eyeMovementTestMesh, so they return -1 until that field holds a renderer with a mesh. The
 * camera section compares the object's scale with the last confirmed one, runs the extension's
 * check, and shows a warning or a Confirm button from the result.
 */
using Newtonsoft.Json;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Editor.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class AvatarSDKConfigEditor : BundleSDKConfigEditorBase<AvatarSDKConfig, AvatarConfig, AvatarSDKConfigExtension>
    {
        #region Eye Movement Testing

        /// <summary>
        /// Bones and blend shapes are two separate checks, so a config that uses both gets both
        /// updates in one call.
        /// </summary>
        private void ApplyEyeMovementTest(EyeMovementConfig eyeMovement)
        {
            // The test session starts lazily on the first slider change, so callers never have to
            // start it before applying values.
            if (!_eyeMovementTestIsStarted)
                StartEyeMovementTest(eyeMovement);

            if (IsEyeMovementUseBones(eyeMovement))
                ApplyEyeMovementTestToBones(eyeMovement);

            if (IsEyeMovementUseBlendShapes(eyeMovement))
                ApplyEyeMovementTestToBlendShapes(eyeMovement);

            // Only the BlendShapes blink type gets eye-close test values; any other blink type
            // skips this step.
            if (eyeMovement.BlinkType == BlinkingType.BlendShapes)
                ApplyEyeCloseTestToBlendShapes(eyeMovement);
        }

        /// <summary>
        /// The slider overload that takes a SerializedProperty writes straight into the property,
        /// so the new speeds only reach the config once the serialized object is applied.
        /// </summary>
        private void DrawEyeMovementTestSettings(SerializedProperty eyeMovementProperty)
        {
            EditorGUILayout.Slider(
                eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyesCloseSpeed)),
                -723f,
                1530f,
                new GUIContent("Close", "Close speed"));

            EditorGUILayout.Slider(
                eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyesOpenSpeed)),
                -1981f,
                3093f,
                new GUIContent("Open", "Open speed"));
        }

        /// <summary>
        /// Draws the skinned mesh field and the eight gaze dropdowns. It returns false and draws
        /// nothing more when the mesh has no blend shapes, and true otherwise, even when some gaze
        /// shapes are still unassigned.
        /// </summary>
        private bool DrawGazeBlendShapesSettings(SerializedProperty eyeMovementProperty, EyeMovementConfig eyeMovement)
        {
            // The mesh can't be changed while a test is active, so the mesh under test stays the
            // same one being assigned.
            EditorGUI.BeginDisabledGroup(IsEyeMovementTestActive);
            EditorGUILayout.PropertyField(eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.BlinkSkinMesh)), new GUIContent("Skinned Mesh"));
            EditorGUI.EndDisabledGroup();

            // Applying here writes a newly picked mesh back before IsHaveBlendShapes and
            // BlinkSkinMesh are read below.
            _configObject.ApplyModifiedProperties();

            if (!eyeMovement.IsHaveBlendShapes)
            {
                EditorGUILayout.HelpBox("The selected mesh has no blend shapes.", MessageType.Warning);
                return false;
            }

            GUILayout.Space(5f);

            EditorGUI.BeginDisabledGroup(IsEyeMovementTestActive);

            // A single call draws both the auto-assign and the clear buttons: the return value
            // reports the first and the out value reports the second.
            if (DrawTitleWithAutoAssignButton("Gaze Blend Shapes", out bool isClearPressed))
                AutoAssignGazeBlendShapes(eyeMovementProperty, eyeMovement.BlinkSkinMesh, false);

            if (isClearPressed)
                ClearGazeBlendShapes(eyeMovementProperty);

            DrawBlendShapeDropdown("Look Up Left", eyeMovement.BlinkSkinMesh, eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeLookUpLeft)));
            DrawBlendShapeDropdown("Look Up Right", eyeMovement.BlinkSkinMesh, eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeLookUpRight)));
            DrawBlendShapeDropdown("Look Down Left", eyeMovement.BlinkSkinMesh, eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeLookDownLeft)));
            DrawBlendShapeDropdown("Look Down Right", eyeMovement.BlinkSkinMesh, eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeLookDownRight)));
            DrawBlendShapeDropdown("Look In Left", eyeMovement.BlinkSkinMesh, eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeLookInLeft)));
            DrawBlendShapeDropdown("Look In Right", eyeMovement.BlinkSkinMesh, eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeLookInRight)));
            DrawBlendShapeDropdown("Look Out Left", eyeMovement.BlinkSkinMesh, eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeLookOutLeft)));
            DrawBlendShapeDropdown("Look Out Right", eyeMovement.BlinkSkinMesh, eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeLookOutRight)));

            EditorGUI.EndDisabledGroup();

            // Warns if any of the eight gaze names is missing, but the method still returns true
            // after the warning.
            if (IsAnyBlendShapeMissing(new string[]
                {
                    eyeMovement.EyeLookUpLeft,
                    eyeMovement.EyeLookUpRight,
                    eyeMovement.EyeLookDownLeft,
                    eyeMovement.EyeLookDownRight,
                    eyeMovement.EyeLookInLeft,
                    eyeMovement.EyeLookInRight,
                    eyeMovement.EyeLookOutLeft,
                    eyeMovement.EyeLookOutRight
                }))
            {
                EditorGUILayout.HelpBox("Some gaze blend shapes are not assigned.", MessageType.Warning);
            }

            return true;
        }

        /// <summary>
        /// Draws the horizontal and vertical gaze test sliders inside the shared collapsible test
        /// header.
        /// </summary>
        private void DrawGazeTesting(EyeMovementConfig eyeMovement)
        {
            // When the header returns false it has already closed its own vertical group (or never
            // opened one), so the method returns without calling EndVertical.
            if (!DrawEyeMovementTestingHeader(eyeMovement, ref _eyeMovementTestIsOpen))
                return;

            EditorGUI.BeginChangeCheck();

            _eyeMovementTestHorizontal = DrawEyeMovementTestSlider("Horizontal", _eyeMovementTestHorizontal, EYE_TEST_VALUE_MIN, EYE_TEST_VALUE_MAX);
            _eyeMovementTestVertical = DrawEyeMovementTestSlider("Vertical", _eyeMovementTestVertical, EYE_TEST_VALUE_MIN, EYE_TEST_VALUE_MAX);

            // The test is applied only on a frame where a slider actually moved, not on every
            // repaint.
            if (EditorGUI.EndChangeCheck())
                ApplyEyeMovementTest(eyeMovement);

            // Closes the boxed vertical group that DrawEyeMovementTestingHeader left open when it
            // returned true.
            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Draws a text like "Bones: 1/2" (label, current, max). The red style is used for invalid
        /// counts and falls back to the plain label style when the red style is null.
        /// </summary>
        private void DrawCountLabel(string label, int current, int max, bool isValid)
        {
            GUIStyle style = (!isValid && _redTextColorStyle != null) ? _redTextColorStyle : EditorStyles.label;
            EditorGUILayout.LabelField(string.Format("{0}: {1}/{2}", label, current, max), style);
        }

        /// <summary>
        /// Fills one eye-bone field. The humanoid bone from GetBoneByType comes first, then the
        /// extension's eye-bone search for that side. The field is left as it was when neither
        /// finds a bone, or when isOnlyEmpty is set and the field already holds a reference.
        /// </summary>
        private void AutoAssignEyeBone(SerializedProperty eyeMovementProperty, string fieldName, HumanBodyBones boneType, bool isLeft, bool isOnlyEmpty)
        {
            SerializedProperty boneProperty = eyeMovementProperty.FindPropertyRelative(fieldName);
            if (boneProperty == null)
                return;

            if (isOnlyEmpty && boneProperty.objectReferenceValue != null)
                return;

            // GetBoneByType takes priority, so the name-based search in FindEyeBone only runs as a
            // fallback.
            Transform bone = GetBoneByType(boneType);
            if (bone == null)
                bone = Extension.FindEyeBone(isLeft);

            // The value lands in the serialized object only, and the caller must apply modified
            // properties for it to persist.
            if (bone != null)
                boneProperty.objectReferenceValue = bone;
        }

        /// <summary>
        /// Returns -1 for an empty name, a missing test renderer or a renderer without a shared
        /// mesh. Otherwise it defers to Mesh.GetBlendShapeIndex, which also gives -1 for an unknown
        /// name.
        /// </summary>
        private int GetBlendShapeIndex(string blendShapeName)
        {
            if (string.IsNullOrEmpty(blendShapeName))
                return -1;

            if (_eyeMovementTestMesh == null)
                return -1;

            if (_eyeMovementTestMesh.sharedMesh == null)
                return -1;

            return _eyeMovementTestMesh.sharedMesh.GetBlendShapeIndex(blendShapeName);
        }

        /// <summary>
        /// Runs the same lookup against _eyeMovementTestMesh with the same -1 cases, so callers can
        /// treat -1 uniformly as "not found".
        /// </summary>
        private int GetEyeMovementTestBlendShapeIndex(string blendShapeName)
        {
            if (string.IsNullOrEmpty(blendShapeName))
                return -1;

            if (_eyeMovementTestMesh == null)
                return -1;

            if (_eyeMovementTestMesh.sharedMesh == null)
                return -1;

            return _eyeMovementTestMesh.sharedMesh.GetBlendShapeIndex(blendShapeName);
        }

        #endregion // Eye Movement Testing

        #region Transition Parameter OnGui

        #endregion // Transition Parameter OnGui

        #region Animations Parameters

        /// <summary>
        /// Rebuilds the reorderable parameter list every time it is called, and only when both the
        /// config and its animations config exist and the serialized path resolves.
        /// </summary>
        private void DrawAnimationParametersList()
        {
            AvatarSDKConfig sdkConfig = (AvatarSDKConfig)target;
            if (sdkConfig.Config != null && sdkConfig.Config.AnimationsConfig != null)
            {
                SerializedProperty parametersProperty = _configObject.FindProperty("AnimationsConfig.Parameters");
                if (parametersProperty == null)
                    return;

                // The four flags enable dragging, the header, the add button and the remove
                // button, and the callbacks route drawing, heights, reordering and adding to the
                // editor's parameter-list helpers.
                _animationsParametersList = new ReorderableList(_configObject, parametersProperty, true, true, true, true)
                {
                    drawHeaderCallback = rect => DrawParameterListHeader(rect, "Parameters"),
                    drawElementCallback = (rect, index, isActive, isFocused) => DrawParameterListElement(parametersProperty, rect, index),
                    elementHeightCallback = index => GetParameterListElementHeight(parametersProperty, index),
                    onReorderCallback = DrawParameterListReorder,
                    onAddCallback = DrawParameterListObjectPicker,
                    onCanAddCallback = list => CanAddParameterListElement(list)
                };

                // Reselects the list's current index without appending, so the new list starts
                // from the same selection state it reports.
                _animationsParametersList.Select(_animationsParametersList.index, false);
            }
        }

        #endregion // Animations Parameters

        #region Camera Position

        /// <summary>
        /// Draws the camera view offset section. It has a locked label or an editable vector, lock
        /// and eyeline-display toggle buttons, a Check button, and the validation result with a
        /// Confirm button when the position is not yet confirmed.
        /// </summary>
        private void DrawCameraPosition()
        {
            // Scale changed, new validation check required
            if (Target.CameraPositionIsConfirmed && Target.LastValidatedScale != Target.transform.localScale)
            {
                // This runs on every draw while a confirmed position sits on a scale that differs
                // from LastValidatedScale.
                Extension.SetupDefalutCameraViewConfigSettings();
            }

            BeginSection("Camera View Offset", 4);
            EditorGUILayout.HelpBox($"Video players, protagonist grabs, and other elements have their displayed eye when owned and your worlds require it.", MessageType.Info);

            EditorGUILayout.BeginHorizontal();
            // In edit mode the offset is a Vector3 field, and every change sets up the camera view
            // settings again. In locked mode only a rounded read-only label shows.
            if (_isEditCameraViewOffset)
            {
                EditorGUI.BeginChangeCheck();
                BundleConfig.CameraViewOffset = EditorGUILayout.Vector3Field("", BundleConfig.CameraViewOffset);
                if (EditorGUI.EndChangeCheck())
                {
                    Extension.SetupDefalutCameraViewConfigSettings();
                }
            }

            else
            {
                // Each component is rounded to two decimals for display only; for example an X of
                // 0.1234 shows as "X:0.12" while the stored value is unchanged.
                string label = $"Camera Position (X:{System.Math.Round(BundleConfig.CameraViewOffset.x, 2)} Y:{System.Math.Round(BundleConfig.CameraViewOffset.y, 2)} Z:{System.Math.Round(BundleConfig.CameraViewOffset.z, 2)})";

                EditorGUILayout.LabelField("", label);
            }

            // A fixed-size column two pixels larger than the buttons keeps the lock and eyeline
            // buttons on the same row as the offset field.
            EditorGUILayout.BeginVertical(GUILayout.Height(CLEAR_BUTTON_WIDTH + 2), GUILayout.Width(CLEAR_BUTTON_WIDTH + 2));
            GUILayout.Space(-0.5F);

            EditorGUILayout.BeginHorizontal();

            var lockUnlockButttonContent = _isEditCameraViewOffset ? new GUIContent(_lockIcon, "Saves the changes you have made and locks everything") : new GUIContent(_unlockIcon, "Unlocks so you can make changes to camera view");
            if (GUILayout.Button(lockUnlockButttonContent, GUILayout.Height(CLEAR_BUTTON_WIDTH), GUILayout.Width(CLEAR_BUTTON_WIDTH)))
            {
                _isEditCameraViewOffset = !_isEditCameraViewOffset;
                // Clearing keyboard focus stops a focused vector field from keeping its
                // in-progress text across the lock/unlock switch.
                GUI.FocusControl("");
            }

            var showHideButtonContent = Target.ViewPosIsDisplay ? new GUIContent(_hideIcon, "Hide eyeline display") : new GUIContent(_showIcon, "Show eyeline display");
            if (GUILayout.Button(showHideButtonContent, GUILayout.Height(CLEAR_BUTTON_WIDTH), GUILayout.Width(CLEAR_BUTTON_WIDTH)))
            {
                Target.ViewPosIsDisplay = !Target.ViewPosIsDisplay;
                GUI.FocusControl("");
            }

            EditorGUILayout.EndHorizontal();

            GUILayout.FlexibleSpace();

            EditorGUILayout.EndVertical();

            EditorGUILayout.EndHorizontal();

            // The Check button runs the extension's default camera position setup.
            if (GUILayout.Button("Check", GUILayout.Height(CLEAR_BUTTON_WIDTH)))
            {
                Extension.SetupDefalutCameraViewPosition();
            }

            // Only a confirmed position goes on to ValidateCameraViewPosition. An unconfirmed one
            // shows its error message and the Confirm button instead.
            var cameraValidationResult = Extension.CheckIfCameraViewPositionIsConfirmed();

            if (cameraValidationResult.success)
            {
                var cameraPositionResult = Extension.ValidateCameraViewPosition();
                if (!cameraPositionResult.Item1)
                {
                    GUILayout.Space(10);
                    EditorGUILayout.HelpBox(cameraPositionResult.Item2, MessageType.Warning);
                }
            }
            else
            {
                GUILayout.Space(10);
                EditorGUILayout.HelpBox(cameraValidationResult.errorMessage, MessageType.Warning);
                // Confirming records the current local scale, so a later scale change triggers the
                // re-setup at the top of this method.
                if (GUILayout.Button("Confirm", GUILayout.Height(CLEAR_BUTTON_WIDTH)))
                {
                    Target.CameraPositionIsConfirmed = true;
                    // Setting last valid scale 
                    Target.LastValidatedScale = Target.transform.localScale;
                }
            }

            EndSection();
        }
        #endregion
    }
}
