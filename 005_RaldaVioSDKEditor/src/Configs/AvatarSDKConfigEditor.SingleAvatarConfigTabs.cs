/*
 * Draws the tabbed part of the avatar config inspector, where a toolbar switches between
 * transition parameters (tags), gestures and animation buttons, and builds the reorderable lists
 * those tabs use. DrawAnimationButtonEditor and DrawTransitionParametersEditor create
 * _animationsButtonsList and _animationsTransitionsParametersList, which the draw methods then
 * use. Edits go through _configObject and are applied without undo after each list is drawn.
 * Status boxes compare the saved transition parameter names with the Bool parameters of the
 * selected variant's AnimatorController, the animation buttons' transition names and five external
 * parameter constants, and a foldout lists the controller parameters not yet added.
 */
namespace RaldaVio.SDK.Editor.Configs
{
    using RaldaVio.Bundles.Configs;
    using RaldaVio.SDK.Configs;
    using RaldaVio.SDK.Editor.Configs.Extensions;
    using RaldaVio.SDK.Editor.Helpers;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEditor;
    using UnityEditor.Animations;
    using UnityEditorInternal;
    using UnityEngine;

    [CustomEditor(typeof(AvatarSDKConfig))]
    public partial class AvatarSDKConfigEditor : BundleSDKConfigEditorBase<AvatarSDKConfig, AvatarConfig, AvatarSDKConfigExtension>
    {
        /// <summary>
        /// Draws the list and then replaces its height callback, so the new height applies from the
        /// next draw: one line of top padding, the property's full height, one line for a
        /// validation message and 8 px, e.g. 18 + 40 + 18 + 8 = 84.
        /// </summary>
        private void DrawTransitionParametersList()
        {
            SerializedProperty parametersProperty = _configObject.FindProperty(nameof(SingleAvatarConfig.AnimationsTransitionsParameters));
            _animationsTransitionsParametersList.DrawList();
            _animationsTransitionsParametersList.elementHeightCallback = index =>
            {
                SerializedProperty element = parametersProperty.GetArrayElementAtIndex(index);
                float contentHeight = EditorGUI.GetPropertyHeight(element, true);
                float height =
                    EditorGUIUtility.singleLineHeight +  // Only top padding
                    contentHeight +                      // Field content
                    EditorGUIUtility.singleLineHeight +  // Validation message
                    8;                                   // Spacing

                return height;
            };
        }

        private void DrawButtonAndGesturesConfiguration()
        {
            // Tab 0 draws transition parameters, 1 gestures and 2 animation buttons; any other
            // index draws nothing.
            _avatarConfigTabsSelectedTab = GUILayout.Toolbar(_avatarConfigTabsSelectedTab, _avatarConfigTabsButtonLabels);

            switch (_avatarConfigTabsSelectedTab)
            {
                case 0:
                    DrawTransitionParametersConfiguration();
                    break;

                case 1:
                    DrawGesturesConfiguration();
                    break;

                case 2:
                    DrawAnimationButtonsConfiguration();
                    break;

                default:
                    break;
            }
        }

        private void DrawAnimationButtonsConfiguration()
        {
            _animationsButtonsList.DrawList();
            _configObject.ApplyModifiedPropertiesWithoutUndo();

            DrawAnimationsButtonsConfigurationStatus();
        }

