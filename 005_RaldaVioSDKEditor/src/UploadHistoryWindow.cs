/*
 * Runs an editor window that lists upload history records, built from two UXML layouts, and
 * switches between loading, empty, error and populated states. On enable the window builds its
 * layout, records itself in the static Instance and queues one delayed call that asks
 * UploadHistoryManager to load history. The public ShowLoading, SetRecords and ShowError methods
 * set the visible state, and the refresh button calls UploadHistoryManager.RefreshHistory. The
 * loading flag is shared by SetLoading and Update, which spins the loading logo only while that
 * flag is set.
 */
using System;
using System.Collections.Generic;
using RaldaVio.Bundles;
using RaldaVio.SDK.Tools.Packages;
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;

namespace RaldaVio.SDK.Editor
{
    public class UploadHistoryWindow : EditorWindow
    {
        private const string UXML_Folder = "Assets/RaldaVio/Resources/UIToolkit/";
        private const string UXML_Upload_History = "Assets/RaldaVio/Resources/UIToolkit/WindowUploadHistory.uxml";
        private const string UXML_Item_Template = "Assets/RaldaVio/Resources/UIToolkit/UploadHistoryItem.uxml";
        
        /// <summary>
        /// Init uses the initial size to centre the window over the main editor window, and
        /// OnEnable applies the minimum size.
        /// </summary>
        private readonly Vector2 _initialWindowSize = new Vector2(800, 650);
        private readonly Vector2 _minimumWindowSize = new Vector2(680, 480);
        
        /// <summary>
        /// Set by GetOrCreateWindow and OnEnable. OnDisable clears it only while it still points at
        /// the closing window, so a newer window's reference survives.
        /// </summary>
        public static UploadHistoryWindow Instance;
        
        private VisualElement _root;
        private VisualTreeAsset _itemTemplate;

        private VisualElement _uploadsSection;
        private VisualElement _uploadsContainer;
        private VisualElement _loadingLogo;
        private VisualElement _loadingLogoRotatingPart;
        private VisualElement _emptyState;
        private VisualElement _errorState;

        private Label _recordsCountLabel;
        private Label _lastUpdatedLabel;
        private Label _errorMessageLabel;

        private CUIToolkitButton _refreshButton;

        /// <summary>
        /// Lets SetLoading skip calls that would not change anything and decides whether Update
        /// animates the logo.
        /// </summary>
        private bool _loading;
        /// <summary>
        /// Editor time of the last rotation step, which Update uses to pace the spin.
        /// </summary>
        private double _lastLoadingRotationTime;
        private float _loadingRotationAngle;

        private static UploadHistoryWindow GetOrCreateWindow()
        {
            // Passing true asks for a utility window. GetWindow returns the open window of this
            // type if there is one, so repeated calls reuse a single window.
            var window = GetWindow<UploadHistoryWindow>(true);
            Instance = window;
            window.Show();
            window.Focus();
            
            return window;
        }

        /// <summary>
        /// Writes the record's AdditionalInfo to a .log file under Assets/Tools/Logs and opens it
        /// with the system's default app. A record with the same Id overwrites its earlier file.
        /// Any failure in the writing or opening is logged and reported in a dialog instead of
        /// being thrown.
        /// </summary>
        private static void OpenAdditionalInfo(UploadHistoryRecord historyRecord) {
            try {
                var exportPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(
                    Application.dataPath,
                    "Tools", 
                    "Logs" 
                ));

                System.IO.Directory.CreateDirectory(exportPath);
                // A blank Id falls back to a new GUID, so every open of such a record writes a
                // fresh file.
                var safeName = string.IsNullOrWhiteSpace(historyRecord.Id) ? Guid.NewGuid().ToString() : historyRecord.Id;
                // Each character not allowed in file names becomes an underscore, so an Id of
                // "a/b" is saved as "a_b.log".
                foreach (var invalidChar in System.IO.Path.GetInvalidFileNameChars()) {
                    safeName = safeName.Replace(invalidChar, '_');
                }

                var path = System.IO.Path.Combine(exportPath, string.Concat(safeName, ".log"));
                System.IO.File.WriteAllText(path, historyRecord.AdditionalInfo);
                EditorUtility.OpenWithDefaultApp(path);
            }
            catch (Exception e) {
                Debug.LogException(e);
                EditorUtility.DisplayDialog("Open Log Failed", "Failed to open the upload log. Check the console for details.", "OK");
            }
        }

