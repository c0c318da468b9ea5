/*
 * Edits a building interaction config through a type-specific editor that Setup picks from the
 * config's interaction type and initialises with that config. The window draws the editor's GUI in
 * a scroll view. While enabled, it also forwards scene view drawing to the editor, subscribing in
 * OnEnable and unsubscribing in OnDisable.
 */
using RaldaVio.Bundles.Configs.BuildingInteraction;
using RaldaVio.SDK.Editor.Configs.BuildingInteraction;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Windows
{
    public class BuildingInteractionWindow : SDKWindow
    {
        /// <summary>
        /// Stays null until Setup runs, and both GUI paths use ?. so they draw nothing before then.
        /// </summary>
        private BuildingInteractionEditorBase _interactionEditor;

        private Vector2 _scrollPos;

        public BuildingInteractionWindow()
        {
        }

        public override void OnEnable()
        {
            SceneView.duringSceneGui += SceneGUI;
        }

        public void Setup(RaldaVio.Bundles.Configs.BuildingInteraction.BuildingInteractionConfigBase interactionConfig)
        {
            // Door maps to the door editor and Sitting to the sitting editor, and each call
            // replaces the editor set by an earlier call.
            switch (interactionConfig.GetInteractionType)
            {
                case BuildingInteractionType.Door:
                    _interactionEditor = new DoorInteractionConfigEditor();
                    break;
                case BuildingInteractionType.Sitting:
                    _interactionEditor = new SittingInteractionConfigEditor();
                    break;
            }

            _interactionEditor.OnInit(interactionConfig);
        }

        public override void OnGUI()
        {
            DrawGUI();
        }

        private void SceneGUI(SceneView obj)
        {
            _interactionEditor?.OnSceneEditorGUI();
        }

        private void DrawGUI()
        {
            // The returned offset is kept in _scrollPos so the scroll position carries over to the
            // next OnGUI call.
            _scrollPos = EditorGUILayout.BeginScrollView(_scrollPos, EditorStyleHelper.Styles.ScrollViewStyle(), GUILayout.ExpandHeight(true));
            _interactionEditor?.OnEditorGUI();
            EditorGUILayout.EndScrollView();
        }

        public override void OnDisable()
        {
            SceneView.duringSceneGui -= SceneGUI;
        }
    }
}
