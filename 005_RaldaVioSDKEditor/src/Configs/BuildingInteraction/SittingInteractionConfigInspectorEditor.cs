/*
 * Replaces the inspector of a sitting interaction config with a centred "open" button that opens
 * the building interaction window for it. When the config itself has been destroyed, the editor
 * also removes the config's sitting object.
 */
using RaldaVio.Bundles.Configs.BuildingInteraction;
using RaldaVio.SDK.Editor.Windows;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs.BuildingInteraction
{
    [CustomEditor(typeof(SittingInteractionConfig))]
    public class SittingInteractionConfigInspectorEditor : UnityEditor.Editor
    {
        private SittingInteractionConfig _target;

        public override void OnInspectorGUI()
        {
            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();

            if (GUILayout.Button("open"))
                (WindowGenerator.GenerateSDKWindow(SDKWindowType.BUILDING_INTERACTION) as BuildingInteractionWindow)
                    .Setup(_target);

            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();
        }

        private void OnEnable()
        {
            _target = target as SittingInteractionConfig;
        }

        public SittingInteractionConfig Target
        {
            get => _target;
            set => _target = value;
        }

        private void OnDestroy()
        {
            // Unity's == treats a destroyed object as null while ReferenceEquals still sees the
            // reference, so this branch runs only after the config has been destroyed.
            if (_target == null && !ReferenceEquals(_target, null) && _target.SittingTransform != null)
                DestroyImmediate(_target.SittingTransform.gameObject);
        }
    }
}
