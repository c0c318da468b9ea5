/*
 * Draws parts of the avatar config inspector: two per-hand gesture panels, an eye movement test
 * with its start and stop, and helpers that edit face tracking, animator and eye settings. ArmIn
 * and WristOut share one pattern. Each offers a popup of gesture types that no other gesture in
 * the list uses, writes the pick into the gesture, then draws one field of the selected row for
 * the hand in _selectedHand. StartEyeMovementTest sets the test fields and subscribes editor event
 * handlers. StopEyeMovementTest writes the stored rotations and blend shape weights back, resets
 * those fields and removes the same handlers, so the two must run in pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEditorInternal;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class AvatarSDKConfigEditor : 
        BundleSDKConfigEditorBase<AvatarSDKConfig, AvatarConfig, AvatarSDKConfigExtension>
    {
        /// <summary>
        /// Draws the panel for one gesture. The drawn field comes from the row at the reorderable
        /// list's current index, so the panel follows whichever row is selected. The type is
        /// written to the gesture object directly, while the field goes through _configObject.
        /// </summary>
        public void ArmIn(Gesture gesture, List<Gesture> gestureList, ReorderableList parametersReorderableList)
        {
            GestureType[] gestureTypes;
            int selectedIndex;

            // This and the EndVertical below run on every path; keep them paired, as an unbalanced
            // layout group breaks Unity's layout.
            EditorGUILayout.BeginVertical(GraphicsHelpers.VerticalGroup);
            {
                EditorGUILayout.LabelField("Gesture Settings");
                // Type popup
                EditorGUILayout.Space(10);
                if ((gestureList != null) && (parametersReorderableList != null)
                                          && (parametersReorderableList != null))
                {
                    var usedTypes = new HashSet<GestureType>(gestureList.Select(g => g.Type));
                    // Keeps the gesture's own type even though it is in usedTypes, drops types
                    // other gestures hold, and never offers Point. Example: with enum values A, B,
                    // Point and C, and a list holding A (this gesture) and B, the options are A
                    // and C.
                    gestureTypes = Enum.GetValues(typeof(GestureType)).Cast<GestureType>()
                        .Where(t => ((t == gesture.Type) || !usedTypes.Contains(t)) && (t != GestureType.Point))
                        .ToArray();
                    // The current type is always among the options unless the gesture is Point. So
                    // a single option that differs from it, or no option at all, only happens for
                    // a Point gesture, and then no popup is drawn.
                    if ((gestureTypes.Length > 1) || ((gestureTypes.Length == 1) && (gestureTypes[0] == gesture.Type)))
                    {
                        var gestureNames = gestureTypes.Select(t => t.ToString()).ToArray();
                        // -1 when the gesture's type is not among the options, so the popup starts
                        // with nothing selected.
                        var currentIndex = Array.IndexOf(gestureTypes, gesture.Type);
                        selectedIndex = EditorGUILayout.Popup("Gesture", currentIndex, gestureNames);
                        // An untouched popup returns the index it was given, so a -1 start leaves
                        // the type alone until the user picks.
                        if (selectedIndex >= 0)
                        {
                            gesture.Type = gestureTypes[selectedIndex];
                        }
                    }

                    // Path: "ГестурыНаРуках", then "ЛеваяРука" or "ПраваяРука" by _selectedHand,
                    // then the row at the list's index, then "НаПоворотКисти", shown as "Upturn
                    // Gesture". These strings must match the serialized field names, or
                    // FindProperty and FindPropertyRelative return null.
                    EditorGUILayout.PropertyField(_configObject.FindProperty("ГестурыНаРуках")
                            .FindPropertyRelative((_selectedHand == Hand.Left) ? "ЛеваяРука" : "ПраваяРука")
                            .GetArrayElementAtIndex(parametersReorderableList.index)
                            .FindPropertyRelative("НаПоворотКисти"), 
                            new GUIContent("Upturn Gesture")); 
                }
            }
            EditorGUILayout.EndVertical();
        }
        
        /// <summary>
        /// True only for Bones and BonesAndBlendShapes; any other EyeMovType counts as not using
        /// bones.
        /// </summary>
        private bool IsEyeMovementUsesBones(EyeMovementConfig eyeMovement)
        {
            switch (eyeMovement.EyeMovType)
            {
                case EyeMovementType.Bones:
                case EyeMovementType.BonesAndBlendShapes:
                    return true;
                default:
                    return false;
            }
        }
        
        /// <summary>
        /// Same popup, filter and index handling as ArmIn. The only difference is the field drawn:
        /// "НаВнешнийНаклонКисти", labelled "Outward Wrist Gesture". A change to the filter
        /// therefore belongs in both methods.
        /// </summary>
        public void WristOut(Gesture gesture, List<Gesture> gestureList, ReorderableList parametersReorderableList)
        {
            EditorGUILayout.BeginVertical(GraphicsHelpers.VerticalGroup);
            {
                EditorGUILayout.LabelField("Gesture Settings");
                EditorGUILayout.Space(10);
                if ((gestureList != null) && (parametersReorderableList != null))
                {
                    if (parametersReorderableList != null)
                    {
                        var usedTypes = new HashSet<GestureType>(gestureList.Select(g => g.Type));
                        var gestureTypes = Enum.GetValues(typeof(GestureType)).Cast<GestureType>()
                            .Where(t => ((t == gesture.Type) || !usedTypes.Contains(t)) && (t != GestureType.Point))
                            .ToArray();

                        if ((gestureTypes.Length > 1) || ((gestureTypes.Length == 1) && (gestureTypes[0] == gesture.Type)))
                        {
                            var gestureNames = gestureTypes.Select(t => t.ToString()).ToArray();
                            var currentIndex = Array.IndexOf(gestureTypes, gesture.Type);
                            int selectedIndex = EditorGUILayout.Popup("Gesture", currentIndex, gestureNames);
                            if (selectedIndex >= 0)
                            {
                                gesture.Type = gestureTypes[selectedIndex];
                            }
                        }

                        EditorGUILayout.PropertyField(_configObject.FindProperty("ГестурыНаРуках")
                                .FindPropertyRelative((_selectedHand == Hand.Left) ? "ЛеваяРука" : "ПраваяРука")
                                .GetArrayElementAtIndex(parametersReorderableList.index)
                                .FindPropertyRelative("НаВнешнийНаклонКисти"), 
                            new GUIContent("Outward Wrist Gesture")); 
                    }
                }
            }
            EditorGUILayout.EndVertical();
        } 

        /// <summary>
        /// With a null parameter, first creates one whose Id is originalBlendshapeIndex and appends
        /// it to BundleConfig.FaceTracking.Parameters. Either way, one match is appended for
        /// skinnedMesh with BlendshapeId 0 and Strength 100. Nothing checks for an existing match,
        /// so two calls add two entries, and parameter.Matchs must already hold a list.
        /// </summary>
        private void AddMatch(FaceTrackingConfig.Parameter parameter, int originalBlendshapeIndex, SkinnedMeshRenderer skinnedMesh)
        {
            if (parameter == null)
            {
                parameter = new FaceTrackingConfig.Parameter { Id = originalBlendshapeIndex };
                BundleConfig.FaceTracking.Parameters.Add(parameter);
            }
                
            var match = new FaceTrackingConfig.MeshRendererMatch
            {
                RendererRef = skinnedMesh,
                BlendshapeId = 0,
                Strength = 100
            };
                
            parameter.Matchs.Add(match);
        }
        
        /// <summary>
        /// Marks this editor as the one running the test and sets the started flag before the save
        /// helpers run. Each call adds one subscription per event and StopEyeMovementTest removes
        /// one, so a second start without a stop leaves every handler subscribed twice.
        /// </summary>
        private void StartEyeMovementTest(EyeMovementConfig eyeMovement)
        {
            _eyeMovementTestEditor = this;
            _eyeMovementTestIsStarted = true;

            SaveEyeMovementTestBones(eyeMovement);
            SaveEyeMovementTestWeights(eyeMovement);

            // While the test runs, scene saves, prefab saves, prefab stage closing, assembly
            // reload, play mode changes and quitting each reach a handler. Reload and quit go
            // straight to ResetEyeMovementTest.
            EditorSceneManager.sceneSaving += OnSceneSavingWhileTesting;
            PrefabStage.prefabSaving += OnPrefabSavingWhileTesting;
            PrefabStage.prefabStageClosing += OnPrefabStageClosingWhileTesting;
            AssemblyReloadEvents.beforeAssemblyReload += ResetEyeMovementTest;
            EditorApplication.playModeStateChanged += OnPlayModeChangedWhileTesting;
            EditorApplication.quitting += ResetEyeMovementTest;
        }
        
        public void StopEyeMovementTest()
        {
            // Makes a call with no test running, or a repeated call, do nothing.
            if (!_eyeMovementTestIsStarted)
            {
                return;
            }

            // Unity's null check is also true for a destroyed object, so a deleted eye bone is
            // skipped. Transform.rotation is world space, so the world orientation is what gets
            // restored.
            if (_eyeMovementTestBoneLeft != null)
            {
                _eyeMovementTestBoneLeft.rotation = _eyeMovementTestBoneLeftRotation;
            }

            if (_eyeMovementTestBoneRight != null)
            {
                _eyeMovementTestBoneRight.rotation = _eyeMovementTestBoneRightRotation;
            }

            if (_eyeMovementTestMesh != null)
            {
                // Writes every stored weight back, keyed by blend shape index, onto the single
                // mesh in _eyeMovementTestMesh.
                foreach (var key in _eyeMovementTestWeights)
                {
                    _eyeMovementTestMesh.SetBlendShapeWeight(key.Key, key.Value);
                }
            }

            // Clearing the references and zeroing the slider values leaves nothing for the next
            // test to inherit.
            _eyeMovementTestBoneLeft = null;
            _eyeMovementTestBoneRight = null;
            _eyeMovementTestMesh = null;
            _eyeMovementTestWeights.Clear();
            _eyeMovementTestHorizontal = 0;
            _eyeMovementTestVertical = 0;
            _eyeMovementTestClose = 0;
            _eyeMovementTestIsStarted = false;
            _eyeMovementTestEditor = null;

            EditorSceneManager.sceneSaving -= OnSceneSavingWhileTesting;
            PrefabStage.prefabSaving -= OnPrefabSavingWhileTesting; 
            PrefabStage.prefabStageClosing -= OnPrefabStageClosingWhileTesting;
            AssemblyReloadEvents.beforeAssemblyReload -= ResetEyeMovementTest;
            EditorApplication.playModeStateChanged -= OnPlayModeChangedWhileTesting;
            EditorApplication.quitting -= ResetEyeMovementTest;
        }
        
        /// <summary>
        /// One layout row: a label on the left, a slider in the middle and a 64-pixel float field
        /// on the right, with a 3-pixel gap between them. Example: a row from x 0 to 300 with a
        /// 150-pixel label gives a field from 236 to 300 and a slider from 150 to 233.
        /// </summary>
        private void DrawEyeMovementStrength(
            SerializedProperty settingProperty, float minValue, float maxValue, GUIContent label)
        {
            var rect = EditorGUILayout.GetControlRect();
            // Ties the row to settingProperty, giving it prefab override marking and the property
            // context menu.
            EditorGUI.BeginProperty(rect, label, settingProperty);
            {
                var controlRect = rect;
                controlRect.xMin = controlRect.xMax - 64;
                var sliderRect = EditorGUI.PrefixLabel(rect, label);
                sliderRect.xMax = controlRect.xMin - 3;
                DrawSliderMark(sliderRect, 0.5f, minValue, maxValue);

                EditorGUI.BeginChangeCheck();
                // The slider's result is passed in as the float field's value, so both controls
                // share one change check and a typed number replaces the slider result in the same
                // frame.
                float newStrength = GUI.HorizontalSlider(sliderRect, settingProperty.floatValue, minValue, maxValue);
                newStrength = EditorGUI.FloatField(controlRect, newStrength);

                if (EditorGUI.EndChangeCheck())
                {
                    // Written only on a change, and clamped: typing 2 with a range of 0 to 1
                    // stores 1.
                    settingProperty.floatValue = Mathf.Clamp(newStrength, minValue, maxValue);
                }
            }
            EditorGUI.EndProperty();
        }
        
        /// <summary>
        /// Clears the face tracking preview in three steps. The visualise flags become a fresh
        /// all-false array of the same length (a null array stays null).
        /// FaceTrackingBlendshapeValue is set to -32. Every matched blend shape weight goes to 0.
        /// Each match needs a live RendererRef, because a null one throws and ends the loop.
        /// </summary>
        public void ResetShapes() // clear shape strengths
        {
            if (Target.FaceTrackingIsVisualise != null)
            {
                Target.FaceTrackingIsVisualise = new bool[Target.FaceTrackingIsVisualise.Length];
            }

            var trackingConfig = BundleConfig.FaceTracking;

            Target.FaceTrackingBlendshapeValue = -32f;

            foreach (var parameter in trackingConfig.Parameters)
            {
                foreach (var match in parameter.Matchs)
                {
                    match.RendererRef.SetBlendShapeWeight(match.BlendshapeId, 0f);
                }
            }
        }
        
        /// <summary>
        /// Loads nothing unless EyeMovType uses bones. An assigned bone wins over the humanoid eye
        /// bone from GetBoneByType. A rotation is stored only when a bone is found, and
        /// StopEyeMovementTest reads it only for a non-null bone.
        /// </summary>
        private void LoadEyeMovementTestBones(EyeMovementConfig eyeMovement)
        {
            if (!IsEyeMovementUsesBones(eyeMovement))
            {
                return;
            }

            _eyeMovementTestBoneLeft = (eyeMovement.EyeBoneLeft != null)
                ? eyeMovement.EyeBoneLeft
                : GetBoneByType(HumanBodyBones.LeftEye);

            if (_eyeMovementTestBoneLeft != null)
            {
                _eyeMovementTestBoneLeftRotation = _eyeMovementTestBoneLeft.rotation;
            }

            _eyeMovementTestBoneRight = (eyeMovement.EyeBoneRight != null)
                ? eyeMovement.EyeBoneRight
                : GetBoneByType(HumanBodyBones.RightEye);

            if (_eyeMovementTestBoneRight != null)
            {
                _eyeMovementTestBoneRightRotation = _eyeMovementTestBoneRight.rotation;
            }
        }
        
        /// <summary>
        /// Makes MainAnimator equal the runtime controller of the Animator on BundleConfig's
        /// GameObject, or null when there is no Animator. An equal value returns early, so the
        /// asset is marked dirty, and saved, only on a real change.
        /// </summary>
        private void SyncMainAnimatorController()
        {
            if (BundleConfig.AnimationsConfig == null)
            {
                BundleConfig.AnimationsConfig = new AnimationsConfig();
            }

            var animatorController = BundleConfig.TryGetComponent<Animator>(out var animator)
                ? animator.runtimeAnimatorController
                : null;

            if (BundleConfig.AnimationsConfig.MainAnimator == animatorController)
            {
                return;
            }

            BundleConfig.AnimationsConfig.MainAnimator = animatorController;
            EditorUtility.SetDirty(BundleConfig);
        }
        
        /// <summary>
        /// Each reference is cleared only if its property is found. Like any SerializedProperty
        /// edit, it reaches the object only once the owning SerializedObject applies its modified
        /// properties.
        /// </summary>
        private void ClearEyeBones(SerializedProperty eyeMovementProperty)
        {
            var leftEyeBoneProperty = eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeBoneLeft));
            if (leftEyeBoneProperty != null)
            {
                leftEyeBoneProperty.objectReferenceValue = null;
            }

            var rightEyeBoneProperty = eyeMovementProperty.FindPropertyRelative(nameof(EyeMovementConfig.EyeBoneRight));
            if (rightEyeBoneProperty != null)
            {
                rightEyeBoneProperty.objectReferenceValue = null;
            }
        }
        
        /// <summary>
        /// Returns null when either argument is null. The four flags make the list draggable and
        /// give it a header, an add button and a remove button. Drawing, height, adding and the add
        /// guard come from the animator action callbacks.
        /// </summary>
        private ReorderableList SetupParametersReorderableList(
            SerializedObject configObject, SerializedProperty listProperty)
        {
            if ((configObject == null) || (listProperty == null))
            {
                return null;
            }

            return new ReorderableList(configObject, listProperty, true, true, true, true)
            {
                drawHeaderCallback = DrawAnimatorActionsHeader,
                drawElementCallback = DrawAnimatorActionElement,
                elementHeightCallback = GetAnimatorActionElementHeight,
                onAddCallback = HandleAddAnimatorAction,
                onCanAddCallback = CanAddAnimatorAction,
            };
        }
        
        /// <summary>
        /// Binds "ВерхняяТочка" to the range 0.34 to 0.56 and "ВпередТочка" to the range 0 to 0.5.
        /// The property slider clamps what it writes to those ranges.
        /// </summary>
        private void DrawEyeMovementOffset(SerializedProperty eyeMovementProperty)
        {
            EditorGUILayout.Slider(
                eyeMovementProperty.FindPropertyRelative("ВерхняяТочка"), 0.34f, 0.56f,
                new GUIContent("Head Position", "Specify the head height of the avatar"));
            EditorGUILayout.Slider(
                eyeMovementProperty.FindPropertyRelative("ВпередТочка"), 0f, 0.5f,
                new GUIContent("Head Bias", "Specify the depth point of the head"));
        }

        private void ClearEyeBlendShapes(SerializedProperty eyeMovementProperty)
        {
            ClearBlendShape(eyeMovementProperty, "ЛевыйГлазвверх");
            ClearBlendShape(eyeMovementProperty, "ЛевыйГлазвниз");
            ClearBlendShape(eyeMovementProperty, "ЛевыйГлазвлево");
            ClearBlendShape(eyeMovementProperty, "ЛевыйГлазвправо");
            ClearBlendShape(eyeMovementProperty, "ПравыйГлазвверх");
            ClearBlendShape(eyeMovementProperty, "ПравыйГлазвниз");
            ClearBlendShape(eyeMovementProperty, "ПравыйГлазвлево");
            ClearBlendShape(eyeMovementProperty, "ПравыйГлазвправо");
        }
        
        /// <summary>
        /// Negates the horizontal test value: a slider at 10 gives -10.
        /// </summary>
        private float GetInvertedEyeMovementTestHorizontal()
        {
            return -_eyeMovementTestHorizontal;
        }
        
        /// <summary>
        /// Draws nothing further when the header returns false. The closing EndVertical ends a
        /// group this method never begins, so it relies on DrawEyeMovementTestingHeader having
        /// begun one whenever it returns true.
        /// </summary>
        private void DrawEyeMovementTestingField(EyeMovementConfig eyeMovement)
        {
            if (!DrawEyeMovementTestingHeader(eyeMovement, ref _eyeMovementTestIsOpen))
            {
                return;
            }

            // Both sliders share one change check (horizontal -30 to 30, vertical -20 to 20).
            // Moving either one calls ApplyEyeMovementTest once for that frame.
            EditorGUI.BeginChangeCheck();
            {
                _eyeMovementTestHorizontal = DrawEyeMovementTestSlider("Right/Left", _eyeMovementTestHorizontal, -30, 30);
                _eyeMovementTestVertical = DrawEyeMovementTestSlider("Up/Down", _eyeMovementTestVertical, -20, 20);
            }
            if (EditorGUI.EndChangeCheck())
            {
                ApplyEyeMovementTest(eyeMovement);
            }

            EditorGUILayout.EndVertical();
        }
    }
}
