/*
 * Draws several parts of the avatar config inspector: a labelled slider, the face tracker section,
 * the tag picker, a preview of gaze blend shapes and the editor for one menu button. Tags live as
 * a ulong bit mask in BundleConfig.Tags. DrawTagsInternal shows the current selection on a
 * dropdown button, and ShowTagsMenu sets or clears single bits from menu callbacks that run after
 * the user picks an item. DrawMenuButton edits the MenuButton object directly and keeps its values
 * inside the range returned for the parameter's value type.
 */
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

        /// <summary>
        /// Draws the label at the standard label width and puts the slider in the rest of the row.
        /// It returns the new value, so the caller must assign it back.
        /// </summary>
        private float DrawSlider(string label, float value, float minValue, float maxValue)
        {
            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.LabelField(label, GUILayout.Width(EditorGUIUtility.labelWidth));
            // One rect is reserved here so that the mark and the slider share the same area.
            Rect sliderRect = GUILayoutUtility.GetRect(GUIContent.none, GUI.skin.horizontalSlider);

            if (minValue < 0)
            {
                // The mark is drawn before the slider, so the slider paints over it. This only
                // happens when the minimum is negative.
                DrawSliderMark(sliderRect, 0.5f, minValue, maxValue);
            }

            float newValue = GUI.HorizontalSlider(sliderRect, value, minValue, maxValue);
            EditorGUILayout.EndHorizontal();

            return newValue;
        }

        private void DrawFaceTrackerSection()
        {
            // Each BeginSection must be matched by the EndSection below it. The subsections appear
            // in the order they are called.
            BeginSection("Face Tracker Settings", 5);
            DrawLipTracking();
            DrawAnimationsSettings();
            DrawGesturesSettings();
            DrawEyeMovementSettings();
            DrawFaceTrackingSettings();
            EndSection();
        }

        private void OnAddButtonClicked(ReorderableList list)
        {
            // The list argument is not used. The buttons list is rebuilt first, and then its last
            // entry becomes the selection.
            UpdateButtonsListForSelectedParameter();

            _animationsButtonsList.index = _animationsButtonsList.count - 1;
            _animationsButtonsList.Select(_animationsButtonsList.index, false);

            _configObject.ApplyModifiedProperties();
        }

        private void ShowTagsMenu()
        {
            GenericMenu menu = new GenericMenu();

            // The count is taken once, when the menu opens. The callbacks below do not recount it.
            int selectedCount = Extension.CountSelectedFlags();

            // "None" shows as checked only when no bit is set, and choosing it clears the whole
            // mask.
            menu.AddItem(new GUIContent("None"), selectedCount == 0, () =>
            {
                BundleConfig.Tags = 0;
            });

            menu.AddSeparator("");

            foreach (string tagName in _tagNames)
            {
                // Each name is parsed back to its enum value, which is used as a bit. For example,
                // a tag with value 4 counts as selected when Tags is 6, because 6 & 4 = 4.
                AvatarTagType bitValue = (AvatarTagType)Enum.Parse(typeof(AvatarTagType), tagName);
                bool isSelected = (BundleConfig.Tags & (ulong)bitValue) != 0;

                // Once the limit is reached, every unselected tag is disabled. Selected tags stay
                // enabled so they can still be removed.
                if (!isSelected && selectedCount >= AvatarSDKConfigExtension.TAGS_MAX_COUNT)
                {
                    menu.AddDisabledItem(new GUIContent(tagName), false);
                    continue;
                }

                // Both isSelected and bitValue are captured fresh on each pass of the loop. A
                // click therefore toggles exactly this tag's bit, based on its state when the menu
                // was built.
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

        private void DrawEyeMovementTestBlendShapes(EyeMovementConfig eyeMovement)
        {
            // _eyeMovementTestMesh is set by SaveEyeMovementTestWeights. Without it there is no
            // mesh to preview on.
            if (_eyeMovementTestMesh == null)
            {
                return;
            }

            float test = GetEyeMovementTestHorizontal();
            // Worked example: with a test value of -0.5, GazeRangeHorizontal 0.8 and
            // BLENDSHAPE_WEIGHT_MAX at 100, the weight is 0.5 × 0.8 × 100 = 40. That weight goes
            // on EyeLookOutLeft and EyeLookInRight.
            float value = Mathf.Abs(test) * eyeMovement.GazeRangeHorizontal * BLENDSHAPE_WEIGHT_MAX;

            // A positive value turns both eyes the same way: In on the left eye and Out on the
            // right eye. A test value of exactly 0 takes the negative branch, but value is then 0,
            // so all four weights are 0.
            bool isPositive = test > 0;

            SetEyeMovementTestWeight(eyeMovement.EyeLookInLeft, isPositive ? value : 0);
            SetEyeMovementTestWeight(eyeMovement.EyeLookOutLeft, isPositive ? 0 : value);
            SetEyeMovementTestWeight(eyeMovement.EyeLookInRight, isPositive ? 0 : value);
            SetEyeMovementTestWeight(eyeMovement.EyeLookOutRight, isPositive ? value : 0);

            bool isPositiveVertical = _eyeMovementTestVertical > 0;
            // Up and down use separate limits: y for up and x for down. Example: with -0.25 and x
            // = 0.6, each down shape gets 0.25 × 0.6 × BLENDSHAPE_WEIGHT_MAX.
            float maxVertical = isPositiveVertical ? eyeMovement.GazeRangeVertical.y : eyeMovement.GazeRangeVertical.x;
            float vertical = Mathf.Abs(_eyeMovementTestVertical) * maxVertical * BLENDSHAPE_WEIGHT_MAX;

            SetEyeMovementTestWeight(eyeMovement.EyeLookUpLeft, isPositiveVertical ? vertical : 0);
            SetEyeMovementTestWeight(eyeMovement.EyeLookUpRight, isPositiveVertical ? vertical : 0);
            SetEyeMovementTestWeight(eyeMovement.EyeLookDownLeft, isPositiveVertical ? 0 : vertical);
            SetEyeMovementTestWeight(eyeMovement.EyeLookDownRight, isPositiveVertical ? 0 : vertical);
        }

        protected override void DrawTagsInternal()
        {
            // The tag names are built once, on the first draw. The None entry and the "#ERROR#"
            // name are left out.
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

            // A placeholder label is shown when no tag is selected. Otherwise the button shows the
            // selected tag names.
            string tagsString = selectedCount == 0 ? "Add tags..." : GetSelectedTagsString();

            if (EditorGUILayout.DropdownButton(new GUIContent(tagsString), FocusType.Passive))
            {
                ShowTagsMenu();
            }

            EditorGUILayout.EndHorizontal();

            (bool isCorrect, string message) = Extension.ValidateTagsCount(selectedCount);

            // The count is checked again after drawing, but a warning appears only when
            // ValidateTagsCount reports a failure.
            if (!isCorrect)
            {
                EditorGUILayout.HelpBox(message, MessageType.Warning);
            }
        }

        public void DrawMenuButton(MenuButton menuButton, TransitionValueType valueType)
        {
            // The fields are written straight onto menuButton, not through a SerializedProperty.
            // The diapasons vector supplies the allowed range: x is the minimum and y is the
            // maximum.
            EditorGUILayout.BeginVertical(EditorStyles.helpBox);

            menuButton.Name = EditorGUILayout.TextField("Name", menuButton.Name);
            menuButton.Type = (MenuButtonType)EditorGUILayout.EnumPopup("Type", menuButton.Type);

            Vector2 diapasons = MenuButtonDiapasons.GetDiapasons(valueType);

            if (menuButton.Type == MenuButtonType.Range)
            {
                // The stored limits are clamped into the range before drawing. This keeps values
                // saved under another value type inside the slider's bounds.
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
                    // For Bool no slider is shown, but the clamping above and the rounding below
                    // still run.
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

                // Int and Bool limits are rounded to whole numbers, so 2.6 becomes 3. Mathf.Round
                // sends halves to the even number, so 2.5 becomes 2.
                if (valueType == TransitionValueType.Int || valueType == TransitionValueType.Bool)
                {
                    menuButton.MinTransitionValue = Mathf.Round(menuButton.MinTransitionValue);
                    menuButton.MaxTransitionValue = Mathf.Round(menuButton.MaxTransitionValue);
                }
            }
            else if (valueType == TransitionValueType.Bool)
            {
                // A bool is stored as a float: any nonzero value reads as true, and it is written
                // back as exactly 1 or 0.
                bool value = menuButton.TransitionValue != 0.0f;
                value = EditorGUILayout.Toggle("Value", value);

                menuButton.TransitionValue = value ? 1.0f : 0.0f;
            }
            else
            {
                menuButton.TransitionValue = EditorGUILayout.Slider("Transition value", menuButton.TransitionValue, diapasons.x, diapasons.y);
            }

            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.LabelField("Icon:");
            // The change check wraps only the icon field, so the dialog opens only when the icon
            // was just changed and IsIconValid fails. The new icon is kept either way.
            EditorGUI.BeginChangeCheck();
            menuButton.Icon = (Texture2D)EditorGUILayout.ObjectField(menuButton.Icon, typeof(Texture2D), false, GUILayout.Height(150), GUILayout.Width(150));
            if (EditorGUI.EndChangeCheck() && !menuButton.IsIconValid())
            {
                EditorUtility.DisplayDialog("Invalid Icon", "Icon must be in PNG and have both dimensions as a power of two (e.g., 32x32, 64x64, 128x128)", "Okay");
            }
            EditorGUILayout.EndHorizontal();

            EditorGUILayout.EndVertical();
        }

    }
}