        private void OnEnable()
        {
            titleContent = new GUIContent("Upload History");
            minSize = _minimumWindowSize;
            
            _root = rootVisualElement;
            // Instance is assigned before Init so that the delayed refresh below sees this window
            // as current.
            Instance = this;

            Init();

            // Removing the handler before adding it leaves at most one pending call when OnEnable
            // runs again on the same window.
            EditorApplication.delayCall -= RefreshAfterReload;
            EditorApplication.delayCall += RefreshAfterReload;
        }

        private void OnDisable()
        {
            EditorApplication.delayCall -= RefreshAfterReload;

            // Closing the window also stops the manager's automatic refresh.
            UploadHistoryManager.StopAutoRefresh();
            if (Instance == this) {
                Instance = null;
            }
        }

        public static UploadHistoryWindow ShowWindow()
        {
            return GetOrCreateWindow();
        }

        private void RefreshAfterReload()
        {
            // Unity's overloaded equality makes a destroyed window compare equal to null, and the
            // delayed call can fire after the window has closed.
            if (this == null) {
                return;
            }

            // Only the current window triggers loading, so a stale window's queued call does
            // nothing.
            if (Instance != this) {
                return;
            }

            UploadHistoryManager.EnsureHistoryLoaded();
        }

        public void ShowLoading()
        {
            _uploadsSection.style.display = DisplayStyle.None;
            _emptyState.style.display = DisplayStyle.None;
            _errorState.style.display = DisplayStyle.None;
            _recordsCountLabel.text = "Loading...";
            _lastUpdatedLabel.text = string.Empty;
            // SetLoading shows the spinning logo and disables the refresh button.
            SetLoading(true);
        }

        public void SetRecords(List<UploadHistoryRecord> historyRecords)
        {
            SetLoading(false);
            ClearItems();

            // A null list counts as zero records and falls through to the empty state.
            var displayCount = historyRecords?.Count ?? 0;
            // One record reads "1 upload", and three read "3 uploads". Zero reads "0 uploads", and
            // the empty state is shown below.
            _recordsCountLabel.text = displayCount == 1 ? "1 upload" : $"{displayCount} uploads";
            // The time comes from the local clock when the records arrive, not from the records
            // themselves.
            _lastUpdatedLabel.text = $"Updated {DateTime.Now:HH:mm:ss}";
            _errorState.style.display = DisplayStyle.None;

            if (displayCount == 0) {
                _uploadsSection.style.display = DisplayStyle.None;
                _emptyState.style.display = DisplayStyle.Flex;
                return;
            }

            _emptyState.style.display = DisplayStyle.None;
            _uploadsSection.style.display = DisplayStyle.Flex;
            foreach (var historyRecord in historyRecords) {
                AddRecordItem(historyRecord);
            }
        }

        public void ShowError(string message)
        {
            SetLoading(false);
            _uploadsSection.style.display = DisplayStyle.None;
            _emptyState.style.display = DisplayStyle.None;
            _errorState.style.display = DisplayStyle.Flex;
            // The header label shows a fixed error title, while the caller's message goes into the
            // error panel.
            _recordsCountLabel.text = "ERROR Loading Upload History";
            _lastUpdatedLabel.text = string.Empty;
            _errorMessageLabel.text = message;
        }

