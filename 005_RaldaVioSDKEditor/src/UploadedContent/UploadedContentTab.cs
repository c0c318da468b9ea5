/*
 * Draws a collapsible Unity editor panel that lists the uploaded bundles of one category, fetched
 * from a server. Clicking the header opens the panel and sends a GET request. The completion
 * callback clears the item list, deserializes a `List<T>` and wraps each entry in an
 * `UploadedContentTabItem` that holds `OnDeleteItem` as its delete callback. `DrawContent` must
 * run inside editor GUI code. It rebuilds its styles on every call and temporarily swaps the
 * global skin's scrollbar styles while the list is drawn.
 */
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using RaldaVio.SDK.Clients;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Managers;
using RaldaVio.Common.Response;
using RaldaVio.Bundles;
using RaldaVio.SDK.Editor.Styles;
using RaldaVio.Helpers;

namespace RaldaVio.SDK.Editor.UploadedContent
{
    /// <summary>
    /// T is the element type the response's content field is deserialized into, so it must match
    /// what the server returns for this category.
    /// </summary>
    public class UploadedContentTab<T> where T : AssetBundleDTO
    {
        #region MEMBERS

        /// <summary>
        /// Stays null until `ClearTab` first runs, because the constructor does not create it.
        /// `SetupTabContent` adds to it without a null check, so loading relies on `ClearTab`
        /// running first, as the success branch of `LoadTabContentCompleted` does.
        /// </summary>
        protected List<UploadedContentTabItem> _content;
        protected CategoryType _tabType;

        private Texture2D _contentBg;
        private Texture2D _devideLineBg;
        private Texture2D _openContentTab;
        private Texture2D _closeContentTab;

        private Texture2D _verticalScrollBg;
        private Texture2D _verticalScrollThumbBg;
        private Texture2D _emptyBg;

        private GUIStyle _manageUploadedLabelStyle;
        private GUIStyle _infoValueLabelStyle;

        private GUIStyle _infoLabelStyle;


        private GUIStyle _verticalScrollStyle;
        private GUIStyle _verticalScrollThumbStyle;
        private GUIStyle _verticalScrollDisabledButtons;

        private Font _sourceSansPro_Regular;

        private Vector2 _contentPos;

        private Rect _mainRect;

        /// <summary>
        /// Blocks a second request while one is in flight. It is reset by `SetupTabContent` on
        /// success and directly on error.
        /// </summary>
        protected bool _isContentLoading;
        /// <summary>
        /// Cached item count shown in the header while the tab is closed, because closing empties
        /// `_content`. It is updated by `SetupTabContent` and `OnDeleteItem`.
        /// </summary>
        protected int _contentCount;

        #endregion
        #region PROPERTIES

        private string GetTabTitle
        {
            get
            {
                return _tabType.GetDisplayName();
            }
        }

        /// <summary>
        /// Separates "loaded" from "waiting". `ClearTab` sets it false and `SetupTabContent` sets
        /// it true, and `DrawContent` picks between the list, "There are no items" and "Loading..."
        /// from it.
        /// </summary>
        public bool IsSetContent { get; set; }

        public bool IsHaveContent => GetContentCount > 0;

        /// <summary>
        /// When closed it returns the cached count; when open it returns the live list size. For
        /// example, after 7 items load and the tab is closed, `ClearTab` empties the list but the
        /// header still reads "(7)".
        /// </summary>
        public int GetContentCount
        {
            get
            {
                if (!IsOpenTab)
                    return _contentCount;

                if (_content == null)
                    return 0;

                return _content.Count;
            }
        }

        public bool IsOpenTab { get; private set; }

        #endregion
        #region UNITY METHODS

        /// <summary>
        /// Loads fonts and textures by editor resource path. GUI styles are not built here but in
        /// `InitGUIStyles`, which `DrawContent` calls.
        /// </summary>
        public UploadedContentTab(CategoryType tabType)
        {
            _contentBg = GUIHelper.GetTextureWithColor(new Color32(64, 69, 74, 255));
            _devideLineBg = GUIHelper.GetTextureWithColor(Color.white);

            _sourceSansPro_Regular = (Font)EditorGUIUtility.Load("Fonts/SourceSansPro/Source Sans Pro Regular.otf");

            _openContentTab = (Texture2D)EditorGUIUtility.Load("UploadedContent/OpenContent.png");
            _closeContentTab = (Texture2D)EditorGUIUtility.Load("UploadedContent/CloseContent.png");

            _verticalScrollBg = (Texture2D)EditorGUIUtility.Load("UploadedContent/VerticalScroll.png");
            _verticalScrollThumbBg = (Texture2D)EditorGUIUtility.Load("UploadedContent/VerticalScrollThumb.png");
            _emptyBg = (Texture2D)EditorGUIUtility.Load("UploadedContent/StopButton.png");

            _tabType = tabType;

            _contentPos = Vector2.zero;

            _isContentLoading = false;
            _contentCount = 0;
        }

