/*
 * Replaces the Unity inspector for a door interaction config with one centred "open" button that
 * opens the building interaction SDK window and hands it the inspected config.
 */
using RaldaVio.Bundles.Configs.BuildingInteraction;
using RaldaVio.SDK.Editor.Windows;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs.BuildingInteraction
{
    [CustomEditor(typeof(DoorInteractionConfig))]
    public class DoorInteractionConfigInspectorEditor : UnityEditor.Editor
    {
        private DoorInteractionConfig _target;

        private void OnEnable()
        {
            _target = target as DoorInteractionConfig;
        }

        public override void OnInspectorGUI()
        {
            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();

            // The generated window is cast to BuildingInteractionWindow and set up with the config
            // cached in OnEnable.
            if (GUILayout.Button("open"))
                (WindowGenerator.GenerateSDKWindow(SDKWindowType.BUILDING_INTERACTION) as
                    BuildingInteractionWindow)!.Setup(_target);

            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();
        }
    }
}