        private void Init()
        {
            // Clearing first stops a second OnEnable from stacking another copy of the layout.
            _root.Clear();

            var windowTree = AssetDatabase.LoadAssetAtPath<VisualTreeAsset>(UXML_Upload_History);
            // If either asset is missing, the method returns before cloning, so no element
            // references are assigned.
            if (windowTree == null) {
                Debug.LogError("Upload history window layout could not be loaded.");
                return;
            }

            _itemTemplate = AssetDatabase.LoadAssetAtPath<VisualTreeAsset>(UXML_Item_Template);
            if (_itemTemplate == null) {
                Debug.LogError("Upload history item template could not be loaded.");
                return;
            }

            // The tree must be cloned before InitReferences, because its queries search the cloned
            // elements.
            windowTree.CloneTree(_root);
            InitReferences();

            var mainWindowCenter = EditorGUIUtility.GetMainWindowPosition().center;
            // For example, a main-window centre of (960, 540) with an 800×650 size places the
            // top-left corner at (560, 215).
            position = new Rect(mainWindowCenter - _initialWindowSize / 2f, _initialWindowSize);
        }

        private void InitReferences()
        {
            _uploadsSection = _root.Q<VisualElement>("WindowUploadHistory");
            var scrollView = _root.Q<ScrollView>("UploadsScrollViewbody");
            // Nested lookups use ?. because Q returns null when no element of that name exists.
            _uploadsContainer = scrollView?.Q<VisualElement>("uploadsContainer");
            _loadingLogo = _root.Q<VisualElement>("loadingLogo1");
            _loadingLogoRotatingPart = _loadingLogo?.Q<VisualElement>("loadingLogoRotatingPart");
            _emptyState = _root.Q<VisualElement>("EmptyState");
            _errorState = _root.Q<VisualElement>("ErrorState");
            _recordsCountLabel = _root.Q<Label>("LabelRecordsCount");
            _lastUpdatedLabel = _root.Q<Label>("LabelLastUpdated");
            _errorMessageLabel = _root.Q<Label>("LabelErrorMessage");

            // The button is created before ShowLoading so that SetLoading can disable it. The
            // first ShowLoading passes SetLoading's guard because _loading starts false.
            _refreshButton = new CUIToolkitButton(_root, "ButtonEventAdd", UploadHistoryManager.RefreshHistory);
            ShowLoading();
        }

        private void AddRecordItem(UploadHistoryRecord historyRecord)
        {
            // Each record gets its own copy of the item template, which is appended to the uploads
            // container at the end.
            var item = _itemTemplate.Instantiate();

            var statusStrip = item.Q<VisualElement>("statusStrip");
            var itemNameLabel = item.Q<Label>("labelName");
            var statusLabel = item.Q<Label>("labelStatus");

            var badgeContainer = item.Q<VisualElement>("statusBadgeContainer");

            itemNameLabel.text = string.IsNullOrWhiteSpace(historyRecord.Name) ? "Unnamed Item" : historyRecord.Name;
            statusLabel.text = historyRecord.Status.ToString();
            var statusColor = GetStatusColor(historyRecord.Status);
            statusStrip.style.borderLeftColor = statusColor;
            statusStrip.style.borderTopColor = statusColor;
            statusStrip.style.borderBottomColor = statusColor;
            // The badge reuses the status hue at 20% opacity, so the text colour stays stronger
            // than its background.
            badgeContainer.style.backgroundColor = new Color(statusColor.r, statusColor.g, statusColor.b, 0.2f);
            statusLabel.style.color = statusColor;

            var metaContainer = item.Q<VisualElement>("metaContainer");
            var categoryLabel = item.Q<Label>("badgeLabelCategory");
            var metaSeparatorLabel = item.Q<Label>("labelMetaSeparator");
            var timestampLabel = item.Q<Label>("badgeLabelTimestamp");

            var hasCategory = historyRecord.Category.HasValue;
            var hasDate = historyRecord.Date.HasValue;
            // With only a category, the category shows and the separator and timestamp are hidden.
            // With neither, the whole meta row is hidden. The separator appears only when both are
            // present.
            metaContainer.style.display = hasCategory || hasDate ? DisplayStyle.Flex : DisplayStyle.None;
            categoryLabel.style.display = hasCategory ? DisplayStyle.Flex : DisplayStyle.None;
            metaSeparatorLabel.style.display = hasCategory && hasDate ? DisplayStyle.Flex : DisplayStyle.None;
            timestampLabel.style.display = hasDate ? DisplayStyle.Flex : DisplayStyle.None;

            if (hasCategory) {
                categoryLabel.text = GetCategoryDisplayName(historyRecord.Category.Value);
            }

            if (hasDate) {
                // The stored date is converted to local time and shown as abbreviated month, day,
                // year and 24-hour time.
                timestampLabel.text = historyRecord.Date.Value.ToLocalTime().ToString("MMM d, yyyy HH:mm");
            }

            var errorContainer = item.Q<VisualElement>("errorContainer");
            var errorLabel = item.Q<Label>("errorLabel");
            var hasError = !string.IsNullOrWhiteSpace(historyRecord.ErrorMessage);
            errorContainer.style.display = hasError ? DisplayStyle.Flex : DisplayStyle.None;
            if (hasError)
            {
                errorLabel.text = historyRecord.ErrorMessage;
            }

            var logContainer = item.Q<VisualElement>("logViewContainer");
            var logArea = item.Q<VisualElement>("logArea");
            var hasAdditionalInfo = !string.IsNullOrWhiteSpace(historyRecord.AdditionalInfo);
            logContainer.style.display = hasAdditionalInfo ? DisplayStyle.Flex : DisplayStyle.None;
            if (hasAdditionalInfo) {
                // The lambda captures this record, so each button writes and opens its own
                // record's log.
                new CUIToolkitButton(logArea, () => OpenAdditionalInfo(historyRecord)).Textlabel.text = "View Upload LOG";
            }

            _uploadsContainer.Add(item);
        }

