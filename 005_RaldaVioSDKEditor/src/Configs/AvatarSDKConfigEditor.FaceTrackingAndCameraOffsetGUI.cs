/*
 * Draws two parts of the avatar config inspector: a face tracking panel and a camera view offset
 * panel. In the face tracking panel the user picks a tracking type and sees one row per tracking
 * blendshape name. Each row has a block for every skinned mesh under the avatar that has
 * blendshapes. There the user edits that parameter's matches (target blendshape and strength),
 * adds or deletes them, and can preview one parameter with a slider. Edits go to
 * BundleConfig.FaceTracking. Per-row UI state (foldouts, search text, hide toggle and the
 * FaceTrackingIsVisualise flags, indexed by blendshape position) lives on Target. The camera panel
 * switches between a locked read-only summary and an editable offset field, and asks for
 * confirmation before it runs the position validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.CustomGUI;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Editor.Helpers;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class AvatarSDKConfigEditor : BundleSDKConfigEditorBase<AvatarSDKConfig, AvatarConfig, AvatarSDKConfigExtension>
    {
        /// <summary>
        /// Every Begin call here must be paired with an End. The early return for type None closes
        /// the outer helpBox vertical itself, because it skips the EndVertical at the end of the
        /// method.
        /// </summary>
        private void OnAvatarFaceTrackingGUI()
        {
            EditorGUILayout.BeginVertical(EditorStyles.helpBox);
            {
                EditorGUI.BeginChangeCheck();
                GUIHelper.DrawOpenButton(Localization.Face_Tracking, ref Target.FaceTrackingIsOpen, EditorStyles.boldLabel);
                // The change check combined with the closed state runs the reset once, when the
                // foldout closes, and not on every draw while it stays closed.
                if (EditorGUI.EndChangeCheck() && !Target.FaceTrackingIsOpen)
                {
                    ResetFaceTrackingVisualization();
                }

                if (Target.FaceTrackingIsOpen)
                {
                    GUILayout.Space(16);

                    var faceTracking = BundleConfig.FaceTracking;

                    EditorGUI.BeginChangeCheck();
                    {
                        faceTracking.Type = (FaceTrackingType)EditorGUILayout.EnumPopup(Localization.Type, faceTracking.Type);

                    }
                    
                    // A type change resets visualisation first and then reruns default setup, in
                    // that order, before the type is tested below.
                    var faceTrackingTypeChanged = EditorGUI.EndChangeCheck();
                    if(faceTrackingTypeChanged)
                    {
                        ResetFaceTrackingVisualization();
                        SetupDefaultFaceTrackingSettings();
                    }

                    if (faceTracking.Type == FaceTrackingType.None)
                    {
                        // This closes the helpBox opened at the top of the method. Returning here
                        // also skips the visualisation update at the end.
                        GUILayout.EndVertical();
                        return;
                    }

                    // Setup is lazy: the first draw with a real type while FaceTrackingIsSetup is
                    // false applies the defaults.
                    if (!Target.FaceTrackingIsSetup)
                    {
                        SetupDefaultFaceTrackingSettings();
                    }
                    
                    GUILayout.Space(14);

                    if (GUILayout.Button(Localization.Setup_Default, GUILayout.Width(60)))
                    {
                        SetupDefaultFaceTrackingSettings();
                    }

                    GUILayout.Space(20);

                    EditorGUILayout.HelpBox(Localization.Face_Tracking_Config_Description, MessageType.Info);
                    
                    GUILayout.Space(8);

                    EditorGUILayout.BeginVertical(EditorStyles.helpBox);
                    {
                        Target.FaceTrackingHideUnusedParam = EditorGUILayout.Toggle(Localization.Hide_Missing_Parameters, Target.FaceTrackingHideUnusedParam);
                        
                        GUILayout.Space(2);

                        EditorGUILayout.BeginHorizontal();
                        {
                            EditorGUILayout.LabelField(Localization.Face_Tracking_Search, GUILayout.Width(EditorGUIUtility.labelWidth));
                            Target.FaceTrackingSearch = EditorGUILayout.TextField(Target.FaceTrackingSearch);
                        }
                        EditorGUILayout.EndHorizontal();
                    }
                    EditorGUILayout.EndVertical();

                    GUILayout.Space(8);

                    // The message is always shown. The validity flag only picks between Info and
                    // Warning styling.
                    var (faceTrackingParametersCountValid, faceTrackingParametersCountMessage) = Extension.ValidateFaceTrackingParametersCount();
                    EditorGUILayout.HelpBox(faceTrackingParametersCountMessage, faceTrackingParametersCountValid ? MessageType.Info : MessageType.Warning);

                    // The result is keyed by a (SkinnedMeshRenderer, blendshape index) pair, as
                    // the TryGetValue lookup further down shows. It is computed once per draw,
                    // before any edits made in this pass.
                    var sharedBlendshapes = Extension.GetFaceTrackingSharedBlendshapes();
                    if (sharedBlendshapes.Count > 0)
                    {
                        EditorGUILayout.HelpBox(Extension.GetFaceTrackingSharedBlendshapesSummary(sharedBlendshapes.Count) + Localization.Face_Tracking_Shared_Blendshape_Info, MessageType.Warning);
                    }

                    // A position in this array is the BlendshapeIndex stored on parameters and
                    // also the index into Target.FaceTrackingIsVisualise.
                    var blendshapes = faceTracking.GetFaceTrackingBlendshapes();
                    // GetComponentsInChildren without arguments skips inactive children, so meshes
                    // on disabled objects get no rows.
                    var skinnedMeshs = BundleConfig.GetComponentsInChildren<SkinnedMeshRenderer>();

                    // Looping by original index means the search filter never shifts indices. With
                    // a search, row 5 still maps to parameter 5.
                    for (int originalBlendshapeIndex = 0; originalBlendshapeIndex < blendshapes.Length; originalBlendshapeIndex++)
                    {
                        // The match is a case-insensitive substring test, since both sides are
                        // lowercased; for example, "jaw" matches "JawOpen". An empty or null
                        // search shows every row.
                        if (string.IsNullOrEmpty(Target.FaceTrackingSearch) || blendshapes[originalBlendshapeIndex].ToLower().Contains(Target.FaceTrackingSearch.ToLower()))
                        {
                            // Only the first parameter with this index is used. This is null when
                            // none exists yet, which is why the code below uses null-conditional
                            // access.
                            var currentParameter = faceTracking.Parameters.FirstOrDefault(x => x.BlendshapeIndex == originalBlendshapeIndex);

                            // skip row if nothing is founded in model
                            var anyMatchFounded = false;
                            // A row counts as used only if a mesh that has blendshapes has a match
                            // whose MeshRenderer string equals that mesh's GameObject name.
                            // Matches are tied to names, so meshes that share a name share
                            // matches.
                            foreach (var skinnedMesh in skinnedMeshs)
                            {
                                if (skinnedMesh.sharedMesh == null || skinnedMesh.sharedMesh.blendShapeCount == 0)
                                {
                                    continue;
                                }

                                if (currentParameter?.Matchs.FirstOrDefault(m => m.MeshRenderer == skinnedMesh.gameObject.name) != null)
                                {
                                    anyMatchFounded = true;
                                    break;
                                }
                            }

                            // With the hide toggle on, rows without any match are skipped
                            // entirely. Note that rows skipped here still keep their index for
                            // visualisation.
                            if (Target.FaceTrackingHideUnusedParam && !anyMatchFounded)
                            {
                                // skip drawing
                                continue;
                            }

                            EditorGUILayout.BeginVertical(EditorStyles.helpBox);
                            EditorGUILayout.LabelField(Localization.Face_Tracking_Parameter, blendshapes[originalBlendshapeIndex]);

                            // The Meshes header appears only when the avatar has at least one
                            // skinned mesh.
                            if (skinnedMeshs.Length != 0)
                            {
                                EditorGUILayout.Space(-2);
                                EditorGUILayout.LabelField(Localization.Meshes, Localization.Setup);
                            }

                            // FaceTrackingIsVisualise is indexed by this position further down. If
                            // the array is too short, setup is rerun so that it is sized before
                            // those reads.
                            if (originalBlendshapeIndex >= Target.FaceTrackingIsVisualise.Length)
                            {
                                SetupDefaultFaceTrackingSettings();
                            }

                            for (int skinnedMeshIndex = 0; skinnedMeshIndex < skinnedMeshs.Length; skinnedMeshIndex++)
                            {
                                var skinnedMesh = skinnedMeshs[skinnedMeshIndex];

                                // skip and continue
                                if (skinnedMesh.sharedMesh == null || skinnedMesh.sharedMesh.blendShapeCount == 0)
                                {
                                    continue;
                                }

                                // A mesh can hold several matches for one parameter, so all of
                                // them are collected. ToList makes a separate copy, which the
                                // Delete button relies on.
                                var currentMatchs = currentParameter?.Matchs.Where(x => x.MeshRenderer == skinnedMesh.gameObject.name).ToList();
                                currentMatchs ??= new List<FaceTrackingConfig.MeshRendererMatch>();

                                // when match not founded, to have chance create new one
                                if (currentMatchs.Count == 0)
                                {
                                    // The "not found" line with its Add button appears only when
                                    // unused parameters are not hidden. The continue below skips
                                    // the mesh in either case.
                                    if (!Target.FaceTrackingHideUnusedParam)
                                    {
                                        EditorGUILayout.BeginHorizontal();
                                        
                                        EditorGUILayout.LabelField(skinnedMesh.gameObject.name, GUILayout.Width(190));
                                        GUILayout.FlexibleSpace();
                                        EditorGUILayout.LabelField(Localization.Match_Not_Found, _redTextColorStyle, GUILayout.Width(60));

                                        // Adding is disabled while this parameter is being
                                        // visualised. The same rule disables the edit controls
                                        // further down.
                                        EditorGUI.BeginDisabledGroup(Target.FaceTrackingIsVisualise[originalBlendshapeIndex]);
                                        if (GUILayout.Button(Localization.Add, GUILayout.Width(100)))
                                        {
                                            // currentParameter may be null here when no parameter
                                            // exists yet for this index. AddMatch receives the
                                            // index so it can still target the right one.
                                            AddMatch(currentParameter, originalBlendshapeIndex, skinnedMesh);
                                        }
                                        EditorGUI.EndDisabledGroup();
                                        
                                        EditorGUILayout.EndHorizontal();
                                        
                                        GUILayout.Space(18);
                                    }

                                    continue;
                                }


                                foreach (var match in currentMatchs)
                                {
                                    // An invalid strength is reset to 100 before it is drawn, so
                                    // the fields never show a rejected value.
                                    if (!match.IsStrengthValid())
                                    {
                                        match.Strength = 100;
                                    }


                                    EditorGUILayout.BeginHorizontal();
                                    
                                    EditorGUILayout.LabelField(skinnedMesh.gameObject.name, GUILayout.Width(EditorGUIUtility.labelWidth));
                                    EditorGUI.BeginDisabledGroup(Target.FaceTrackingIsVisualise[originalBlendshapeIndex]);

                                    EditorGUI.BeginChangeCheck();
                                    {
                                        var intStrength = EditorGUILayout.IntField(match.Strength, GUILayout.Width(50));

                                        if (EditorGUI.EndChangeCheck())
                                        {
                                            // A typed value is clamped to 1..1000. For example,
                                            // typing 0 stores 1 and typing 5000 stores 1000.
                                            match.Strength = Mathf.Clamp(intStrength, 1, 1000);
                                        }
                                    }

                                    var rect = GUILayoutUtility.GetRect(50f, EditorGUIUtility.singleLineHeight, GUILayout.Width(70));
                                    // The draggable label writes back on every draw. It works on
                                    // the value after the clamp above.
                                    match.Strength = DraggablePercentLabel(match.Strength, 1, 10, rect);
                                    
                                    // The negative space pulls the blendshape popup left into the
                                    // width reserved by the label rect.
                                    GUILayout.Space(-40);

                                    // The old index is kept so the shared-blendshape warning below
                                    // looks up the pair that existed when sharedBlendshapes was
                                    // computed, before this pass's popup change.
                                    var previousShapeIndex = match.BlendshapeId;
                                    // The stored id is the popup index into this mesh's blendshape
                                    // name list.
                                    match.BlendshapeId = EditorGUILayout.Popup(match.BlendshapeId, GetBlendShapeNames(skinnedMesh));

                                    if (GUILayout.Button(Localization.Delete, GUILayout.Width(50)))
                                    {
                                        // Removing from Matchs while looping over currentMatchs is
                                        // fine, because the loop runs over the copied list.
                                        // currentParameter is non-null here, since a match was
                                        // found on it.
                                        currentParameter.Matchs.Remove(match);

                                        // Once a parameter has no matches left, it is dropped from
                                        // the config entirely. The Add path then starts it over.
                                        if (currentParameter.Matchs.Count == 0)
                                        {
                                            faceTracking.Parameters.Remove(currentParameter);
                                        }
                                    }
                                    EditorGUI.EndDisabledGroup();
                                    
                                    EditorGUILayout.EndHorizontal();

                                    if (sharedBlendshapes.TryGetValue((skinnedMesh, previousShapeIndex), out var affectedParameters))
                                    {
                                        EditorGUILayout.HelpBox(GetSharedBlendshapeMessage(affectedParameters, originalBlendshapeIndex, blendshapes), MessageType.Warning);
                                    }
                                }

                                // space
                                GUILayout.Space(24);
                            }

                            // The visualise block appears only for rows where some mesh matched.
                            if (anyMatchFounded)
                            {
                                GUILayout.Space(40);

                                EditorGUILayout.BeginVertical(_visualiseStyle);
                                {
                                    EditorGUI.BeginChangeCheck();
                                    GUIHelper.DrawOpenButton(Localization.Visualise, ref Target.FaceTrackingIsVisualise[originalBlendshapeIndex], EditorStyles.miniBoldLabel);
                                    if (EditorGUI.EndChangeCheck())
                                    {
                                        // The new flag is saved, the reset runs, and the flag is
                                        // then restored. This keeps this toggle's new value while
                                        // the reset takes care of the rest of the preview state.
                                        var value = Target.FaceTrackingIsVisualise[originalBlendshapeIndex];
                                        ResetFaceTrackingVisualization();
                                        Target.FaceTrackingIsVisualise[originalBlendshapeIndex] = value;
                                    }
                                    
                                    if (Target.FaceTrackingIsVisualise[originalBlendshapeIndex])
                                    {
                                        // One shared FaceTrackingBlendshapeValue drives the slider
                                        // for whichever parameter is open. The value is not stored
                                        // per row.
                                        _faceTrackingVisualiseValue.DrawSlaiderField(ref Target.FaceTrackingBlendshapeValue, Localization.Value, -40, 20);
                                    }
                                }
                                EditorGUILayout.EndVertical();
                            }

                            EditorGUILayout.EndVertical();

                            // The negative space tightens the gap before the next row's helpBox.
                            GUILayout.Space(-32);
                        }

                    }

                    // While any flag is set, the preview is refreshed on every inspector draw,
                    // after all rows have been processed.
                    if (Target.FaceTrackingIsVisualise.Contains(true))
                    {
                        UpdateFaceTrackingVisualization();
                    }
                }

                EditorGUILayout.EndVertical();
            }
        }
        
        /// <summary>
        /// Draws the camera view section. The edit mode flag (_isEditCameraViewOffset) is an editor
        /// field, while the display flag and the confirmation state live on Target.
        /// </summary>
        void OnAvatarCameraViewOffsetGUI()
        {
            // re-apply the camera view settings when the avatar scale changed since the last confirmation
            if (Target.CameraPositionIsConfirmed && Target.LastValidatedScale != Target.transform.localScale)
            {
                // Vector3 != uses Unity's approximate equality, so tiny float noise in the scale
                // does not trigger this. LastValidatedScale is only written on Confirm, so this
                // call repeats on each draw unless it changes the confirmation flag or the scale
                // is restored.
                Extension.SetupDefalutCameraViewConfigSettings();
            }

            BeginSection(Localization.Camera_View_Position, 4);
            
            EditorGUILayout.HelpBox(Localization.Camera_View_Position_Configuration_Description, MessageType.Info);

            EditorGUILayout.BeginHorizontal();
            {
                if (_isEditCameraViewOffset)
                {
                    EditorGUI.BeginChangeCheck();
                    // Only a real edit of the field reruns the settings call. Simply showing the
                    // field in edit mode does not.
                    BundleConfig.CameraViewOffset = EditorGUILayout.Vector3Field(Localization.Camera_View_Offset, BundleConfig.CameraViewOffset);
                    if (EditorGUI.EndChangeCheck())
                    {
                        Extension.SetupDefalutCameraViewConfigSettings();
                    }
                }
                else
                {
                    // Locked mode shows each component rounded to two decimals. For example,
                    // 0.1234 shows as 0.12. Math.Round works on the value widened to double and
                    // rounds midpoints to even.
                    EditorGUILayout.LabelField("", Localization.Selected_View_X_Height + $"{Math.Round(BundleConfig.CameraViewOffset.x, 2)}" +
                        Localization.Selected_View_Y_Height + $"{Math.Round(BundleConfig.CameraViewOffset.y, 2)}" +
                        Localization.Selected_View_Z_Height + $"{Math.Round(BundleConfig.CameraViewOffset.z, 2)}" +
                        Localization.Selected_View_Hide);
                }

                EditorGUILayout.BeginVertical(GUILayout.Height(90), GUILayout.Width(149));
                {
                    GUILayout.Space(-18);

                    EditorGUILayout.BeginHorizontal();
                    {
                        GUIContent lockUnlockBtnContent;
                        // The button shows the lock icon while editing, since clicking it locks,
                        // and the unlock icon while locked.
                        if (_isEditCameraViewOffset)
                        {
                            // Set the content for the unlocked state
                            lockUnlockBtnContent = new GUIContent(_lockIcon, Localization.Lock_Edit_Button_Tooltip);
                        }
                        else
                        {
                            // Set the content for the locked state
                            lockUnlockBtnContent = new GUIContent(_unlockIcon, Localization.Unlock_Edit_Button_Tooltip);
                        }

                        if (GUILayout.Button(lockUnlockBtnContent, GUILayout.Height(38), GUILayout.Width(39)))
                        {
                            // Toggle the mode
                            _isEditCameraViewOffset = !_isEditCameraViewOffset;
                            // Moving keyboard focus to a named control releases focus from the
                            // offset field, so it does not keep showing stale text after the mode
                            // flips.
                            GUI.FocusControl(Localization.LockName);
                        }

                        GUIContent content;
                        // Same pattern as the lock button, but this flag is stored on Target, so
                        // it persists with the config rather than the editor instance.
                        if (Target.ViewPosIsDisplay)
                        {
                            content = new GUIContent(_hideIcon, Localization.Hide_Settings_Tooltip);
                        }
                        else
                        {
                            content = new GUIContent(_showIcon, Localization.Display_Settings_Tooltip);
                        }

                        if (GUILayout.Button(content, GUILayout.Height(45), GUILayout.Width(45)))
                        {
                            // Toggle the mode
                            Target.ViewPosIsDisplay = !Target.ViewPosIsDisplay;
                            GUI.FocusControl(Localization.DefaultViewMoveName);
                        }
                    }
                    EditorGUILayout.EndHorizontal();

                    // Align the button to the right edge of the container
                    GUILayout.FlexibleSpace();
                }
                EditorGUILayout.EndVertical();
            }
            EditorGUILayout.EndHorizontal();

            if (GUILayout.Button(Localization.Setup_Default, GUILayout.Height(20)))
            {
                // This resets the position itself. The settings call used elsewhere in this method
                // is a separate call.
                Extension.SetupDefalutCameraViewPosition();
            }

            // Validation runs only once the position is confirmed. Until then, a warning and a
            // Confirm button are shown instead.
            var (isConfirmed, confirmMessage) = Extension.CheckIfCameraViewPositionIsConfirmed();
            if (!isConfirmed)
            {
                GUILayout.Space(-18);
                EditorGUILayout.HelpBox(confirmMessage, MessageType.Warning);
                if (GUILayout.Button(Localization.Confirm, GUILayout.Height(20)))
                {
                    // Confirming records the current scale. The scale check at the top of the
                    // method compares against this value.
                    Target.CameraPositionIsConfirmed = true;
                    Target.LastValidatedScale = Target.transform.localScale;
                }
            }
            else
            {
                // A valid position draws nothing here. Only failures produce a warning.
                var (isValid, Message) = Extension.ValidateCameraViewPosition();
                if (!isValid)
                {
                    GUILayout.Space(-56);
                    EditorGUILayout.HelpBox(Message, MessageType.Warning);
                }
            }

            // This closes the section opened by BeginSection near the top of this method.
            EndSection();
        }
    }
}
