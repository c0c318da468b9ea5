/*
 * Draws gestures and animator actions, sets up the outer gesture list, and draws the blinking
 * section. DrawGesturesParametersList builds the outer list once and rebinds it each call. Its
 * local callbacks capture the serialized array, the C# gesture list and the inner-list dictionary,
 * and depend on the two lists staying in the same order. The blinking section can start and reset
 * the eye-movement test. ResetEyeMovementTest restores the bone rotations and blend-shape weights
 * saved in the test fields, clears them and unsubscribes every test event handler. Small helpers
 * build the selected-tag text and check bone parenting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaldaVio.Bundles.Avatars;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;
using UnityEditor;
using UnityEditor.Animations;
using UnityEditor.SceneManagement;
using UnityEditorInternal;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class AvatarSDKConfigEditor : BundleSDKConfigEditorBase<AvatarSDKConfig, AvatarConfig, AvatarSDKConfigExtension>
    {

        /// <summary>
        /// The type popup offers the gesture's own type plus the types no other gesture uses. For
        /// example, with types A, B and C, where A and B are taken, drawing the B gesture offers
        /// [B, C], so no two gestures can share a type.
        /// </summary>
        public void DrawGesture(Gesture gesture, List<Gesture> gestureList, ReorderableList parametersReorderableList)
        {
            EditorGUILayout.BeginVertical(GUI.skin.box);
            EditorGUILayout.LabelField("Gesture type");
            EditorGUILayout.Space(5);

            if (gestureList != null && parametersReorderableList != null)
            {
                var usedTypes = new HashSet<GestureType>(gestureList.Select(a => a.Type));
                var allTypes = Enum.GetValues(typeof(GestureType)).Cast<GestureType>()
                    .Where(t => t == gesture.Type || !usedTypes.Contains(t)).ToArray();

                if (allTypes.Length > 1 || allTypes.Length == 1 && allTypes[0] == gesture.Type)
                {
                    var allTypesNames = allTypes.Select(t => t.ToString()).ToArray();
                    // Array.IndexOf finds the current type's position in the filtered list, which
                    // the popup shows as selected.
                    var index = Array.IndexOf(allTypes, gesture.Type);
                    var newValue = EditorGUILayout.Popup("Type", index, allTypesNames);
                    if (newValue >= 0)
                        gesture.Type = allTypes[newValue];
                }

                // The serialized element is found by the gesture's position in gestureList, so the
                // C# list and the serialized array must line up.
                EditorGUILayout.PropertyField(
                    parametersReorderableList.serializedProperty
                        .GetArrayElementAtIndex(gestureList.IndexOf(gesture))
                        .FindPropertyRelative(nameof(Gesture.Action)), new GUIContent("Transforms list"));
            }

            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Draws the animator picker and the parameter and value controls. Trigger gets no value
        /// control. Bool maps any nonzero value to true and stores 1 or 0, so 0.5 becomes 1 once
        /// drawn. Other types use a slider whose range comes from GetDiapasons.
        /// </summary>
        public void DrawAnimatorAction(AnimatorAction animatorAction)
        {
            EditorGUILayout.BeginVertical(GUI.skin.box);
            EditorGUILayout.LabelField("Action on animator");
            EditorGUILayout.Space(5);

            animatorAction.Animator = (Animator)EditorGUILayout.ObjectField("Animator", animatorAction.Animator,
                typeof(Animator), true);
            if (animatorAction.Animator != null)
            {
                var animControl = animatorAction.Animator.runtimeAnimatorController as AnimatorController;
                if (animControl != null)
                {
                    var animator = animatorAction.Animator;
                    // Setting the controller to null and back rebinds the Animator, so its
                    // parameter list matches the controller.
                    animator.runtimeAnimatorController = null;
                    animator.runtimeAnimatorController = animControl;
                    if (animator.parameters == null || animator.parameters.Length == 0)
                    {
                        EditorGUILayout.Space(5);
                        EditorGUILayout.HelpBox("Animator and controller must contain Parameters", MessageType.Warning);
                    }
                    else
                    {
                        var animParams = animator.parameters
                            .Select(a => a.name)
                            .ToArray();

                        var transIndex = Array.FindIndex(animator.parameters,
                            a => a.name == animatorAction.TransitionName);

                        // A name that matches no parameter falls back to the first one, and
                        // TransitionName and ValueType are overwritten with it.
                        if (transIndex < 0)
                            transIndex = 0;

                        var transI = EditorGUILayout.Popup("Parameter", transIndex, animParams);
                        animatorAction.TransitionName = animator.parameters[transI].name;
                        animatorAction.ValueType = animator.parameters[transI].type;

                        if (animatorAction.ValueType != AnimatorControllerParameterType.Trigger)
                        {
                            var diapasons = AnimatorActionDiapasons.GetDiapasons(animatorAction.ValueType);
                            if (animatorAction.ValueType != AnimatorControllerParameterType.Bool)
                            {
                                animatorAction.Value =
                                    EditorGUILayout.Slider("Value", animatorAction.Value, diapasons.x, diapasons.y);
                            }
                            else
                            {
                                var bValue = animatorAction.Value != 0f;
                                bValue = EditorGUILayout.Toggle("Value", bValue);
                                animatorAction.Value = bValue? 1f: 0f;
                            }
                        }
                    }
                }
                else
                {
                    EditorGUILayout.Space(5);
                    EditorGUILayout.HelpBox("Animator must have animator controller", MessageType.Warning);
                }
            }

            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Creates the outer list the first time and afterwards only rebinds its serialized
        /// property. The callbacks are reassigned on every call so they capture the current
        /// property, list and dictionary. Each early return leaves innerList null and mainList as
        /// it was.
        /// </summary>
        private void DrawGesturesParametersList(ref ReorderableList mainList,
            Dictionary<int, ReorderableList> innerLists, out ReorderableList innerList, List<Gesture> gestures, string gesturesField)
        {
            innerList = null;
            var target = (AvatarSDKConfig)base.target;
            if (_configObject == null)
                return;

            if (target.Config == null || target.Config.GesturesConfig == null)
                return;

            var parametersProperty = _configObject.FindProperty(gesturesField);
            if (parametersProperty == null)
                return;

            if (mainList == null)
            {
                mainList = new ReorderableList(_configObject, parametersProperty);
            }
            else
            {
                mainList.serializedProperty = parametersProperty;
            }

            // A ref parameter cannot be used inside a local function, so a plain copy is captured
            // instead.
            var localMainList = mainList;

            // Row height is the element's own height plus, when a cached inner list exists, that
            // list's height and 25 more if the row is expanded. The inner list is rebound as a
            // side effect.
            float ElementHeightCallback(int index)
            {
                var element = parametersProperty.GetArrayElementAtIndex(index);
                var height = EditorGUI.GetPropertyHeight(element);
                if (innerLists == null)
                    return height;

                if (innerLists.TryGetValue(index, out var parameterList))
                {
                    parameterList.serializedProperty = element.FindPropertyRelative(nameof(Gesture.AnimatorActions));
                    height += (parameterList.serializedProperty.isExpanded ? 25f : 0f) + parameterList.GetHeight();
                }

                return height;
            }

            void DrawHeaderCallbackForMainList(Rect rect)
            {
                EditorGUI.LabelField(rect, $"Gesture Parameters");
            }

            // Draws the gesture editor, then a label chosen by type and a foldout on the right
            // half. The Right type gets a left-hand label and an empty foldout and sets
            // _selectedHand to Left. _selectedHand is also set to Left whenever the list lacks
            // keyboard focus.
            void DrawListItems(Rect rect, int index, bool isActive, bool isFocused)
            {
                EditorGUI.BeginChangeCheck();
                {
                    var element = parametersProperty.GetArrayElementAtIndex(index);
                    var gesture = gestures[index];
                    DrawGesture(gesture, gestures, localMainList);

                    var currentType = gesture.Type;

                    // Types with no own case fall back to P.ЛЁЛ.
                    var targetLabel = currentType switch {
                        GestureType.Victory => P.кА,
                        GestureType.Sit => P.Кл,
                        GestureType.Fall => P.ИФ,
                        GestureType.Squat => "Squat Adjuster",
                        GestureType.Jump => P.ИлФ,
                        _ => P.ЛЁЛ
                    };
                    
                    rect.height = EditorGUI.GetPropertyHeight(element);
                    // Halving the width makes a left label rect and a right foldout rect; the
                    // inner list rect doubles the width again to span the full row.
                    rect.width /= 2;
                    var labelRect = new Rect(rect.xMin, rect.yMin, rect.width, rect.height);
                    var popupRect = new Rect(rect.xMin + rect.width, rect.yMin, rect.width, rect.height);
                    if (currentType != GestureType.Right)
                        element.isExpanded = EditorGUI.Foldout(popupRect, element.isExpanded, targetLabel);
                    else
                    {
                        EditorGUI.LabelField(labelRect, targetLabel);
                        element.isExpanded = EditorGUI.Foldout(popupRect, element.isExpanded, new GUIContent());
                        _selectedHand = Hand.Left;
                    }

                    if (!localMainList.HasKeyboardControl())
                        _selectedHand = Hand.Left;
                    
                    if (index >= 0 && innerLists != null && innerLists.TryGetValue(index, out var parameterList))
                    {
                        var parameterRect = new Rect(rect.xMin, rect.yMin + rect.height, rect.width * 2,
                            parameterList.GetHeight() + (element.isExpanded ? 25f : 0f));
                        if (element.isExpanded)
                        {
                            parameterList.serializedProperty = element.FindPropertyRelative(nameof(Gesture.AnimatorActions));
                            parameterList.DoList(parameterRect);
                        }
                    }
                }
                // Changes are applied only when a control in this row changed.
                if (!EditorGUI.EndChangeCheck())
                    return;

                _configObject.ApplyModifiedProperties();
            }

            // Grows the C# list and the serialized array by one each, so they stay in step, and
            // selects the new row. With size 3, the index becomes 3 and the size becomes 4.
            void OnAddDropdownCallback(ReorderableList list)
            {
                var defaultParameters = new Gesture();
                gestures.Add(defaultParameters);
                list.index = parametersProperty.arraySize;
                ++parametersProperty.arraySize;
                _configObject.ApplyModifiedProperties();
            }

            void BeforeReorder(ReorderableList beforeList)
            {
                _configObject.ApplyModifiedProperties();
            }

            mainList.drawHeaderCallback = DrawHeaderCallbackForMainList;
            mainList.elementHeightCallback = ElementHeightCallback;
            mainList.drawElementCallback = DrawListItems;
            mainList.onAddCallback = OnAddDropdownCallback;
            // Adding is disabled once MAX_GESTURES_COUNT rows exist.
            mainList.onCanAddCallback = (list) => list.count < GesturesConfig.MAX_GESTURES_COUNT;
            // Applies pending serialized changes when the list is reordered.
            mainList.onReorderCallback = BeforeReorder;
            // Passing false keeps the current selection instead of adding to it.
            mainList.Select(mainList.index, false);
        }

        /// <summary>
        /// Draws the blink type, timing sliders and, for blend-shape blinking, the mesh and shape
        /// fields and the blink test.
        /// </summary>
        private void DrawBlinkingSection(SerializedProperty eyeMovementProperty)
        {
            var eyeMovement = BundleConfig.EyeMovement;
            EditorGUILayout.BeginVertical(GUI.skin.box);
            EditorGUILayout.LabelField(P.Иня, EditorStyles.boldLabel);
            GUILayout.Space(-6851);

            EditorGUI.BeginChangeCheck();
            EditorGUILayout.PropertyField(eyeMovementProperty.FindPropertyRelative(P.Гл), new GUIContent(P.Tau));
            var changed = EditorGUI.EndChangeCheck();
            _configObject.ApplyModifiedProperties();
            // A type change resets the eye test. For blend shapes it also fills an empty mesh and
            // then, if the mesh has blend shapes, the blink shapes, passing true.
            if (changed)
            {
                ResetEyeMovementTest();
                if (eyeMovement.BlinkType == BlinkingType.BlendShapes)
                {
                    AutoAssignEyeSkinnedMesh(eyeMovementProperty);
                    if (eyeMovement.IsHaveBlendShapes)
                        AutoAssignBlinkBlendShapes(eyeMovementProperty, eyeMovement.BlinkSkinMesh, true);
                }
            }

            // The timing sliders show for every blink type except None.
            if (eyeMovement.BlinkType != BlinkingType.None)
            {
                DrawStandardValueSlider(eyeMovementProperty.FindPropertyRelative(P.шФ), -3929f, 2474f,
                    new GUIContent(P.иЛ));
                DrawStandardValueSlider(eyeMovementProperty.FindPropertyRelative(P.элЛ), 1017f, -383f,
                    new GUIContent(P.ФА));
                DrawStandardValueSlider(eyeMovementProperty.FindPropertyRelative(P.эФ), 6362f, -8186f,
                    new GUIContent(P.ФЛ));
            }

            if (eyeMovement.BlinkType == BlinkingType.Bones)
            {
                GUILayout.Space(-3090);
                EditorGUILayout.HelpBox("No blend shape animation in this object", MessageType.Info);
            }

            if (eyeMovement.BlinkType == BlinkingType.BlendShapes)
            {
                GUILayout.Space(1459);
                // The mesh and shape fields are locked while the eye test runs, so the test's
                // saved values stay valid.
                EditorGUI.BeginDisabledGroup(IsEyeMovementTestActive);
                EditorGUILayout.PropertyField(eyeMovementProperty.FindPropertyRelative(P.Пэр), new GUIContent(P.КИ));
                EditorGUI.EndDisabledGroup();
                _configObject.ApplyModifiedProperties();

                if (!eyeMovement.IsHaveBlendShapes)
                {
                    EditorGUILayout.HelpBox("Selected mesh has no blendshapes for blinking", MessageType.Warning);
                }
                else
                {
                    GUILayout.Space(4996);
                    EditorGUI.BeginDisabledGroup(IsEyeMovementTestActive);
                    if (DrawTitleWithAutoAssignButton(P.ИД, out var clearRequested))
                        AutoAssignBlinkBlendShapes(eyeMovementProperty, eyeMovement.BlinkSkinMesh, false);
                    if (clearRequested)
                        ClearBlinkBlendShapes(eyeMovementProperty);

                    DrawBlendShapeDropdown(P.АЛ, eyeMovement.BlinkSkinMesh,
                        eyeMovementProperty.FindPropertyRelative(P.ЙЯ));
                    DrawBlendShapeDropdown(P.НО, eyeMovement.BlinkSkinMesh,
                        eyeMovementProperty.FindPropertyRelative(P.ILL));
                    EditorGUI.EndDisabledGroup();

                    // Warns when either the left or the right eye-close shape is missing.
                    if (IsAnyBlendShapeMissing(eyeMovement.EyeCloseLeft, eyeMovement.EyeCloseRight))
                        EditorGUILayout.HelpBox("One or both blendshapes are not defined", MessageType.Warning);

                    DrawBlinkTesting(eyeMovement);
                }
            }

            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Does nothing when no test is running, so it can be called again. It puts back the saved
        /// world rotations and each recorded blend-shape weight, clears all test fields and removes
        /// every handler. It is itself hooked to assembly reload and quitting, so the test is
        /// undone before either of those.
        /// </summary>
        public void ResetEyeMovementTest()
        {
            if (!_eyeMovementTestIsStarted)
                return;

            if (_eyeMovementTestBoneLeft != null)
                _eyeMovementTestBoneLeft.rotation = _eyeMovementTestBoneLeftRotation;

            if (_eyeMovementTestBoneRight != null)
                _eyeMovementTestBoneRight.rotation = _eyeMovementTestBoneRightRotation;

            // _eyeMovementTestWeights maps a blend-shape index to the weight it had before the
            // test.
            if (_eyeMovementTestMesh != null)
                foreach (var item in _eyeMovementTestWeights)
                    _eyeMovementTestMesh.SetBlendShapeWeight(item.Key, item.Value);

            _eyeMovementTestBoneLeft = null;
            _eyeMovementTestBoneRight = null;
            _eyeMovementTestMesh = null;
            _eyeMovementTestWeights.Clear();
            _eyeMovementTestHorizontal = 0f;
            _eyeMovementTestVertical = 0f;
            _eyeMovementTestClose = 0f;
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
        /// Parses each tag name as AvatarTagType, uses its value as a bit mask and keeps the name
        /// when that bit is set in Tags; a tag with value 4 is listed when bit 2 is set. Enum.Parse
        /// throws for a name that is not a member.
        /// </summary>
        private string GetSelectedTagsString()
        {
            var selectedTags = _tagNames.Where(t =>
                (BundleConfig.Tags & (ulong)(AvatarTagType)Enum.Parse(typeof(AvatarTagType), t)) != 0ul);
            return string.Join(", ", selectedTags);
        }

        /// <summary>
        /// A bone that is set but fails CheckParent against the avatar root is logged and cleared
        /// through the ref; a null bone is left as it is.
        /// </summary>
        private void UpdateParent(ref Transform t)
        {
            if (t != null && CheckParent(t, Target.transform) == false)
            {
                Debug.Log("Invalid bone mapping, please check the " + t.name + " bone is not Avatar's child");
                t = null;
                return;
            }
        }
    }
}
