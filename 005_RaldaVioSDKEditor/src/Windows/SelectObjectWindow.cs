/*
 * Editor window that lets the user pick one Transform from beneath a given parent, either by
 * browsing a foldable tree or by filtering all descendants by name. Setup must run before the
 * first OnGUI pass. It stores the parent, a selection callback and a predicate returning whether a
 * Transform may be chosen plus a message, and it builds the row tint textures. Each OnGUI pass
 * draws a search field and then the tree or the flat result list; both toggle the shared
 * _selectedObject when a row name is clicked. The Select button passes that object to the callback
 * and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaldaVio.SDK.Editor.Helpers;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Windows
{
    public class SelectObjectWindow : SDKWindow
    {
        private Vector2 _scrollPos;
        private Transform _parent;
        private string _searchByName;
        /// <summary>
        /// Last search text actually applied to filtering; comparing it with _searchByName reveals
        /// when the typed text has changed.
        /// </summary>
        private string _searchByNameRx;
        private bool _isHaveChild;
        /// <summary>
        /// Transforms whose entries are expanded in the tree; this keeps fold state across OnGUI
        /// passes.
        /// </summary>
        private List<Transform> _foldOut;

        private Action<Transform> _onSelected;
        /// <summary>
        /// Returns (allowed, message); the message is shown in the footer when the check fails.
        /// </summary>
        private Func<Transform, (bool, string)> _isCanSelect;

        private Texture _hoverTexture;
        private Texture _selectTexture;
        private Texture _isCanSelectTexture;
        private Transform _selectedObject;

        /// <summary>
        /// Parent is dereferenced here, so it must not be null. Calling Setup again resets search,
        /// fold state and textures, but leaves any previous selection in place.
        /// </summary>
        public void Setup(Transform parent, Action<Transform> onSelected, Func<Transform, (bool, string)> isCanSelect)
        {
            _parent = parent;
            _onSelected = onSelected;
            _isCanSelect = isCanSelect;
            // Evaluated only once, so children added to the parent later still leave the
            // placeholder label showing.
            _isHaveChild = _parent.childCount > 0;
            _foldOut = new List<Transform>();
            _searchByName = string.Empty;
            _searchByNameRx = string.Empty;
            // Tints are translucent black for hover, translucent blue for the selected row, and
            // translucent white for rows the predicate rejects.
            _hoverTexture = GUIHelper.GetTextureWithColor(new Color(0f, 0f, 0f, 0.2f));
            _selectTexture = GUIHelper.GetTextureWithColor(new Color(0f, 0f, 1f, 0.5f));
            _isCanSelectTexture = GUIHelper.GetTextureWithColor(new Color(1f, 1f, 1f, 0.5f));
        }

        /// <summary>
        /// Closing on focus loss means clicking elsewhere cancels the pick without invoking the
        /// callback.
        /// </summary>
        public override void OnLostFocus()
        {
            CloseWindow();
        }

        public override void OnGUI()
        {
            if (!_isHaveChild)
            {
                EditorGUILayout.BeginVertical(GUI.skin.box);
                GUIHelper.CenterLabel("Select object from scene", EditorStyles.boldLabel);
                EditorGUILayout.EndVertical();
                return;
            }

            EditorGUILayout.BeginVertical(GUI.skin.box);
            {
                #region search

                EditorGUILayout.BeginHorizontal(GUILayout.ExpandWidth(true));
                _searchByName = EditorGUILayout.TextField(_searchByName);
                EditorGUILayout.BeginVertical(GUILayout.Width(20f));
                GUILayout.Space(-0.5f);
                // Clearing resets both search strings and the selection. Dropping keyboard focus
                // lets the text field display the emptied value instead of keeping its edit
                // buffer.
                if (GUILayout.Button("×"))
                {
                    _searchByName = string.Empty;
                    _searchByNameRx = string.Empty;
                    _selectedObject = null;
                    GUI.FocusControl(string.Empty);
                }
                EditorGUILayout.EndVertical();
                EditorGUILayout.EndHorizontal();

                #endregion

                _scrollPos = EditorGUILayout.BeginScrollView(_scrollPos, GUI.skin.box);
                {
                    // Any non-empty text switches from the tree to the flat name-filtered list.
                    if (!string.IsNullOrEmpty(_searchByName))
                        ShowObjectHierarchyByName(_parent);
                    else
                        ShowObjectHierarchy(_parent);
                }
                EditorGUILayout.EndScrollView();

                EditorGUILayout.BeginHorizontal();
                {
                    GUILayout.FlexibleSpace();

                    // The predicate also runs when nothing is selected, so it receives null and
                    // must accept it. With a selection that passes, the Select button shows. With
                    // no selection and a passing check, "NONE" shows. In every other case the
                    // predicate's message shows.
                    var check = _isCanSelect(_selectedObject);
                    if (_selectedObject != null && check.Item1)
                    {
                        if (GUILayout.Button("Select"))
                        {
                            _onSelected?.Invoke(_selectedObject);
                            CloseWindow();
                        }
                    }
                    else if (check.Item1)
                    {
                        GUILayout.Label("NONE", EditorStyles.boldLabel);
                    }
                    else
                    {
                        GUILayout.Label(check.Item2, EditorStyles.boldLabel);
                    }

                    GUILayout.FlexibleSpace();
                }
                EditorGUILayout.EndHorizontal();
            }
            EditorGUILayout.EndVertical();
        }

        private bool IsMatchSearch(Transform x)
        {
            // Case-insensitive substring match against the applied filter. An empty filter matches
            // every name.
            return x.name.ToLower().Contains(_searchByNameRx.ToLower());
        }

        private bool IsEntryOpen(Transform t)
        {
            return _foldOut.Contains(t);
        }

        /// <summary>
        /// Draws one level of children and recurses into expanded ones, so each nested level adds
        /// another 15 px of indent.
        /// </summary>
        private void ShowObjectHierarchy(Transform parent)
        {
            var objCount = parent.childCount;
            // Children are copied into a list first and then drawn in index order.
            var children = new List<Transform>();
            for (var i = 0; i < objCount; i++)
            {
                children.Add(parent.GetChild(i));
            }
            GUILayout.BeginVertical();
            {
                foreach (var current in children)
                {
                    if (current.parent == null)
                        continue;

                    var check = _isCanSelect(current).Item1;

                    var rec = EditorGUILayout.BeginVertical();
                    // Hover is tinted only during Repaint, only for rows the predicate allows, and
                    // never on the selected row.
                    if (Event.current.type == EventType.Repaint && rec.Contains(Event.current.mousePosition) && current != _selectedObject && check)
                    {
                        GUI.DrawTexture(rec, _hoverTexture);
                    }

                    // Rejected rows are greyed out but can still be clicked. The selected tint
                    // wins over this one, and the footer then shows the rejection message instead
                    // of Select.
                    if (!check && current != _selectedObject)
                    {
                        GUI.DrawTexture(rec, _isCanSelectTexture);
                    }

                    if (current == _selectedObject)
                    {
                        GUI.DrawTexture(rec, _selectTexture);
                    }

                    // Open state is read from _foldOut, may be flipped by the +/- button below,
                    // and is written back after the row is drawn.
                    var isOpen = IsEntryOpen(current);

                    EditorGUILayout.BeginHorizontal();
                    {
                        // Rows with children get a 15 px indent plus the toggle. Leaves get a 30
                        // px indent instead.
                        if (current.childCount > 0)
                        {
                            EditorGUILayout.BeginHorizontal();
                            GUILayout.Space(15);
                            if (GUILayout.Button(isOpen ? "-" : "+", EditorStyles.label, GUILayout.Width(10)))
                                isOpen = !isOpen;
                            GUILayout.Space(2);
                            if (GUILayout.Button(current.name, EditorStyles.label))
                            {
                                // Clicking the name of the already selected object deselects it.
                                if  (_selectedObject == current)
                                    _selectedObject = null;
                                else
                                    _selectedObject = current;
                            }
                            EditorGUILayout.EndHorizontal();
                        }
                        else
                        {
                            EditorGUILayout.BeginHorizontal();
                            GUILayout.Space(30);
                            if (GUILayout.Button(current.name, EditorStyles.label))
                            {
                                if (_selectedObject == current)
                                    _selectedObject = null;
                                else
                                    _selectedObject = current;
                            }
                            EditorGUILayout.EndHorizontal();
                        }
                    }
                    EditorGUILayout.EndHorizontal();

                    EditorGUILayout.EndVertical();

                    // Updating _foldOut here makes a toggle click take effect on the next pass and
                    // persist afterwards.
                    if (isOpen)
                    {
                        if (!_foldOut.Contains(current))
                            _foldOut.Add(current);

                        // The recursive call sits inside a horizontal group with a 15 px spacer,
                        // so indentation accumulates with depth.
                        if (current.parent == parent)
                        {
                            EditorGUILayout.BeginHorizontal();
                            GUILayout.Space(15);
                            ShowObjectHierarchy(current);
                            EditorGUILayout.EndHorizontal();
                        }
                    }
                    else
                    {
                        if (_foldOut.Contains(current))
                            _foldOut.Remove(current);
                    }
                }
            }
            GUILayout.EndVertical();
        }

        private void ShowObjectHierarchyByName(Transform parent)
        {
            // When the typed text changes, the filter is synced and the selection is cleared. A
            // row selected under the old text is therefore not kept.
            if (_searchByNameRx != _searchByName)
            {
                _searchByNameRx = _searchByName;
                _selectedObject = null;
            }

            // GetComponentsInChildren with true includes inactive objects and the parent itself,
            // so the parent can appear in search results even though the tree never lists it.
            var objects = parent.GetComponentsInChildren<Transform>(true).ToList()
                .Where(IsMatchSearch)
                .ToList();


            // "NO RESULT" is centred in the scroll view when nothing matches.
            if (objects == null || objects.Count <= 0)
            {
                EditorGUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                GUILayout.Label("NO RESULT");
                GUILayout.FlexibleSpace();
                EditorGUILayout.EndHorizontal();
                return;
            }

            GUILayout.BeginVertical();
            {
                // Results form a flat list with a 10 px indent and no foldouts, using the same
                // tinting and click-to-toggle selection as the tree.
                foreach (var current in objects)
                {
                    var check = _isCanSelect(current).Item1;

                    var rec = EditorGUILayout.BeginVertical();
                    if (Event.current.type == EventType.Repaint && rec.Contains(Event.current.mousePosition) && current != _selectedObject && check)
                    {
                        GUI.DrawTexture(rec, _hoverTexture);
                    }

                    if (!check && current != _selectedObject)
                    {
                        GUI.DrawTexture(rec, _isCanSelectTexture);
                    }

                    if (current == _selectedObject)
                    {
                        GUI.DrawTexture(rec, _selectTexture);
                    }

                    EditorGUILayout.BeginHorizontal();
                    {
                        GUILayout.Space(10);
                        if (GUILayout.Button(current.name, EditorStyles.label))
                        {
                            if (_selectedObject == current)
                                _selectedObject = null;
                            else
                                _selectedObject = current;
                        }
                    }
                    EditorGUILayout.EndHorizontal();

                    EditorGUILayout.EndVertical();
                }
            }
            GUILayout.EndVertical();
        }
    }
}