        /// <summary>
        /// Runs on every `DrawContent` call and builds fresh copies of the base styles. The up/down
        /// button style has zero width and height, so the custom scrollbar shows no arrow buttons.
        /// </summary>
        private void InitGUIStyles()
        {
            _manageUploadedLabelStyle = new GUIStyle(StyleBag.TitleLabel);
            _manageUploadedLabelStyle.fontSize = 12;
            _manageUploadedLabelStyle.fontStyle = FontStyle.Normal;
            _manageUploadedLabelStyle.alignment = TextAnchor.MiddleLeft;
            _manageUploadedLabelStyle.normal.textColor = Color.white;
            _manageUploadedLabelStyle.font = _sourceSansPro_Regular;

            _infoValueLabelStyle = new GUIStyle(_manageUploadedLabelStyle);
            _infoValueLabelStyle.alignment = TextAnchor.MiddleCenter;
            _infoValueLabelStyle.fontSize = 13;
            _infoValueLabelStyle.fontStyle = FontStyle.Bold;

            _infoLabelStyle = new GUIStyle(StyleBag.TitleLabel);
            _infoLabelStyle.normal.textColor = new Color32(186, 185, 193, 255);
            _infoLabelStyle.hover.textColor = new Color32(186, 185, 193, 255);
            _infoLabelStyle.fontStyle = FontStyle.Bold;
            _infoLabelStyle.alignment = TextAnchor.MiddleCenter;
            _infoLabelStyle.fontSize = 10;

            // Copies of the skin's scrollbar styles with textures swapped in; they are installed
            // into `GUI.skin` only while the item list is drawn.
            _verticalScrollStyle = new GUIStyle(GUI.skin.verticalScrollbar);
            _verticalScrollStyle.normal.background = _verticalScrollBg;
            _verticalScrollStyle.fixedWidth = 8;

            _verticalScrollThumbStyle = new GUIStyle(GUI.skin.verticalScrollbarThumb);
            _verticalScrollThumbStyle.normal.background = _verticalScrollThumbBg;
            _verticalScrollThumbStyle.fixedWidth = 6;

            _verticalScrollDisabledButtons = new GUIStyle(GUI.skin.verticalScrollbarUpButton);
            _verticalScrollDisabledButtons.normal.background = _emptyBg;
            _verticalScrollDisabledButtons.fixedWidth = 0;
            _verticalScrollDisabledButtons.fixedHeight = 0;
        }

        #endregion
        #region METHODS

