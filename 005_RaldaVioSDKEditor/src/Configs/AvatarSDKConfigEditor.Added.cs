/*
 * Members the avatar inspector pieces call and no piece defines: the editor resources folder, the box style,
 * the callbacks of the animation parameter, menu button and animator action lists, and the static reset of the
 * running eye movement test that the bundle builder calls before it builds.
 */
using RaldaVio.Bundles.Configs;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class AvatarSDKConfigEditor
    {
        // Editor resources of the avatar inspector; the shared icons lie one folder up
        private const string UIEditorName = "avatar/";
        /// <summary>
        /// Resolved at compile time, so UIEditorName must stay a const; every avatar resource is
        /// looked up under this folder.
        /// </summary>
        private const string AssetsDir = "dorranix-editors/" + UIEditorName;

        /// <summary>
        /// Width and height both equal CLEAR_BUTTON_WIDTH, so these buttons are square and match
        /// the clear button.
        /// </summary>
        private const float BUTTON_HEIGHT = CLEAR_BUTTON_WIDTH;
        private const float BUTTON_WIDTH = CLEAR_BUTTON_WIDTH;

        /// <summary>
        /// Read on each access instead of cached, so it follows whatever skin is active while
        /// drawing.
        /// </summary>
        private GUIStyle VerticalBoxStyle => GUI.skin.box;

        private enum GUIButton { Auto }

        /// <summary>
        /// The label is the member's own name, so Auto shows as "Auto".
        /// </summary>
        private static GUIContent GetButtonContent(GUIButton button) => new GUIContent(button.ToString());

        // A face tracking parameter sharing its blendshape with others, named by the parameter's blendshape
        private class DuplicateNameMessageData
        {
            public int originalBlendshapeIndex;
            public string[] facetrackingBlendshapes;

            /// <summary>
            /// The parameter id indexes the blendshape names; filled from the ARKit list, id 17
            /// gives "jawopen". An id outside the array throws.
            /// </summary>
            public string GetSharingParameterName(int parameterId) => facetrackingBlendshapes[parameterId];
        }

        /// <summary>
        /// Static, so the bundle builder can call it without an inspector instance; it does nothing
        /// when no eye movement test editor is set.
        /// </summary>
        public static void ResetActiveEyeMovementTest()
        {
            if (_eyeMovementTestEditor != null)
            {
                _eyeMovementTestEditor.ResetEyeMovementTest();
            }
        }

        #region Animation parameters list

        private void DrawParameterListHeader(Rect rect, string title)
        {
            EditorGUI.LabelField(rect, title);
        }

        private void DrawParameterListElement(SerializedProperty parametersProperty, Rect rect, int index)
        {
            var element = parametersProperty.GetArrayElementAtIndex(index);
            // nameof ties the label to the Name field, so renaming the field cannot break the
            // lookup silently.
            EditorGUI.LabelField(rect, element.FindPropertyRelative(nameof(TransitionParameter.Name)).stringValue);
        }

        private float GetParameterListElementHeight(SerializedProperty parametersProperty, int index)
        {
            // One text line plus 4 pixels of spacing, the same height for every element.
            return EditorGUIUtility.singleLineHeight + 4;
        }

        private void DrawParameterListReorder(ReorderableList list)
        {
            // Writes the reordered array back before reselecting, so the selection points at the
            // moved element in the stored data.
            _configObject.ApplyModifiedProperties();
            list.Select(list.index);
        }

        private void DrawParameterListObjectPicker(ReorderableList list)
        {
            BundleConfig.AnimationsConfig.Parameters.Add(new TransitionParameter());
            // The new parameter was added to the config object, not the serialized copy; without
            // Update the list would not show it and count would be stale.
            _configObject.Update();
            list.index = list.count - 1;
        }

        private bool CanAddParameterListElement(ReorderableList list)
        {
            // Hides adding once the list holds the maximum parameter count.
            return list.count < AnimationsConfig.MAX_PARAMETERS_COUNT;
        }

        #endregion

        #region Menu buttons list

        private void DrawButtonsListHeader(SerializedProperty buttonsProperty, Rect rect)
        {
            EditorGUI.LabelField(rect, "Buttons");
        }

        private void DrawButtonsListElement(SerializedProperty buttonsProperty, Rect rect, int index, bool isActive, bool isFocused)
        {
            var element = buttonsProperty.GetArrayElementAtIndex(index);
            EditorGUI.LabelField(rect, element.FindPropertyRelative(nameof(MenuButton.Name)).stringValue);
        }

        private void AddButtonsListElement(SerializedProperty buttonsProperty, ReorderableList list)
        {
            // Adds to the parameter selected in the parameters list; with no selection the index
            // is -1 and this throws.
            BundleConfig.AnimationsConfig.Parameters[_animationsParametersList.index].Buttons.Add(new MenuButton());
            _configObject.Update();
            list.index = list.count - 1;
        }

        #endregion

        #region Animator actions list

        private void DrawAnimatorActionsHeader(Rect rect)
        {
            EditorGUI.LabelField(rect, "Animator Actions");
        }

        private void DrawAnimatorActionElement(Rect rect, int index, bool isActive, bool isFocused)
        {
            EditorGUI.LabelField(rect, "Action " + (index + 1));
        }

        private float GetAnimatorActionElementHeight(int index)
        {
            return EditorGUIUtility.singleLineHeight + 4;
        }

        private void HandleAddAnimatorAction(ReorderableList list)
        {
            // Growing arraySize makes Unity copy the last element's values into the new slot;
            // ApplyModifiedProperties then stores it.
            list.serializedProperty.arraySize++;
            _configObject.ApplyModifiedProperties();
            list.index = list.count - 1;
        }

        private bool CanAddAnimatorAction(ReorderableList list)
        {
            // Stops adding at the gesture config's action limit.
            return list.count < GesturesConfig.MAX_ANIMATOR_ACTIONS_COUNT;
        }

        #endregion
    }
}
