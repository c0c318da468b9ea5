/*
 * Draws the lip-sync section of the avatar config inspector and keeps an in-editor preview of it
 * in step with the edits. DrawLipTracking reads and writes BundleConfig.LipSync directly and
 * branches on its type (blend shape, jaw bone or visemes), using Extension helpers to detect
 * suitable meshes and to check the chosen references. Edits that make the current preview stale,
 * such as a new type, mesh, blend shape index or jaw bone, call ResetLipSyncVisualization before
 * the new value is stored. At the end of each draw, Target.LipSyncValue is either pushed to the
 * preview or the preview is reset. Small helpers draw a title row with auto-assign and clear
 * buttons, look up humanoid bones through the Animator, and clear bone references that lie outside
 * the avatar.
 */
#region Imports

using System;
using System.Linq;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.Common.Transform;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Editor.CustomGUI;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.Helpers.Other;
using UnityEditor;
using UnityEngine;

#endregion

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class AvatarSDKConfigEditor : BundleSDKConfigEditorBase<AvatarSDKConfig, AvatarConfig, AvatarSDKConfigExtension>
    {
        #region GUI Helper Methods

        /// <summary>
        /// Draws a labeled row with items aligned to the left and a clear (trash bin) button on the right side
        /// </summary>
        /// <param name="title">The label text</param>
        /// <param name="isClearPressed">Outputs true if clear button was pressed</param>
        /// <returns>True if auto-assign button was pressed</returns>
        private bool DrawTitleWithAutoAssignButton(string title, out bool isClearPressed)
        {
            bool isAutoAssignPressed = false;
            isClearPressed = false;

            // Both buttons share one horizontal row, so every Begin must be matched by the
            // EndHorizontal below. GUILayout.Button returns true only in the GUI pass where the
            // click happened, so both results are one-shot signals for the caller.
            EditorGUILayout.BeginHorizontal();
            
            // Left side: title followed by auto-assign button
            EditorGUILayout.LabelField(title + Strings.LIPSYNCH_TITLE);
            // The auto-assign result is the return value, while the clear result goes out through
            // isClearPressed, so a caller can react to both in the same pass.
            isAutoAssignPressed = GUILayout.Button(Strings.AUTO_ASSIGN, GUILayout.Width(AUTO_ASSIGN_BUTTON_WIDTH));
            
            // Right side: clear button
            isClearPressed = GUILayout.Button(GUIHelper.BinIconContent, GUILayout.Width(CLEAR_BUTTON_WIDTH));
            
            EditorGUILayout.EndHorizontal();
            
            return isAutoAssignPressed;
        }

        #endregion

        #region Bone Finding Methods

        /// <summary>
        /// Finds a specific humanoid bone in the avatar
        /// </summary>
        /// <param name="boneType">The humanoid bone to find</param>
        /// <returns>The Transform of the found bone, or null if not found</returns>
        private Transform GetHumanoidBone(HumanBodyBones boneType)
        {
            // The implicit Unity bool check also treats a destroyed Target as missing, not just a
            // null reference.
            if (!Target)
                return null;

            var animator = Target.GetComponent<Animator>();
            if (!animator)
                return null;

            // Returns null when the Animator has no mapping for this bone, so callers must handle
            // a missing bone.
            return animator.GetBoneTransform(boneType);
        }

        #endregion

        /// <summary>
        /// Pressing build-and-upload first resets any running eye movement test, so preview state
        /// set by the test is not left on the avatar.
        /// </summary>
        protected override void OnBuildAndUploadPressed()
        {
            ResetEyeMovementTest();
        }

        /// <summary>
        /// Removes reference to object that doesnt have LipSyncSDK script parent in the hierarchy
        /// </summary>
        /// <param name="t">Selected transform</param>
        private void CheckLipSyncParrent(ref Transform t)
        {
            // When CheckParent accepts t as lying under the avatar root, the caller's reference is
            // left untouched.
            if (CheckParent(t, Target.transform)) return;

            if (t != null)
            {
                // The log fires only for a real object. A null t falls through silently and stays
                // null.
                Debug.Log(Strings.JAW_BONE_REF + t.name + Strings.JAW_BONE_ERROR);
            }

            // Because t is passed by ref, this clears the caller's variable, not a copy.
            t = null;
        }

        private void DrawLipTracking()
        {
            // LIPSYNCH
            EditorGUILayout.BeginVertical(CustomGUIStyles.OutlineBox);
            GUIHelper.DrawOpenButton(Strings.SHOW_LIPSYNCH, ref Target.LipSyncIsOpen, EditorStyles.boldLabel);

            // LIPSYNCH SETUP
            if (Target.LipSyncIsOpen)
            {
                // Everything below reads and writes the live LipSync config object, so edits take
                // effect immediately without a separate apply step.
                GUILayout.Space(10);

                var cfg = BundleConfig.LipSync;
                LipSyncType newLipSynkType = cfg.Type;
                newLipSynkType = (LipSyncType)EditorGUILayout.EnumPopup(Strings.LIPSYNCH_TYPE, newLipSynkType);

                if (cfg.Type != newLipSynkType)
                {
                    ResetLipSyncVisualization();
                }
                cfg.Type = newLipSynkType;

                GUILayout.Space(5);

                // LipSync settings
                if (cfg.Type == LipSyncType.BlendShape)
                {
                    Target.visemeLipSyncIsSetup = false;

                    EditorGUILayout.BeginHorizontal();
                    var morphMeshDetection = Extension.DetectSkinnedMeshWithBlendShapes();

                    // Item1 is the detected mesh and Item2 the message. With no detected mesh,
                    // only the warning is drawn, and the horizontal group is closed here because
                    // the else branch closes its own.
                    if (morphMeshDetection.Item1 == null)
                    {
                        EditorGUILayout.HelpBox(morphMeshDetection.Item2, MessageType.Warning);
                        EditorGUILayout.EndHorizontal();
                    }
                    else
                    {
                        var MorphMesh = cfg.MorphMesh;
                        MorphMesh = (SkinnedMeshRenderer)EditorGUILayout.ObjectField(Strings.TRACK_MESH, MorphMesh, typeof(SkinnedMeshRenderer), true);

                        if (MorphMesh == null && morphMeshDetection.Item1 != null)
                        {
                            // Auto-assign is offered only while the field is empty, and it takes
                            // effect in the same pass through MorphMesh.
                            if (GUILayout.Button(Strings.LIPSYNCH_AUTO_ASSIGN, GUILayout.Width(80)))
                            {
                                MorphMesh = morphMeshDetection.Item1;
                            }
                        }
                        EditorGUILayout.EndHorizontal();

                        // reset the blendshape when the mesh changes or the selected index is out of range
                        if (MorphMesh != null && MorphMesh.sharedMesh != null
                            && (MorphMesh != cfg.MorphMesh || MorphMesh.sharedMesh.blendShapeCount <= cfg.BlendShapeIdForMorph))
                        {
                            cfg.BlendShapeIdForMorph = 0;
                            ResetLipSyncVisualization();
                        }

                        cfg.MorphMesh = MorphMesh;

                        // The blend shape popup and preview are shown only when the Extension
                        // check accepts the stored mesh reference; otherwise its message is shown
                        // as a warning.
                        var operationResult = Extension.LipSyncMeshRefIsCorrect();

                        if (!operationResult.Item1)
                        {
                            EditorGUILayout.HelpBox(operationResult.Item2, MessageType.Warning);
                        }
                        else
                        {
                            // The popup index is the blend shape index on cfg.MorphMesh, and
                            // choosing a different entry resets the preview before the new index
                            // is stored.
                            var newshapeValue = EditorGUILayout.Popup(Strings.BLENDSHAPE, cfg.BlendShapeIdForMorph, GetBlendShapeNames(cfg.MorphMesh));
                            if(newshapeValue != cfg.BlendShapeIdForMorph)
                            {
                                ResetLipSyncVisualization();
                            }
                            cfg.BlendShapeIdForMorph = newshapeValue;

                            GUILayout.Space(5);
                            EditorGUILayout.BeginVertical(CustomGUIStyles.OutlineBox);
                            GUIHelper.DrawOpenButton(Strings.SHOW_LIPSYNCH_VISUALIZATION, ref Target.LipSyncIsVisualise, EditorStyles.miniBoldLabel);
                            
                            if (Target.LipSyncIsVisualise)
                            {
                                // Only the slider value is recorded here. It is applied to the
                                // avatar by the block after all type branches.
                                _lipTrackingVisualiseValue.DrawSlaiderField(ref Target.LipSyncValue, Strings.LIPSYNCH_VISUALIZE_VALUE, 0, BLENDSHAPE_WEIGHT_MAX);
                            }

                            EditorGUILayout.EndVertical();
                        }
                    }
                }

                // Jaw Trasform Rotate
                else if(cfg.Type == LipSyncType.JawBone)
                {
                    ///Jaw sector
                    EditorGUILayout.BeginHorizontal();
                    // The field result is held in a local so the auto-assign button and the change
                    // check below can still compare against the stored cfg.JawBone.
                    var jawBone = (Transform)EditorGUILayout.ObjectField(Strings.BONE_REFERENCE, cfg.JawBone, typeof(Transform), true);
                    var detectedJawBone = GetBoneByType(HumanBodyBones.Jaw);

                    // Auto-assign appears only when nothing is stored yet and a Jaw bone was
                    // detected.
                    if (detectedJawBone != null && cfg.JawBone == null)
                    {
                        if (GUILayout.Button(Strings.LIPSYNCH_AUTO_ASSIGN, GUILayout.Width(80)))
                        {
                            jawBone = detectedJawBone;
                        }
                    }

                    if (jawBone != cfg.JawBone)
                    {
                        ResetLipSyncVisualization();

                        if (jawBone != null)
                        {
                            cfg.StartRotation = jawBone.localRotation.eulerAngles;
                        }
                    }

                    cfg.JawBone = jawBone;
                    EditorGUILayout.EndHorizontal();

                    if (cfg.JawBone == null)
                    {
                        EditorGUILayout.HelpBox(Strings.JAW_BONE_MISSING_INFO, MessageType.Warning);
                    }
                    else
                    {
                        GUILayout.Space(5);
                        // When the axis changes, the bone is first put back to its captured rest
                        // rotation, so a rotation previewed on the old axis does not carry over to
                        // the new one.
                        AxisType selectedAxis = (AxisType)EditorGUILayout.EnumPopup(Strings.ROTATE_AXIS, cfg.RotateAxisJaw);

                        if (selectedAxis != cfg.RotateAxisJaw)
                        {
                            cfg.JawBone.localRotation = Quaternion.Euler(cfg.StartRotation);
                        }
                        cfg.RotateAxisJaw = selectedAxis;

                        // The jaw angle is limited to 0 to 180 by the slider. GetAngleByAxis turns
                        // it into a vector on the chosen axis.
                        _lipTrackingAngleValue.DrawSlaiderField(ref cfg.Angle, Strings.JAW_TRANSFORM, 0, 180);

                        cfg.IsInverseWeigh = EditorGUILayout.Toggle(Strings.IS_INVERSE, cfg.IsInverseWeigh);

                        // Preview Range
                        GUILayout.Space(5);
                        EditorGUILayout.BeginVertical(CustomGUIStyles.OutlineBox);
                        GUIHelper.DrawOpenButton(Strings.SHOW_LIPSYNCH_VISUALIZATION, ref Target.LipSyncIsVisualise, EditorStyles.miniBoldLabel);

                        if (Target.LipSyncIsVisualise)
                        {
                            _lipTrackingVisualiseValue.DrawSlaiderField(ref Target.LipSyncValue, Strings.LIPSYNCH_VISUALIZE_VALUE, 0, BLENDSHAPE_WEIGHT_MAX);
                            // Repaint keeps the inspector redrawing while the preview is open, so
                            // the jaw pose follows the slider continuously.
                            Repaint();
                            EditorGUILayout.HelpBox(Strings.SHOW_LIPSYNCH_HELPBOX_SHOW, MessageType.Info);
                        }

                        EditorGUILayout.EndVertical();
                    }
                }

                // Visemes
                else if (cfg.Type == LipSyncType.Visemes)
                {
                    EditorGUILayout.BeginHorizontal();
                    // Item1 of this detection only decides whether the mesh field is shown. The
                    // auto-assign button below uses the separate viseme-specific detection.
                    var morphMeshDetection = Extension.DetectSkinnedMeshWithBlendShapes();

                    if (morphMeshDetection.Item1 == null)
                    {
                        EditorGUILayout.HelpBox(morphMeshDetection.Item2, MessageType.Warning);
                        EditorGUILayout.EndHorizontal();
                    }
                    else
                    {
                        var MorphMesh = cfg.MorphMesh;
                        MorphMesh = (SkinnedMeshRenderer)EditorGUILayout.ObjectField(Strings.TRACK_MESH, MorphMesh, typeof(SkinnedMeshRenderer), true);

                        var visemeMesh = Extension.DetectSkinnedMeshWithVisemeBlendShapes();

                        if (MorphMesh == null && visemeMesh != null)
                        {
                            if (GUILayout.Button(Strings.LIPSYNCH_AUTO_ASSIGN, GUILayout.Width(80)))
                            {
                                MorphMesh = visemeMesh;
                            }
                        }
                        EditorGUILayout.EndHorizontal();

                        // A different mesh invalidates the stored viseme indices, so defaults are
                        // rebuilt for it before the preview resets.
                        if (MorphMesh != cfg.MorphMesh)
                        {
                            SetupDefaultVisemeBlendshapes(MorphMesh);
                            ResetLipSyncVisualization();
                        }

                        cfg.MorphMesh = MorphMesh;

                        var operationResult = Extension.LipSyncMeshRefIsCorrect();

                        if (!operationResult.Item1)
                        {
                            EditorGUILayout.HelpBox(operationResult.Item2, MessageType.Warning);
                        }
                        else
                        {
                            var countResult = Extension.VesemeBlendshapesCountIsCorrect();

                            if (!countResult.Item1)
                            {
                                EditorGUILayout.HelpBox(countResult.Item2, MessageType.Warning);
                            }

                            GUILayout.Space(10);
                            EditorGUILayout.LabelField(Strings.VISEMES_ASSIGNMENTS);
                            GUILayout.Space(5);

                            // While the setup flag is false, the defaults are rebuilt on every
                            // draw.
                            if (!Target.visemeLipSyncIsSetup)
                            {
                                SetupDefaultVisemeBlendshapes(MorphMesh);
                            }

                            if (GUILayout.Button(Strings.AUTO_ASSIGN_VISEMES, GUILayout.Width(AUTO_ASSIGN_BUTTON_WIDTH)))
                            {
                                SetupDefaultVisemeBlendshapes(MorphMesh);
                            }

                            GUILayout.Space(15);
                            EditorGUILayout.BeginVertical(GUILayout.Height(20));
                            EditorGUILayout.LabelField(Strings.LIPSYNCH_SETTINGS, Strings.ANIMATIONS_TITLE);
                            GUILayout.EndVertical();

                            // With fewer VisemeIds than viseme names, the loop below would index
                            // past the array. The method returns early instead, closing the outer
                            // group itself because the final EndVertical and preview update are
                            // skipped.
                            if (cfg.VisemeIds.Length < Extension._VISEME_BLENDSHAPES_NAMES.Length)
                            {
                                Target.visemeLipSyncIsSetup = false;
                                EditorGUILayout.EndVertical();
                                return;
                            }

                            for (int i = 0; i < Extension._VISEME_BLENDSHAPES_NAMES.Length; ++i)
                            {
                                EditorGUILayout.BeginVertical(CustomGUIStyles.OutlineBox);
                                // An id of -1 marks an unassigned viseme. The button assigns blend
                                // shape 0, after which the row shows the normal popup.
                                if (cfg.VisemeIds[i] == -1)
                                {
                                    EditorGUILayout.BeginHorizontal();
                                    EditorGUILayout.LabelField(Extension._VISEME_BLENDSHAPES_NAMES[i], GUILayout.Width(30));
                                    GUILayout.FlexibleSpace();
                                    EditorGUILayout.LabelField(Strings.LIPSYNCH_NO_ASSIGN, _redTextColorStyle, GUILayout.Width(175));

                                    if (GUILayout.Button(Strings.LIPSYNCH_AUTO_ASSIGN, GUILayout.Width(AUTO_ASSIGN_BUTTON_WIDTH)))
                                    {
                                        cfg.VisemeIds[i] = 0;
                                    }
                                    EditorGUILayout.EndHorizontal();
                                }
                                else
                                {
                                    var newshapeValue = EditorGUILayout.Popup(Extension._VISEME_BLENDSHAPES_NAMES[i], cfg.VisemeIds[i], GetBlendShapeNames(cfg.MorphMesh));
                                    cfg.VisemeIds[i] = newshapeValue;
                                    
                                    GUILayout.Space(5);
                                    EditorGUILayout.BeginVertical(_visualiseStyle);
                                    GUIHelper.DrawOpenButton(Strings.SHOW_LIPSYNCH_VISUALIZATION, ref Target.visemeLipSyncIsVisualise[i], EditorStyles.miniBoldLabel);

                                    if (Target.visemeLipSyncIsVisualise[i])
                                    {
                                        if (newshapeValue != cfg.BlendShapeIdForMorph)
                                        {
                                            ResetLipSyncVisualization();
                                        }

                                        // Replacing the array with an all-false one and setting
                                        // only this index leaves just this row's preview open. A
                                        // row toggled open in this pass wins over any row drawn
                                        // earlier.
                                        Target.visemeLipSyncIsVisualise = new bool[Extension._VISEME_BLENDSHAPES_NAMES.Length];
                                        Target.visemeLipSyncIsVisualise[i] = true;

                                        // The single-morph index is reused to hold which viseme
                                        // blend shape the shared preview drives.
                                        cfg.BlendShapeIdForMorph = cfg.VisemeIds[i];
                                        _lipTrackingVisualiseValue.DrawSlaiderField(ref Target.LipSyncValue, Strings.LIPSYNCH_VISUALIZE_VALUE, 0, BLENDSHAPE_WEIGHT_MAX);
                                    }

                                    EditorGUILayout.EndVertical();
                                }

                                GUILayout.EndVertical();
                                GUILayout.Space(5);
                            }

                            // The overall preview flag follows the viseme rows: open if any row is
                            // open, otherwise reset.
                            var detectionResult = System.Linq.Enumerable.Any(Target.visemeLipSyncIsVisualise, visualise => visualise);

                            if (!detectionResult)
                            {
                                ResetLipSyncVisualization();
                            }

                            Target.LipSyncIsVisualise = detectionResult;
                        }
                    }
                }
            }

            // lip sync is visualized, draw to reflect the current value in the play mode
            if(Target.LipSyncIsVisualise && Target.LipSyncIsOpen)
            {
                // Runs on every draw while both panels are open, so the preview tracks
                // Target.LipSyncValue as the slider moves.
                Extension.SetLipSyncMethod(true);
                Extension.UpdateLipSyncValue(Target.LipSyncValue);
            }
            // lip sync is hidden
            else
            {
                // A closed section or preview resets on every draw, so no preview pose stays on
                // the avatar.
                ResetLipSyncVisualization();
            }

            EditorGUILayout.EndVertical();
        }

        private void DrawEyeMovement(SerializedProperty eyeMovementProperty)
        {
            // Each slider is bound to a child property looked up by name under the eye movement
            // property, so edits go through the serialized object rather than the config fields.
            EditorGUILayout.Slider(eyeMovementProperty.FindPropertyRelative(Strings.X_AXIS_PROPERTY), -8023f, 2271f, new GUIContent(Strings.AXIS_X, Strings.UP__DOWN_MOVEMENT));
            EditorGUILayout.Slider(eyeMovementProperty.FindPropertyRelative(Strings.Y_AXIS_PROPERTY), -957f, -9341f, new GUIContent(Strings.AXIS_Y, Strings.LEFT__RIGHT_MOVEMENT));
        }
    }
}
