/*
 * Draws a horizontal progress bar that works as a click-and-drag slider in IMGUI, writes the
 * chosen number back through a ref parameter and shows it in a label beside the bar. Each draw
 * call reads Event.current. A mouse down inside the bar starts tracking, that press or a later
 * drag sets the value from the mouse x position, and any mouse up ends tracking. The tracking flag
 * is kept on the instance, so the same CustomSliderField must be kept and drawn on every OnGUI
 * pass, and every slider drawn through one instance shares that flag. The four public methods have
 * identical bodies.
 */
using System;
using UnityEditor;
using UnityEngine;
using Event = UnityEngine.Event;

namespace RaldaVio.SDK.Editor.CustomGUI
{
    public class CustomSliderField
    {
        /// <summary>
        /// True from a mouse down inside the bar until the next mouse up anywhere; it keeps its
        /// value across OnGUI calls.
        /// </summary>
        private bool _buttonClicked = false;
        /// <summary>
        /// The fraction of max that the bar shows; it is recomputed on every call and carries
        /// nothing from one call to the next.
        /// </summary>
        private float _progressValue;

        public CustomSliderField()
        {
        }
        
        /// <summary>
        /// The value changes only while a press that began on the bar is held. Otherwise it passes
        /// through unchanged, even when it lies outside min..max.
        /// </summary>
        public void DrawSlaiderField(ref float value, string label, float min = 0, float max = 100)
        {
            Rect progressRect = EditorGUILayout.BeginHorizontal(SMEditorSkin.Instance.SliderStyle);
            bool inside2 = progressRect.Contains(Event.current.mousePosition);
            if (Event.current.type == EventType.MouseDown && inside2)
            {
                _buttonClicked = true;
            }

            // A mouse up is not tested against the bar, so releasing outside it still ends the
            // drag, and dragging past either end keeps updating the value until then.
            if (Event.current.type == EventType.MouseUp)
            {
                _buttonClicked = false;
            }

            // Including MouseDown lets a single click jump the value straight to the clicked spot.
            if (_buttonClicked && (Event.current.type == EventType.MouseDrag || Event.current.type == EventType.MouseDown))
            {
                // The position maps linearly from 0 at the bar's left edge to max at its right
                // edge, is clamped to min..max and is rounded to 2 decimals; min does not shift
                // the mapping. Example: bar x 50, width 200, max 100 and mouse x 150 give
                // (150-50)/200*100 = 50, while mouse x 20 gives -15, which is clamped to a min of
                // 0.
                value = (float) Math.Round(Mathf.Clamp((Event.current.mousePosition.x - progressRect.x) / progressRect.width * max, min, max), 2);
            }

            // Example: a value of 25 with a max of 100 gives 0.25.
            _progressValue = value / max;

            GUILayout.FlexibleSpace();
            // The bar fill is clamped to 0..1 and always carries the caption "Slider"; the label
            // beside it carries the real name.
            EditorGUI.ProgressBar(progressRect, (float) Math.Round(Mathf.Clamp(_progressValue, 0f, 1f), 2), "Slider");
            GUILayout.FlexibleSpace();
            // The label clamps only what it shows; if no drag happened, the ref value keeps
            // whatever was passed in.
            GUILayout.Label($"{label}: {Math.Round(Mathf.Clamp(value, min, max), 2)}");
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();
        }
        
        /// <summary>
        /// Same body as DrawSlaiderField.
        /// </summary>
        public void DrawSliderFieldNegativeRange(ref float value, string label, float min = 0, float max = 100)
        {
            Rect progressRect = EditorGUILayout.BeginHorizontal(SMEditorSkin.Instance.SliderStyle);
            bool inside2 = progressRect.Contains(Event.current.mousePosition);
            if (Event.current.type == EventType.MouseDown && inside2)
            {
                _buttonClicked = true;
            }

            if (Event.current.type == EventType.MouseUp)
            {
                _buttonClicked = false;
            }

            if (_buttonClicked && (Event.current.type == EventType.MouseDrag || Event.current.type == EventType.MouseDown))
            {
                value = (float) Math.Round(Mathf.Clamp((Event.current.mousePosition.x - progressRect.x) / progressRect.width * max, min, max), 2);
            }

            _progressValue = value / max;

            GUILayout.FlexibleSpace();
            EditorGUI.ProgressBar(progressRect, (float) Math.Round(Mathf.Clamp(_progressValue, 0f, 1f), 2), "Slider");
            GUILayout.FlexibleSpace();
            GUILayout.Label($"{label}: {Math.Round(Mathf.Clamp(value, min, max), 2)}");
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();
        }

        /// <summary>
        /// Same body as DrawSlaiderField.
        /// </summary>
        public void DrawSliderFieldInvertedRange(ref float value, string label, float min = 0, float max = 100)
        {
            Rect progressRect = EditorGUILayout.BeginHorizontal(SMEditorSkin.Instance.SliderStyle);
            bool inside2 = progressRect.Contains(Event.current.mousePosition);
            if (Event.current.type == EventType.MouseDown && inside2)
            {
                _buttonClicked = true;
            }

            if (Event.current.type == EventType.MouseUp)
            {
                _buttonClicked = false;
            }

            if (_buttonClicked && (Event.current.type == EventType.MouseDrag || Event.current.type == EventType.MouseDown))
            {
                value = (float) Math.Round(Mathf.Clamp((Event.current.mousePosition.x - progressRect.x) / progressRect.width * max, min, max), 2);
            }

            _progressValue = value / max;

            GUILayout.FlexibleSpace();
            EditorGUI.ProgressBar(progressRect, (float) Math.Round(Mathf.Clamp(_progressValue, 0f, 1f), 2), "Slider");
            GUILayout.FlexibleSpace();
            GUILayout.Label($"{label}: {Math.Round(Mathf.Clamp(value, min, max), 2)}");
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();
        }

        /// <summary>
        /// Same body as DrawSlaiderField.
        /// </summary>
        public void DrawSliderFieldHighRange(ref float value, string label, float min = 0, float max = 100)
        {
            Rect progressRect = EditorGUILayout.BeginHorizontal(SMEditorSkin.Instance.SliderStyle);
            bool inside2 = progressRect.Contains(Event.current.mousePosition);
            if (Event.current.type == EventType.MouseDown && inside2)
            {
                _buttonClicked = true;
            }

            if (Event.current.type == EventType.MouseUp)
            {
                _buttonClicked = false;
            }

            if (_buttonClicked && (Event.current.type == EventType.MouseDrag || Event.current.type == EventType.MouseDown))
            {
                value = (float) Math.Round(Mathf.Clamp((Event.current.mousePosition.x - progressRect.x) / progressRect.width * max, min, max), 2);
            }

            _progressValue = value / max;

            GUILayout.FlexibleSpace();
            EditorGUI.ProgressBar(progressRect, (float) Math.Round(Mathf.Clamp(_progressValue, 0f, 1f), 2), "Slider");
            GUILayout.FlexibleSpace();
            GUILayout.Label($"{label}: {Math.Round(Mathf.Clamp(value, min, max), 2)}");
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();
        }
    }
}
