/*
 * Draws the avatar settings section and its animation parameters block, and holds helpers for the
 * eye movement test, tag bits and face tracking messages. Edits go two ways: some code changes the
 * live BundleConfig and then calls _configObject.Update, and some edits serialized properties and
 * then calls ApplyModifiedProperties to write them back. The parameters list drives a second list:
 * for each selected parameter, one buttons list is cached and rebound to the parameter's Buttons
 * property. The eye movement test saves the original bone rotations and blendshape weights before
 * it poses anything. It also hooks save, prefab, reload, play mode and quit events, so the avatar
 * can be put back before those happen.
 */
using Newtonsoft.Json;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Editor.Helpers;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEditorInternal;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class AvatarSDKConfigEditor : BundleSDKConfigEditorBase<AvatarSDKConfig, AvatarConfig, AvatarSDKConfigExtension>
    {
        private void DrawEyeMovementSettingsOther(SerializedProperty eyeMovementProperty)
        {
            GUILayout.Space(20);
            // Blink value runs from 0 to 100 and blink speed from -10 to 10; the minimum interval
            // uses the plain slider so it can carry a tooltip, with a range of 0 to 30.
            DrawStandardValueSlider(eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.BlinkValue)), 0.0f, 100.0f, new GUIContent("Blink Value"));
            DrawStandardValueSlider(eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.BlinkSpeed)), -10.0f, 10.0f, new GUIContent("Blink Speed"));
            EditorGUILayout.Slider(eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.BlinkMinInterval)), 0.0f, 30.0f, new GUIContent("Blink Min Interval", "Minimal blinking interval"));
        }

        private void OnEyeMovementAssingBonesUpdated(EyeMovementConfig eyeMovement)
        {
            // Records this editor as the static owner of the running test, so
            // ResetActiveEyeMovementTest can reach it.
            _eyeMovementTestIsStarted = true;
            _eyeMovementTestEditor = this;

            // The snapshot must be taken before any test pose is applied, because
            // EndEyeMovementTest restores bones and weights from these saved values.
            SaveEyeMovementTestBones(eyeMovement);
            SaveEyeMovementTestWeights(eyeMovement);

            // From here on, saving a scene or prefab, closing the prefab stage, reloading
            // assemblies, changing play mode or quitting all reset the test first.
            // EndEyeMovementTest removes the same handlers.
            EditorSceneManager.sceneSaving += OnSceneSavingWhileTesting;

            PrefabStage.prefabSaving += OnPrefabSavingWhileTesting;
            PrefabStage.prefabStageClosing += OnPrefabStageClosingWhileTesting;
            AssemblyReloadEvents.beforeAssemblyReload += ResetEyeMovementTest;

            EditorApplication.playModeStateChanged += OnPlayModeChangedWhileTesting;
            EditorApplication.quitting += ResetEyeMovementTest;
        }

        private void DrawAvatarSettings()
        {
            // The section is drawn with order 5, and its sub-blocks follow in a fixed order: lip
            // tracking, animations, gestures, eye movement, face tracking.
            BeginSection("Avatar Settings", sectionOrder: 5);

            DrawLipTracking();
            DrawAnimationsSettings();
            DrawGesturesSettings();
            DrawEyeMovementSettings();
            DrawFaceTrackingSettings();

            EndSection();
        }

        private void SwitchBit(ulong bitValue)
        {
            // Toggles the mask in Tags: if any bit of the mask is set, all of its bits are
            // cleared, otherwise all are set. For example, Tags 0b0101 with mask 0b0100 becomes
            // 0b0001, and toggling again gives 0b0101.
            if ((BundleConfig.Tags & bitValue) > 0)
            {
                BundleConfig.Tags &= ~bitValue;
            }
            else
            {
                BundleConfig.Tags |= bitValue;
            }
        }

        private string GetSameBlendShapesParametersMessage(List<int> sharingParameterIds, int originalBlendshapeIndex, string[] facetrackingBlendshapes)
        {
            // Works on a copy, so the caller's list is left unchanged.
            var parameters = new List<int>(sharingParameterIds);
            // List.Remove drops only the first entry equal to the original index.
            parameters.Remove(originalBlendshapeIndex);

            // Duplicates are folded before ids become names, and the count after folding picks the
            // wording. For example, ids [3, 7, 7, 9] with original 3 give [7, 9], two names, so
            // the text says "parameters"; a single remaining name, or none, gives "parameter".
            var parametersToShow = parameters.Distinct()
                .Select(p => facetrackingBlendshapes[p])
                .ToList();

            var parameterNames = parametersToShow.Count > 1 ? "parameters" : "parameter";

            return $"Value duplicates BlendShape from {parameterNames}:\n" +
                $"{string.Join(", ", parametersToShow)}.";
        }

        private int GetEyeMovementTestBlendShapeId(string blendShapeName)
        {
            // Every failure returns -1, the same value Mesh.GetBlendShapeIndex gives for a name it
            // does not find, so callers test only for a negative id.
            if (string.IsNullOrEmpty(blendShapeName))
            {
                return -1;
            }

            if (_eyeMovementTestMesh == null)
            {
                return -1;
            }

            var mesh = _eyeMovementTestMesh.sharedMesh;
            if (mesh == null)
            {
                return -1;
            }

            return mesh.GetBlendShapeIndex(blendShapeName);
        }

        private void SwitchTag(ulong bit)
        {
            if ((BundleConfig.Tags & bit) != 0)
            {
                BundleConfig.Tags &= ~bit;
            }
            else
            {
                BundleConfig.Tags |= bit;
            }
        }

        /// <summary>
        /// Returns through innerList the cached inner list for the main list's selected element, or
        /// null when any input is missing or the element has no property named listProperty.
        /// </summary>
        private void

            UpdateListViewControllers(ReorderableList mainList, Dictionary<int, ReorderableList> innerLists, out ReorderableList innerList, string listProperty)
        {
            innerList = null;

            if (mainList == null || innerLists == null || listProperty == null)
            {
                return;
            }

            int selectedAnimationIndex = mainList.index;
            var selectedAnimationProperty = mainList.serializedProperty.GetArrayElementAtIndex(selectedAnimationIndex)?.FindPropertyRelative(listProperty);

            if (selectedAnimationProperty == null)
            {
                return;
            }

            // Inner lists are created lazily, one per selected index, and kept in the caller's
            // dictionary across repaints.
            if (!innerLists.ContainsKey(selectedAnimationIndex))
            {
                innerLists[selectedAnimationIndex] = CreateAnimatorActionsList(_configObject, selectedAnimationProperty);
            }

            if (innerLists[selectedAnimationIndex] == null)
            {
                return;
            }

            var selectedButtons = innerLists[selectedAnimationIndex];
            // The property is rebound on every call, so a cached list always follows whatever
            // element now sits at that index, for example after a reorder of the main list.
            selectedButtons.serializedProperty = selectedAnimationProperty;
            selectedButtons.Select(selectedButtons.index, false);

            innerList = innerLists[selectedAnimationIndex];
        }

        private void ApplyEyeMovementTestToBones(EyeMovementConfig eyeMovement)
        {
            // The test poses both eyes together, so nothing is rotated unless both bones were
            // found.
            if (_eyeMovementTestBoneLeft == null || _eyeMovementTestBoneRight == null)
            {
                return;
            }

            // The avatar root's world rotation is the frame in which the gaze angles are read.
            Quaternion _fromRotation = BundleConfig.transform.rotation;

            // Vertical input is negated before it is scaled, so a positive slider value rotates
            // the opposite way around the x axis from a positive horizontal value around y.
            float _angleVertical = -_eyeMovementTestVertical * eyeMovement.GazeAngleY * GAZE_ANGLE_TO_SIDE;
            float _angleHorizontal = GetEyeMovementTestHorizontal() * eyeMovement.GazeAngleX * GAZE_ANGLE_TO_SIDE;
            Quaternion _targetRotation = Quaternion.Euler(_angleVertical, _angleHorizontal, 0);
            // Conjugating by the root rotation turns angles given in the avatar's own axes into a
            // world-space delta. With an identity root rotation the delta is just the target
            // rotation.
            Quaternion _angleDelta = (_fromRotation * _targetRotation) * Quaternion.Inverse(_fromRotation);

            // The delta is applied to the saved original rotations, not the current ones, so
            // repeated calls replace the pose instead of adding to it.
            _eyeMovementTestBoneLeft.rotation = _angleDelta * _eyeMovementTestBoneLeftRotation;
            _eyeMovementTestBoneRight.rotation = _angleDelta * _eyeMovementTestBoneRightRotation;
        }

        private void ClearEyeMovementField(SerializedProperty eyeMovementProperty, string fieldName)
        {
            // An unknown field name gives null and the call does nothing. A cleared value still
            // has to be written back by a later ApplyModifiedProperties.
            var field = eyeMovementProperty.FindPropertyRelative(fieldName);

            if (field != null)
            {
                field.stringValue = string.Empty;
            }
        }

        private void AutoAssignEyeCloseBlendShapes(SerializedProperty eyeMovementProperty, SkinnedMeshRenderer skinnedMesh, bool isOnlyEmpty)
        {
            // Left and right are matched against their own name lists, then the combined eye close
            // shape is assigned.
            AutoAssignBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeCloseLeft), skinnedMesh, Extension._EYE_CLOSE_LEFT_NAMES, isOnlyEmpty);
            AutoAssignBlendShape(eyeMovementProperty, nameof(EyeMovementConfig.EyeCloseRight), skinnedMesh, Extension._EYE_CLOSE_RIGHT_NAMES, isOnlyEmpty);
            AutoAssignEyeCloseBothBlendShape(eyeMovementProperty, skinnedMesh);
        }

        private void DrawAnimationsSettings()
        {
            // The main animator reference is synced before anything in the block is drawn,
            // including when the foldout is closed.
            SyncMainAnimatorRef();

            EditorGUILayout.BeginVertical(UIStyles.BOX_WITH_PADDING_AND_MARGIN);
            GUIHelper.DrawOpenButton("Animations", ref Target.AnimationsIsOpen, EditorStyles.boldLabel);

            if (Target.AnimationsIsOpen)
            {
                // Animators are collected from the whole hierarchy on each repaint while the
                // foldout is open, so the transitions helper sees parameters added since the last
                // frame.
                var animators = BundleConfig.GetComponentsInChildren<Animator>();
                _transitionsHelper.SetupExistedTransitionParameters(animators);

                if (BundleConfig.AnimationsConfig == null)
                {
                    // A missing config is created here and the block is left with its box closed;
                    // the contents are drawn from the next repaint on.
                    BundleConfig.AnimationsConfig = new AnimationsConfig();

                    EditorGUILayout.EndVertical();
                    return;
                }

                var animationsConfig = BundleConfig.AnimationsConfig;

                EditorGUILayout.Space(5f);
                EditorGUILayout.HelpBox("Parameter can be synced over the network and changed by a script.", MessageType.Info);
                EditorGUILayout.Space(5f);

                if (GUILayout.Button("Add All Not Configured Parameters", GUILayout.Height(25)))
                {
                    // New parameters go straight into the live config, and the Update at the start
                    // of the change check below copies them into the serialized object in the same
                    // frame.
                    var notUsedTransitions = _transitionsHelper.GetNotUsedTransitions(BundleConfig.AnimationsConfig.Parameters);

                    if (notUsedTransitions != null && notUsedTransitions.Count > 0)
                    {
                        foreach (var transition in notUsedTransitions)
                        {
                            var newParameter = _transitionsHelper.ConvertParameter(transition);

                            animationsConfig.Parameters.Add(newParameter);
                        }
                    }
                    else
                    {
                        Debug.Log("No new parameters available to add.");
                    }
                }

                GUILayout.Space(5f);

                int _cost = animationsConfig.CalculateParametersCost();
                int _costMax = AnimationsConfig.MAX_PARAMETERS_COST;
                // The bar's fill is the cost divided by the maximum cost. For example, a cost of
                // 32 against a maximum of 128 fills a quarter of the bar.
                float _progress = (float)_cost / _costMax;
                EditorGUI.ProgressBar(EditorGUILayout.GetControlRect(false, 25), _progress, $"Synced Animations Cost: {_cost} out of {_costMax}");

                // Like the early return above, this closes the box opened at the top, so every
                // Begin/End layout pair stays balanced.
                if (_configObject == null || _animationsParametersList == null)
                {
                    EditorGUILayout.EndVertical();
                    return;
                }

                EditorGUI.BeginChangeCheck();
                _configObject.Update();

                _animationsParametersList.DoLayoutList();

                EditorGUILayout.BeginVertical(UIStyles.BOX_WITH_PADDING_AND_MARGIN);
                EditorGUILayout.Space(10f);

                // Index -1 means nothing is selected, and then no parameter details or buttons
                // list are drawn.
                if (animationsConfig.Parameters.Count > 0 && _animationsParametersList.count > 0 && _animationsParametersList.index != -1)
                {
                    var selectedParameter = animationsConfig.Parameters[_animationsParametersList.index];

                    if (selectedParameter != null)
                    {
                        DrawTransitionParameter(selectedParameter);

                        // Binds _animationsButtonsList to the selected parameter before it is
                        // drawn.
                        UpdateButtonsListForSelectedParameter();

                        if (_animationsButtonsList != null)
                        {
                            EditorGUILayout.Space(5f);

                            _animationsButtonsList.DoLayoutList();

                            // The button is read from the live list by the buttons list index, so
                            // that index must be below the list's count and not -1.
                            if (selectedParameter.Buttons.Count > 0 
                                && _animationsButtonsList.count > _animationsButtonsList.index 
                                && _animationsButtonsList.index != -1)
                            {
                                EditorGUILayout.LabelField("Animation Menu");

                                var selectedButton = selectedParameter.Buttons[_animationsButtonsList.index];
                                if (selectedButton != null)
                                {
                                    DrawMenuButton(selectedButton, selectedParameter.ValueType);
                                }
                            }
                        }
                    }
                }

                // Serialized edits from the lists and fields above are written back only when
                // something changed during this repaint.
                if (EditorGUI.EndChangeCheck())
                {
                    _configObject.ApplyModifiedProperties();
                }

                EditorGUILayout.EndVertical();
            }
            EditorGUILayout.EndVertical();
        }

        private void UpdateButtonsListForSelectedParameter()
        {
            if (_animationsParametersList == null)
            {
                return;
            }

            int selectedParameterIndex = _animationsParametersList.index;
            // The Buttons property of the selected parameter element; the selected index is
            // assumed valid here, because DrawAnimationsSettings calls this only when a parameter
            // is selected.
            var buttonsProperty = _animationsParametersList.serializedProperty.GetArrayElementAtIndex(_animationsParametersList.index).FindPropertyRelative(nameof(TransitionParameter.Buttons));

            if (_animationsButtonsLists.ContainsKey(selectedParameterIndex) && _animationsButtonsLists[selectedParameterIndex] != null)
            {
                // An existing cached list is only rebound, so its selection is kept when switching
                // back to this parameter.
                _animationsButtonsLists[selectedParameterIndex].serializedProperty = buttonsProperty;
            }
            else
            {
                _animationsButtonsLists[selectedParameterIndex] = CreateButtonsList(buttonsProperty);
                _animationsButtonsLists[selectedParameterIndex].Select(_animationsButtonsLists[selectedParameterIndex].index, false);
            }

            // This is the list DrawAnimationsSettings draws; AddButtonsListElement adds to the
            // same selected parameter.
            _animationsButtonsList = _animationsButtonsLists[selectedParameterIndex];
        }
    }
}
