/*
 * Builds and runs a fixed-size editor window that lists packages and downloadable content in four
 * tabs, each row able to install, update, remove, open or download its item. Callers open it with
 * ShowWindow, which loads the UXML layout and shows a spinning loading icon. They then call
 * SetupInfo with the package lists and patch notes, which hides the spinner and fills the first
 * tab. Each tab switch clears the shared container and rebuilds item rows from the static lists or
 * the content URL tables. Starting an action on one row calls back into the window, which disables
 * the action buttons of every row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEditor;
using UnityEditor.PackageManager;
using UnityEditor.PackageManager.Requests;
using UnityEngine;
using UnityEngine.UIElements;

namespace RaldaVio.SDK.Tools.Packages
{
    /// <summary>
    /// Opened only through the static helpers, which keep the live window in Instance so that
    /// package callbacks running later can close it.
    /// </summary>
    public class PackagesManagerWindow : EditorWindow
    {
        private const string UXML_Folder = "Assets/RaldaVio/Resources/UIToolkit/";
        private const string UXML_Packages_Manager = UXML_Folder + "PackagesManager.uxml";
        private const string UXML_Item_Template = UXML_Folder + "PackagesManagerItem.uxml";

        /// <summary>
        /// Set by GetOrCreateWindow and cleared by CloseWindow; it is null until the window has
        /// been shown once.
        /// </summary>
        public static PackagesManagerWindow Instance;

        /// <summary>
        /// Used as both minimum and maximum size, so the window cannot be resized, and it is also
        /// used to center the window on the main editor window.
        /// </summary>
        private readonly Vector2 _windowSize = new Vector2(630f, 650f);

        private readonly List<CUIToolkitButton> _tabButtons = new List<CUIToolkitButton>();
        private readonly ConfirmationPopup _confirmationPopup = new ConfirmationPopup();
        private VisualElement _root;
        private VisualTreeAsset _itemTemplate;
        private VisualElement _tabsPanel;

        private VisualElement _packagesSection;
        private ScrollView _packagesScrollView;
        private VisualElement _packagesContainer;

        private VisualElement _loadingLogo;
        private VisualElement _loadingLogoRotatingPart;
        /// <summary>
        /// Editor time of the last spinner step, which lets Update throttle rotation to about ten
        /// steps per second.
        /// </summary>
        private double _rotatingExagonT0;
        private float _exagonAngle;
        private bool _enableLoadingIcon;

        private readonly List<BaseItem> _spawnedItems = new List<BaseItem>();

        /// <summary>
        /// These lists are static, so they outlive a single window instance; SetupInfo replaces
        /// them, and the tab builders read them.
        /// </summary>
        private static List<RequiredPackageInfo> _requiredPackages = new List<RequiredPackageInfo>();
        private static List<RequiredPackageInfo> _supportedPackages = new List<RequiredPackageInfo>();
        private static List<PackageInfo> _additionalPackages = new List<PackageInfo>();

        private CUIToolkitCheckbox _showAtStartup;

        private VisualElement _changesInfo;
        private Label PatchNoteLabel;
        private CUIToolkitButton _changesButton;
        private bool _changesIsOpened;


        public static PackagesManagerWindow ShowWindow()
        {
            return GetOrCreateWindow();
        }

        private static PackagesManagerWindow GetOrCreateWindow()
        {
            // Passing true requests a utility window; it finds the open window or creates one, and
            // Init then rebuilds its whole content every time.
            var window = GetWindow<PackagesManagerWindow>(true);
            Instance = window;

            window.Init();

            return window;
        }

        private void SetShowAtStartup(bool value)
        {
            // Updates both the checkbox and the persisted preference so the two stay in step when
            // this is called from code rather than from a click.
            _showAtStartup?.SetValue(value);
            PackagesManager.ShowWindowAtStartup = value;
        }

        private void SetChangesInfoState()
        {
            if (null != _changesInfo)
            {
                _changesInfo.style.display = _changesIsOpened ? DisplayStyle.Flex : DisplayStyle.None;
            }

            if (null != _changesButton?.Textlabel)
            {
                _changesButton.Textlabel.text =
                    _changesIsOpened ? "Hide patch notes" : "See patch notes";
            }
        }

        /// <summary>
        /// Looks the loading elements up again on each call, so it only works after Init has cloned
        /// the layout into the root.
        /// </summary>
        private void SetEnableLoadiongIcon(bool enable)
        {
            _loadingLogo = _root?.Q<VisualElement>("loading");
            _loadingLogoRotatingPart = _root?.Q<VisualElement>("hexagon");
            _loadingLogo.style.display = enable ? DisplayStyle.Flex : DisplayStyle.None;

            // Update reads this flag to decide whether to keep rotating the hexagon.
            _enableLoadingIcon = enable;
        }

        private void InitTabsPanel()
        {
            // Clearing first keeps button indices 0 to 3 in line with the tab order, because
            // SetupTab matches a tab to its button by position in this list.
            _tabButtons.Clear();

            _tabsPanel = _root?.Q<VisualElement>("menu-tabs");

            if (null == _tabsPanel) return;

            // Each lambda passes its own index, so the button of the active tab is the one that
            // SetupTab disables.
            _tabButtons.Add(new CUIToolkitButton(_tabsPanel, "REQUIRED", () => SetRequiredPackagesTab(0)));
            _tabButtons.Add(new CUIToolkitButton(_tabsPanel, "ADDITIONAL", () => SetAdditionalPackagesTab(1)));
            _tabButtons.Add(new CUIToolkitButton(_tabsPanel, "SUPPORTED", () => SetSupportedContentTab(2)));
            _tabButtons.Add(new CUIToolkitButton(_tabsPanel, "DORRANIX EXAMPLES", () => SetDorranixExamplesTab(3)));
        }

        private void InitPackagesView()
        {
            _packagesSection = _root?.Q<VisualElement>("packages");
            _packagesScrollView = _packagesSection?.Q<ScrollView>("packagesArea");
            _packagesContainer = _packagesScrollView?.Q<VisualElement>("packagesContainer");
        }

        private void OnEnable()
        {
            // Setting the minimum and maximum to the same size locks the window at its set
            // dimensions.
            minSize = _windowSize;
            maxSize = _windowSize;

            _root = rootVisualElement;
            titleContent = new GUIContent("RaldaVio Package manager");
        }

        public static void CloseWindow()
        {
            // When no instance was recorded, GetWindow finds the open window or creates one, and
            // then closes it. Either way the static reference ends up null.
            if (null != Instance) Instance.Close();
            else GetWindow<PackagesManagerWindow>().Close();

            Instance = null;
        }

        private void Init()
        {
            // Clearing the root stops a second ShowWindow call from stacking a second copy of the
            // layout.
            _root.Clear();

            var uxml = AssetDatabase.LoadAssetAtPath<VisualTreeAsset>(UXML_Packages_Manager);

            // A missing layout returns before anything is cloned, and a missing item template
            // returns in the same way, so the root stays empty and no fields are bound.
            if (null == uxml)
            {
                Debug.LogError(
                    "[PackagesManagerWindow] No PackagesManager.uxml inside Assets/RaldaVio/Resources/UIToolkit folder");

                return;
            }

            _itemTemplate = AssetDatabase.LoadAssetAtPath<VisualTreeAsset>(UXML_Item_Template);

            if (null == _itemTemplate)
            {
                Debug.LogError(
                    "[PackagesManagerWindow] No PackagesManagerItem.uxml inside Assets/RaldaVio/Resources/UIToolkit");

                return;
            }

            uxml.CloneTree(_root);

            var position = EditorGUIUtility.GetMainWindowPosition();
            var center = position.center;

            // Centers the window on the editor: for example, with a main window centered at (960,
            // 540), the top-left corner becomes (645, 215) from the half-size of (315, 325).
            this.position = new Rect(center - _windowSize / 2f, _windowSize);

            _showAtStartup = new CUIToolkitCheckbox(_root, "SHOW AT STARTUP", PackagesManager.ShowWindowAtStartup,
                value => SetShowAtStartup(value));

            _changesInfo = _root?.Q<VisualElement>("changesInfo");
            PatchNoteLabel = _root?.Q<Label>("info");

            _changesButton = new CUIToolkitButton(_root, "See Patch Notes", SwitchChangesInfoState);
            // Whether patch notes start open comes from a stored preference, which
            // SwitchChangesInfoState clears once the user hides them.
            _changesIsOpened = PackagesManager.ShowContentChangesAtStart;

            SetChangesInfoState();

            _confirmationPopup.Init(_root);

            // The spinner stays visible until SetupInfo turns it off after the package data
            // arrives.
            SetEnableLoadiongIcon(true);
            InitTabsPanel();
            InitPackagesView();
        }

        /// <summary>
        /// Must run after ShowWindow, because it uses the tab panel, package section and notes
        /// label that Init binds; it always opens on the required tab.
        /// </summary>
        public void SetupInfo(List<RequiredPackageInfo> requiredPackages, List<RequiredPackageInfo> supportedPackages,
            List<PackageInfo> additionalPackages,
            string contentNotes)
        {
            _requiredPackages = requiredPackages;
            _supportedPackages = supportedPackages;
            _additionalPackages = additionalPackages;

            SetEnableLoadiongIcon(false);

            SetRequiredPackagesTab(0);

            // The packages section and tab bar are shown only here, once there is data to list.
            _packagesSection.style.display = DisplayStyle.Flex;
            _tabsPanel.style.display = DisplayStyle.Flex;
            PatchNoteLabel.text = contentNotes;
        }

        private void SwitchChangesInfoState()
        {
            // Only hiding the notes writes the preference, and only to false. After the user
            // closes them once, later windows open with the notes collapsed.
            if (_changesIsOpened)
            {
                PackagesManager.ShowContentChangesAtStart = false;
            }

            _changesIsOpened = !_changesIsOpened;

            SetChangesInfoState();
        }

        private void Update()
        {
            if (!_enableLoadingIcon)
                return;

            // Throttles the spinner to one step every 0.1 seconds of editor time, independent of
            // how often Update runs.
            if (!(EditorApplication.timeSinceStartup - _rotatingExagonT0 > 0.1f))
                return;

            _loadingLogoRotatingPart.transform.rotation = Quaternion.Euler(0f, 0f, _exagonAngle);
            // Steps the angle by 60 degrees with wraparound: 0, 60, 120 and so on up to 300, then
            // 360 % 360 gives 0 again.
            _exagonAngle = (_exagonAngle + 60f) % 360f;
            _rotatingExagonT0 = EditorApplication.timeSinceStartup;
        }

        private void SetupTab(int selectionIndex)
        {
            // Both the visual rows and the tracked item list are cleared, so OnActionStarted only
            // reaches rows of the current tab.
            _packagesContainer.Clear();
            _spawnedItems.Clear();

            for (var i = 0; i < _tabButtons.Count; i++)
            {
                // Disables only the selected tab button, which marks the active tab and stops it
                // being rebuilt by a repeat click.
                _tabButtons[i].SetDisable(i == selectionIndex);
            }
        }

        private void SetRequiredPackagesTab(int selectionIndex)
        {
            SetupTab(selectionIndex);

            for (var i = 0; i < _requiredPackages.Count; i++)
            {
                _spawnedItems.Add(new RequiredPackage(_packagesContainer, _itemTemplate, _requiredPackages[i],
                    OnActionStarted));
            }
        }

        private void SetSupportedContentTab(int selectionIndex)
        {
            SetupTab(selectionIndex);

            // Content link rows come first, followed by supported package rows, all in the same
            // container.
            for (var i = 0; i < SupportedContent.ContentUrl.Count; i++)
            {
                _spawnedItems.Add(new ContentUrlInfoItem(_packagesContainer, _itemTemplate,
                    SupportedContent.ContentUrl[i], OnActionStarted));
            }

            for (var i = 0; i < _supportedPackages.Count; i++)
            {
                _spawnedItems.Add(new SupportedPackage(_packagesContainer, _itemTemplate, _supportedPackages[i],
                    OnActionStarted));
            }
        }

        private void SetDorranixExamplesTab(int selectionIndex)
        {
            SetupTab(selectionIndex);

            for (var i = 0; i < DorranixExamples.ContentUrl.Count; i++)
            {
                // Only this tab passes the shared confirmation popup, so its download or open
                // action waits for the timed confirmation; the supported tab runs its actions at
                // once.
                _spawnedItems.Add(new ContentUrlInfoItem(_packagesContainer, _itemTemplate,
                    DorranixExamples.ContentUrl[i], OnActionStarted, _confirmationPopup));
            }
        }

        private void SetAdditionalPackagesTab(int selectionIndex)
        {
            SetupTab(selectionIndex);

            for (var i = 0; i < _additionalPackages.Count; i++)
            {
                // Additional package rows get no started callback, so removing one does not
                // disable the other rows.
                _spawnedItems.Add(new AdditionalPackage(_packagesContainer, _itemTemplate, _additionalPackages[i]));
            }
        }

        /// <summary>
        /// Receives the started callback from any row and disables every row's action, which stops
        /// a second install or download from overlapping the first.
        /// </summary>
        private void OnActionStarted()
        {
            var menuTabs = _root?.Q<VisualElement>("menu-tabs");

            if (null != menuTabs)
            {
                // Keeps the tab bar visible while an action runs.
                menuTabs.style.display = DisplayStyle.Flex;
            }

            foreach (var item in _spawnedItems)
            {
                item.OnItemActionStarted();
            }
        }

        /// <summary>
        /// A row for a package that must be present, coloured by its state and offering install or
        /// update to the required version.
        /// </summary>
        private class RequiredPackage : BaseItem
        {
            private readonly RequiredPackageInfo _requiredPackage;

            /// <summary>
            /// Maps each package state to the border colour of its row; SupportedPackage keeps its
            /// own map for the same states.
            /// </summary>
            private readonly Dictionary<RequiredPackageStateType, Color> IndicatorColors =
                new Dictionary<RequiredPackageStateType, Color>
                {
                    { RequiredPackageStateType.Install, ColorHex("#FF4E4E") },
                    { RequiredPackageStateType.Update, ColorHex("#E8AE2C") },
                    { RequiredPackageStateType.Actual, ColorHex("#54FF4E") }
                };

            public RequiredPackage(VisualElement rootContainer, VisualTreeAsset template, RequiredPackageInfo requiredPackage,
                Action actionStarted = null)
            {
                BaseInit(rootContainer, template, actionStarted);

                _requiredPackage = requiredPackage;

                SetupButtons("INSTALL");

                SetupName();

                SetupDescription($"{_requiredPackage.Name}: {_requiredPackage.Description}");

                // Indexing the map assumes every state has an entry; a state with no entry would
                // throw KeyNotFoundException.
                SetupColorForIndicator(IndicatorColors[requiredPackage.PackageState]);

                SetupPackageActionButtonState(requiredPackage.PackageState);
            }

            protected void SetupName()
            {
                var labelText = string.Empty;

                switch (_requiredPackage.PackageState)
                {
                    case RequiredPackageStateType.Install:
                        // For example, a missing package with required version 1.2.0 reads "Name
                        // -> 1.2.0"; one that needs an update from 1.0.0 reads "Name - 1.0.0 ->
                        // 1.2.0".
                        labelText = _requiredPackage.DisplayName + " -> " + _requiredPackage.RequiredVersion;
                        break;
                    case RequiredPackageStateType.Update:
                        labelText = _requiredPackage.DisplayName + " - " + _requiredPackage.InstalledVersion + " -> " + _requiredPackage.RequiredVersion;
                        break;
                    case RequiredPackageStateType.Actual:
                        labelText = _requiredPackage.DisplayName + " - " + _requiredPackage.InstalledVersion;
                        break;
                }

                base.SetupName(labelText);
            }

            protected override void OnItemActionButtonClick()
            {
                // The base call shows the installing label, notifies the window so every row is
                // disabled, and recolours this row before the request starts.
                base.OnItemActionButtonClick();

                // Both install and update go through the same add call with the required version,
                // since adding a specific version replaces the installed one.
                PackagesController.AddPackage(_requiredPackage.Name, _requiredPackage.RequiredVersion,
                    request =>
                    {
                        if (request.Status == StatusCode.Success)
                        {
                            Debug.Log(@"[PackagesManagerWindow] Installed: " + request.Result.packageId);
                            // Closing on success removes the window once the install finishes, so
                            // it never keeps showing the old package state.
                            CloseWindow();
                        }
                        else
                        {
                            Debug.LogError("[PackagesManagerWindow] Error: " + request.Error.message);
                        }
                    });
            }

            protected void SetupPackageActionButtonState(RequiredPackageStateType packageState)
            {
                if (_actionButton is null)
                    return;

                switch (packageState)
                {
                    case RequiredPackageStateType.Install:
                        _actionButton.SetEnable(true);
                        // The label becomes the enum name of the state, which replaces the
                        // "INSTALL" text set earlier.
                        _actionButton.Textlabel.text = packageState.ToString();
                        break;
                    case RequiredPackageStateType.Update:
                        _actionButton.SetEnable(true);
                        _actionButton.Textlabel.text = packageState.ToString();
                        break;
                    case RequiredPackageStateType.Actual:
                        // An up-to-date package only gets a disabled button; its label keeps the
                        // text set by SetupButtons.
                        _actionButton.SetEnable(false);
                        break;
                }
            }
        }

        /// <summary>
        /// Same behaviour as RequiredPackage, with a different colour for packages that are not
        /// installed.
        /// </summary>
        private class SupportedPackage : RequiredPackage
        {
            private readonly Dictionary<RequiredPackageStateType, Color> IndicatorColors =
                new Dictionary<RequiredPackageStateType, Color>
                {
                    { RequiredPackageStateType.Install, ColorHex("#E8AE2C") },
                    { RequiredPackageStateType.Update, ColorHex("#E8AE2C") },
                    { RequiredPackageStateType.Actual, ColorHex("#54FF4E") }
                };

            public SupportedPackage(VisualElement rootContainer, VisualTreeAsset template, RequiredPackageInfo requiredPackage,
                Action installationStarted = null) : base(rootContainer, template, requiredPackage, installationStarted)
            {
                // The base constructor has already coloured the row from its own map; this
                // overrides it with this class's map.
                SetupColorForIndicator(IndicatorColors[requiredPackage.PackageState]);
            }
        }

        /// <summary>
        /// A row for a package that is installed but not required; its only action is removal.
        /// </summary>
        private class AdditionalPackage : BaseItem
        {
            private readonly PackageInfo _additionalPackage;

            public AdditionalPackage(VisualElement rootContainer, VisualTreeAsset template, PackageInfo additionalPackage)
            {
                BaseInit(rootContainer, template);
                _additionalPackage = additionalPackage;

                SetupButtons("REMOVE");

                SetupName(_additionalPackage.displayName + @" - " + _additionalPackage.version);

                SetupDescription(_additionalPackage.name + @": " + _additionalPackage.description);
            }

            public override void SetupButtons(string actionButtonText)
            {
                base.SetupButtons(actionButtonText);

                // Recolours the action button after the base creates it; the null check covers a
                // button that failed to be created.
                _actionButton?.SetColor(ColorHex("#393939"), ColorHex("#393939"), ColorHex("#242424"));

                _actionButton?.SetHoverBorderColor(ColorHex("#242424"));
            }

            protected override void OnItemActionButtonClick()
            {
                // Skips the base click handling, so no installing state is shown; the remove
                // request is sent and the window closes at once.
                PackagesController.RemovePackage(_additionalPackage.name);

                CloseWindow();
            }
        }

        /// <summary>
        /// A row for an external link or a downloadable file; DirectDownload chooses between
        /// opening the link in a browser and downloading and importing it.
        /// </summary>
        private class ContentUrlInfoItem : BaseItem
        {
            private readonly ContentUrlInfo _contentInfo;
            private readonly ConfirmationPopup _confirmationPopup;

            public ContentUrlInfoItem(VisualElement rootContainer, VisualTreeAsset template, ContentUrlInfo contentInfo,
                Action actionStarted = null, ConfirmationPopup confirmationPopup = null)
            {
                BaseInit(rootContainer, template, actionStarted);
                _contentInfo = contentInfo;
                _confirmationPopup = confirmationPopup;

                // The flag picks the button text to match what Action will do.
                SetupButtons(_contentInfo.DirectDownload ? "INSTALL" : "OPEN");

                SetupName(_contentInfo.Name);

                SetupDescription("About: " + _contentInfo.Description);
            }

            public override void OnItemActionStarted()
            {
                // Link-only rows stay clickable while another row downloads, because opening a
                // browser cannot clash with a running import.
                if (!_contentInfo.DirectDownload)
                {
                    return;
                }

                _actionButton?.SetEnable(false);
            }

            protected override void OnItemActionButtonClick()
            {
                // Without a popup the action runs at once; with one, the action is only stored and
                // runs after the user confirms.
                if (null == _confirmationPopup)
                {
                    Action();
                }
                else
                {
                    _confirmationPopup.SetConfirmAction(Action);
                }
            }

            private void Action()
            {
                if (!_contentInfo.DirectDownload)
                {
                    Application.OpenURL(_contentInfo.Link);
                    return;
                }

                // Only direct downloads enter the installing state and notify the window; link
                // rows return before this point.
                base.OnItemActionButtonClick();

                // The save folder is created on demand so the download has somewhere to write.
                if (!Directory.Exists(NetworkManager.SaveFolderSDK))
                {
                    Directory.CreateDirectory(NetworkManager.SaveFolderSDK);
                }

                var filepath = Path.Combine(NetworkManager.SaveFolderSDK, _contentInfo.FilePath);

                // The download runs without being awaited, so the editor stays responsive; the
                // returned task is discarded into a placeholder.
                var _ = NetworkManager.CreateGetRequestAsync(new Uri(_contentInfo.Link), filepath,
                    progress =>
                    {
                        // Progress and completion callbacks are deferred through delayCall so the
                        // UI is touched from the editor's main loop. For example, progress 0.427
                        // gives (int)42.7 = 42.
                        EditorApplication.delayCall += (() =>
                        {
                            if (_installingLabel != null)
                                _installingLabel.text = $"Downloading... {(int)(progress * 100)} %";
                        });
                    },
                    (success, error) =>
                    {
                        EditorApplication.delayCall += (() =>
                        {
                            if (error != null)
                            {
                                Debug.LogError("[PackagesManagerWindow] There is an error when download package, code: " + error?.ToString());
                                return;
                            }

                            // The window closes before the import starts, and passing true shows
                            // the interactive import dialog for the downloaded file.
                            CloseWindow();
                            AssetDatabase.ImportPackage(filepath, true);
                        });
                    });
            }
        }

        /// <summary>
        /// A single popup shared by all example rows; it holds one pending action and keeps its YES
        /// button locked for a countdown before the user can confirm.
        /// </summary>
        private class ConfirmationPopup
        {
            private CUIToolkitButton _actionButton;
            private VisualElement _popup;
            private Action _confirmAction;
            private IVisualElementScheduledItem _countdownSchedule;
            private int _countdownSeconds = COUNTDOWN_TIME;
            private const int COUNTDOWN_TIME = 5;

            public void Init(VisualElement rootContainer)
            {
                // Looks up the popup element in the cloned layout; if it is missing, the buttons
                // are not created and later calls skip the display changes through their null
                // checks.
                _popup = rootContainer != null ? rootContainer.Q<VisualElement>("confirmation-popup") : null;
                if (null != _popup)
                {
                    new CUIToolkitButton(_popup, "NO", PopupCancelButton);
                    _actionButton = new CUIToolkitButton(_popup, "YES", PopupConfirmButton);
                }
                else
                {
                    Debug.LogError($"[PackagesManagerWindow] Couldn't find root element for confirmation popup");
                }
            }

            public void SetConfirmAction(Action confirmAction)
            {
                // A newer request replaces any pending action, so only the latest row's action can
                // run.
                _confirmAction = confirmAction;

                if (null != _popup)
                {
                    _popup.style.display = DisplayStyle.Flex;
                }

                // Each request restarts the full countdown, even if the popup is already open.
                StartCountdown(COUNTDOWN_TIME);
            }

            private void StartCountdown(int seconds)
            {
                _countdownSeconds = seconds; 
                
                UpdateCountdownLabel();

                _actionButton?.SetDisable(true);
                // Pauses the previous timer before scheduling a new one, so two countdowns never
                // decrement the same counter.
                _countdownSchedule?.Pause();
                // Ticks once per second and stops when the counter reaches zero. With 5 seconds,
                // the label shows 5, 4, 3, 2 and 1, then the fifth tick unlocks the button.
                _countdownSchedule = _popup?.schedule.Execute(UpdateCountdown)
                                        .Every(1000)
                                        .Until(() => _countdownSeconds <= 0);
            }
            
            private void UpdateCountdown()
            {
                _countdownSeconds--;

                if (_countdownSeconds > 0)
                {
                    UpdateCountdownLabel();
                    return;
                }

                // Also paused explicitly, so the timer stops on the exact tick that reached zero.
                _countdownSchedule.Pause();

                _actionButton?.SetDisable(false);
                
                if (_actionButton?.Textlabel != null)
                {
                    // The countdown label is replaced with a confirm prompt once the button is
                    // enabled.
                    _actionButton.Textlabel.text = "OK";
                }
            }
            
            private void UpdateCountdownLabel()
            {
                if (_actionButton?.Textlabel != null)
                {
                    _actionButton.Textlabel.text = $"{_countdownSeconds}...";
                }
            }
            
            private void PopupConfirmButton()
            {
                // Runs the stored action before hiding the popup; the action is not cleared here.
                if (_confirmAction != null)
                {
                    _confirmAction();
                }

                _popup.style.display = DisplayStyle.None;
            }

            private void PopupCancelButton()
            {
                _popup.style.display = DisplayStyle.None;
                // Dropping the action means a later confirm click does nothing until a new request
                // is made.
                _confirmAction = null;
            }
        }

        /// <summary>
        /// Common row behaviour: it creates the row from the template, sets its labels and action
        /// button, and runs a timed expand and collapse animation driven by the editor update loop.
        /// </summary>
        private class BaseItem
        {
            /// <summary>
            /// A full expand or collapse takes this many seconds, because Update moves the position
            /// by delta divided by Duration.
            /// </summary>
            protected const float Duration = 0.5f;
            protected const float BottomIntent = 10;
            protected const float Curve = 20f; // higher = more sharp transition
            protected const float ElementMinHeight = 30f;

            protected VisualElement _templateInstance;

            protected VisualElement _rowContainer;
            protected Label _nameLabel;
            protected Label _descriptionLabel;
            protected Label _installingLabel;
            protected CUIToolkitButton _actionButton;

            protected Action _actionStarted;

            /// <summary>
            /// The expanded height, recalculated from the description's layout; 150 is used until
            /// the first layout pass.
            /// </summary>
            protected float _elementMaxHeight = 150;
            protected double _lastTime;
            /// <summary>
            /// True while expanding and false while collapsing; OnInfoButtonClick flips it.
            /// </summary>
            protected bool _direction;
            /// <summary>
            /// Animation progress from 0 (collapsed) to 1 (expanded), clamped in Update.
            /// </summary>
            protected float _position;

            protected Color _defaultItemColor = ColorHex("#54FF4E");
            protected Color _installingItemColor = ColorHex("#FFC700");

            protected double _lastTime0;
            /// <summary>
            /// Limits animation steps to about 60 per second, that is one every 0.0167 seconds.
            /// </summary>
            protected readonly float _maxFramerateDelay = 1.0f / 60.0f;

            protected static Color ColorHex(string hexa)
            {
                ColorUtility.TryParseHtmlString(hexa, out var color);
                return color;
            }

            protected void SetupColorForIndicator(Color color)
            {
                var style = _rowContainer.style;

                style.borderLeftColor = color;
                style.borderTopColor = color;
                style.borderBottomColor = color;
            }

            protected void BaseInit(VisualElement rootContainer, VisualTreeAsset template, Action actionStarted = null)
            {
                _lastTime0 = EditorApplication.timeSinceStartup;
                // Each row gets its own template instance, added to the shared container, and
                // starts at the collapsed minimum height.
                _templateInstance = template.Instantiate();
                rootContainer.Add(_templateInstance);

                _rowContainer = _templateInstance?.Q<VisualElement>("row");
                _rowContainer.style.height = ElementMinHeight;

                _installingLabel = _templateInstance?.Q<Label>("label_installing");

                _actionStarted = actionStarted;
            }

            public virtual void SetupButtons(string actionButtonText)
            {
                // The action button is created once; later calls only change its label text.
                if (_actionButton is null)
                {
                    _actionButton = new CUIToolkitButton(_templateInstance, "", OnItemActionButtonClick);
                }

                if (_actionButton is null)
                    return;

                _actionButton.MainVisualElement.Q<Label>("label").text = actionButtonText;

                new CUIToolkitButton(_templateInstance, "▼", OnInfoButtonClick);
            }

            protected virtual void OnItemActionButtonClick()
            {
                if (_installingLabel != null)
                    _installingLabel.style.display = DisplayStyle.Flex;

                // Invokes the window's callback, which disables all rows including this one, and
                // then marks this row with the installing colour.
                _actionStarted?.Invoke();

                SetupColorForIndicator(_installingItemColor);
            }

            public virtual void OnItemActionStarted()
            {
                _actionButton?.SetEnable(false);
            }

            protected void OnInfoButtonClick()
            {
                Expand(!_direction);
            }

            private void Expand(bool direction)
            {
                _direction = direction;
                _lastTime = EditorApplication.timeSinceStartup;

                // Removing before adding keeps a single subscription when the info button is
                // clicked during an animation.
                EditorApplication.update -= Update;
                EditorApplication.update += Update;
            }

            private void Update()
            {
                // Skips editor updates that arrive less than a sixtieth of a second after the
                // previous step.
                if (EditorApplication.timeSinceStartup - _lastTime0 < _maxFramerateDelay)
                    return;

                _lastTime0 = EditorApplication.timeSinceStartup;

                var delta = (float)(EditorApplication.timeSinceStartup - _lastTime);
                var side = _direction ? 1 : -1;

                // Moves the position toward the current direction by elapsed time. For example, a
                // 0.02 second step advances it by 0.02 / 0.5 = 0.04.
                _position =
                    Mathf.Clamp(_position + (delta / Duration * side), 0f, 1f);

                // A logistic curve centered at 0.5 with steepness Curve, giving about 0.5 at the
                // midpoint and close to 0 and 1 at the ends. At position 0.33, n is about 1 / (1 +
                // e^3.4), roughly 0.032, so the height is about 33.9.
                var n = 1f / (1f + Mathf.Pow(Mathf.Exp(1f), -Curve * (_position - 0.5f)));

                _rowContainer.style.height = Mathf.Lerp(ElementMinHeight, _elementMaxHeight, n);
                _lastTime = EditorApplication.timeSinceStartup;

                // The description appears only after a third of the animation, so its text is not
                // drawn squeezed into a nearly collapsed row.
                _descriptionLabel.style.display = _position > 0.33f ? DisplayStyle.Flex : DisplayStyle.None;

                // The clamp makes the ends exactly 0 or 1, so this exact comparison reliably
                // unsubscribes once the animation finishes.
                if (_position == 0 || _position == 1)
                {
                    EditorApplication.update -= Update;
                }
            }

            protected virtual void SetupName(string name)
            {
                _nameLabel = _templateInstance?.Q<Label>("info");

                if (null != _nameLabel)
                {
                    _nameLabel.text = name;
                }
            }

            protected virtual void SetupDescription(string decription)
            {
                _descriptionLabel = _templateInstance?.Q<Label>("description");

                if (null != decription)
                {
                    _descriptionLabel.text = decription;

                    // Recomputes the expanded height whenever the description's layout changes,
                    // for example when the text wraps differently.
                    _descriptionLabel.RegisterCallback<GeometryChangedEvent>(evt =>
                    {
                        CalculateMaxSize();
                    });
                }
            }

            private void CalculateMaxSize()
            {
                // The row expands to the description's top offset plus its content height plus a
                // 10 pixel margin. For example, a label at y 40 with 60 pixels of text gives 110.
                _elementMaxHeight =
                    _descriptionLabel.contentRect.height + _descriptionLabel.layout.yMin + BottomIntent;
            }
        }
    }
}