        /// <summary>
        /// Draws one row per gesture with a popup that offers only types not claimed by earlier
        /// rows, plus the row's own type. usedGesturesTypes fills up as rows are drawn, so each row
        /// sees the types of the rows above it as used.
        /// </summary>
        private void DrawGesturesConfiguration()
        {
            SerializedProperty gesturesProperty = _configObject.FindProperty(nameof(SingleAvatarConfig.Gestures));
            // The fallback list is parsed from the property's enum display names after skipping
            // the first entry.
            GestureType[] supportedGestures = gesturesProperty.enumDisplayNames.Skip(1).Select(g => (GestureType)Enum.Parse(typeof(GestureType), g)).ToArray();

            // Available types come from _avatarConfigExtension.SupportedGestureTypes() when
            // _avatarExtensions is set, and from the parsed fallback list otherwise.
            List<GestureType> availableGesturesTypes = _avatarExtensions != null ? _avatarConfigExtension.SupportedGestureTypes() : supportedGestures.ToList();
            HashSet<GestureType> usedGesturesTypes = new HashSet<GestureType>();
            for (int index = 0; index < gesturesProperty.arraySize; index++)
            {
                SerializedProperty gestureProperty = gesturesProperty.GetArrayElementAtIndex(index);
                Gesture gestureConfig = (Gesture)gestureProperty.boxedValue;
                bool gestureTypeDefined = gestureConfig.Type != GestureType.None;

                EditorGUILayout.BeginHorizontal();
                // A row with no type yet shows its AvatarHand field in front of the popup.
                if (!gestureTypeDefined)
                {
                    SerializedProperty avatarHandProperty = gestureProperty.FindPropertyRelative(nameof(Gesture.AvatarHand));
                    EditorGUILayout.PropertyField(avatarHandProperty);
                }

                SerializedProperty gestureTypeProperty = gestureProperty.FindPropertyRelative(nameof(Gesture.Type));
                if (gestureConfig.Type != GestureType.None)
                {
                    usedGesturesTypes.Add(gestureConfig.Type);
                }

                SerializedProperty shortcutButtonEnabledProperty = gestureProperty.FindPropertyRelative(nameof(Gesture.ShortcutButtonEnabled));
                // None and types taken by earlier rows are left out, but the row's own type stays
                // so the popup can show it: available A, B, C with A taken above and B on this row
                // gives [B, C].
                List<GestureType> selectableGesturesTypes = availableGesturesTypes.Where(t => t != GestureType.None && (t == gestureConfig.Type || !usedGesturesTypes.Contains(t))).ToList();
                // IndexOf returns -1 for None, so an untyped row's popup shows no selection until
                // a type is picked.
                int selection = EditorGUILayout.Popup(selectableGesturesTypes.IndexOf(gestureConfig.Type), selectableGesturesTypes.Select(t => t.ToString()).ToArray());
                // Picking a different type writes the enum index found by name and turns the
                // shortcut button off; otherwise the shortcut toggle is drawn, labelled for typed
                // rows and as a narrow unlabelled box for untyped ones.
                if (selection >= 0 && selectableGesturesTypes[selection] != gestureConfig.Type)
                {
                    gestureTypeProperty.enumValueIndex = Array.IndexOf(gestureTypeProperty.enumNames, selectableGesturesTypes[selection].ToString());
                    shortcutButtonEnabledProperty.boolValue = false;
                }
                else if (gestureConfig.Type != GestureType.None)
                {
                    EditorGUILayout.PropertyField(shortcutButtonEnabledProperty);
                }
                else
                {
                    EditorGUILayout.PropertyField(shortcutButtonEnabledProperty, GUIContent.none, GUILayout.Width(17));
                }

                EditorGUILayout.EndHorizontal();
            }


            // The Add button is hidden once as many types are in use as are available.
            if (availableGesturesTypes.Count == usedGesturesTypes.Count)
            {
                EditorGUILayout.HelpBox("All available gestures are used.", MessageType.Info);
            }
            else
            {
                // The button content is built on first use and reused afterwards.
                if (_addGestureButtonContent == null)
                {
                    _addGestureButtonContent = new GUIContent("Add Gesture", AssetPreview.GetMiniThumbnail(gesturesProperty.serializedObject.targetObject));
                }

                if (GUILayout.Button(_addGestureButtonContent))
                {
                    // The appended gesture is read as a boxed value, given the first available
                    // type not yet used (None if the set is exhausted), and written back.
                    gesturesProperty.arraySize++;
                    Gesture gesture = (Gesture)gesturesProperty.GetArrayElementAtIndex(gesturesProperty.arraySize - 1).boxedValue;
                    gesture.Type = availableGesturesTypes.Except(usedGesturesTypes).FirstOrDefault();
                    gesturesProperty.GetArrayElementAtIndex(gesturesProperty.arraySize - 1).boxedValue = gesture;
                }
            }
        }

