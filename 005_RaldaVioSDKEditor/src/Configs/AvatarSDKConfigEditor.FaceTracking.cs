/*
 * Draws the avatar inspector's face tracking section. For each face-tracking blend-shape name,
 * every skinned mesh under the config can hold matches of a mesh blend shape and a strength, with
 * a per-name visualise toggle. Matches live in faceTracking.Parameters, keyed by the name's
 * position in GetFaceTrackingBlendshapes, while the visualise flags sit at that same position in
 * Target.FaceTrackingIsVisualise. Changing the type, collapsing the section or toggling a
 * visualise key resets the visualisation, and while any key is set the preview updates on each
 * draw. Also updates lip-sync references, and supplies the blink test UI and the collapsible
 * header and midpoint-marked slider that eye-movement testing uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.CustomGUI;
using RaldaVio.SDK.Editor.Helpers;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using UnityGLTF;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class AvatarSDKConfigEditor : BundleSDKConfigEditorBase<AvatarSDKConfig, RaldaVio.Bundles.Configs.AvatarConfig, Extensions.AvatarSDKConfigExtension>
    {
        #region GUI

        /// <summary>
        /// Opens one boxed vertical group for the whole section, and every exit path closes it: the
        /// early return for type None and the final EndVertical.
        /// </summary>
        private void DrawFaceTrackingSettings()
        {
            //begin face tracking GUI Header
            EditorGUILayout.BeginVertical(GUIHelper.BoxedElementStyle);
            EditorGUI.BeginChangeCheck();
            {
                GUIHelper.DrawOpenButton("Face Tracking", ref Target.FaceTrackingIsOpen, EditorStyles.boldLabel);
                // Collapsing the section turns off any running visualisation, so no preview stays
                // applied while hidden.
                if (EditorGUI.EndChangeCheck())
                    if (!Target.FaceTrackingIsOpen)
                        ResetFaceTrackingVisualization();
            }
            if (Target.FaceTrackingIsOpen)
            {
                GUILayout.Space(10);

                //begin Face Tracking Type enum and Setup button
                FaceTrackingConfig faceTracking = BundleConfig.FaceTracking;
                EditorGUI.BeginChangeCheck();
                faceTracking.Type = (FaceTrackingType)EditorGUILayout.EnumPopup("Face Tracking Type", faceTracking.Type);
                // A type change first turns off visualisation and then rebuilds all parameters
                // from defaults, which discards any manual matches.
                if (EditorGUI.EndChangeCheck())
                {
                    //ensure visualisation is off when changing Type
                    ResetFaceTrackingVisualization();

                    //re-setup parameters from the scratch
                    SetupDefaultFaceTrackingSettings();
                }

                //no visualisation or parameters when Type is None
                if (faceTracking.Type == FaceTrackingType.None)
                {
                    // Returning here closes the outer box opened at the top, because the matching
                    // EndVertical at the end is skipped.
                    GUILayout.EndVertical();
                    return;
                }
                else if (!Target.FaceTrackingIsSetup)
                {
                    //setup default if nothing
                    SetupDefaultFaceTrackingSettings();
                }

                GUILayout.Space(5);
                // Rebuilds all matches from defaults, the same as a type change does.
                if (GUILayout.Button("Auto assign all blendshapes", GUILayout.Width(AUTO_ASSIGN_BUTTON_WIDTH)))
                    SetupDefaultFaceTrackingSettings();
                GUILayout.Space(5);
                EditorGUILayout.HelpBox("Blendshape weight must go from 0-100 typically, but good to know that SS Avatars can support up to 200 value.", MessageType.Info);
                GUILayout.Space(5);

                //begin face tracking settings area
                EditorGUILayout.BeginVertical(GUIHelper.BoxedElementStyle);
                // When set, names with no match on any mesh are skipped entirely, and the per-mesh
                // "No assigned blendshapes" rows are hidden too.
                Target.FaceTrackingHideUnusedParam = EditorGUILayout.Toggle("Hide Unused Parameters", Target.FaceTrackingHideUnusedParam);

                //search field for easy named parameter searching
                GUILayout.Space(5);
                EditorGUILayout.BeginHorizontal();
                EditorGUILayout.LabelField("Search:", GUILayout.Width(EditorGUIUtility.labelWidth));
                Target.FaceTrackingSearch = EditorGUILayout.TextField(Target.FaceTrackingSearch);
                EditorGUILayout.EndHorizontal();
                EditorGUILayout.EndVertical();

                GUILayout.Space(5);
                (var isCorrect, var message) = Extension.ValidateFaceTrackingParametersCount();
                // The extension reports whether the parameter count is acceptable, and the box
                // shows as Info when it is and as Warning when it is not.
                EditorGUILayout.HelpBox(message, isCorrect ? MessageType.Info : MessageType.Warning);
                // The shared-blendshape map is keyed by (renderer, mesh blend-shape index), and
                // each entry holds the parameter ids that use that pair; it is checked per match
                // further down.
                var sharedBlendshapes = Extension.GetFaceTrackingSharedBlendshapes();
                if (sharedBlendshapes.Count > 0)
                {
                    EditorGUILayout.HelpBox(Extension.GetFaceTrackingSharedBlendshapesSummary(sharedBlendshapes.Count)
                                            + ", Prefer to update Parameter name or Mesh Index for removing shared parameters.", MessageType.Warning);
                }

                // A name's position in this array is the Id that links it to its parameter and its
                // slot in the visualise flags.
                string[] blendshapeNames = faceTracking.GetFaceTrackingBlendshapes();
                SkinnedMeshRenderer[] smrs = BundleConfig.GetComponentsInChildren<SkinnedMeshRenderer>();

                //begin iterating for each sharedMesh blendshapes
                for (int originalBlendshapeIndex = 0; originalBlendshapeIndex < blendshapeNames.Length; originalBlendshapeIndex++)
                {
                    //perform applying search filter
                    bool shouldShowParameter = string.IsNullOrEmpty(Target.FaceTrackingSearch) || blendshapeNames[originalBlendshapeIndex].ToLower().Contains(Target.FaceTrackingSearch.ToLower());
                    // Both the name and the search text are lowercased, so "jaw" also finds
                    // "JawOpen"; an empty search shows every name.
                    if (!shouldShowParameter)
                        continue;

                    //check if this blendshape index was assigned
                    var existingParameter = faceTracking.Parameters.FirstOrDefault(param => param.Id == originalBlendshapeIndex);
                    // Set when the existing parameter (null if none has this Id) has at least one
                    // match on a renderer that has blend shapes. It decides both hiding and
                    // whether the visualise box appears.
                    var hasAnyValidMatchingParam = false;
                    foreach (SkinnedMeshRenderer skinnedMesh in smrs)
                    {
                        if (skinnedMesh.sharedMesh == null || skinnedMesh.sharedMesh.blendShapeCount == 0)
                            continue;

                        if (existingParameter?.Matchs.FirstOrDefault(match => match.RendererRef == skinnedMesh) != null)
                        {
                            hasAnyValidMatchingParam = true;
                            break;
                        }
                    }

                    // Skips names with no usable match, but only when hiding unused parameters is
                    // on.
                    if (Target.FaceTrackingHideUnusedParam && !hasAnyValidMatchingParam)
                        continue;

                    //begin single blendshape parameter setter
                    EditorGUILayout.BeginVertical(GUIHelper.BoxedElementStyle);
                    EditorGUILayout.LabelField("Name", blendshapeNames[originalBlendshapeIndex]);

                    // The "Mesh" column header only appears when the config has at least one
                    // skinned mesh.
                    if (smrs.Length > 0)
                    {
                        EditorGUILayout.Space(10);
                        EditorGUILayout.LabelField("Mesh", "[Value, Mesh GameObject & Index]");
                    }

                    //safety check, add blendshape if blendshape size is not set for some reason
                    if (originalBlendshapeIndex >= Target.FaceTrackingIsVisualise.Length)
                    {
                        // Rebuilding defaults regrows the visualise flags before this name's index
                        // is read from them below.
                        SetupDefaultFaceTrackingSettings();
                    }

                    // Renderers without a mesh or without blend shapes are skipped, the same as in
                    // the match check above.
                    for (int matchIndex = 0; matchIndex < smrs.Length; matchIndex++)
                    {
                        SkinnedMeshRenderer skinnedMesh = smrs[matchIndex];
                        if (skinnedMesh.sharedMesh == null || skinnedMesh.sharedMesh.blendShapeCount == 0)
                            continue;

                        //get all matching parameters for this blendshape
                        var currentMatchingParameters = existingParameter?.Matchs.Where(m => m.RendererRef == skinnedMesh).ToList();
                        // The matches are copied into a list, so deleting one from
                        // existingParameter.Matchs inside the loop below does not disturb the
                        // iteration.
                        if (currentMatchingParameters == null)
                            currentMatchingParameters = new List<FaceTrackingConfig.MeshRendererMatch>();

                        //multiple matchs setup, some blendshapes in japanese sdk requires duplicate assignment with different strength values, so we support multiple at least for now.
                        var currentMatchingParametersCount = currentMatchingParameters.Count;
                        // With no match on this renderer, the row offers an auto-assign button
                        // that adds one; the row is hidden when hiding unused parameters is on.
                        if (currentMatchingParametersCount == 0)
                        {
                            if (!Target.FaceTrackingHideUnusedParam)
                            {
                                EditorGUILayout.BeginHorizontal();
                                EditorGUILayout.LabelField(skinnedMesh.gameObject.name, GUILayout.Width(BLENDSHAPE_WEIGHT_MAX));
                                GUILayout.FlexibleSpace();
                                EditorGUILayout.LabelField("No assigned blendshapes!", _redTextColorStyle, GUILayout.Width(160));
                                // Editing is disabled while this name is being visualised, so the
                                // previewed blend shape can't change under the preview.
                                EditorGUI.BeginDisabledGroup(Target.FaceTrackingIsVisualise[originalBlendshapeIndex]);
                                if (GUILayout.Button("Auto assign", GUILayout.Width(AUTO_ASSIGN_BUTTON_WIDTH)))
                                    AddMatch(existingParameter, originalBlendshapeIndex, skinnedMesh);
                                EditorGUI.EndDisabledGroup();
                                EditorGUILayout.EndHorizontal();
                                GUILayout.Space(5);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < currentMatchingParameters.Count; i++)
                            {
                                var param = currentMatchingParameters[i];
                                // A strength that fails IsStrengthValid is reset to 100 before it
                                // is drawn.
                                if (!param.IsStrengthValid())
                                    param.Strength = 100;

                                //add parameter
                                EditorGUILayout.BeginHorizontal();
                                EditorGUILayout.LabelField(skinnedMesh.gameObject.name, GUILayout.Width(EditorGUIUtility.labelWidth));

                                EditorGUI.BeginDisabledGroup(Target.FaceTrackingIsVisualise[originalBlendshapeIndex]);
                                    //visualisation slider and strength label
                                    EditorGUI.BeginChangeCheck();
                                    // A typed value is clamped to 1–200, so 250 is stored as 200
                                    // and 0 as 1.
                                    var int_value = EditorGUILayout.IntField(param.Strength, GUILayout.Width(30));
                                    if (EditorGUI.EndChangeCheck())
                                        param.Strength = Mathf.Clamp(int_value, 1, 200);

                                    // Define the shape
                                    var rect = GUILayoutUtility.GetRect(12, EditorGUIUtility.singleLineHeight, GUILayout.Width(12));
                                    // The 12-pixel draggable label next to the field adjusts the
                                    // same strength within the same 1–200 range, in steps of 1.
                                    param.Strength = DraggablePercentLabel(param.Strength, 1, 200, rect, 1);

                                    GUILayout.Space(5);

                                    // The index from before the popup is kept for the
                                    // shared-blendshape check, so the warning reflects the choice
                                    // as it stood when the frame began.
                                    int selectedBlendshapeIndex = param.BlendshapeId;
                                    param.BlendshapeId = EditorGUILayout.Popup(param.BlendshapeId, GetBlendShapeNames(skinnedMesh));

                                    //delete button
                                    if (GUILayout.Button("Delete", GUILayout.Width(60)))
                                    {
                                        // Removing the last match also drops its parameter, so no
                                        // parameter stays with an empty match list.
                                        existingParameter.Matchs.Remove(param);
                                        if (existingParameter.Matchs.Count == 0)
                                            faceTracking.Parameters.Remove(existingParameter);
                                    }
                                EditorGUI.EndDisabledGroup();
                                EditorGUILayout.EndHorizontal();

                                // Warns when another parameter id uses this same renderer and
                                // blend-shape index.
                                if (sharedBlendshapes.TryGetValue((skinnedMesh, selectedBlendshapeIndex), out var sharedBlendshapeIds))
                                {
                                    EditorGUILayout.HelpBox(GetSharedBlendshapeMessage(sharedBlendshapeIds, originalBlendshapeIndex, blendshapeNames), MessageType.Warning);
                                }
                            }

                            //safeguard on maximum match size
                            if (currentMatchingParametersCount < 16)
                            {
                                //create new param for this blendshape
                                EditorGUILayout.BeginHorizontal();
                                // The "+" button appears only while this renderer has fewer than
                                // 16 matches. The count is taken before the loop, so a delete in
                                // the same frame does not change it.
                                GUILayout.FlexibleSpace();
                                EditorGUI.BeginDisabledGroup(Target.FaceTrackingIsVisualise[originalBlendshapeIndex]);
                                if (GUILayout.Button("+", GUILayout.Width(20)))
                                    AddMatch(existingParameter, originalBlendshapeIndex, skinnedMesh);
                                EditorGUI.EndDisabledGroup();
                                EditorGUILayout.EndHorizontal();
                            }

                            GUILayout.Space(5);
                        }
                    }

                    //visualisation
                    if (hasAnyValidMatchingParam)
                    {
                        //visualise slider box
                        GUILayout.Space(5);
                        // The visualise box only appears for names that have at least one usable
                        // match.
                        EditorGUILayout.BeginVertical(_visualiseStyle);
                        EditorGUI.BeginChangeCheck();
                        // After a toggle, every flag is reset and this one is restored, so at most
                        // one name is visualised at a time.
                        GUIHelper.DrawOpenButton("Visualise", ref Target.FaceTrackingIsVisualise[originalBlendshapeIndex], EditorStyles.miniBoldLabel);

                        //when visualise key is changed
                        if (EditorGUI.EndChangeCheck())
                        {
                            //backup visualised value
                            var currentVisualise = Target.FaceTrackingIsVisualise[originalBlendshapeIndex];

                            //ensure we doesn't keep all other visualisation value
                            ResetFaceTrackingVisualization();

                            //restore visualise value
                            Target.FaceTrackingIsVisualise[originalBlendshapeIndex] = currentVisualise;
                        }

                        // The preview slider runs from 0 to BLENDSHAPE_WEIGHT_MAX and writes the
                        // shared FaceTrackingBlendshapeValue.
                        if (Target.FaceTrackingIsVisualise[originalBlendshapeIndex])
                            _faceTrackingVisualiseValue.DrawSlaiderField(ref Target.FaceTrackingBlendshapeValue, "Visualise Value", 0, BLENDSHAPE_WEIGHT_MAX);

                        EditorGUILayout.EndVertical();
                    }

                    //finish iteration GUI block
                    EditorGUILayout.EndVertical();
                    GUILayout.Space(5);
                }

                //for visualisation to be updated, always updates blendshape visualisation whenever DrawFaceTrackingSetting method repaints and there is any visualisation key.
                if (Target.FaceTrackingIsVisualise.Contains(true))
                    UpdateFaceTrackingVisualization();
            } 

            // Closes the outer box opened at the start of the method.
            EditorGUILayout.EndVertical();
        }

        #endregion

        #region Lip Sync Setting

        /// <summary>
        /// Returns without doing anything when there is no lip-sync config, or when the object that
        /// the type needs is null.
        /// </summary>
        void CheckLipSync()
        {
            if (BundleConfig.LipSync == null)
                return;

            // JawBone uses the jaw bone, BlendShape and Visemes both use MorphMesh, and any other
            // type does nothing.
            switch (BundleConfig.LipSync.Type)
            {
                case LipSyncType.JawBone:
                    if (BundleConfig.LipSync.JawBone == null)
                        return;
                    UpdateParent(ref BundleConfig.LipSync.JawBone);
                    break;
                case LipSyncType.BlendShape:
                case LipSyncType.Visemes:
                    if (BundleConfig.LipSync.MorphMesh == null)
                        return;
                    UpdateParent(ref BundleConfig.LipSync.MorphMesh);
                    break;
            }
        }

        #endregion

        #region Eye Testing

        /// <summary>
        /// Draws the eye-close test slider inside the shared collapsible header and applies the
        /// test only when the slider moves.
        /// </summary>
        private void DrawBlinkTesting(EyeMovementConfig eyeMovement)
        {
            if (DrawEyeMovementTestingHeader(eyeMovement, ref _eyeBlinkTestIsOpen))
            {
                EditorGUI.BeginChangeCheck();
                {
                    _eyeMovementTestClose = DrawEyeMovementTestSlider("Close", _eyeMovementTestClose, EYE_CLOSE_TEST_VALUE_MIN, EYE_CLOSE_TEST_VALUE_MAX);
                }
                if (EditorGUI.EndChangeCheck())
                {
                    ApplyEyeMovementTest(eyeMovement);
                }

                // Closes the vertical group that the header left open because it returned true.
                EditorGUILayout.EndVertical();
            }
        }

        /// <summary>
        /// Draws the collapsible test header. It returns false with no group open when eyeMovement
        /// is null or the header is closed. When it returns true, a boxed vertical group stays open
        /// and the caller must end it.
        /// </summary>
        private bool DrawEyeMovementTestingHeader(EyeMovementConfig eyeMovement, ref bool isOpen)
        {
            if (eyeMovement == null)
                return false;
            
            EditorGUILayout.BeginVertical(GUIHelper.BoxedElementStyle);
            EditorGUI.BeginChangeCheck();
            {
                GUIHelper.DrawOpenButton("Blink Testing", ref isOpen, EditorStyles.miniBoldLabel);
            }
            // Collapsing the header ends the running eye-movement test, so test values don't stay
            // on the avatar.
            if (EditorGUI.EndChangeCheck() && !isOpen)
            {
                ResetEyeMovementTest();
            }

            // When the header is closed, its own vertical group is ended here, so callers must not
            // call EndVertical after a false return.
            if (!isOpen)
            {
                EditorGUILayout.EndVertical();
                return false;
            }

            GUILayout.Space(5);
            return true;
        }

        /// <summary>
        /// Draws a labelled horizontal slider and returns the possibly changed value.
        /// </summary>
        private float DrawEyeMovementTestSlider(string label, float value, float minValue, float maxValue)
        {
            EditorGUILayout.BeginHorizontal();
            {
                EditorGUILayout.LabelField(label, GUILayout.Width(EditorGUIUtility.labelWidth));
                
                // The rect is reserved first, so the midpoint mark can be drawn under the slider
                // at the same position.
                Rect sliderRect = GUILayoutUtility.GetRect(GUIContent.none, GUI.skin.horizontalSlider);

                // Draw the custom midpoint mark
                if (minValue < 0)
                {
                    // A mark at 0 is drawn only when the range goes below zero.
                    DrawSliderMark(sliderRect, 0f, minValue, maxValue);
                }

                // Draw the slider
                value = GUI.HorizontalSlider(sliderRect, value, minValue, maxValue);
            }
            EditorGUILayout.EndHorizontal();
            return value;
        }

        #endregion

        /// <summary>
        /// True for the Bones and BonesAndBlendShapes movement types, and false for every other
        /// type.
        /// </summary>
        private bool ShouldDrawEyeballsEasingOption(EyeMovementConfig eyeMovement)
        {
            return eyeMovement.EyeMovType == EyeMovementType.Bones || eyeMovement.EyeMovType == EyeMovementType.BonesAndBlendShapes;
        }
    }
}
