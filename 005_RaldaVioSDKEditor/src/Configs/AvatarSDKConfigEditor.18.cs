using System;
using System.Collections.Generic;
using System.Linq;
using RaldaVio.Bundles.Avatars;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Editor.Helpers;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class AvatarSDKConfigEditor : BundleSDKConfigEditorBase<AvatarSDKConfig, AvatarConfig, AvatarSDKConfigExtension>
    {
        public void DrawTransitionParameter(TransitionParameter parameter)
        {
            EditorGUILayout.BeginVertical(EditorStyles.helpBox);
            EditorGUILayout.LabelField("Transition");

            EditorGUILayout.Space(5);

            Vector2 diapasons = MenuButtonDiapasons.GetDiapasons(parameter.ValueType);

            List<ExistedTransitionParameter> existedParameters = _transitionsHelper.GetNotUsedTransitions(BundleConfig.AnimationsConfig.Parameters);
            List<TransitionParameter> transitions = new List<TransitionParameter> { parameter };
            foreach (ExistedTransitionParameter existed in existedParameters)
            {
                TransitionParameter existedParameter = _transitionsHelper.ConvertParameter(existed);
                transitions.Add(existedParameter);
            }


            List<string> parametersNames = new List<string>();

            foreach (TransitionParameter trParameter in transitions)
            {
                string animator = trParameter.Animator != null && trParameter.Animator.runtimeAnimatorController != null ? trParameter.Animator.runtimeAnimatorController.name : "#NULL#";
                string parameterString = $"{trParameter.Name}_{trParameter.ValueType} [ Animator: {animator} ] [ Net Synced: {trParameter.NetworkSynced} ]";

                parametersNames.Add(parameterString);
            }

            int selectedIndex = 0;
            int newSelectedIndex = EditorGUILayout.Popup("Used parameters", selectedIndex, parametersNames.ToArray());

            if (newSelectedIndex != selectedIndex)
            {
                TransitionParameter selectedParameter = transitions[newSelectedIndex];
                parameter.Name = selectedParameter.Name;
                parameter.Animator = selectedParameter.Animator;
                parameter.ValueType = selectedParameter.ValueType;
                parameter.DefaultValue = selectedParameter.DefaultValue;
            }


            if (parameter.ValueType == TransitionValueType.Bool)
            {
                bool value = parameter.DefaultValue != 1.0f;
                value = EditorGUILayout.Toggle("Default value", value);

                parameter.DefaultValue = value ? 0.0f : 1.0f;
            }
            else
            {
                parameter.DefaultValue = EditorGUILayout.Slider("Default value", parameter.DefaultValue, diapasons.x, diapasons.y);
            }

            parameter.NetworkSynced = EditorGUILayout.Toggle("Network Synced", parameter.NetworkSynced);

            EditorGUILayout.Space(5);

            if (parameter.Animator != null && parameter.Animator.runtimeAnimatorController != null && GUILayout.Button("Select Animator", GUILayout.Height(20)))
            {
                EditorGUIUtility.PingObject(parameter.Animator.gameObject);
            }

            EditorGUILayout.EndVertical();
        }

        private float DrawSlider(string label, float value, float minValue, float maxValue)
        {
            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.LabelField(label, GUILayout.Width(EditorGUIUtility.labelWidth));
            Rect sliderRect = GUILayoutUtility.GetRect(GUIContent.none, GUI.skin.horizontalSlider);

            if (minValue < 0)
            {
                DrawSliderMark(sliderRect, 0.5f, minValue, maxValue);
            }

            float newValue = GUI.HorizontalSlider(sliderRect, value, minValue, maxValue);
            EditorGUILayout.EndHorizontal();

            return newValue;
        }

        private void DrawFaceTrackerSection()
        {
            BeginSection("Face Tracker Settings", 5);
            DrawLipTracking();
            DrawAnimationsSettings();
            DrawGesturesSettings();
            DrawEyeMovementSettings();
            DrawFaceTrackingSettings();
            EndSection();
        }

        private void DrawGesturesSettings()
        {
            BeginSection("Gestures Settings", 3);
            BundleConfig.Gender = (AvatarGenderType)EditorGUILayout.EnumPopup("Gender", BundleConfig.Gender);
            EndSection();
        }

        private void OnAddButtonClicked(ReorderableList list)
        {
            UpdateButtonsListForSelectedParameter();

            _animationsButtonsList.index = _animationsButtonsList.count - 1;
            _animationsButtonsList.Select(_animationsButtonsList.index, false);

            _configObject.ApplyModifiedProperties();
        }

        private void ShowTagsMenu()
        {
            GenericMenu menu = new GenericMenu();

            int selectedCount = Extension.CountSelectedFlags();

            menu.AddItem(new GUIContent("None"), selectedCount == 0, () =>
            {
                BundleConfig.Tags = 0;
            });

            menu.AddSeparator("");

            foreach (string tagName in _tagNames)
            {
                AvatarTagType bitValue = (AvatarTagType)Enum.Parse(typeof(AvatarTagType), tagName);
                bool isSelected = (BundleConfig.Tags & (ulong)bitValue) != 0;

                if (!isSelected && selectedCount >= 3)
                {
                    menu.AddDisabledItem(new GUIContent(tagName), false);
                    continue;
                }

                menu.AddItem(new GUIContent(tagName), isSelected, () =>
                {
                    if (isSelected)
                    {
                        BundleConfig.Tags &= ~(ulong)bitValue;
                    }
                    else
                    {
                        BundleConfig.Tags |= (ulong)bitValue;
                    }
                });
            }

            menu.ShowAsContext();
        }

        private void ApplyEyeMovementTest(EyeMovementConfig eyeMovement)
        {
            if (!_eyeMovementTestIsStarted)
            {
                StartEyeMovementTest(eyeMovement);
            }

            if (IsEyeMovementUseBones(eyeMovement))
            {
                ApplyEyeMovementTestToBones(eyeMovement);
            }

            if (IsEyeMovementUseBlendShapes(eyeMovement))
            {
                ApplyEyeMovementTestToBlendShapes(eyeMovement);
            }

            if (eyeMovement.BlinkType != BlinkingType.BlendShapes)
            {
                return;
            }

            ApplyEyeCloseTestToBlendShapes(eyeMovement);
        }

        private void DrawEyeMovementTestBlendShapes(EyeMovementConfig eyeMovement)
        {
            if (_eyeMovementTestMesh == null)
            {
                return;
            }

            float test = GetEyeMovementTestHorizontal();
            float value = Mathf.Abs(test) * eyeMovement.GazeRangeHorizontal * 100;

            bool isPositive = test > 0;

            SetEyeMovementTestWeight(eyeMovement.EyeLookInLeft, isPositive ? value : 0);
            SetEyeMovementTestWeight(eyeMovement.EyeLookOutLeft, isPositive ? 0 : value);
            SetEyeMovementTestWeight(eyeMovement.EyeLookInRight, isPositive ? 0 : value);
            SetEyeMovementTestWeight(eyeMovement.EyeLookOutRight, isPositive ? value : 0);

            bool isPositiveVertical = _eyeMovementTestVertical > 0;
            float maxVertical = isPositiveVertical ? eyeMovement.GazeRangeVertical.y : eyeMovement.GazeRangeVertical.x;
            float vertical = Mathf.Abs(_eyeMovementTestVertical) * maxVertical * 100;

            SetEyeMovementTestWeight(eyeMovement.EyeLookUpLeft, isPositiveVertical ? vertical : 0);
            SetEyeMovementTestWeight(eyeMovement.EyeLookUpRight, isPositiveVertical ? vertical : 0);
            SetEyeMovementTestWeight(eyeMovement.EyeLookDownLeft, isPositiveVertical ? 0 : vertical);
            SetEyeMovementTestWeight(eyeMovement.EyeLookDownRight, isPositiveVertical ? 0 : vertical);
        }

        protected override void DrawTagsInternal()
        {
            if (_tagNames == null)
            {
                _tagNames = Enum.GetNames(typeof(AvatarTagType)).Where(name => name != AvatarTagType.None.ToString() && name != "#ERROR#").ToArray();
            }

            EditorGUILayout.HelpBox("Here you can select Tags of your Avatar.\n" +
                                    "This information could by used buy users to find his perfect Avatar.\n" +
                                    "Any info will help users! May be in the future Advances Search Tags functionality will ba avaible :)", MessageType.Info);

            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.LabelField("Selected avatar tags:", GUILayout.Width(EditorGUIUtility.labelWidth));

            int selectedCount = Extension.CountSelectedFlags();

            string tagsString = selectedCount == 0 ? "Add tags..." : GetSelectedTagsString();

            if (EditorGUILayout.DropdownButton(new GUIContent(tagsString), FocusType.Passive))
            {
                ShowTagsMenu();
            }

            EditorGUILayout.EndHorizontal();

            (bool isCorrect, string message) = Extension.ValidateTagsCount(selectedCount);

            if (!isCorrect)
            {
                EditorGUILayout.HelpBox(message, MessageType.Warning);
            }
        }

        public void DrawMenuButton(MenuButton menuButton, TransitionValueType valueType)
        {
            EditorGUILayout.BeginVertical(EditorStyles.helpBox);

            menuButton.Name = EditorGUILayout.TextField("Name", menuButton.Name);
            menuButton.Type = (MenuButtonType)EditorGUILayout.EnumPopup("Type", menuButton.Type);

            Vector2 diapasons = MenuButtonDiapasons.GetDiapasons(valueType);

            if (menuButton.Type == MenuButtonType.Range)
            {
                if (menuButton.MinTransitionValue < diapasons.x)
                {
                    menuButton.MinTransitionValue = diapasons.x;
                }

                if (menuButton.MaxTransitionValue > diapasons.y)
                {
                    menuButton.MaxTransitionValue = diapasons.y;
                }

                string diapasonText = $"Diapason: {(float)System.Math.Round(menuButton.MinTransitionValue, 2)}/{(float)System.Math.Round(menuButton.MaxTransitionValue, 2)}";

                if (valueType == TransitionValueType.Bool)
                {
                    EditorGUILayout.LabelField("Will not be affected");
                }
                else
                {
                    EditorGUILayout.MinMaxSlider(
                        diapasonText,
                        ref menuButton.MinTransitionValue,
                        ref menuButton.MaxTransitionValue,
                        diapasons.x,
                        diapasons.y);
                }

                if (valueType == TransitionValueType.Int || valueType == TransitionValueType.Bool)
                {
                    menuButton.MinTransitionValue = Mathf.Round(menuButton.MinTransitionValue);
                    menuButton.MaxTransitionValue = Mathf.Round(menuButton.MaxTransitionValue);
                }
            }
            else if (valueType == TransitionValueType.Bool)
            {
                bool value = menuButton.TransitionValue != 1.0f;
                value = EditorGUILayout.Toggle("Value", value);

                menuButton.TransitionValue = value ? 0.0f : 1.0f;
            }
            else
            {
                menuButton.TransitionValue = EditorGUILayout.Slider("Transition value", menuButton.TransitionValue, diapasons.x, diapasons.y);
            }

            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.LabelField("Icon:");
            EditorGUI.BeginChangeCheck();
            menuButton.Icon = (Texture2D)EditorGUILayout.ObjectField(menuButton.Icon, typeof(Texture2D), false, GUILayout.Height(150), GUILayout.Width(150));
            if (EditorGUI.EndChangeCheck() && !menuButton.IsIconValid())
            {
                EditorUtility.DisplayDialog("Invalid Icon", "Icon must be in PNG and have both dimensions as a power of two (e.g., 32x32, 64x64, 128x128)", "Okay");
            }
            EditorGUILayout.EndHorizontal();

            EditorGUILayout.EndVertical();
        }

        private void DrawAnimationsSettings()
        {
            SyncMainAnimatorRef();

            EditorGUILayout.BeginVertical(EditorStyles.helpBox);
            GUIHelper.DrawOpenButton("Animations Settings", ref Target.AnimationsIsOpen, EditorStyles.boldLabel);

            if (!Target.AnimationsIsOpen)
            {
                EditorGUILayout.EndVertical();
                return;
            }

            Animator[] animators = BundleConfig.GetComponentsInChildren<Animator>();

            _transitionsHelper.SetupExistedTransitionParameters(animators);

            if (BundleConfig.AnimationsConfig == null)
            {
                BundleConfig.AnimationsConfig = new AnimationsConfig();

                EditorGUILayout.EndVertical();
                return;
            }

            AnimationsConfig animationsConfig = BundleConfig.AnimationsConfig;

            EditorGUILayout.Space(10);
            EditorGUILayout.HelpBox("Here you can Setup behaviour of different Animator Parameters and Buttons Menu related to these Parameters.\n" +
                                    "Buttons with name started from \"AA_\" will not be shown in Avatar's Menu itself, so you can use them at your own convenience.", MessageType.Info);

            EditorGUILayout.Space(-5);
            if (GUILayout.Button("I do not see Some Parameters/New Created Parameters to add...", GUILayout.Height(-2)))
            {
                List<ExistedTransitionParameter> existedParameters = _transitionsHelper.GetNotUsedTransitions(BundleConfig.AnimationsConfig.Parameters);
                if (existedParameters != null && existedParameters.Count > 0)
                {
                    foreach (ExistedTransitionParameter existed in existedParameters)
                    {
                        TransitionParameter existedParameter = _transitionsHelper.ConvertParameter(existed);
                        animationsConfig.Parameters.Add(existedParameter);
                    }
                }
                else
                {
                    Debug.Log("Already have all Avatar Animator parameters!");
                }
            }

            GUILayout.Space(-50);

            int parametersCost = animationsConfig.CalculateParametersCost();
            int maxCost = 36;
            float barCost = (float)parametersCost / maxCost;

            Rect progressBar = EditorGUILayout.GetControlRect(false, 20);
            EditorGUI.ProgressBar(progressBar, barCost, $"Total Animations cost: [{parametersCost}/{maxCost}]");

            if (_configObject == null || _animationsParametersList == null)
            {
                EditorGUILayout.EndVertical();
                return;
            }

            EditorGUI.BeginChangeCheck();
            _configObject.Update();

            _animationsParametersList.DoLayoutList();

            EditorGUILayout.BeginVertical();

            EditorGUILayout.Space(-8);

            if (animationsConfig.Parameters.Count > 0 && _animationsParametersList.count > 0 && _animationsParametersList.index != -1)
            {
                TransitionParameter parameter = animationsConfig.Parameters[_animationsParametersList.index];

                if (parameter != null)
                {
                    DrawTransitionParameter(parameter);

                    UpdateButtonsListForSelectedParameter();

                    if (_animationsButtonsList != null)
                    {
                        EditorGUILayout.Space(-15);
                        _animationsButtonsList.DoLayoutList();

                        if (parameter.Buttons.Count > 0 && _animationsButtonsList.count > _animationsButtonsList.index && _animationsButtonsList.index != -1)
                        {
                            EditorGUILayout.LabelField("Menu Button Settings:");
                            MenuButton menuButton = parameter.Buttons[_animationsButtonsList.index];

                            if (menuButton != null)
                            {
                                DrawMenuButton(menuButton, parameter.ValueType);
                            }
                        }
                    }
                }
            }

            if (EditorGUI.EndChangeCheck())
            {
                _configObject.ApplyModifiedProperties();
            }

            EditorGUILayout.EndVertical();
            EditorGUILayout.EndVertical();
        }
    }
}
