/*
 * Holds the normal and pressed looks of a RadialButton, each made of a background texture built
 * from a colour and a label GUIStyle, and exposes the active pair in CurrentBg and
 * CurrentLabelStyle. RadialButton reads those two fields when it draws and flips them with
 * SwitchStyle on press and release. Init can be called again at any time to rebuild textures that
 * have gone missing.
 */
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.CustomGUI
{
    public class RadialButtonStyle
    {
        private Color _pressed;
        private Color _normal;
        private Texture2D _pressedBg;
        private Texture2D _normalBg;
        public Texture2D CurrentBg;

        private GUIStyle _pressedLabelStyle;
        private GUIStyle _normalLabelStyle;
        public GUIStyle CurrentLabelStyle;
        
        public RadialButtonStyle()
        {
            // The defaults use EditorStyles.label for both states, so only the background changes
            // when the button is pressed.
            _pressed = Color.white;
            _normal = Color.gray;
            Init();
            _normalLabelStyle = EditorStyles.label;
            _pressedLabelStyle = EditorStyles.label;

            CurrentBg = _normalBg;
            CurrentLabelStyle = _normalLabelStyle;
        }

        public RadialButtonStyle(Color pressed, Color normal, GUIStyle pressedLabelStyle, 
            GUIStyle normalLabelStyle)
        {
            _pressed = pressed;
            _normal = normal;
            Init();
            _normalLabelStyle = normalLabelStyle;
            _pressedLabelStyle = pressedLabelStyle;

            CurrentBg = _normalBg;
            CurrentLabelStyle = _normalLabelStyle;
        }

        public void Init()
        {
            // This is Unity's overloaded null test, so a texture that has been destroyed also
            // counts as missing and is rebuilt from its colour.
            if (_pressedBg == null)
                _pressedBg = Helpers.GUIHelper.GetTextureWithColor(_pressed);
            if (_normalBg == null)
                _normalBg = Helpers.GUIHelper.GetTextureWithColor(_normal);

            // If the shown texture was lost, the style falls back to the normal background; this
            // applies even when the pressed texture was the one in use.
            if (CurrentBg == null)
                CurrentBg = _normalBg;
        }

        /// <summary>
        /// Picks the pressed or the normal pair of texture and label style; ApplyStyle and
        /// SetPressed below do exactly the same.
        /// </summary>
        public void SwitchStyle(bool isDown)
        {
            if (isDown)
            {
                CurrentBg = _pressedBg;
                CurrentLabelStyle = _pressedLabelStyle;
            }
            else
            {
                CurrentBg = _normalBg;
                CurrentLabelStyle = _normalLabelStyle;
            }
        }
        
        public void ApplyStyle(bool isDown)
        {
            if (isDown)
            {
                CurrentBg = _pressedBg;
                CurrentLabelStyle = _pressedLabelStyle;
            }
            else
            {
                CurrentBg = _normalBg;
                CurrentLabelStyle = _normalLabelStyle;
            }
        }
        
        public void SetPressed(bool isDown)
        {
            if (isDown)
            {
                CurrentBg = _pressedBg;
                CurrentLabelStyle = _pressedLabelStyle;
            }
            else
            {
                CurrentBg = _normalBg;
                CurrentLabelStyle = _normalLabelStyle;
            }
        }
    }
}
