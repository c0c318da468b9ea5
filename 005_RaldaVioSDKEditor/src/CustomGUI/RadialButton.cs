/*
 * Draws a rounded, textured IMGUI button and detects clicks itself from Event.current. DrawButton
 * picks the normal or the disabled RadialButtonStyle, paints that style's current background with
 * the given corner radius and lays out the label. It then runs a press and release state machine
 * kept in _isDown across OnGUI passes; a click is a mouse down and a mouse up that both fall
 * inside the rect. Pressing and dragging swap the normal style's look through SwitchStyle. The
 * labelled draw methods and the init methods are wrappers that set the label content or rebuild
 * the styles' textures.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.CustomGUI
{
    public class RadialButton
    {
        public bool IsEnabled { get => _isEnabled; set => _isEnabled = value; }
        
        /// <summary>
        /// Set by a mouse down inside the rect and cleared by a later mouse up, so a release counts
        /// as a click only if the press started on this button.
        /// </summary>
        private bool _isDown;
        private bool _isEnabled = true;
        private string _label;
        /// <summary>
        /// Once a labelled draw call sets it, it overrides _label for every later draw, plain
        /// DrawButton calls included.
        /// </summary>
        private GUIContent _labelContent;
        private Action _onClick;
        private RadialButtonStyle _buttonStyle;
        private RadialButtonStyle _disabledButtonStyle;
        private int _radius;

        public RadialButton()
        {
        }

        public RadialButton(string label, int radius, RadialButtonStyle buttonStyle, Action onClick = null,
            RadialButtonStyle disabledButtonStyle = null)
        {
            _label = label;
            _radius = radius;
            _buttonStyle = buttonStyle;
            _onClick = onClick;
            _disabledButtonStyle = disabledButtonStyle;
            _isDown = false;
        }

        /// <summary>
        /// Returns true only on the mouse up that completes a click, after running _onClick.
        /// </summary>
        public bool DrawButton(Rect btnRect)
        {
            RadialButtonStyle style = _buttonStyle;
            // Without a disabled style, a disabled button keeps the normal look but still ignores
            // input.
            if (_isEnabled == false)
            {
                if (_disabledButtonStyle != null)
                    style = _disabledButtonStyle;
            }

            // Draws with alpha blending, the texture's own aspect (0), no border and _radius as
            // the corner radius.
            GUI.DrawTexture(btnRect, style.CurrentBg, ScaleMode.StretchToFill, true, 0, Color.white, 0, _radius);

            GUILayout.FlexibleSpace();
            if (_labelContent != null)
                GUILayout.Label(_labelContent, style.CurrentLabelStyle);
            else
                GUILayout.Label(_label, style.CurrentLabelStyle);
            GUILayout.FlexibleSpace();

            // A disabled button returns before any input handling, so it never uses events or
            // changes its style.
            if (_isEnabled == false)
                return false;

            bool inside = btnRect.Contains(Event.current.mousePosition);
            if (Event.current.type == EventType.MouseDown && inside)
            {
                _isDown = true;
                _buttonStyle.SwitchStyle(true);
                // Using the event stops other controls from also reacting to this press.
                Event.current.Use();
            }

            if (Event.current.type == EventType.MouseUp && inside == false)
                _isDown = false;

            if (Event.current.type == EventType.MouseUp && inside)
            {
                _buttonStyle.SwitchStyle(false);

                // Of these checks only _isDown can still be false here, for example when the press
                // began outside the button and was released over it.
                if (inside && _isDown && Event.current.type == EventType.MouseUp)
                {
                    if (_onClick != null)
                        _onClick();
                    Event.current.Use();
                    _isDown = false;
                    return true;
                }
            }

            // Dragging off a held button shows the normal look, and dragging back on (below) shows
            // the pressed look again, so the look matches whether a release there would click.
            if (Event.current.type == EventType.MouseDrag)
            {
                if (_isDown && (inside == false))
                {
                    Event.current.Use();
                    _buttonStyle.SwitchStyle(false);
                }
            }

            if (Event.current.type == EventType.MouseDrag)
            {
                if (_isDown && inside)
                {
                    Event.current.Use();
                    _buttonStyle.SwitchStyle(true);
                }
            }
    
            return false;
        }
        
        /// <summary>
        /// Sets the label content and then draws; the click result is dropped, so callers of this
        /// method depend on _onClick.
        /// </summary>
        public void DrawButtonWithLabel(Rect btnRect, GUIContent label)
        {
            _labelContent = label;
            DrawButton(btnRect);
        }
        
        /// <summary>
        /// Rebuilds any missing background textures in both styles and skips a style that is null.
        /// </summary>
        public void InitStyles()
        {
            if (_buttonStyle != null) 
                _buttonStyle.Init();
            if (_disabledButtonStyle != null) 
                _disabledButtonStyle.Init();
        }
        
        /// <summary>
        /// Same as DrawButtonWithLabel.
        /// </summary>
        public void DrawButton(Rect btnRect, GUIContent label)
        {
            _labelContent = label;
            DrawButton(btnRect);
        }
        
        /// <summary>
        /// Same as InitStyles.
        /// </summary>
        public void Init()
        {
            if (_buttonStyle != null) 
                _buttonStyle.Init();
            if (_disabledButtonStyle != null) 
                _disabledButtonStyle.Init();
        }
        
        /// <summary>
        /// Same as DrawButtonWithLabel.
        /// </summary>
        public void DrawLabeledButton(Rect btnRect, GUIContent label)
        {
            _labelContent = label;
            DrawButton(btnRect);
        }
        
        /// <summary>
        /// Same as InitStyles.
        /// </summary>
        public void InitButtonStyles()
        {
            if (_buttonStyle != null) 
                _buttonStyle.Init();
            if (_disabledButtonStyle != null) 
                _disabledButtonStyle.Init();
        }
    }
}
