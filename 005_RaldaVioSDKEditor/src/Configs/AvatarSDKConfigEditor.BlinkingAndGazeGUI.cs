/*
 * Draws the blinking and gaze boxes of the avatar config inspector. It also holds the scene-view
 * overlay hook, the avatar tag menu, the add handler for an animator parameter list and the blink
 * blend-shape auto-assignment. Both eye boxes follow one pattern: a type field inside a change
 * check is edited through a SerializedProperty, _configObject applies the edit, and a changed type
 * resets any running eye-movement test and auto-assigns bones, mesh or blend shapes before the
 * controls for that type are drawn. The branches read BundleConfig.EyeMovement rather than the
 * serialized property, so each apply has to happen before the values it affects are read. The tag
 * menu treats BundleConfig.Tags as a bit mask.
 */
#nullable enable

using System;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.Bundles.Avatars;
using RaldaVio.SDK.Tools;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class AvatarSDKConfigEditor: BundleSDKConfigEditorBase<AvatarSDKConfig, AvatarConfig, AvatarSDKConfigExtension>
    {
        #region GUI

        /// <summary>
        /// eyeMovementProperty is expected to be the serialized form of BundleConfig.EyeMovement,
        /// because fields are edited through the property while every branch reads eyeMovement. The
        /// box depends on BlinkType. None shows only the type field. Bones adds the timing sliders
        /// and an info box. BlendShapes adds the sliders, the mesh field, two eye-close dropdowns,
        /// a missing-shape warning and the blink test controls.
        /// </summary>
        void DrawBlinkingGUI(SerializedProperty eyeMovementProperty)
        {
            var eyeMovement = BundleConfig.EyeMovement;
            
            EditorGUILayout.BeginVertical(EditorStyles.helpBox);
            
            EditorGUILayout.LabelField(ConfigInspectorNames.TextForBlink, EditorStyles.boldLabel);
            
            GUILayout.Space(4);
            
            // Only the blink-type field sits inside the change check, so editing the sliders below
            // never triggers the reset and auto-assignment.
            EditorGUI.BeginChangeCheck();
            
            EditorGUILayout.PropertyField(eyeMovementProperty.FindPropertyRelative(ConfigInspectorNames.BlinkingType), new GUIContent(ConfigInspectorNames.TextForBlinkType));

            var isChanged = EditorGUI.EndChangeCheck();
            // The edit is applied before isChanged is acted on and before any BlinkType check, so
            // the auto-assign step and the branches below see the type that was just picked.
            _configObject.ApplyModifiedProperties();
            if (isChanged)
            {
                // Any running eye-movement test is reset on a type change, before new references
                // are assigned.
                ResetEyeMovementTest();

                if (eyeMovement.BlinkType == BlinkingType.BlendShapes)
                {
                    // The mesh is assigned first because the blend-shape lookup that follows takes
                    // eyeMovement.BlinkSkinMesh, and it only runs when IsHaveBlendShapes reports
                    // shapes on that mesh.
                    AutoAssignEyeSkinnedMesh(eyeMovementProperty);

                    if (eyeMovement.IsHaveBlendShapes)
                    {
                        // Passes true for isOnlyEmpty, whereas the auto-assign button further down
                        // passes false.
                        AutoAssignBlinkBlendShapes(eyeMovementProperty, eyeMovement.BlinkSkinMesh, true);
                    }
                }
            }

            if (eyeMovement.BlinkType != BlinkingType.None)
            {
                // The ranges passed are 0.0025 to 0.042 for closing, 0.025 to 0.1 for opening and
                // 0 to 10 for the interval. They apply to Bones and BlendShapes alike.
                DrawStandardValueSlider(eyeMovementProperty.FindPropertyRelative(ConfigInspectorNames.BlinkingClose), 0.0025f,
                    0.042f, new GUIContent(ConfigInspectorNames.TextForDurationCloseEye));
                DrawStandardValueSlider(eyeMovementProperty.FindPropertyRelative(ConfigInspectorNames.BlinkingOpen), 0.025f, 0.1f,
                    new GUIContent(ConfigInspectorNames.TextForDurationOpenEye));
                DrawStandardValueSlider(eyeMovementProperty.FindPropertyRelative(ConfigInspectorNames.BlinkingMinutes), 0f, 10f,
                    new GUIContent(ConfigInspectorNames.TextForDurationBetweenType));
            }

            if (eyeMovement.BlinkType == BlinkingType.Bones)
            {
                GUILayout.Space(4);
                
                EditorGUILayout.HelpBox(ConfigInspectorNames.TextForBlinkAnimationInfo, MessageType.Info);
            }

            if (eyeMovement.BlinkType == BlinkingType.BlendShapes)
            {
                GUILayout.Space(4);
                
                // Skinned Mesh (first)
                
                EditorGUI.BeginDisabledGroup(IsEyeMovementTestActive);

                // The mesh field sits in a group that is disabled while IsEyeMovementTestActive is
                // true, so the mesh cannot be swapped while a test has weights applied to it.
                EditorGUILayout.PropertyField(eyeMovementProperty.FindPropertyRelative(ConfigInspectorNames.BlinkingSkinnedMesh),
                    new GUIContent(ConfigInspectorNames.TextEyeFor));
                
                EditorGUI.EndDisabledGroup();

                // Applied again so that IsHaveBlendShapes, read on the next line, reflects a mesh
                // that was just picked in the field above.
                _configObject.ApplyModifiedProperties();

                if (!eyeMovement.IsHaveBlendShapes)
                {
                    EditorGUILayout.HelpBox(ConfigInspectorNames.TextNoBlendShapes, MessageType.Warning);
                }
                else
                {
                    // BlendShapes (only blendShapes)

                    GUILayout.Space(2);
                    
                    EditorGUI.BeginDisabledGroup(IsEyeMovementTestActive);

                    // DrawTitleWithAutoAssignButton returns true in the frame its auto-assign
                    // button is clicked and reports its clear button through isClear.
                    // Auto-assignment here passes false for isOnlyEmpty.
                    if (DrawTitleWithAutoAssignButton(ConfigInspectorNames.TextForBlinkSkinnedMesh,
                            out var isClear))
                    {
                        AutoAssignBlinkBlendShapes(eyeMovementProperty, eyeMovement.BlinkSkinMesh, false);
                    }

                    if (isClear)
                    {
                        ClearBlinkBlendShapes(eyeMovementProperty);
                    }

                    // Each dropdown lists the names on BlinkSkinMesh and writes the chosen name
                    // into the matching serialized field. A stored name that is not on the mesh
                    // gets a red marker from DrawBlendShapeDropdown.
                    DrawBlendShapeDropdown(ConfigInspectorNames.TextForEyeCloseRight, eyeMovement.BlinkSkinMesh,
                        eyeMovementProperty.FindPropertyRelative(ConfigInspectorNames.EyeCloseRight));
                    DrawBlendShapeDropdown(ConfigInspectorNames.TextForEyeCloseLeft, eyeMovement.BlinkSkinMesh,
                        eyeMovementProperty.FindPropertyRelative(ConfigInspectorNames.EyeCloseLeft));
                    
                    EditorGUI.EndDisabledGroup();
                    
                    // This warning only tests for null or empty names. A name that is set but
                    // absent from the mesh is flagged by the dropdowns instead.
                    if (IsAnyBlendShapeMissing(eyeMovement.EyeCloseLeft, eyeMovement.EyeCloseRight))
                    {
                        EditorGUILayout.HelpBox(ConfigInspectorNames.TextEyeNotAssigned, MessageType.Warning);
                    }

                    // The test controls are drawn after EndDisabledGroup, so they stay usable
                    // while the test is active and only the assignment fields are locked.
                    DrawBlinkTesting(eyeMovement);
                }
            }
            
            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Draws the gaze box. A type change resets the test and calls AutoAssignGazeSettings.
        /// Every type except None gets the common sliders, and the switch then adds the sections
        /// for that type.
        /// </summary>
        void DrawGazingGUI(SerializedProperty eyeMovementProperty)
        {
            var eyeMovement = BundleConfig.EyeMovement;
            
            EditorGUILayout.BeginVertical(EditorStyles.helpBox);
            
            EditorGUILayout.LabelField(ConfigInspectorNames.TextForGaze, EditorStyles.boldLabel);
            
            GUILayout.Space(4);

            EditorGUI.BeginChangeCheck();

            EditorGUILayout.PropertyField(eyeMovementProperty.FindPropertyRelative(ConfigInspectorNames.EyeMovement), 
                new GUIContent(ConfigInspectorNames.TextForGazeType));

            var isChanged = EditorGUI.EndChangeCheck();
            // Applied before isChanged is handled so that AutoAssignGazeSettings and the
            // EyeMovType checks below see the new type.
            _configObject.ApplyModifiedProperties();
            if (isChanged)
            {
                ResetEyeMovementTest();
                AutoAssignGazeSettings(eyeMovementProperty, eyeMovement);
            }

            if (eyeMovement.EyeMovType != EyeMovementType.None)
            {
                DrawGazeCommonSettings(eyeMovementProperty);
            }

            // None has no case and draws nothing more. For BlendShapes and BonesAndBlendShapes,
            // the range, angle and test controls appear only when DrawGazeBlendShapesSettings
            // returns true, which happens when the chosen mesh has blend shapes. The Bones case
            // draws its angles and test controls unconditionally.
            switch (eyeMovement.EyeMovType)
            {
                case EyeMovementType.Bones:
                    GUILayout.Space(4);
                    DrawEyeBonesSettings(eyeMovementProperty);
                    GUILayout.Space(4);
                    DrawGazeAnglesSettings(eyeMovementProperty);
                    DrawGazeTesting(eyeMovement);
                    break;

                case EyeMovementType.BlendShapes:
                    GUILayout.Space(4);
                    if (DrawGazeBlendShapesSettings(eyeMovementProperty, eyeMovement))
                    {
                        GUILayout.Space(4);
                        DrawGazeRangeSettings(eyeMovementProperty);
                        DrawGazeTesting(eyeMovement);
                    }
                    break;

                case EyeMovementType.BonesAndBlendShapes:
                    GUILayout.Space(4);
                    DrawEyeBonesSettings(eyeMovementProperty);
                    GUILayout.Space(4);
                    if (DrawGazeBlendShapesSettings(eyeMovementProperty, eyeMovement))
                    {
                        GUILayout.Space(4);
                        DrawGazeAnglesSettings(eyeMovementProperty);
                        GUILayout.Space(4);
                        DrawGazeRangeSettings(eyeMovementProperty);
                        DrawGazeTesting(eyeMovement);
                    }
                    break;
            }
            
            EditorGUILayout.EndVertical();
        }
        
        /// <summary>
        /// Sliders shared by every gaze type: speed from 0.1 to 2, delay from 0.1 to 5, and a
        /// blend-shape weight from 0 to BLENDSHAPE_WEIGHT_MAX.
        /// </summary>
        void DrawGazeCommonSettings(SerializedProperty eyeMovementProperty)
        {
            GUILayout.Space(5);
            
            DrawStandardValueSlider(eyeMovementProperty.FindPropertyRelative(ConfigInspectorNames.EyeMovementSpeed), 0.1f,2,
                new GUIContent(ConfigInspectorNames.ForCommonRandomSpeed));
            DrawStandardValueSlider(eyeMovementProperty.FindPropertyRelative(ConfigInspectorNames.EyeMovementDownMinutes), 0.1f,5,
                new GUIContent(ConfigInspectorNames.ForCommonRandomDelay));
            
            // This slider uses EditorGUILayout.Slider on the property directly, which writes the
            // value into the SerializedProperty. The second string of the GUIContent becomes its
            // tooltip.
            EditorGUILayout.Slider(eyeMovementProperty.FindPropertyRelative(ConfigInspectorNames.EyeMovementBlendShapeMath),
                0,BLENDSHAPE_WEIGHT_MAX, new GUIContent(ConfigInspectorNames.ForCommonBlendShapeWeight, 
                    ConfigInspectorNames.TextRoundBlendShape));
        }
        
        #endregion

        #region UnityOverrides
        
        /// <summary>
        /// Runs for the scene view and draws only what the two Target flags enable.
        /// ViewPosIsDisplay is the flag toggled by the show/hide button of the camera view position
        /// section.
        /// </summary>
        protected override void SceneGUI(SceneView obj)
        {
            if (Target.BoundsIsDisplay)
            {
                Extension.DrawMeshBounds(Extension.MaxMeshBounds);
            }

            if (Target.ViewPosIsDisplay)
            {
                Extension.DrawCameraViewPosition();
            }
        }

        #endregion

        #region Tags

        void DrawAvatarTags()
        {
            // The context menu is built anew on each call. The first item is checked when no tag
            // is set and calls ClearExtraTags. Each tag after the separator toggles its own bit in
            // BundleConfig.Tags.
            var dropdown = new GenericMenu();
            
            // The count is taken once when the menu is built, so the limit check below reflects
            // the tags that were set at that moment.
            var selected = Extension.CountSelectedFlags();
            
            dropdown.AddItem(new GUIContent(ConfigInspectorNames.TextForTags),
                selected == 0, ClearExtraTags);

            dropdown.AddSeparator(ConfigInspectorNames.TextForTags);

            for (var i = 0; i < _tagNames.Length; i++)
            {
                var tagKey = _tagNames[i];
                // Enum.Parse throws if a name in _tagNames is not a member of AvatarTagType.
                var tag = (AvatarTagType)Enum.Parse(typeof(AvatarTagType), tagKey);
                // The enum value itself is the bit mask. With Tags equal to 5 and a tag whose
                // value is 4, 5 & 4 is 4, so the item is shown checked, and clicking it stores 5 &
                // ~4, which is 1.
                var value = (BundleConfig.Tags & (ulong)tag) != 0;

                if (value)
                {
                    dropdown.AddItem(new GUIContent(tagKey),
                        value, delegate
                        {
                            // tag is declared inside the loop body, so each delegate captures its
                            // own tag rather than the last one.
                            BundleConfig.Tags = BundleConfig.Tags & ~(ulong)tag;
                        });
                }
                else if (selected < AvatarSDKConfigExtension.TAGS_MAX_COUNT)
                {
                    // A tag that is not set can be added only while fewer than TAGS_MAX_COUNT are
                    // selected. At the limit, such tags are shown disabled, while tags that are
                    // set stay clickable so they can still be removed.
                    dropdown.AddItem(new GUIContent(tagKey),
                        value, delegate
                        {
                            BundleConfig.Tags = BundleConfig.Tags | (ulong)tag;
                        });
                }
                else
                {
                    dropdown.AddDisabledItem(new GUIContent(tagKey), false);
                }
            }

            // ShowAsContext opens the menu at the mouse position. The delegates run later, when an
            // item is chosen.
            dropdown.ShowAsContext();
        }
        
        #endregion

        #region AnimatorAutoAdd
        
        /// <summary>
        /// Add handler for the parameters list. It appends one element, filled from the first
        /// animator parameter that the helper finds not yet present in AnimationsConfig.Parameters.
        /// </summary>
        void FillParameters(ReorderableList list)
        {
            ExistedTransitionParameter? param = _transitionsHelper.GetFirstUniqueExistedParameter(BundleConfig.AnimationsConfig.Parameters);
            
            var transitionParam = param != null ? _transitionsHelper.ConvertParameter(param) : null;
            // When no unused parameter exists, or it cannot be converted, the list is left
            // unchanged and only a log message is written.
            if (transitionParam == null)
            {
                Debug.Log(ConfigInspectorNames.TestDebugParameters);
                return;
            }

            // The new element goes at the old size, so with three elements it lands at index 3,
            // and that index becomes the selection.
            var index = list.serializedProperty.arraySize;
            list.serializedProperty.arraySize++;

            list.index = index;
            
            var element = list.serializedProperty.GetArrayElementAtIndex(index);
            
            element.FindPropertyRelative(ConfigInspectorNames.NameParameter).stringValue = transitionParam.Name;
            element.FindPropertyRelative(ConfigInspectorNames.ObjectParameter).objectReferenceValue = transitionParam.Animator;
            // enumValueIndex receives the integer value of ValueType. This matches the serialized
            // enum's index only while its members are numbered 0, 1, 2 in declaration order.
            element.FindPropertyRelative(ConfigInspectorNames.TypeParameter).enumValueIndex = (int)transitionParam.ValueType;
            
            // Applied immediately so the three fields written above reach the target object.
            _configObject.ApplyModifiedProperties();
        }
        
        #endregion

        #region BlinkingActions

        /// <summary>
        /// Assigns only empty BlendShape or forcefully assigns BlendShape.
        /// </summary>
        void AutoAssignBlinkBlendShapes(SerializedProperty eyeMovementProperty, SkinnedMeshRenderer? skinnedMesh, bool isOnlyEmpty)
        {
            // The left and right eye-close fields are each matched against their own
            // candidate-name list from Extension. AutoAssignEyeCloseBothBlendShape then follows
            // with the mesh only and no isOnlyEmpty argument.
            AutoAssignBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeCloseLeft), skinnedMesh,
                Extension._EYE_CLOSE_LEFT_NAMES, isOnlyEmpty);
            AutoAssignBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeCloseRight), skinnedMesh,
                Extension._EYE_CLOSE_RIGHT_NAMES, isOnlyEmpty);
            AutoAssignEyeCloseBothBlendShape(eyeMovementProperty, skinnedMesh);
        }
        
        #endregion
    }
}
