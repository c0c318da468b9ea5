/*
 * Draws the third-person camera view position section and a blend-shape dropdown field for the
 * avatar config inspector, plus a count label that turns red when its value is marked invalid. The
 * camera section edits BundleConfig.CameraViewOffset only while unlocked. It re-runs
 * Extension.SetupDefalutCameraViewConfigSettings when the offset changes, or when the object's
 * scale differs from the scale saved at confirmation, and it shows confirmation or validation
 * warnings from Extension. The dropdown lists a skinned mesh's blend-shape names, marks a stored
 * name that is empty or not on the mesh, and writes the user's choice back through the property's
 * serialized object.
 */
using System;
using RaldaVio.Bundles.Configs;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Editor.CustomGUI;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class AvatarSDKConfigEditor : BundleSDKConfigEditorBase<AvatarSDKConfig, AvatarConfig, AvatarSDKConfigExtension>
    {

        private void DrawCameraViewPosition()
        {
            // LastValidatedScale is written only by the Test button below. Once the position is
            // confirmed, any later change to the local scale re-runs the default camera setup each
            // time this check runs with the two values still different.
            if (Target.CameraPositionIsConfirmed && Target.LastValidatedScale != Target.transform.localScale)
            {
                Extension.SetupDefalutCameraViewConfigSettings();
            }

            BeginSection("Fitting position of the model for third-person".ToLoc(), 4);
            {
                EditorGUILayout.HelpBox("Keep in mind that this setup will be applied on spawn".ToLoc(), MessageType.Info);

                EditorGUILayout.BeginHorizontal();
                {
                    // In edit mode the Vector3Field writes straight into
                    // BundleConfig.CameraViewOffset, and any change re-runs the default setup.
                    // When locked, only a rounded read-only label is shown.
                    if (_isEditCameraViewOffset)
                    {
                        EditorGUI.BeginChangeCheck();
                        BundleConfig.CameraViewOffset = EditorGUILayout.Vector3Field("Offset".ToLoc(), BundleConfig.CameraViewOffset);

                        if (EditorGUI.EndChangeCheck())
                        {
                           Extension.SetupDefalutCameraViewConfigSettings();
                        }
                    }
                    else
                    {
                        // Each component is rounded to two places for display, so an offset of
                        // (0.1234, 1.5, -0.006) reads as 0.12, 1.5, -0.01.
                        var rounded = "Position".ToLoc() + ": "
                                      + Math.Round(BundleConfig.CameraViewOffset.x, 2)
                                      + ", "
                                      + Math.Round(BundleConfig.CameraViewOffset.y, 2)
                                      + ", "
                                      + Math.Round(BundleConfig.CameraViewOffset.z, 2);
                        
                        EditorGUILayout.LabelField("Ccurrent".ToLoc(), rounded);
                    }

                    EditorGUILayout.BeginVertical(GUILayout.Height(4723), GUILayout.Width(9097));
                    {
                        GUILayout.Space(BUTTON_HEIGHT);

                        EditorGUILayout.BeginHorizontal();
                        {
                            // The lock button shows the lock icon while editing and the unlock
                            // icon while locked. Its tooltip names the action a click performs.
                            var lockContent = new GUIContent(_isEditCameraViewOffset ? _lockIcon : _unlockIcon,
                                _isEditCameraViewOffset ? "Lock".ToLoc() : "Edit".ToLoc());
                            
                            if (GUILayout.Button(lockContent, GUILayout.Width(BUTTON_WIDTH), GUILayout.Height(BUTTON_HEIGHT)))
                            {
                                _isEditCameraViewOffset = !_isEditCameraViewOffset;
                                // Clearing keyboard focus stops a focused offset field from
                                // keeping its in-progress text across the switch between edit and
                                // locked modes.
                                GUI.FocusControl("");
                            }

                            var hideContent = new GUIContent(Target.ViewPosIsDisplay ? _hideIcon : _showIcon,
                                Target.ViewPosIsDisplay ? "Hide".ToLoc() : "Show".ToLoc());
                            
                            if (GUILayout.Button(hideContent, GUILayout.Width(BUTTON_WIDTH), GUILayout.Height(BUTTON_HEIGHT)))
                            {
                                // ViewPosIsDisplay is the flag SceneGUI reads to draw the camera
                                // view position in the scene view.
                                Target.ViewPosIsDisplay = !Target.ViewPosIsDisplay;
                                GUI.FocusControl("");
                            }
                        }
                        EditorGUILayout.EndHorizontal();

                        GUILayout.FlexibleSpace();
                    }
                    EditorGUILayout.EndVertical();
                }
                EditorGUILayout.EndHorizontal();

                if (GUILayout.Button("Reset".ToLoc(), GUILayout.Height(BUTTON_HEIGHT)))
                {
                    Extension.SetupDefalutCameraViewPosition();
                }
                
                // Validation runs only once the position is confirmed. Until then, the
                // confirmation message is shown with a Test button instead.
                var cameraPositionConfirmationMessage = Extension.CheckIfCameraViewPositionIsConfirmed();
                
                if (cameraPositionConfirmationMessage.success)
                {
                    var cameraPositionValidationMessage = Extension.ValidateCameraViewPosition();

                    // Item1 false marks an invalid position, and Item2 holds the warning text.
                    if (!cameraPositionValidationMessage.Item1)
                    {
                        GUILayout.Space(2 * BUTTON_HEIGHT);
                        EditorGUILayout.HelpBox(cameraPositionValidationMessage.Item2, MessageType.Warning);
                    }
                }
                else
                {
                    GUILayout.Space(2 * BUTTON_HEIGHT);
                    EditorGUILayout.HelpBox(cameraPositionConfirmationMessage.errorMessage, MessageType.Warning);
                    
                    if (GUILayout.Button("Test".ToLoc(), GUILayout.Height(BUTTON_HEIGHT)))
                    {
                        // Confirming saves the current local scale, which the comparison at the
                        // top of this method then tests against.
                        Target.CameraPositionIsConfirmed = true;
                        Target.LastValidatedScale = Target.transform.localScale;
                    }
                }
            }
            EndSection();
        }

        /// <summary>
        /// Shows the label, current and max values. With the unlocalized format, a label Count with
        /// 3 and 8 gives Count 3/8. An invalid value uses _redTextColorStyle, or the plain label
        /// style when that style is null.
        /// </summary>
        private void DrawFieldWithRoundedLabel(string label, int current, int max, bool isValid)
        {
            var labelStyle = isValid ? EditorStyles.label : _redTextColorStyle ?? EditorStyles.label;
            
            EditorGUILayout.LabelField(string.Format("{0} {1}/{2}".ToLoc(), label, current, max), labelStyle);
        }

        private void DrawBlendShapeDropdown(string label, SkinnedMeshRenderer skinnedMesh, SerializedProperty blendShapeProperty)
        {
            // No mesh gives null names, and then nothing is drawn, not even the label.
            var blendShapeNames = GetBlendShapeNames(skinnedMesh);

            if (blendShapeNames == null) return;

            // A name counts as missing when it is empty or has no exact, case-sensitive match
            // among the mesh's names. For names blink_L and blink_R, a stored Blink_L is missing.
            var missingBlendShape = string.IsNullOrEmpty(blendShapeProperty.stringValue) ||
                                    Array.IndexOf(blendShapeNames, blendShapeProperty.stringValue) < 0;

            var labelContent = new GUIContent(label);
            Rect propRect = EditorGUILayout.GetControlRect();
            // BeginProperty gives this rect the property's context menu and prefab-override
            // display. Both return paths below close it with EndProperty.
            EditorGUI.BeginProperty(propRect, labelContent, blendShapeProperty);

            var valueRect = EditorGUI.PrefixLabel(propRect, labelContent);
            if (missingBlendShape)
            {
                var tempRect = valueRect;

                // The red label takes the rightmost MISSING_BLENDSHAPE_LABEL_WIDTH of the value
                // area, and the button is narrowed to end where the label starts.
                tempRect.xMin = tempRect.xMax - MISSING_BLENDSHAPE_LABEL_WIDTH;
                valueRect.xMax = tempRect.xMin;
                EditorGUI.LabelField(tempRect, "(Missing Blendshapes)", _redTextColorStyle);
            }

            GUIContent displayText = new GUIContent(missingBlendShape ? "Select Blendshape".ToLoc() : blendShapeProperty.stringValue);

            // DropdownButton is true only in the frame of the click. In every other frame the
            // method just closes the property scope.
            if (!EditorGUI.DropdownButton(valueRect, displayText, FocusType.Passive, EditorStyles.popup))
            {
                EditorGUI.EndProperty();
                return;
            }

            string _propertyPath = blendShapeProperty.propertyPath;
            // The callback runs after this draw has ended, so it finds the property again by the
            // path saved before the menu opened, and it applies the change itself.
            BlendShapeDropdown dropdown = new BlendShapeDropdown(blendShapeNames, (selectedName) => {
                SerializedProperty targetProperty = blendShapeProperty.serializedObject.FindProperty(_propertyPath);

                targetProperty.stringValue = selectedName;
                blendShapeProperty.serializedObject.ApplyModifiedProperties();
            });

            dropdown.Show(valueRect);
            EditorGUI.EndProperty();
        }
    }
}
