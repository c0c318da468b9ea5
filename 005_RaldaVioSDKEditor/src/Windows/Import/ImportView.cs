/*
 * Draws a square drop target for one content category and reports hover changes and drops through
 * two callbacks. The background swaps between the normal and hover textures. OnMouseOver fires
 * only when the hover state changes, and OnDroppedFiles fires only for a drop inside the box.
 * OnDroppedFiles receives only the category, not the dropped paths.
 */
using System;
using RaldaVio.Bundles;
using RaldaVio.SDK.Editor.Helpers;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Windows.Import
{
    public class ImportView
    {
        public Action<CategoryType> OnDroppedFiles = null;
        public Action<bool> OnMouseOver = null;
        
        private Texture2D _normalBG;
        private Texture2D _hoverBG;
        private Texture2D _viewBG;
        
        private CategoryType _bundleType;
        
        public void DrawImportView()
        {
            string txt = string.Empty;
            // Any category other than these three leaves the label empty.
            var bundleType = _bundleType;
            if (bundleType == CategoryType.Avatars)
            {
                txt = "Avatar";
            }
            else if (bundleType == CategoryType.Worlds)
            {
                txt = "World";
            }
            else if (bundleType == CategoryType.BuildingItems)
            {
                txt = "Item";
            }

            GUIStyle style = new GUIStyle(EditorStyles.label);
            style.fontSize = 20;
            style.alignment = TextAnchor.MiddleCenter;
            // The rect returned here is reused below for the hover and drop hit tests.
            Rect _importView = EditorGUILayout.BeginHorizontal( new GUILayoutOption[] { GUILayout.Width(150), GUILayout.Height(150)});
            GUI.DrawTexture(_importView, _viewBG, ScaleMode.ScaleToFit);
            
            GUIHelper.CenterLabel(txt, style, 0, 0, 0, 0);
            
            EditorGUILayout.EndHorizontal();
            
            // Hover is checked only during Repaint, after the old texture was already drawn, so
            // the swap shows on the next redraw; comparing with the current texture makes
            // OnMouseOver fire once per enter or leave.
            if (Event.current.type == EventType.Repaint)
            {
                if (_importView.Contains(Event.current.mousePosition))
                {
                    if (_viewBG != _hoverBG)
                    {
                        OnMouseOver?.Invoke(true);
                        _viewBG = _hoverBG;
                    }
                }
                else
                {
                    if (_viewBG != _normalBG)
                    {
                        OnMouseOver?.Invoke(false);
                        _viewBG = _normalBG;
                    }
                }
            }

            // A drop counts as DragExited with the cursor still inside the box.
            if(Event.current.type == EventType.DragExited)
            {
                if (_importView.Contains(Event.current.mousePosition))
                {
                    OnDroppedFiles?.Invoke(_bundleType);
                }
            }
        }
        public ImportView( CategoryType bundleType, Texture2D normalBG, Texture2D hoverBG)
        {
            _bundleType  = bundleType;
            _normalBG = normalBG;
            _hoverBG = hoverBG;
            _viewBG = _normalBG;
        }

        /// <summary>
        /// Leaves both textures null and the category at its default value.
        /// </summary>
        public ImportView()
        {
        }
    }
}
