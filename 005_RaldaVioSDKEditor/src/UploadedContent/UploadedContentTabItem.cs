/*
 * Draws one row of an editor list of uploaded asset bundles: a preview thumbnail, the creator's
 * nickname, the bundle name, its public or private state and a delete button. The constructor
 * builds the label styles, creates the delete button from those styles and starts loading the
 * preview from the network. The callback stores the texture once it arrives, so `DrawElement`
 * shows "No preview" until then. Pressing delete passes the bundle id to the callback supplied by
 * the owning list.
 */
using RaldaVio.Bundles;
using RaldaVio.Common.Response;
using RaldaVio.SDK.Editor.CustomGUI;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Managers;
using System;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.UploadedContent
{
    public class UploadedContentTabItem
    {
        #region Constructors
        public UploadedContentTabItem()
        {
        }

        /// <summary>
        /// Styles must exist before `InitButtons` runs, because the delete button is built from
        /// them.
        /// </summary>
        public UploadedContentTabItem(AssetBundleDTO item, Action<int> onDelete = null, Action<int, bool> onSwitchPrivacy = null)
        {
            _item = item;
            _onDelete = onDelete;

            // Both assets are loaded from editor resources by relative path; a failed load leaves
            // the field null.
            _previewBg = (Texture2D)EditorGUIUtility.Load("DORRANIX-FrameworkUpdate/PreviewBackground.png");
            _sourceSansPro_Regular = (Font)EditorGUIUtility.Load("DORRANIX-FrameworkUpdate/SourceSansPro-Regular.otf");

            // Each style is copied from the one before it and changes only the colour. Pressed
            // labels are black, normal labels are white, and disabled labels also keep white text
            // on hover.
            _pressedBtnLabelStyle = new GUIStyle(EditorStyles.boldLabel);
            _pressedBtnLabelStyle.fontSize = 15;
            _pressedBtnLabelStyle.alignment = TextAnchor.MiddleCenter;
            _pressedBtnLabelStyle.normal.textColor = Color.black;
            _pressedBtnLabelStyle.font = _sourceSansPro_Regular;

            _normalBtnLabelStyle = new GUIStyle(_pressedBtnLabelStyle);
            _normalBtnLabelStyle.normal.textColor = Color.white;

            _disabledBtnLabelStyle = new GUIStyle(_normalBtnLabelStyle);
            _disabledBtnLabelStyle.hover.textColor = Color.white;

            // Overrides of this virtual call run before any subclass constructor body, so they can
            // only rely on fields set above.
            InitButtons();

            // Starts a request that finishes later. Until `LoadPreviewCompleted` fires,
            // `_previewRef` stays null.
            LoadPreview(_item.Id);
        }
        #endregion Constructors

        #region Private Fields
        private Texture2D _previewBg;
        /// <summary>
        /// Set only by a successful preview load. While it is null, the text fallback is drawn.
        /// </summary>
        private Texture2D _previewRef;
        #endregion Private Fields

        #region Buttons
        private RadialButton _deleteBtn;
        #endregion Buttons

        #region System Variables
        private Font _sourceSansPro_Regular;
        protected GUIStyle _pressedBtnLabelStyle;
        protected GUIStyle _normalBtnLabelStyle;
        protected GUIStyle _disabledBtnLabelStyle;
        private GUIStyle _infoValueLabelStyle;
        #endregion System Variables

        #region Public Fields
        protected AssetBundleDTO _item;
        #endregion Public Fields

        #region Actions
        private Action<int> _onDelete;
        #endregion Actions

        #region Buttons Functionality
        private void PressDeleteButton()
        {
            _onDelete?.Invoke(_item.Id);
        }
        #endregion Buttons Functionality

        #region Public Functions
        public void DrawElement()
        {
            // A fresh style is built on every draw call rather than once in the constructor.
            _infoValueLabelStyle = new GUIStyle(EditorStyles.boldLabel);
            _infoValueLabelStyle.alignment = TextAnchor.MiddleCenter;
            _infoValueLabelStyle.fontSize = 13;
            _infoValueLabelStyle.fontStyle = FontStyle.Bold;
            _infoValueLabelStyle.wordWrap = true;
            _infoValueLabelStyle.normal.textColor = Color.white;
            _infoValueLabelStyle.hover.textColor = Color.white;

            // The outer horizontal group holds the whole row and is closed by the final
            // `EndHorizontal`. The nested horizontal and vertical groups reserve a 90-pixel-wide
            // cell for the thumbnail.
            EditorGUILayout.BeginHorizontal(GUILayout.Height(110), GUILayout.ExpandWidth(true));
            EditorGUILayout.BeginHorizontal(GUILayout.Height(110), GUILayout.Width(90), GUILayout.ExpandHeight(true));
            Rect bgRect = EditorGUILayout.BeginVertical(GUILayout.Height(90), GUILayout.Width(90), GUILayout.ExpandHeight(true));

            // The background is shifted down 10 pixels inside the reserved cell.
            Rect iconRect = new Rect(bgRect.x, bgRect.y + 10, bgRect.width, bgRect.height);
            GUI.DrawTexture(iconRect, _previewBg, ScaleMode.ScaleToFit);
            if (_previewRef != null)
            {
                // The preview is inset 3 pixels on each side, so 90 - 2 * 3 gives an 84 by 84
                // square. It is cropped to fill that square, with corners rounded by a radius of
                // 13.
                GUI.DrawTexture(new Rect(iconRect.x + 3, iconRect.y + 3, 84, 84), _previewRef, ScaleMode.ScaleAndCrop, true, 0, Color.white, 0, 13);
                GUILayout.FlexibleSpace();
            }
            else
            {
                // The flexible space comes before the label here and after the texture above,
                // which pushes the fallback text to the bottom of the cell.
                GUILayout.FlexibleSpace();
                GUILayout.Label("No preview", _infoValueLabelStyle);
            }
            EditorGUILayout.EndVertical();
            EditorGUILayout.EndHorizontal();

            GUILayout.FlexibleSpace();
            EditorGUILayout.BeginVertical(GUILayout.Height(110), GUILayout.Width(110));
            GUILayout.FlexibleSpace();
            GUILayout.Label(_item.Creator.Nickname, _infoValueLabelStyle);
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndVertical();

            GUILayout.FlexibleSpace();
            EditorGUILayout.BeginVertical(GUILayout.Height(110), GUILayout.Width(110));
            GUILayout.FlexibleSpace();
            GUILayout.Label(_item.Name, _infoValueLabelStyle);
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndVertical();

            GUILayout.FlexibleSpace();
            EditorGUILayout.BeginVertical(GUILayout.Height(110), GUILayout.Width(70));
            GUILayout.FlexibleSpace();
            GUILayout.Label(_item.IsPublic ? "Public" : "Private", _infoValueLabelStyle);
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndVertical();

            GUILayout.Space(10);
            // This vertical group is left open here and closed by the last `EndVertical` in
            // `DrawButtons`. Any override of that method must keep the same balance.
            EditorGUILayout.BeginVertical(GUILayout.Height(110), GUILayout.Width(110));
            GUILayout.FlexibleSpace();
            DrawButtons();
            GUILayout.Space(10);

            // Closes the row-wide horizontal group opened first in this method.
            EditorGUILayout.EndHorizontal();
        }
        #endregion Public Functions

        #region Private Functionalities
        
        private void LoadPreview(int id)
        {
            // The preview URL is built by inserting the bundle id into the format string.
            NetworkManager.TryLoadBundlePreview(string.Format(UrlHelper.BundlesPreviewLink, id), LoadPreviewCompleted);
        }

        private void LoadPreviewCompleted(ResponseObject response)
        {
            // The response is converted to a status. Any status other than success or error is
            // ignored.
            ResponseStatus status = (ResponseStatus)response;
            if (status == ResponseStatus.SUCCESS)
            {
                // `LoadImage` replaces the 2x2 placeholder with the decoded image at its own size.
                var texture = new Texture2D(2, 2);
                texture.LoadImage(response.RawData);
                texture.Apply();
                _previewRef = texture;
            }
            else if (status == ResponseStatus.ERROR)
            {
                // On error the preview stays null, so the row keeps showing "No preview".
                Debug.LogError("Load preview Error: " + response?.Error?.GetMessage());
                return;
            }
        }
        #endregion Private Functionalities

        #region Public Functionalities
        /// <summary>
        /// Returns -1 when the item is missing, as it is after the parameterless constructor.
        /// </summary>
        public int GetId => _item == null ? -1 : _item.Id;
        #endregion Public Functionalities

        #region Protected Functionality

        /// <summary>
        /// Used for init uploaded content item buttons.
        /// </summary>
        protected virtual void InitButtons()
        {
            // The null check stops repeated calls, including calls from overrides, from replacing
            // an existing button.
            if (_deleteBtn == null)
            {
                _deleteBtn = new RadialButton(ButtonsTextMessages.DELETE_BTN,
                    5,
                    new RadialButtonStyle(Color.white, new Color32(230, 42, 39, 255),
                        _pressedBtnLabelStyle, _normalBtnLabelStyle),
                    PressDeleteButton);
            }
        }

        /// <summary>
        /// DrawButtons buttons of uploaded content with options.
        /// </summary>
        protected virtual void DrawButtons()
        {
            // The rect of this group is handed to the button so it can position itself.
            var buttonSpaceRect = EditorGUILayout.BeginVertical(GUILayout.Width(100), GUILayout.Height(30), GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true));

            GUILayout.FlexibleSpace();
            _deleteBtn.DrawButton(buttonSpaceRect);
            GUILayout.FlexibleSpace();

            EditorGUILayout.EndVertical();
            GUILayout.FlexibleSpace();
            // Closes the vertical group that `DrawElement` opened just before calling this method.
            EditorGUILayout.EndVertical();
        }
        #endregion Protected Functionality
    }
}
