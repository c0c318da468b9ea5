/*
 * Edits the sitting pose of a sitting interaction config through the building interaction editor
 * hooks. OnInit must run first: it binds the config, creates a child sitting transform when none
 * exists, and seeds the cached pose from it. OnEditorGUI shows the stored local pose and a toggle
 * for scene editing. While that toggle is on, OnSceneEditorGUI draws the facing direction and a
 * transform handle, then writes the handle's pose back to the sitting transform. The cached
 * position and rotation persist between scene passes, so the handle keeps its state while dragged.
 */
using RaldaVio.Bundles.Configs.BuildingInteraction;
using RaldaVio.SDK.Editor.Helpers;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs.BuildingInteraction
{
    public class SittingInteractionConfigEditor : BuildingInteractionEditorBase
    {
        private SittingInteractionConfig _interactionConfig;
        /// <summary>
        /// World-space pose edited by the scene handle, seeded in OnInit and copied back to the
        /// sitting transform on every scene pass.
        /// </summary>
        private Vector3 _sittingPos;
        private GUIStyle handLabel;
        private Quaternion _sittingRotation = Quaternion.identity;

        public override void OnInit(BuildingInteractionConfigBase interactionConfig)
        {
            // Callers must pass a SittingInteractionConfig, because any other type makes this cast
            // yield null and the next line then dereferences it.
            _interactionConfig = interactionConfig as SittingInteractionConfig;
            if (_interactionConfig.SittingTransform == null)
            {
                // The new child starts at the config's own position and rotation, so the handle
                // first appears on the config object.
                var go = new GameObject("Coordinate pos");
                _interactionConfig.SittingTransform = go.transform;
                _interactionConfig.SittingTransform.SetParent(_interactionConfig.transform);
                _interactionConfig.SittingTransform.position = _interactionConfig.transform.position;
                _interactionConfig.SittingTransform.rotation = _interactionConfig.transform.rotation;
            }

            // The handle edits these copies rather than the transform itself, so they must hold
            // the stored pose before the first scene pass.
            _sittingPos = _interactionConfig.SittingTransform.position;
            _sittingRotation = _interactionConfig.SittingTransform.rotation;
        }

        public override void OnEditorGUI()
        {
            EditorGUILayout.BeginVertical(EditorStyles.helpBox);
            GUILayout.Space(5);
            // Local values are relative to the config's transform, whereas the scene handle works
            // in world space.
            EditorGUILayout.LabelField("local position", _interactionConfig.SittingTransform.localPosition.ToString(),
                EditorStyles.boldLabel);
            GUILayout.Space(5);
            EditorGUILayout.LabelField("rotation", _interactionConfig.SittingTransform.localRotation.eulerAngles.ToString(),
                EditorStyles.boldLabel);
            GUILayout.Space(5);
            // The flag is passed by reference so the helper can flip it, and it gates the handles
            // in OnSceneEditorGUI.
            GUIHelper.DrawOpenButton("set sitting position", ref _interactionConfig.IsVisualise,
                EditorStyles.miniBoldLabel);

            if (_interactionConfig.IsVisualise)
                EditorGUILayout.HelpBox("Click the button on scene view and set sitting position",
                    MessageType.Info);
            
            EditorGUILayout.EndVertical();
        }

        private void DrawLookingDirection()
        {
            handLabel = new GUIStyle(EditorStyles.whiteLargeLabel);
            handLabel.alignment = TextAnchor.MiddleCenter;
            handLabel.fontStyle = FontStyle.Bold;
            handLabel.contentOffset = new Vector2(-10, 0);
            handLabel.normal.textColor = Color.cyan;

            var position = _interactionConfig.SittingTransform.position;
            // The endpoint lies 1.3 units along the sitting transform's local forward, in world
            // space. For example, a transform at the origin facing world +X gives (1.3, 0, 0).
            var endPos = position +
                         _interactionConfig.SittingTransform.TransformDirection(Vector3.forward * 1.3f);

            Handles.DrawLine(position, endPos);
            Handles.Label(endPos, "Sitting \n direction", handLabel);
        }

        public override void OnSceneEditorGUI()
        {
            if (!_interactionConfig.IsVisualise) return;
            if (_interactionConfig.SittingTransform != null)
            {
                DrawLookingDirection();
                
                // Dragging updates the cached pose, and copying it back on each call keeps the
                // child transform in step with the handle.
                Handles.TransformHandle(ref _sittingPos, ref _sittingRotation);
                _interactionConfig.SittingTransform.position = _sittingPos;
                _interactionConfig.SittingTransform.rotation = _sittingRotation;
            }
        }
    }
}