        /// <summary>
        /// Reads the controller for the current _avatarVariant from the AnimatorController array;
        /// with none assigned an info box is shown and the list is not drawn.
        /// </summary>
        private void DrawTransitionParametersConfiguration()
        {
            var animationControllerArrayProperty = _configObject.FindProperty(nameof(AvatarConfig.AnimatorController));
            var animationControllerProperty = animationControllerArrayProperty.GetArrayElementAtIndex((int)_avatarVariant);
            var animatorController = animationControllerProperty.objectReferenceValue as RuntimeAnimatorController;
            if (animatorController == null)
            {
                EditorGUILayout.HelpBox("Animator controller is empty, so tags are not configured.", MessageType.Info);
                return;
            }

            var transitionParameters = _configObject.FindProperty(nameof(SingleAvatarConfig.AnimationsTransitionsParameters));
            // An empty list only adds an info box; the list is still drawn below.
            if (transitionParameters.arraySize == 0)
                EditorGUILayout.HelpBox("No tags configured, so using only base animations.", MessageType.Info);


            // Missing parameters are the controller's Bool parameters whose names are not yet in
            // the list.
            var missingParams = GetMissingParametersFromAnimator(animatorController, transitionParameters);

            string label;
            if (missingParams == null || missingParams.Count == 0)
            {
                label = "No missing parameters found";
            }
            else
            {
                label = $"Found {missingParams.Count} missing parameter(s)";
            }
            _showMissingParameters = EditorGUILayout.BeginFoldoutHeaderGroup(_showMissingParameters, label);
            if (_showMissingParameters)
            {
                if (missingParams != null)
                {
                    foreach (var param in missingParams)
                    {
                        // Only Bool parameters come back from GetMissingParametersFromAnimator, so
                        // the bool branch is the one these labels take.
                        var paramType = param.type == AnimatorControllerParameterType.Int ? "int" : param.type == AnimatorControllerParameterType.Float ? "float" : "bool";
                        var defaultValue = param.type == AnimatorControllerParameterType.Int ? param.defaultInt.ToString() : param.type == AnimatorControllerParameterType.Float ? param.defaultFloat.ToString() : param.defaultBool.ToString();
                        EditorGUILayout.LabelField($"• {param.name} ({paramType}) = {defaultValue}");
                    }
                }
            }
            EditorGUILayout.EndFoldoutHeaderGroup();

            _animationsTransitionsParametersList.DrawList();

            // Apply the changes so transitions and tags are saved
            _configObject.ApplyModifiedPropertiesWithoutUndo();

            DrawAnimationTransistionStatus();
        }