        public void DrawContent()
        {
            InitGUIStyles();

            if (IsOpenTab)
            {
                // An open tab with items gets a fixed 515 px height. An open tab that is empty or
                // still loading sizes between 30 and 50 px.
                int maxHeight = IsHaveContent ? 515 : 50;
                int minHeight = IsHaveContent ? 515 : 30;
                _mainRect = EditorGUILayout.BeginVertical(GUILayout.MinHeight(minHeight), GUILayout.MaxHeight(maxHeight), GUILayout.ExpandWidth(true));
            }
            else
            {
                _mainRect = EditorGUILayout.BeginVertical(GUILayout.MinHeight(30), GUILayout.ExpandWidth(true));
            }

            // The background fills the rect returned by `BeginVertical`, with a corner radius of
            // 20.
            GUI.DrawTexture(_mainRect, _contentBg, ScaleMode.StretchToFill, true, 0, Color.white, 0, 20);
            GUILayout.Space(5);

            EditorGUILayout.BeginHorizontal();
            GUILayout.Space(10);

            // The header is a button drawn as a label, showing "Title (n)". Opening starts a load,
            // and closing clears the list while `_contentCount` keeps the count for the header.
            if (GUILayout.Button(GetTabTitle + " (" + GetContentCount.ToString() + ")", EditorStyles.label, GUILayout.ExpandWidth(true)))
            {
                IsOpenTab = !IsOpenTab;

                if (IsOpenTab)
                    LoadTabContent();
                else
                    ClearTab();
            }

            EditorGUILayout.BeginHorizontal(GUILayout.Width(20));
            if (IsOpenTab)
                GUILayout.Label(_closeContentTab);
            else
                GUILayout.Label(_openContentTab);
            EditorGUILayout.EndHorizontal();

            GUILayout.Space(10);
            EditorGUILayout.EndHorizontal();

            GUILayout.Space(5);

            if (IsOpenTab)
            {
                GUILayout.Space(5);
                EditorGUILayout.BeginHorizontal();
                GUILayout.Space(30);
                GUILayout.Label(_tabType.GetDisplayName(), _infoLabelStyle);
                GUILayout.FlexibleSpace();
                // The middle column header shows the category's allowed extensions in upper case,
                // read from the content settings for `_tabType`.
                GUILayout.Label(ContentSettingsClient.GetContentFormat(_tabType).AllowExtensions.ToString().ToUpper(), _infoLabelStyle);
                GUILayout.FlexibleSpace();
                GUILayout.Label(StringHelper.GetLoadType(_tabType, IsOpenTab), _infoLabelStyle);
                GUILayout.FlexibleSpace();
                GUILayout.Label("Date", _infoLabelStyle);
                GUILayout.Space(50);
                GUILayout.Label("Size", _infoLabelStyle);
                // Trailing padding depends on item count: 5 items give 65 px, 4 or fewer give 55
                // px.
                GUILayout.Space(GetContentCount > 4 ? 65 : 55);
                EditorGUILayout.EndHorizontal();

                GUILayout.Space(5);

                // Three states: loaded with items, loaded but empty, and waiting for (or failed)
                // loading.
                if (IsSetContent && IsHaveContent)
                {
                    // The current skin styles are saved so they can be put back after the scroll
                    // view. Without the restore at the end of this block, other editor GUI would
                    // keep the custom scrollbar.
                    var defaultScroll = GUI.skin.verticalScrollbar;
                    var defaultThumb = GUI.skin.verticalScrollbarThumb;
                    var defaultUp = new GUIStyle(GUI.skin.verticalScrollbarUpButton);
                    var defaultDown = new GUIStyle(GUI.skin.verticalScrollbarDownButton);

                    // `BeginScrollView` reads its scrollbar styles from `GUI.skin`, so they are
                    // replaced globally for the duration of the list.
                    GUI.skin.verticalScrollbar = _verticalScrollStyle;
                    GUI.skin.verticalScrollbarThumb = _verticalScrollThumbStyle;
                    GUI.skin.verticalScrollbarUpButton = _verticalScrollDisabledButtons;
                    GUI.skin.verticalScrollbarDownButton = _verticalScrollDisabledButtons;

                    EditorGUILayout.BeginHorizontal();
                    GUILayout.Space(10);
                    // `_contentPos` persists the scroll offset between repaints; it is not reset
                    // when the tab closes.
                    _contentPos = EditorGUILayout.BeginScrollView(_contentPos);

                    for (int i = 0; i < _content.Count; i++)
                    {
                        _content[i].DrawElement();

                        // Dividers go only between items, so 3 items get 2 lines.
                        if (i < _content.Count - 1)
                        {
                            // A 2 px row whose inner vertical rect is filled with the white
                            // texture, inset 10 px on the right.
                            EditorGUILayout.BeginHorizontal(GUILayout.Height(2), GUILayout.ExpandWidth(true));
                            Rect lineRect = EditorGUILayout.BeginVertical();
                            GUI.DrawTexture(lineRect, _devideLineBg);
                            GUILayout.FlexibleSpace();
                            EditorGUILayout.EndVertical();
                            GUILayout.Space(10);
                            EditorGUILayout.EndHorizontal();
                        }
                    }

                    EditorGUILayout.EndScrollView();

                    GUILayout.Space(10);

                    EditorGUILayout.EndHorizontal();

                    GUI.skin.verticalScrollbar = defaultScroll;
                    GUI.skin.verticalScrollbarThumb = defaultThumb;
                    GUI.skin.verticalScrollbarUpButton = defaultUp;
                    GUI.skin.verticalScrollbarDownButton = defaultDown;
                }
                else if (IsSetContent)
                {
                    EditorGUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();
                    GUILayout.Label("There are no items", _manageUploadedLabelStyle);
                    GUILayout.FlexibleSpace();
                    EditorGUILayout.EndHorizontal();
                }
                else
                {
                    EditorGUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();
                    GUILayout.Label("Loading...", _manageUploadedLabelStyle);
                    GUILayout.FlexibleSpace();
                    EditorGUILayout.EndHorizontal();
                }

                GUILayout.Space(5);
                GUILayout.FlexibleSpace();
            }

            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Does nothing if a load is already running. The URL comes from the overridable
        /// `GetTabContentUrl`, the token from `DataController`, and the result arrives in
        /// `LoadTabContentCompleted`.
        /// </summary>
        public void LoadTabContent()
        {
            if (_isContentLoading)
                return;

            _isContentLoading = true;

            NetworkManager.CreateGetRequest
            (
                GetTabContentUrl(),
                LoadTabContentCompleted,
                DataController.Token
            );
        }

        //отримання контенту
        protected virtual string GetTabContentUrl()
        {
            // Appends the enum name of the category to the bundle-list base URL. Subclasses can
            // override it to query a different endpoint.
            return UrlHelper.GetBundleInfoListByContentType + _tabType.ToString();
        }

        /// <summary>
        /// callback на завершення завантаження контенту
        /// </summary>
        private void LoadTabContentCompleted(ResponseObject response)
        {
            // On success the list is cleared before refilling, so repeated loads do not duplicate
            // items. On error `ClearTab` leaves `IsSetContent` false, so an open tab keeps showing
            // "Loading..." until it is reopened.
            switch (response.Status)
            {
                case ResponseStatus.SUCCESS:

                    ClearTab();

                    // Reads the list from the response's content field as `List<T>`.
                    List<T> content = response.LoadAs<List<T>>(FieldNameConst.Content, true);
                    SetupTabContent(content);

                    break;

                case ResponseStatus.ERROR:

                    Debug.LogError($"Load {_tabType} content failed: {response?.Error?.GetMessage()}");

                    ClearTab();

                    _isContentLoading = false;

                    break;
            }
        }

        /// <summary>
        /// On success it asks for a fresh list through `LoadTabContent`, which is skipped if a load
        /// is already in flight.
        /// </summary>
        private void DeleteBundleCompleted(ResponseObject response)
        {
            switch (response.Status)
            {
                case ResponseStatus.SUCCESS:

                    LoadTabContent();

                    break;

                case ResponseStatus.ERROR:

                    Debug.LogError($"Delete bundle failed: {response?.Error?.GetMessage()}");

                    break;
            }
        }

        /// <summary>
        /// Заповнення табу контентом 
        /// </summary>
        protected virtual void SetupTabContent(List<T> conent)
        {
            // A null list empties the items but still marks the tab as set, so it shows "There are
            // no items" rather than "Loading...".
            if (conent != null)
            {
                foreach (T bundle in conent)
                {
                    // Each item gets `OnDeleteItem` so it can remove itself from this list by id.
                    _content.Add(new UploadedContentTabItem(bundle, OnDeleteItem));
                }
            }
            else
            {
                _content?.Clear();
            }

            IsSetContent = true;

            // Caches the count so the header keeps showing it after the tab closes.
            if(_content != null)
                _contentCount = _content.Count;
            _isContentLoading = false;
        }

        /// <summary>
        /// Очищення табу
        /// </summary>
        public void ClearTab()
        {
            // Creates the list on first use. It does not reset `_contentCount`, so a closed header
            // still shows the last loaded count.
            IsSetContent = false;

            if (_content == null)
                _content = new List<UploadedContentTabItem>();
            _content.Clear();
        }

        /// <summary>
        /// callback на виделення контету
        /// <param name="id">id препару для видалення (UploadedContentTabItem._bundle.id)</param>
        /// </summary>
        protected void OnDeleteItem(int id)
        {
            // Matches on the item's `GetId`. An unknown id is ignored, and if several items share
            // an id only the first is removed.
            UploadedContentTabItem item = _content?.Find((x) => x.GetId == id);

            if (item == null)
                return;

            //видалення айтема зі списку
            _content?.Remove(item);
            // `_content` is non-null here, since an item was found in it. The cached count is
            // updated so the header shows the new total.
            _contentCount = _content.Count;
        }

        #endregion
    }
}
