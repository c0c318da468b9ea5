/*
 * Draws the eye-movement and blinking sections of the avatar config inspector and drives a live
 * gaze test by writing blendshape weights onto a test mesh. It also holds helpers for
 * face-tracking preview, duplicate-parameter messages and the gesture list. The drawing methods
 * read the live config through BundleConfig but edit through SerializedProperty. They call
 * _configObject.ApplyModifiedProperties right after each field so that the branches below see the
 * new value in the same pass. Changing the eye movement or blink type, a play-mode change and a
 * prefab update all go through ResetEyeMovementTest, so a running test is stopped rather than left
 * acting on an old setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class AvatarSDKConfigEditor : BundleSDKConfigEditorBase<AvatarSDKConfig, AvatarConfig, AvatarSDKConfigExtension>
    {
        /// <summary>
        /// Turns the test gaze direction into weights for the eight gaze blendshapes. For each axis
        /// one pair gets the weight and the opposite pair is set to 0, so reversing direction
        /// leaves no stale weight. Example: horizontal -0.5 with GazeRangeHorizontal 0.8 gives 0.4
        /// × BLENDSHAPE_WEIGHT_MAX on EyeLookOutLeft and EyeLookInRight, and 0 on the other two.
        /// </summary>
        private void ApplyEyeMovementTestToBlendShapes(EyeMovementConfig eyeMovement)
        {
            // Without a test mesh there is nothing to write weights to, so nothing is computed.
            if (_eyeMovementTestMesh == null) return;

            var horizontal = GetEyeMovementTestHorizontal();

            // Only the magnitude is used here; the sign picks the pair below. A horizontal value
            // of 0 gives weight 0, so all four horizontal shapes end at 0.
            var weightX = Mathf.Abs(horizontal) * eyeMovement.GazeRangeHorizontal * BLENDSHAPE_WEIGHT_MAX;
            // A positive value turns both eyes right: the left eye looks in and the right eye
            // looks out.
            var isRight = horizontal > 0;
            SetEyeMovementTestWeight(eyeMovement.EyeLookInLeft, isRight ? weightX : 0f);
            SetEyeMovementTestWeight(eyeMovement.EyeLookOutRight, isRight ? weightX : 0f);
            SetEyeMovementTestWeight(eyeMovement.EyeLookOutLeft, isRight ? 0f : weightX);
            SetEyeMovementTestWeight(eyeMovement.EyeLookInRight, isRight ? 0f : weightX);

            // The vertical range is asymmetric: y limits upward gaze and x limits downward gaze.
            // Example: vertical 0.5 with GazeRangeVertical (0.6, 0.9) uses 0.9, giving 0.45 ×
            // BLENDSHAPE_WEIGHT_MAX on both EyeLookUp shapes.
            var gazeRange = _eyeMovementTestVertical > 0 ? eyeMovement.GazeRangeVertical.y : eyeMovement.GazeRangeVertical.x;
            var weightY = Mathf.Abs(_eyeMovementTestVertical) * gazeRange * BLENDSHAPE_WEIGHT_MAX;
            // A vertical value of 0 picks the down pair, but with weight 0, so all four vertical
            // shapes end at 0.
            var isUp = _eyeMovementTestVertical > 0;
            SetEyeMovementTestWeight(eyeMovement.EyeLookUpLeft, isUp ? weightY : 0f);
            SetEyeMovementTestWeight(eyeMovement.EyeLookUpRight, isUp ? weightY : 0f);
            SetEyeMovementTestWeight(eyeMovement.EyeLookDownLeft, isUp ? 0f : weightY);
            SetEyeMovementTestWeight(eyeMovement.EyeLookDownRight, isUp ? 0f : weightY);
        }

        /// <summary>
        /// Draws the type selector, then branches on the applied type. In the blendshape modes the
        /// range fields and the gaze test appear only when DrawGazeBlendShapesSettings returns
        /// true.
        /// </summary>
        private void DrawEyeMovementSettings(SerializedProperty eyeMovementProperty)
        {
            // This is the config object, not its serialized copy, so it shows edits only once
            // ApplyModifiedProperties has run.
            EyeMovementConfig eyeMovement = BundleConfig.EyeMovement;

            EditorGUILayout.BeginVertical(VerticalBoxStyle);
            EditorGUILayout.LabelField(Loc.AvatarConfig_EyeMovementSettings, UnityEditor.EditorStyles.boldLabel);

            GUILayout.Space(5f);
            EditorGUI.BeginChangeCheck();
            EditorGUILayout.PropertyField(eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeMovType)), new GUIContent(Loc.AvatarConfig_EyeMovementType));
            bool isEyeMovTypeChanged = EditorGUI.EndChangeCheck();
            // Applied on every draw, before EyeMovType is read below. This lets the switch follow
            // a newly picked type in the same pass.
            _configObject.ApplyModifiedProperties();
            if (isEyeMovTypeChanged)
            {
                // The test is reset before gaze settings are auto-filled for the new type, so it
                // never runs against the old configuration.
                ResetEyeMovementTest();
                AutoAssignGazeSettings(eyeMovementProperty, eyeMovement);
            }

            // With type None only the header and the type field are shown.
            if (eyeMovement.EyeMovType != EyeMovementType.None)
            {
                DrawGazeCommonSettings(eyeMovementProperty);
            }

            switch (eyeMovement.EyeMovType)
            {
                case EyeMovementType.Bones:
                    GUILayout.Space(5f);
                    DrawEyeBonesSettings(eyeMovementProperty);
                    GUILayout.Space(5f);
                    DrawGazeAnglesSettings(eyeMovementProperty);
                    DrawGazeTesting(eyeMovement);
                    break;
                case EyeMovementType.BlendShapes:
                    GUILayout.Space(5f);
                    // When this returns false, the range settings and the gaze test are skipped
                    // for this draw.
                    if (DrawGazeBlendShapesSettings(eyeMovementProperty, eyeMovement))
                    {
                        GUILayout.Space(5f);
                        DrawGazeRangeSettings(eyeMovementProperty);
                        DrawGazeTesting(eyeMovement);
                    }
                    break;
                // Unlike Bones mode, where angle settings always show, here the angles, ranges and
                // test depend on the blendshape section returning true.
                case EyeMovementType.BonesAndBlendShapes:
                    GUILayout.Space(5f);
                    DrawEyeBonesSettings(eyeMovementProperty);
                    GUILayout.Space(5f);
                    if (DrawGazeBlendShapesSettings(eyeMovementProperty, eyeMovement))
                    {
                        GUILayout.Space(5f);
                        DrawGazeAnglesSettings(eyeMovementProperty);
                        GUILayout.Space(5f);
                        DrawGazeRangeSettings(eyeMovementProperty);
                        DrawGazeTesting(eyeMovement);
                    }
                    break;
            }

            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Mirrors the eye-movement section: a type field with reset and auto-assign on change,
        /// then fields for the chosen blink type.
        /// </summary>
        private void DrawBlinkingSettings(SerializedProperty eyeMovementProperty)
        {
            EyeMovementConfig eyeMovement = BundleConfig.EyeMovement;

            EditorGUILayout.BeginVertical(VerticalBoxStyle);
            EditorGUILayout.LabelField(Loc.AvatarConfig_BlinkingSettings, UnityEditor.EditorStyles.boldLabel);

            GUILayout.Space(5f);
            EditorGUI.BeginChangeCheck();
            EditorGUILayout.PropertyField(eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.BlinkType)), new GUIContent(Loc.AvatarConfig_BlinkType));
            bool isBlinkTypeChanged = EditorGUI.EndChangeCheck();
            _configObject.ApplyModifiedProperties();
            if (isBlinkTypeChanged)
            {
                ResetEyeMovementTest();
                // Auto-assignment runs only when switching to BlendShapes. The mesh is assigned
                // first because IsHaveBlendShapes and the blendshape search both read
                // BlinkSkinMesh.
                if (eyeMovement.BlinkType == BlinkingType.BlendShapes)
                {
                    AutoAssignEyeSkinnedMesh(eyeMovementProperty);
                    if (eyeMovement.IsHaveBlendShapes)
                    {
                        AutoAssignBlinkBlendShapes(eyeMovementProperty, eyeMovement.BlinkSkinMesh, true);
                    }
                }
            }
            // BlinkType != None
            if (eyeMovement.BlinkType != BlinkingType.None)
            {
                DrawStandardValueSlider(eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.BlinkSpeed)), 0.1f, 2, new GUIContent(Loc.AvatarConfig_BlinkSpeed));
                DrawStandardValueSlider(eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.BlinkInterval)), 0.1f, 2, new GUIContent(Loc.AvatarConfig_BlinkInterval));
                DrawStandardValueSlider(eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.BlinkDuration)), 0.1f, 5, new GUIContent(Loc.AvatarConfig_BlinkDuration));      
            }

            // BlinkType is Bone
            if (eyeMovement.BlinkType == BlinkingType.Bones)
            {
                GUILayout.Space(5f);
                EditorGUILayout.HelpBox(Loc.AvatarConfig_BoneBlinkingInfo, MessageType.Info);
            }

            // BlinkType is Blendshape
            if (eyeMovement.BlinkType == BlinkingType.BlendShapes)
            {
                GUILayout.Space(5f);
                // The mesh field is locked while a test runs, so the mesh cannot be swapped
                // underneath it.
                EditorGUI.BeginDisabledGroup(IsEyeMovementTestActive);
                EditorGUILayout.PropertyField(eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.BlinkSkinMesh)), new GUIContent(Loc.AvatarConfig_BlinkingSkinMesh));
                EditorGUI.EndDisabledGroup();
                // Applying here lets the IsHaveBlendShapes check below react to a newly picked
                // mesh in the same pass.
                _configObject.ApplyModifiedProperties();

                if (!eyeMovement.IsHaveBlendShapes)
                {
                    EditorGUILayout.HelpBox(Loc.AvatarConfig_NoBlendshapesFoundInSkinMesh, MessageType.Warning);
                }
                else
                {
                    GUILayout.Space(5f);
                    EditorGUI.BeginDisabledGroup(IsEyeMovementTestActive);

                    // Header with Auto-assign and Clear buttons
                    if (DrawTitleWithAutoAssignButton(Loc.AvatarConfig_BlendshapeDropdownSelection, out bool isClear))
                    {
                        AutoAssignBlinkBlendShapes(eyeMovementProperty, eyeMovement.BlinkSkinMesh, false);
                    }

                    if (isClear)
                    {
                        ClearBlinkBlendShapes(eyeMovementProperty);
                    }

                    // Eye Close Left (closes left eye only)
                    DrawBlendShapeDropdown(Loc.AvatarConfig_LeftEyeClosed, eyeMovement.BlinkSkinMesh, eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeCloseLeft)));

                    // Eye Close Right (closes right eye only)
                    DrawBlendShapeDropdown(Loc.AvatarConfig_RightEyeClosed, eyeMovement.BlinkSkinMesh, eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeCloseRight)));

                    EditorGUI.EndDisabledGroup();

                    // Standard recommendations for missing blenshapes
                    if (IsAnyBlendShapeMissing(eyeMovement.EyeCloseLeft, eyeMovement.EyeCloseRight))
                    {
                        EditorGUILayout.HelpBox(Loc.AvatarConfig_AutoAssignNotFoundStandardBlendshapes, MessageType.Warning);
                    }

                    // Blink Testing with Start/Stop button
                    DrawBlinkTesting(eyeMovement);
                }
            }

            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Fills only the empty eye-close side or sides with a single blendshape found for closing
        /// both eyes; a name already set is kept. Example: left "X" and right empty give only the
        /// right side the found name. If nothing is found, neither property changes.
        /// </summary>
        private void AutoAssignEyeCloseBlendShapes(SerializedProperty eyeMovementProperty, SkinnedMeshRenderer skinnedMesh)
        {
            SerializedProperty eyeCloseLeftProperty = eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeCloseLeft));
            SerializedProperty eyeCloseRightProperty = eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeCloseRight));

            // FindPropertyRelative returns null when no field has that name, so nothing is
            // assigned in that case.
            if (eyeCloseLeftProperty == null || eyeCloseRightProperty == null) return;

            bool isLeftEmpty = string.IsNullOrEmpty(eyeCloseLeftProperty.stringValue);
            bool isRightEmpty = string.IsNullOrEmpty(eyeCloseRightProperty.stringValue);

            if (isLeftEmpty || isRightEmpty)
            {
                string eyeCloseBlendshape = Extension.FindEyeCloseBothBlendshape(skinnedMesh);
                if (!string.IsNullOrEmpty(eyeCloseBlendshape))
                {
                    if (isLeftEmpty)
                    {
                        eyeCloseLeftProperty.stringValue = eyeCloseBlendshape;
                    }       
                    if (isRightEmpty)     
                    {
                        eyeCloseRightProperty.stringValue = eyeCloseBlendshape;
                    }                                
                }                
            }
        }

        /// <summary>
        /// True when any name is null or empty. With no arguments it returns false.
        /// </summary>
        private bool IsAnyBlendShapeMissing(params string[] blendShapeNames)
        {
            return Array.Exists(blendShapeNames, string.IsNullOrEmpty);
        }

        /// <summary>
        /// Can be called on every update; it does nothing until a test has started.
        /// </summary>
        private void UpdateEyeMovementTest(EyeMovementConfig eyeMovement)
        {
            if (!_eyeMovementTestIsStarted || eyeMovement == null) return;
            ApplyEyeMovementTest(eyeMovement);
        }

        /// <summary>
        /// Both play-mode handlers and the prefab handler reset the test, so blendshape test
        /// weights do not carry across these transitions.
        /// </summary>
        private void OnPlayModeStateChanged(PlayModeStateChange state)
        {
            ResetEyeMovementTest();
        }

        private void OnEditorPlayModeStateChanged(PlayModeStateChange state)
        {
            ResetEyeMovementTest();
        }

        private void OnPrefabInstanceUpdated(GameObject prefab)
        {
            ResetEyeMovementTest();
        }

        /// <summary>
        /// Empties the names of all eight gaze blendshapes, each through ClearBlendShape.
        /// </summary>
        private void ClearGazeBlendShapes(SerializedProperty eyeMovementProperty)
        {
            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookInLeft));
            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookOutLeft));
            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookInRight));
            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookOutRight));
            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookUpLeft));
            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookDownLeft));
            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookUpRight));
            ClearBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeLookDownRight));
        }

        #region FaceTracking Settings
        /// <summary>
        /// Finds the first true flag in Target.FaceTrackingIsVisualise and applies the preview
        /// value to every match of the parameter whose Id equals that index. Each weight is scaled
        /// by Strength / BLENDSHAPE_WEIGHT_MAX. Example: value 50 with Strength at half of
        /// BLENDSHAPE_WEIGHT_MAX gives weight 25. With no true flag the index is -1 and only a
        /// parameter with Id -1 would match.
        /// </summary>
        private void VisualiseFacetracking()
        {
            FaceTrackingConfig faceTrackingConfig = BundleConfig.FaceTracking;
            var activeIndex = Array.FindIndex(Target.FaceTrackingIsVisualise, x => x == true);

            foreach (var parameter in faceTrackingConfig.Parameters)
            {
                if (parameter.Id == activeIndex)
                {
                    foreach (var match in parameter.Matchs)
                    {
                        match.RendererRef.SetBlendShapeWeight(match.BlendshapeId, Target.FaceTrackingBlendshapeValue * (match.Strength / BLENDSHAPE_WEIGHT_MAX));
                    }

                    // Only the first parameter with a matching Id is applied.
                    break;
                }
            }
        }

        #region Duplicate Parameter Handler

        // Handlers for parameter naming pattern messages
        private string GetSingleParameterMessage(List<int> sharingParameterIds, int originalBlendshapeIndex, string[] facetrackingBlendshapes)
        {
            // Copies the id list so the caller's list is not changed. It then removes the original
            // index once, removes duplicates and maps each remaining id to a name. More than one
            // name picks the mixed-names wording. Example: ids [3,5,5,7] with original 3 become
            // [5,5,7], then [5,7]; two names give mixed wording joined with ", ".
            var data = new DuplicateNameMessageData
            {
                originalBlendshapeIndex = originalBlendshapeIndex,
                facetrackingBlendshapes = facetrackingBlendshapes
            };
            
            var otherParameterIds = new List<int>(sharingParameterIds);
            // List.Remove drops only the first occurrence, so a repeated original id would stay
            // and be named; Distinct only merges repeats.
            otherParameterIds.Remove(data.originalBlendshapeIndex);
            var sharedNames = otherParameterIds
                .Distinct()
                .Select(data.GetSharingParameterName)
                .ToList();

            var nameType = sharedNames.Count > 1 ? Loc.AvatarConfig_SingleParamMixedNames : Loc.AvatarConfig_SingleParamSameNames;
            return Loc.AvatarConfig_SingleParamPatternStart + nameType + Loc.AvatarConfig_SingleParamPatternMiddle + string.Join(", ", sharedNames) + Loc.AvatarConfig_SingleParamPatternEnd;
        }

        private string GetSharedMixedParameterMessage(List<int> sharingParameterIds, int originalBlendshapeIndex, string[] facetrackingBlendshapes)
        {
            // Same steps as the single-parameter message, but with the multi-parameter strings and
            // names joined by " ; ".
            var data = new DuplicateNameMessageData
            {
                originalBlendshapeIndex = originalBlendshapeIndex,
                facetrackingBlendshapes = facetrackingBlendshapes
            };
            
            var otherParameterIds = new List<int>(sharingParameterIds);
            otherParameterIds.Remove(data.originalBlendshapeIndex);
            var sharedNames = otherParameterIds
                .Distinct()
                .Select(data.GetSharingParameterName)
                .ToList();

            var nameType = sharedNames.Count > 1 ? Loc.AvatarConfig_MultiParamMixedNames : Loc.AvatarConfig_MultiParamSameNames;
            return Loc.AvatarConfig_MultiParamPatternStart + nameType + Loc.AvatarConfig_MultiParamPatternMiddle + string.Join(" ; ", sharedNames) + Loc.AvatarConfig_MultiParamPatternEnd;
        }

        #endregion

        #endregion

        #region Gesture list Settings

        /// <summary>
        /// Draws the gesture parameter list. When a row is selected, it draws that gesture and then
        /// its inner animator-action list, which UpdateInnerReordableList takes from
        /// animatorActionsLists.
        /// </summary>
        private void DrawGestureList(ref bool isOpen, List<Gesture> gestureList, ReorderableList parametersList, Dictionary<int, ReorderableList> animatorActionsLists, ReorderableList animatorActionsList)
        {
            EditorGUILayout.BeginVertical(VerticalBoxStyle);
            EditorGUILayout.Space(30);         
            parametersList.DoLayoutList();       
            // The negative space pulls the following content back up over the list, with the
            // spacing given by the code.
            EditorGUILayout.Space(-470); // margin inner list         
            // An index of -1 means no row is selected. Together with the count checks this keeps
            // gestureList from being indexed when it is empty or unselected.
            if (gestureList.Count > 0 && parametersList.count > 0 && parametersList.index != -1) 
            {
                //get select gesture
                Gesture gesture = gestureList[parametersList.index];
                if (gesture != null)
                {
                    DrawGesture(gesture, gestureList, parametersList);

                    // The list passed in as animatorActionsList is replaced here by the one for
                    // the selected row.
                    UpdateInnerReordableList(parametersList, animatorActionsLists, out animatorActionsList, Loc.Segment_AnimatorActions);

                    if (animatorActionsList != null)   
                    {
                        EditorGUILayout.Space(1650); // margin      
                        animatorActionsList.DoLayoutList();
                        // The index is also checked against the list count, so a selection left
                        // past the end of the list is not used to index AnimatorActions.
                        if (gesture.AnimatorActions.Count > 0 && animatorActionsList.index != -1 &&
                        animatorActionsList.count > animatorActionsList.index)
                        {
                            AnimatorAction action = gesture.AnimatorActions[animatorActionsList.index];
                            if (action != null)
                            {
                                DrawAnimatorAction(action);
                            }    
                        }   
                    } 
                } 
            }
            EditorGUILayout.EndVertical();
        }
        #endregion
    }
}