        /// <summary>
        /// Completed shows the button count, Empty asks for at least one button, and Validation
        /// lists the returned messages joined by commas; any other status draws nothing.
        /// </summary>
        private void DrawAnimationsButtonsConfigurationStatus()
        {
            var result = SingleAvatarExtensions.ValidateAnimationsButtons(_singleAvatarConfig.AnimationsButtons);
            var status = result.Item1;
            var messages = result.Item2;
            switch (status)
            {
                case ConfigValidationStatus.Completed:
                    EditorGUILayout.HelpBox($"Configuration of {_animationsButtonsList.count} animations buttons is valid.", MessageType.Info);
                    break;

                case ConfigValidationStatus.Empty:
                    EditorGUILayout.HelpBox($"No animatons buttons found, please add at least at least one animation to be used inside avatar.", MessageType.Error);
                    break;

                case ConfigValidationStatus.Validation:
                    String errorStr = String.Join(",", messages);
                    EditorGUILayout.HelpBox($"Configuration is incompleted, please validate your input data: {errorStr}.", MessageType.Error);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Shows nothing when the selected controller is not an AnimatorController or the list is
        /// empty. The expected names are the controller's Bool parameters, the animation buttons'
        /// transition names and five external constants. The setup counts as valid only when every
        /// distinct expected name is in the list and every list name is expected.
        /// </summary>
        private void DrawAnimationTransistionStatus()
        {
            var animationControllerArrayProperty = _configObject.FindProperty(nameof(AvatarConfig.AnimatorController));
            var animationControllerProperty = animationControllerArrayProperty.GetArrayElementAtIndex((int)_avatarVariant);
            var animatorController = animationControllerProperty.objectReferenceValue as AnimatorController;
            if (animatorController == null)
            {
                return;
            }

            var transitionParameters = _configObject.FindProperty(nameof(SingleAvatarConfig.AnimationsTransitionsParameters));
            if (transitionParameters.arraySize == 0)
            {
                return;
            }

            var createdParameters = new List<string>();
            for (int index = 0; index < transitionParameters.arraySize; index++)
            {
                var parameter = transitionParameters.GetArrayElementAtIndex(index);
                var parameterName = parameter.FindPropertyRelative(nameof(AnimationTransitionParameter.Name)).stringValue;
                createdParameters.Add(parameterName);
            }

            var avatarParameters = animatorController.parameters.Where(p => p.type == AnimatorControllerParameterType.Bool).Select(p => p.name).ToList();
            avatarParameters.AddRange(_singleAvatarConfig.AnimationsButtons.Select(button => button.TransitionName));
            avatarParameters.Add(SDK.Constants.ExternalParameterAnimatorLeft);
            avatarParameters.Add(SDK.Constants.ExternalParameterAnimatorRight);
            avatarParameters.Add(SDK.Constants.ExternalParameterCrouching);
            avatarParameters.Add(SDK.Constants.ExternalParameterJumping);
            avatarParameters.Add(SDK.Constants.ExternalParameterShadowClone);

            // With expected names A and B: list [A] fails the first check (1 vs 2), list [A, B, X]
            // fails the second (2 vs 3), and [A, B] is Completed. Intersect returns distinct
            // names, so a name listed twice also fails the second check.
            var result = avatarParameters.Count == 0 ? ConfigValidationStatus.Empty : createdParameters.Count == 0 ? ConfigValidationStatus.Empty :
                    createdParameters.Intersect(avatarParameters).Count() != avatarParameters.Distinct().Count() ||
                    avatarParameters.Intersect(createdParameters).Count() != createdParameters.Count ? ConfigValidationStatus.Validation : ConfigValidationStatus.Completed;
            switch (result)
            {
                case ConfigValidationStatus.Empty:
                    EditorGUILayout.HelpBox($"No parameters found, tag switching wont work.", MessageType.Error);
                    break;

                case ConfigValidationStatus.Completed:
                    EditorGUILayout.HelpBox($"Configuration of {transitionParameters.arraySize} parameters is valid.", MessageType.Info);
                    break;

                case ConfigValidationStatus.Validation:
                    EditorGUILayout.HelpBox($"Configuration is incompleted, please validate your input data.", MessageType.Error);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Builds the animation buttons list. Adding appends an element, selects it, names it
        /// TagDefaultTransitionName plus the new size (two existing buttons give the suffix "3")
        /// and sets its duration to 0.
        /// </summary>
        private void DrawAnimationButtonEditor(SerializedProperty buttonsProperty)
        {
            _animationsButtonsList = new ReorderableList(_configObject, buttonsProperty, true, true, true, true);

            _animationsButtonsList.onAddCallback = list =>
            {
                int newIndex = list.serializedProperty.arraySize;
                list.serializedProperty.arraySize++;
                list.index = newIndex;

                var newListItem = list.serializedProperty.GetArrayElementAtIndex(newIndex);
                var newListItemTransitionName = newListItem.FindPropertyRelative(nameof(AnimatorAction.TransitionName));
                newListItemTransitionName.stringValue = SDK.Constants.TagDefaultTransitionName + list.serializedProperty.arraySize.ToString();
                var newListItemDuration = newListItem.FindPropertyRelative(nameof(AnimatorAction.Duration));
                newListItemDuration.floatValue = 0f;

                _configObject.ApplyModifiedProperties();
            };


            // The header shows the current count against 10.
            _animationsButtonsList.drawHeaderCallback = rect =>
                EditorGUI.LabelField(rect, string.Format("Animations buttons ({0} of {1} buttons)", _animationsButtonsList.count, 10));

            // Indexes past the array size draw nothing; each row shows the transition name on the
            // left half and the type's display name on the right half.
            _animationsButtonsList.drawElementCallback = (rect, index, isActive, isFocused) =>
            {
                if (index >= buttonsProperty.arraySize)
                    return;

                var item = buttonsProperty.GetArrayElementAtIndex(index);

                rect.y += 2;
                var transitionNameProperty = item.FindPropertyRelative(nameof(AnimatorAction.TransitionName));
                var typeProperty = item.FindPropertyRelative(nameof(AnimatorAction.Type));

                EditorGUI.LabelField(new Rect(rect.x, rect.y, rect.width / 2, EditorGUIUtility.singleLineHeight), transitionNameProperty.stringValue);

                var typeLabel = typeProperty.enumDisplayNames[typeProperty.enumValueIndex];
                EditorGUI.LabelField(new Rect(rect.x + rect.width / 2 + 4, rect.y, rect.width / 2 - 4, EditorGUIUtility.singleLineHeight), typeLabel);
            };
        }

        /// <summary>
        /// Builds the transition parameters list. Each row shows a label and an icon; the correct
        /// icon appears only when _transitionsHelper finds a match by name, controller name and
        /// type that is used only from Any State, and the helper's validation message becomes the
        /// tooltip.
        /// </summary>
        private void DrawTransitionParametersEditor(SerializedProperty parametersProperty)
        {
            void DrawElement(Rect rect, int index, bool isActive, bool isFocused)
            {
                SerializedProperty element = parametersProperty.GetArrayElementAtIndex(index);
                rect.y += 2;

                SerializedProperty nameProperty = element.FindPropertyRelative(nameof(AnimationTransitionParameter.Name));
                SerializedProperty typeProperty = element.FindPropertyRelative(nameof(AnimationTransitionParameter.Type));
                SerializedProperty valueProperty = element.FindPropertyRelative(nameof(AnimationTransitionParameter.Value));
                // The controller is looked up on the element as an Animator; when absent, or when
                // it has no runtime controller, its name is given as "Empty".
                var animatorController = element.FindPropertyRelative(nameof(AvatarConfig.AnimatorController)).objectReferenceValue as Animator;
                string animatorControllerName = animatorController != null && animatorController.runtimeAnimatorController != null ? animatorController.runtimeAnimatorController.name : "Empty";
                string typeValue = typeProperty.enumDisplayNames[typeProperty.enumValueIndex];

                bool foundedInAnimatorController = false;
                bool usedOnlyFromAnyState = false;
                ExistedTransitionParameter parameter = null;
                string validationMessage = null;
                parameter = _transitionsHelper.FindFirstMatch(nameProperty.stringValue, animatorControllerName, typeValue);
                if (parameter != null)
                {
                    foundedInAnimatorController = true;
                    usedOnlyFromAnyState = parameter.UsedOnlyFromAnyState;
                }

                // The format puts the controller before the type, e.g. "Tag1 (Empty: Bool =
                // False)".
                string label = string.Format("{0} ({2}: {1} = {3})", nameProperty.stringValue, typeValue, animatorControllerName, valueProperty.boolValue);
                validationMessage = _transitionsHelper.GetValidationMessageForParameter(foundedInAnimatorController, usedOnlyFromAnyState);

                float elementWidth = 18;
                float elementSpacer = 4;
                // The label takes the row width minus 18 px for the icon and a 4 px spacer.
                var width = rect.width - elementWidth - elementSpacer;
                EditorGUI.LabelField(new Rect(rect.x, rect.y, width, EditorGUIUtility.singleLineHeight), label);

                Rect subRect = new Rect(rect.x + width + elementSpacer, rect.y, elementWidth, EditorGUIUtility.singleLineHeight);
                var parameterIcon = new GUIContent(foundedInAnimatorController && usedOnlyFromAnyState ? _correctParameterIcon : _inconnectParameterIcon, validationMessage);
                GUI.Label(subRect, parameterIcon);
            }

            _animationsTransitionsParametersList = new ReorderableList(_configObject, parametersProperty, true, true, true, true);
            _animationsTransitionsParametersList.onAddCallback = item =>
            {
                var property = _configObject.FindProperty(nameof(SingleAvatarConfig.AnimationsTransitionsParameters));
                property.arraySize++;

                var newListItem = property.GetArrayElementAtIndex(property.arraySize - 1);
                var nameProperty = newListItem.FindPropertyRelative(nameof(AnimationTransitionParameter.Name));
                // New entries are named TagDefaultName plus the new size, with a type set to Bool
                // and value false, and are then selected.
                nameProperty.stringValue = SDK.Constants.TagDefaultName + property.arraySize.ToString();
                var typeProperty = newListItem.FindPropertyRelative(nameof(AnimationTransitionParameter.Type));
                typeProperty.enumValueIndex = (int)AnimatorControllerParameterType.Bool;
                var valueProperty = newListItem.FindPropertyRelative(nameof(AnimationTransitionParameter.Value));
                valueProperty.boolValue = false;

                _animationsTransitionsParametersList.index = property.arraySize - 1;
                _animationsTransitionsParametersList.Select(_animationsTransitionsParametersList.index);


                _configObject.ApplyModifiedProperties();
            };


            _animationsTransitionsParametersList.drawHeaderCallback = rect =>
                EditorGUI.LabelField(rect, $"Animations transitions parameters ({_animationsTransitionsParametersList.count} of {SingleAvatarExtensions.MaximumTransitionsParametersCount} parameters)");

            _animationsTransitionsParametersList.drawElementCallback = DrawElement;

            // Row height is the element's full property height plus 4 px.
            _animationsTransitionsParametersList.elementHeightCallback = index =>
                EditorGUI.GetPropertyHeight(parametersProperty.GetArrayElementAtIndex(index), true) + 4;
        }


        /// <summary>
        /// XOR flips only the given bits: 0b0101 ^ 0b0100 = 0b0001, and calling again with the same
        /// value restores 0b0101.
        /// </summary>
        private void ToggleTag(ulong bitValue)
        {
            _disabledTags ^= bitValue;
        }

        /// <summary>
        /// Returns an empty list for a null controller or one that is not an AnimatorController.
        /// Button names and external constants are counted as existing names, but the result is
        /// filtered down to the controller's Bool parameters, so only those are ever reported:
        /// Bools Wave and Sit with list [Wave] give [Sit].
        /// </summary>
        private List<AnimatorControllerParameter> GetMissingParametersFromAnimator(
            RuntimeAnimatorController controller, SerializedProperty transitionParameters)
        {
            if (controller == null)
                return new List<AnimatorControllerParameter>();

            AnimatorController animatorController = controller as AnimatorController;
            if (animatorController == null)
                return new List<AnimatorControllerParameter>();

            var userParameters = new List<string>();
            for (int index = 0; index < transitionParameters.arraySize; index++)
            {
                var parameter = transitionParameters.GetArrayElementAtIndex(index);
                var parameterName = parameter.FindPropertyRelative(nameof(AnimationTransitionParameter.Name)).stringValue;
                userParameters.Add(parameterName);
            }
            var requiredParams = animatorController.parameters.Where(p => p.type == AnimatorControllerParameterType.Bool).ToList();
            var existingAll = requiredParams.Select(p => p.name).ToList();
            existingAll.AddRange(_singleAvatarConfig.AnimationsButtons.Select(button => button.TransitionName));
            existingAll.Add(SDK.Constants.ExternalParameterAnimatorLeft);
            existingAll.Add(SDK.Constants.ExternalParameterAnimatorRight);
            existingAll.Add(SDK.Constants.ExternalParameterCrouching);
            existingAll.Add(SDK.Constants.ExternalParameterJumping);
            existingAll.Add(SDK.Constants.ExternalParameterShadowClone);
            var missing = existingAll.Except(userParameters);
            var missingResult = requiredParams.Where(p => missing.Contains(p.name)).ToList();
            return missingResult;
        }

    }
}