        private void ClearItems()
        {
            // The ?. lets SetRecords run even when the container element was not found.
            _uploadsContainer?.Clear();
        }

        private static string GetCategoryDisplayName(CategoryType category)
        {
            // Categories without a mapping fall back to their enum name.
            return category switch {
                CategoryType.Worlds => "World",
                CategoryType.AI => "AI",
                CategoryType.Gimmick => "Gimmick",
                CategoryType.MiniGame => "Mini Game",
                CategoryType.FreeIndie => "Free Indie",
                CategoryType.Wearables => "Wear",
                CategoryType.Avatars => "Avatar",
                _ => category.ToString()
            };
        }

        private static Color GetStatusColor(StatusType status) {
            // Pending, Uploaded and Validated share one in-progress colour. Completed and Failed
            // each have their own colour, and any other status is white.
            return status switch {
                StatusType.Pending => ColorHex("fa7908"),
                StatusType.Uploaded => ColorHex("fa7908"),
                StatusType.Validated => ColorHex("fa7908"),
                StatusType.Completed => ColorHex("47C778"),
                StatusType.Failed => ColorHex("FF616D"),
                _ => Color.white
            };
        }

        private void SetLoading(bool loading)
        {
            if (_loading == loading) {
                return;
            }

            _loading = loading;
            _loadingLogo.style.display = loading ? DisplayStyle.Flex : DisplayStyle.None;
            // The button cannot start another refresh while loading is shown.
            _refreshButton?.SetDisable(loading);
            
        }

        private void Update() {
            if(!_loading)
                return;
            if(_loadingLogoRotatingPart is null)
                return;
            // Steps are spaced at least 0.1 seconds apart, however often Update runs.
            if(EditorApplication.timeSinceStartup - _lastLoadingRotationTime < 0.1)
                return;
            // Each step adds 60 degrees, so six steps make a full turn, and the modulo wraps 300 +
            // 60 back to 0.
            _loadingRotationAngle = (_loadingRotationAngle + 60) % 360;
            _loadingLogoRotatingPart.style.rotate = new StyleRotate(new Rotate(new Angle(_loadingRotationAngle, AngleUnit.Degree)));
            _lastLoadingRotationTime = EditorApplication.timeSinceStartup;
        }

        private static Color ColorHex(string hex) {
            // The "#" is added here, so callers pass bare hex digits.
            ColorUtility.TryParseHtmlString("#" + hex, out var color);

            return color;
        }
    }
}
