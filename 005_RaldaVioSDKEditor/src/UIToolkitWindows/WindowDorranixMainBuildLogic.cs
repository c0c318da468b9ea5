/*
 * Drives an editor window's pages: credential login with an optional two-factor step, a main page
 * listing the user's uploaded asset bundles by category, a feedback page and a patch-note overlay.
 * The constructor looks up every page and wires its buttons to private handlers, then opens the
 * main page if a stored login exists (checking the token in the background) or the login page
 * otherwise. Category buttons request bundle lists from AssetBundlesAPI and rebuild the item
 * container from the replies, one UploadedBundleItem per entry. Items report delete-checkbox
 * changes back through UpdateSelectedItems, which owns the shared _selectedItems list and the
 * bulk-delete popup. Deletion results refresh the active category and raise OnWorldsWasRemoved
 * when worlds were removed.
 */
using System;
using System.Collections.Generic;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Managers;
using RaldaVio.SDK.Tools;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Blockchain;
using RaldaVio.Bundles.Worlds;
using RaldaVio.Common.Response;
using RaldaVio.SDK.Controllers;
using RaldaVio.User;
using RaldaVio.User.Authentication;
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;

#pragma warning disable CS4014

namespace RaldaVio.SDK.Editor.UIToolkitWindows
{
    /// <summary>
    /// Holds every UI reference for the window and the state shared between its pages; one instance
    /// is built per window and receives the window in its constructor.
    /// </summary>
    public class WindowDorranixMainBuildLogic
    {
        /// <summary>
        /// Hours an avatar must wait after its last public/private switch before it can switch
        /// again, used both for the check and for the remaining-time message.
        /// </summary>
        private const int PUBLICITY_COOLDOWN_HOURS = 24;

        /// <summary>
        /// Items whose delete checkbox is currently checked; filled and emptied only through
        /// UpdateSelectedItems, and cleared whenever the item list is rebuilt.
        /// </summary>
        private readonly List<UploadedBundleItem> _selectedItems = new();
        
        private readonly WindowDorranixMain _window;
        private readonly VisualElement _loginPage;
        private readonly VisualElement _mainPage;
        private readonly VisualElement _feedBackPage;
        private readonly VisualElement _patchNotePage;

        private readonly CUIToolkitCheckbox _checkBoxShowAtStartup;
        
        private readonly UIToolkitPlaceholderTextField _textFieldUsername;
        private readonly UIToolkitPlaceholderTextField _textFieldPassword;
        private readonly UIToolkitTwoFATextField _textFieldCode;
        private readonly Label _stageServerInfo;
        private readonly Label _authenticationInfo;
        private readonly VisualElement _loginForm;
        private readonly VisualElement _authenticationMethodForm;
        private readonly VisualElement _authenticationEnterForm;
        private readonly CUIToolkitButton _buttonAuthenticationApp;
        private readonly CUIToolkitButton _buttonSMS;

        private readonly Label _labelUsername;
        
        private readonly VisualTreeAsset _assetPreviewTemplate;
        private readonly VisualElement _uploadedItemsContainer;
        
        private readonly CUIToolkitButton _buttonAvatars;
        private readonly CUIToolkitButton _buttonWearables;
        private readonly CUIToolkitButton _buttonBuildingItems;
        private readonly CUIToolkitButton _buttonWorlds;
        private readonly CUIToolkitButton _switchServersTestButton;

        private readonly VisualElement _deleteAssetsPopup;
        private readonly Label _deleteAssetsPopupLabelAmount;

        private readonly Label _patchNoteLabel;
        private readonly ScrollView _patchNoteScrollView;
        
        private readonly CUIToolkitDropdown _feedbackPageDropDown;
        
        /// <summary>
        /// Raised by ItemsWasRemoved with the removed ids, and only when the active category is
        /// Worlds; it is static, so subscribers hear removals from any instance.
        /// </summary>
        public static Action<List<int>> OnWorldsWasRemoved;
        /// <summary>
        /// Ids sent in the latest delete request, by the bulk popup or a single item;
        /// ItemsWasRemoved reads them after a successful reply.
        /// </summary>
        public List<int> IdsForRemove = new List<int>();

        /// <summary>
        /// Category whose list is shown; delete replies re-request this category to refresh the
        /// list.
        /// </summary>
        public CategoryType ActiveAssetbundleCategory;

        #region INIT

        /// <summary>
        /// Pages and named child elements must all be looked up before the final ShowPage or
        /// ShowPageMain call, because ShowPage touches the login, main, feedback and patch-note
        /// pages and the delete popup on every switch.
        /// </summary>
        public WindowDorranixMainBuildLogic(WindowDorranixMain window)
        {
            _window = window;

            _loginPage = _window.GetPage(MainPages.Login);
            _loginForm = _window.GetPage(LoginViews.LoginForm);

            new CUIToolkitButton(_loginPage, Texts.LOGIN_BUTTON, Login);
            new CUIToolkitButton(_loginPage, Texts.SIGNUP_BUTTON, () => Application.OpenURL(Texts.REGISTRATION_LINK));
            new CUIToolkitButton(_loginPage, Texts.FORGOT_PASS_BUTTON, () => Application.OpenURL(Texts.FORGOT_PASS_LINK));
            // The remember-me checkbox reads and writes DataController.RememberMe directly and
            // keeps no copy here.
            new CUIToolkitCheckbox(_loginPage, Texts.REMEMBER_ME, DataController.RememberMe, (value)=> DataController.RememberMe = value);
            
            // Both credential fields and the two-factor code field take a key handler, so pressing
            // Enter in them submits the matching step.
            _textFieldUsername = new UIToolkitPlaceholderTextField(_loginPage, Texts.USERNAME_PLACEHOLDER, LoginByKeyboard);
            _textFieldPassword = new UIToolkitPlaceholderTextField(_loginPage, Texts.PASSWORD_PLACEHOLDER, LoginByKeyboard);
            _textFieldCode = new UIToolkitTwoFATextField(_loginPage, Texts.TWO_FA_LOGIN_CODE_PLACEHOLDER, ConfirmTwoFAByKeyboard);
            _stageServerInfo = _loginPage.Q<Label>(LoginViews.StageServerInfo);
            _authenticationInfo = _loginPage.Q<Label>(LoginViews.AuthenticationInfo);

            _authenticationMethodForm = _window.GetPage(LoginViews.AuthenticationMethodForm);
            _buttonAuthenticationApp = new CUIToolkitButton(_authenticationMethodForm, Texts.AUTHENTICATION_APP, () => { SelectTwoFAMethod(TwoFactorType.Authenticator); });
            _buttonSMS = new CUIToolkitButton(_authenticationMethodForm, Texts.SMS, () => { SelectTwoFAMethod(TwoFactorType.SMS); });
            new CUIToolkitButton(_authenticationMethodForm, Texts.BACKUP_CODE, () => { SelectTwoFAMethod(TwoFactorType.BackupCode); });
            new CUIToolkitButton(_authenticationMethodForm, Texts.BACK, () => { ShowLoginForm(LoginFormType.Login); });

            _authenticationEnterForm = _window.GetPage(LoginViews.AuthenticationEnterForm);
            new CUIToolkitButton(_authenticationEnterForm, Texts.CONFIRM_LOGIN, () => { ConfirmTwoFA(); });
            new CUIToolkitButton(_authenticationEnterForm, Texts.BACK, () => { ShowLoginForm(LoginFormType.AuthenticationMethod); });

            _mainPage = _window.GetPage(MainPages.Main);

            new CUIToolkitButton(_mainPage, Texts.AVATARS, null);
            new CUIToolkitButton(_mainPage, Texts.GUIDE, () => Application.OpenURL(Texts.GUIDE_LINK));
            new CUIToolkitButton(_mainPage, Texts.REGISTER_AVATAR_BUTTON, () => Application.OpenURL(Texts.REGISTER_AVATAR_LINK));
            new CUIToolkitButton(_mainPage, Texts.LOGOUT, LogOut);

            _switchServersTestButton = new CUIToolkitButton(_mainPage, Texts.SWITCH_SERVERS_TO_TEST, SwitchServers);
            new CUIToolkitButton(_mainPage, Texts.FEEDBACK, () => ShowPage(PageType.Feedback));
            new CUIToolkitButton(_mainPage, Texts.MERCHANDISE, () => Application.OpenURL(Texts.MERCHANDISE_LINK));

            _labelUsername = _mainPage.Q<Label>(MainPages.Username);
            _labelUsername.text = DataController.GetNickName;
            _buttonAvatars = new CUIToolkitButton(_mainPage, Texts.AVATAR_BUTTON,  () => { SetupActiveAssetCategory(CategoryType.Avatars); });
            _buttonWearables = new CUIToolkitButton(_mainPage, Texts.WEARABLE_BUTTON,  () => { SetupActiveAssetCategory(CategoryType.Wearables); });
            _buttonBuildingItems = new CUIToolkitButton(_mainPage, Texts.BUILDING_ITEMS_BUTTON,  () => { SetupActiveAssetCategory(CategoryType.BuildingItems); });
            _buttonWorlds = new CUIToolkitButton(_mainPage, Texts.WORLD_BUTTON,  () => { SetupActiveAssetCategory(CategoryType.Worlds); });
            
            _uploadedItemsContainer = _mainPage.Q<VisualElement>("uploaded_items");
            // Loaded once here and instantiated again for every listed item in
            // UploadedBundleItem.GetItemRoot.
            _assetPreviewTemplate = AssetDatabase.LoadAssetAtPath<VisualTreeAsset>(Path.GetRelativeTextEditorUXML() + "AssetPreview.uxml");

            _deleteAssetsPopup = _mainPage.Q<VisualElement>("delete_asset_confirm");
            _deleteAssetsPopupLabelAmount = _deleteAssetsPopup.Q<Label>("amount_to_remove");

            new CUIToolkitButton(_deleteAssetsPopup, Texts.REMOVE, () => UpdateSelectedItems(SelectedAssetsAction.SendDeleteRequest));
            new CUIToolkitButton(_deleteAssetsPopup, Texts.CANCEL, () => UpdateSelectedItems(SelectedAssetsAction.CancelAndClose));
            // Starts with the bulk-delete popup closed and the selection empty.
            UpdateSelectedItems(SelectedAssetsAction.CancelAndClose);
            
            _feedBackPage = _window.GetPage(MainPages.Feedback);
            
            new CUIToolkitButton(_feedBackPage, Texts.MAIN_PAGE, ShowPageMain);
            new CUIToolkitButton(_feedBackPage, Texts.SEND_BUTTON, null);
            new CUIToolkitButton(_feedBackPage, Texts.CANCEL, ShowPageMain);
            new CUIToolkitButton(_feedBackPage, Texts.DISCORD_BUTTON, () => Application.OpenURL(Texts.DISCORD_LINK));
            
            new CUIToolkitStarsSelector(_feedBackPage, Texts.FEEDBACK_HOW_WORK);

            _feedbackPageDropDown = new CUIToolkitDropdown(_feedBackPage, Texts.CHOOSE_OFFER, null);
            _feedbackPageDropDown.ConfigOption(Texts.OPTION_FIRST);
            _feedbackPageDropDown.ConfigOption(Texts.OPTION_SECOND);
            _feedbackPageDropDown.ConfigOption(Texts.OPTION_THIRD);
            _feedbackPageDropDown.ConfigOption(Texts.OPTION_FOURTH);
            _feedbackPageDropDown.ConfigOption(Texts.SEVERE_BUG);
            _feedbackPageDropDown.ConfigOption(Texts.OPTION_SIXTH);
            
            _patchNotePage = _window.GetPage(MainPages.PatchNote);
            // Any click on the overlay page closes the patch notes; the next registration stops
            // clicks inside the inner "window" element from bubbling up to this handler, so only
            // clicks on the surrounding area close it.
            _patchNotePage.RegisterCallback<ClickEvent>((evt) => ShowPagePatchNote(false));
            _patchNotePage.Q<VisualElement>("window").RegisterCallback<ClickEvent>((evt) => evt.StopPropagation());
            _patchNoteLabel = _patchNotePage.Q<Label>("text_patch_note_info");
            _patchNoteScrollView = _patchNotePage.Q<ScrollView>("ScrollView");
            // A second way to close: a mouse-down whose local position falls outside the page's
            // own bounds.
            _patchNotePage.RegisterCallback<MouseDownEvent>(ClosePatchNoteIfClickOutside);
            // The callback ignores its argument and copies PatchNotesController.PatchNotesInfo;
            // ShowPagePatchNote copies it again each time the overlay opens.
            PatchNotesController.LoadPatchNotes(text => { _patchNoteLabel.text = PatchNotesController.PatchNotesInfo; });

            // The checkbox starts from the stored DataController value and writes changes back
            // through SetShowAtStartup.
            _checkBoxShowAtStartup = new CUIToolkitCheckbox(_window.Root, Texts.SHOW_AT_STARTUP, DataController.ShowAtStartUpLoginView, SetShowAtStartup);
            _window.Root.Q<Label>("text_dorranix_sdk_version").text = WindowSDKInfoData.Instance.SDKVersion;

            new CUIToolkitButton(_window.Root, Texts.UPDATE_ADVISOR, () => { WindowUpdateSDK.ShowWindow(); });
            new CUIToolkitButton(_window.Root, Texts.PATCH_NOTES, () => { ShowPagePatchNote(true); });
            
            // With a stored login the main page shows at once while LoginByToken checks the token;
            // on failure the user is warned, sent to the login page and logged out, and the
            // success callback does nothing.
            if (LoginController.IsLoggedIn)
            {
                ShowPageMain();
                LoginController.LoginByToken(() =>
                {
                }, () =>
                {
                    WindowPopUpInfo.ShowInfo(Texts.WARNING_TOKEN, Texts.RELOG);
                    ShowPage(PageType.Login);
                    LoginController.LogOut();
                });
            }
            else
            {
                ShowPage(PageType.Login);
            }
        }

        #endregion

        /// <summary>
        /// Central page switch: every call closes the patch-note overlay and cancels any pending
        /// bulk selection, then activates exactly one of the login, main and feedback pages.
        /// </summary>
        private void ShowPage(PageType pageType)
        {
            // Entering the login page always resets it to the credential form, leaving any
            // half-finished two-factor step.
            if (pageType == PageType.Login)
            {
                ShowLoginForm(LoginFormType.Login);
            }

            ShowPagePatchNote(false);
            UpdateSelectedItems(SelectedAssetsAction.CancelAndClose);
            UIToolkitHelper.SetActive(_loginPage, pageType == PageType.Login);
            UIToolkitHelper.SetActive(_mainPage, pageType == PageType.Main);
            UIToolkitHelper.SetActive(_feedBackPage, pageType == PageType.Feedback);

            // Refreshes the server info label or switch button for the page just shown.
            UpdateSwitchServersState(pageType);
        }

        /// <summary>
        /// Besides switching page, reloads Avatars as the default category, which sends a fresh
        /// list request every time the main page opens.
        /// </summary>
        private void ShowPageMain()
        {
            ShowPage(PageType.Main);
            SetupActiveAssetCategory(CategoryType.Avatars);
        }

        /// <summary>
        /// On the login page the stage-server label is shown only while test servers are in use; on
        /// the main page the switch button is enabled for developers only and its text names the
        /// server set it would switch to, so it reads "to main" while test servers are active.
        /// </summary>
        private void UpdateSwitchServersState(PageType pageType)
        {
            if (pageType == PageType.Login && _stageServerInfo != null)
            {
                _stageServerInfo.style.display = SwitchServersManager.TestServersUsed ? DisplayStyle.Flex : DisplayStyle.None;
            }

            if (pageType == PageType.Main)
            {
                if(_switchServersTestButton == null) return;
                _switchServersTestButton.SetEnable(DataController.GetDeveloper);
                if(_switchServersTestButton.Textlabel == null) return;
                _switchServersTestButton.Textlabel.text = SwitchServersManager.TestServersUsed ? Texts.SWITCH_SERVERS_TO_MAIN : Texts.SWITCH_SERVERS_TO_TEST;
            }
        }

        /// <summary>
        /// Logs out before switching servers so no session carries over, then shows the login page
        /// for the new server set.
        /// </summary>
        private void SwitchServers()
        {
            LoginController.LogOut();
            SwitchServersManager.SwitchServers();
            ShowPage(PageType.Login);
        }

        /// <summary>
        /// Opening copies the current patch-note text and schedules a scroll to the end 0.02 s
        /// later through DelayCall; closing only deactivates the overlay.
        /// </summary>
        private void ShowPagePatchNote(bool state)
        {
            if (state)
            {
                _patchNoteLabel.text = PatchNotesController.PatchNotesInfo;
                UIToolkitHelper.SetActive(_patchNotePage, true);
                new DelayCall(0.02f, ScrollToBot);
            }
            else
            {
                UIToolkitHelper.SetActive(_patchNotePage, false);

            }
        }

        /// <summary>
        /// Runs an action once after a delay measured on EditorApplication.timeSinceStartup; it
        /// subscribes itself to EditorApplication.update, and that subscription keeps the instance
        /// alive after a bare new until the action has run.
        /// </summary>
        private class DelayCall
        {
            /// <summary>
            /// About 16.7 ms, roughly one 60 Hz frame; Update skips ticks that come sooner than
            /// this after its last check.
            /// </summary>
            private const float MaxFramerateDelay = 0.01666666753590107065f;
            private readonly double StartTime;
            private readonly double Delay;
            private readonly Action DelayedAction;
            private bool Stopped = false;
            private double CapFPRLastTime;
            public DelayCall(float delay, Action action)
            {
                CapFPRLastTime = EditorApplication.timeSinceStartup;
                StartTime = EditorApplication.timeSinceStartup;
                Delay = delay;
                DelayedAction = action;
                // Registration happens in the constructor, so creating the object is enough to
                // start the timer.
                EditorApplication.update += Update;
            }

            private void Update()
            {
                if (EditorApplication.timeSinceStartup - CapFPRLastTime < MaxFramerateDelay)
                {
                    return;
                }
                
                CapFPRLastTime = EditorApplication.timeSinceStartup;

                // Uses strictly greater than, so with the 0.02 s delay used above the action runs
                // on the first checked tick after more than 0.02 s have passed.
                if (EditorApplication.timeSinceStartup - StartTime > Delay)
                {
                    // Stopped guards against running the action twice once it has fired.
                    if (Stopped)
                    {
                        return;
                    }

                    DelayedAction();
                    // Unsubscribing after the action ends the per-tick checks and releases the
                    // instance.
                    EditorApplication.update -= Update;

                    Stopped = true;
                }
            }
        }
 
        /// <summary>
        /// Sets the vertical scroller to its high value, which scrolls the patch notes to the
        /// bottom.
        /// </summary>
        private void ScrollToBot()
        {
            _patchNoteScrollView.verticalScroller.value = _patchNoteScrollView.verticalScroller.highValue;
        }


        /// <summary>
        /// ContainsPoint gets the event's local position, so the test is in the page's own
        /// coordinates.
        /// </summary>
        private void ClosePatchNoteIfClickOutside(MouseDownEvent evt)
        {
            if (!_patchNotePage.ContainsPoint(evt.localMousePosition))
            {
                ShowPagePatchNote(false);
            }
        }
        
        /// <summary>
        /// Keeps the checkbox display and the stored DataController flag in step.
        /// </summary>
        private void SetShowAtStartup(bool value)
        {
            _checkBoxShowAtStartup.SetValue(value);
            DataController.ShowAtStartUpLoginView = value;
        }
        
        #region AssetBundles
        
        /// <summary>
        /// Stores the category, sends the list request for it and highlights its button; the list
        /// itself is rebuilt later in SetupAssetbundlesOfCategory when the reply callback runs.
        /// </summary>
        private void SetupActiveAssetCategory(CategoryType categoryType)
        {
            ActiveAssetbundleCategory = categoryType;
            switch (categoryType)
            {
                case CategoryType.Avatars:
                    AssetBundlesAPI.RequestAssetBundlesInfos(categoryType, (assetsList) => SetupAssetbundlesOfCategory(assetsList, _buttonAvatars));
                    break;
                case CategoryType.Wearables:
                    AssetBundlesAPI.RequestAssetBundlesInfos(categoryType, (assetsList) => SetupAssetbundlesOfCategory(assetsList, _buttonWearables));
                    break;
                // Robots and Consumables send no request, so the container keeps whatever items it
                // had, and none of the four buttons is highlighted below.
                case CategoryType.Robots:
                    break;
                case CategoryType.BuildingItems:
                    AssetBundlesAPI.RequestAssetBundlesInfos(categoryType, (assetsList) => SetupAssetbundlesOfCategory(assetsList, _buttonBuildingItems));
                    break;
                case CategoryType.Consumables:
                    break;
                case CategoryType.Worlds:
                    // Worlds use a separate request whose reply is a WorldDTO list, which picks
                    // the WorldDTO overload below.
                    AssetBundlesAPI.RequestFullWorldInfos((assetsList) => SetupAssetbundlesOfCategory(assetsList,_buttonWorlds));
                    break;
            }
            _buttonAvatars.SetButtonActive(categoryType == CategoryType.Avatars);
            _buttonWearables.SetButtonActive(categoryType == CategoryType.Wearables);
            _buttonBuildingItems.SetButtonActive(categoryType == CategoryType.BuildingItems);
            _buttonWorlds.SetButtonActive(categoryType == CategoryType.Worlds);
            
            // Any open bulk selection is dropped whenever the category changes or is refreshed.
            UpdateSelectedItems(SelectedAssetsAction.CancelAndClose);
        }
        
        /// <summary>
        /// Rebuilds the container from a reply: a null list counts as empty, so the button's count
        /// shows "0" and the container ends up cleared.
        /// </summary>
        private void SetupAssetbundlesOfCategory(List<AssetBundleDTO> assetsList, CUIToolkitButton buttonCategory)
        {
            // The count is written before the old items are cleared; for a reply of 5 bundles the
            // category button's "quantity" label reads "5".
            assetsList ??= new List<AssetBundleDTO>();
            SetupQuantityLabel(buttonCategory,assetsList.Count);
            
            ClearPreviousItems();

            foreach (var assetBundle in assetsList)
            {
                SetupItem(assetBundle);
            }
        }

        /// <summary>
        /// Same rebuild for world replies; each WorldDTO reaches SetupItem as an AssetBundleDTO,
        /// and SetupWorldInfoIcons later checks for the world type again.
        /// </summary>
        private void SetupAssetbundlesOfCategory(List<WorldDTO> assetsList, CUIToolkitButton buttonCategory)
        {
            assetsList ??= new List<WorldDTO>();
            SetupQuantityLabel(buttonCategory,assetsList.Count);
            
            ClearPreviousItems();

            foreach (var assetBundle in assetsList)
            {
                SetupItem(assetBundle);
            }
        }

        /// <summary>
        /// Finds the label named "quantity" inside the category button's element.
        /// </summary>
        private void SetupQuantityLabel(CUIToolkitButton buttonCategory, int quantity)
        {
            buttonCategory.MainVisualElement.Q<Label>("quantity").text = quantity.ToString();
        }

        /// <summary>
        /// Clears the selection with the items; their checkboxes are not reset because the items
        /// are discarded with the container.
        /// </summary>
        private void ClearPreviousItems()
        {
            _uploadedItemsContainer.Clear();
            _selectedItems.Clear();
        }
        
        
        /// <summary>
        /// Each bundle gets its own UploadedBundleItem holding a reference back to this window so
        /// its checkbox can update the shared selection.
        /// </summary>
        private void SetupItem(AssetBundleDTO assetBundle)
        {
            UploadedBundleItem uploadedBundleItem = new UploadedBundleItem(assetBundle,this);
            _uploadedItemsContainer.Add(uploadedBundleItem.GetItemRoot(_assetPreviewTemplate));
        }

        /// <summary>
        /// Actions on the bulk-delete selection handled by UpdateSelectedItems.
        /// </summary>
        private enum SelectedAssetsAction
        {
            CancelAndClose,
            Add,
            Remove,
            SendDeleteRequest
        }

        
        /// <summary>
        /// Keeps _selectedItems and the bulk-delete popup in step; item is used only by Add and
        /// Remove.
        /// </summary>
        private void UpdateSelectedItems(SelectedAssetsAction action, UploadedBundleItem item = null)
        {
            switch (action)
            {
                // Unchecks each selected item and returns it to its info view before emptying the
                // list, then closes the popup.
                case SelectedAssetsAction.CancelAndClose:
                    UIToolkitHelper.SetActive(_deleteAssetsPopup, false);
                    foreach (var selectedItem in _selectedItems)
                    {
                        selectedItem.ResetInteractions();
                    }
                    _selectedItems.Clear();
                    break;

                // Collects the ids of the checked items, keeps them in IdsForRemove for
                // ItemsWasRemoved, and sends a single range-deletion request; the list is emptied
                // right away, and the popup and item views are left to the reply handler.
                case SelectedAssetsAction.SendDeleteRequest:
                    List<int> toDeleteAssetID = new();
                    _selectedItems.ForEach((element) => { toDeleteAssetID.Add(element.GetId()); });
                    IdsForRemove = toDeleteAssetID;
                    AssetBundlesAPI.RequestAssetBundleRangeDeletion(toDeleteAssetID, OnAssetbundleDeleteRequestFinished);
                    _selectedItems.Clear();
                    break;

                // Add and Remove: the popup is activated first and closed again only when a Remove
                // leaves no item selected.
                default:
                    UIToolkitHelper.SetActive(_deleteAssetsPopup, true);

                    if (action == SelectedAssetsAction.Add)
                    {
                        _selectedItems.Add(item);
                    }
                    else
                    {
                        _selectedItems.Remove(item);

                        // Unchecking the last selected item closes the popup, so it never stays
                        // open with nothing to delete.
                        if (_selectedItems.Count == 0)
                        {
                            UIToolkitHelper.SetActive(_deleteAssetsPopup, false);
                        }
                    }

                    // Shows the count followed by a plus sign: two checked items give "2+".
                    _deleteAssetsPopupLabelAmount.text = _selectedItems.Count + "+";
                    break;
            }
        }
        
        /// <summary>
        /// Reply to the bulk delete: the category is re-requested first, a failure shows an error
        /// popup, the selection is cancelled and, on success only, removed worlds are announced.
        /// </summary>
        private void OnAssetbundleDeleteRequestFinished(bool success)
        {
            SetupActiveAssetCategory(ActiveAssetbundleCategory);
            if (!success)
            {
                WindowPopUpInfo.ShowError("AssetBundle removal", "Failed to remove AssetBundle");
            }
            UpdateSelectedItems(SelectedAssetsAction.CancelAndClose);
            if (success)
            {
                ItemsWasRemoved();
            }
        }

        /// <summary>
        /// Announces removals only for the Worlds category, passing the ids kept by the latest
        /// delete request.
        /// </summary>
        public void ItemsWasRemoved()
        {
            if (ActiveAssetbundleCategory == CategoryType.Worlds)
            {
                OnWorldsWasRemoved?.Invoke(IdsForRemove);
            }
        }

        /// <summary>
        /// One entry of the uploaded list: builds its element from the shared template and handles
        /// hover, single and bulk delete and, for avatars, the public/private switch with its
        /// cooldown.
        /// </summary>
        private class UploadedBundleItem
        {
            private AssetBundleDTO _assetBundle;
            private WindowDorranixMainBuildLogic _windowDorranix;
            private VisualElement _itemRoot;

            private VisualElement _normalState;
            private VisualElement _hoverState;
            private VisualElement _infoHolder;
            private VisualElement _interactionHolder;

            private CUIToolkitCheckbox _deleteCheckbox;
            private CUIToolkitButton _privateButton; 
            private CUIToolkitButton _publicButton; 

            public int GetId()
            {
                return _assetBundle.Id;
            }

            #region Item Init

            /// <summary>
            /// Stores the data only; no UI exists until GetItemRoot is called.
            /// </summary>
            public UploadedBundleItem(AssetBundleDTO assetBundle, WindowDorranixMainBuildLogic windowDorranix)
            {
                _assetBundle = assetBundle;
                _windowDorranix = windowDorranix;
            }
            
            

            /// <summary>
            /// Must run before any other instance method that touches the UI, because it creates
            /// the root and caches the state and holder elements that those methods use.
            /// </summary>
            public VisualElement GetItemRoot(VisualTreeAsset template)
            {

                _itemRoot = template.Instantiate();

                _normalState = _itemRoot.Q<VisualElement>("normal_state");
                _hoverState = _itemRoot.Q<VisualElement>("hover_state");
                _infoHolder = _itemRoot.Q<VisualElement>("info_holder");
                _interactionHolder = _itemRoot.Q<VisualElement>("interactions_holder");

                SetupName();
                SetupItemPreview();

                SetupInfoIcons();

                SetupInteractions();

                // Hover callbacks are registered last, after the holders and checkbox they switch
                // exist.
                _itemRoot.RegisterCallback<PointerEnterEvent>(OnPointerEnter);

                _itemRoot.RegisterCallback<PointerLeaveEvent>(OnPointerLeave);

                return _itemRoot;
            }

            private void OnPointerEnter(PointerEnterEvent evt)
            {
                SetHoverState(true);
                SetInteractionsState(true);
            }

            /// <summary>
            /// Leaving always ends the hover look, but while the delete checkbox is checked the
            /// interaction buttons stay visible, so selected items remain marked.
            /// </summary>
            private void OnPointerLeave(PointerLeaveEvent evt)
            {
                SetHoverState(false);
                
                if (_deleteCheckbox.GetValue())
                    return;
                
                SetInteractionsState(false);
            }

            private void SetupName()
            {
                var nameLabel = _itemRoot.Q<Label>("name");
                nameLabel.text = _assetBundle.Name;
            }

            /// <summary>
            /// Starts a spinner, then requests the preview picture; the reply sets the background
            /// only for a non-null texture and stops the spinner in both cases.
            /// </summary>
            private void SetupItemPreview()
            {
                AssetPreviewAnimation animation;

                var previewPicture = _itemRoot.Q<VisualElement>("image");
                var loadingIcon = _itemRoot.Q<VisualElement>("loading_donoot");

                // Spins at 180 degrees per second and stops on its own after 10 s if the reply
                // never arrives.
                animation = new AssetPreviewAnimation(loadingIcon, 180, 10);

                AssetBundlesAPI.RequestPreviewPicture(_assetBundle.Id, (texture) =>
                {
                    if (texture != null)
                    {
                        previewPicture.style.backgroundImage = texture;
                    }

                    animation.StopLoading();
                });
            }

            private string GetIconsFolder()
            {
                return Path.GetRelativeTextEditorUXML() + "AssetsPreviewIcons/";
            }

            /// <summary>
            /// Avatars get the public/private icon and worlds get the scripting and world-type
            /// icons; other categories get neither.
            /// </summary>
            private void SetupInfoIcons()
            {
                if (_assetBundle.Category == CategoryType.Avatars)
                {
                    SetupPublicStateElement();
                }
                
                if (_assetBundle.Category == CategoryType.Worlds)
                {
                    SetupWorldInfoIcons();
                }
            }

            /// <summary>
            /// Builds the icon path from folder, state, optional cooldown suffix and extension; a
            /// public avatar still on cooldown gives "AssetsPreviewIcons/public_cooldown.png" under
            /// the UXML folder.
            /// </summary>
            private void SetupPublicStateElement()
            {
                VisualElement publicStateElement = _infoHolder.Q<VisualElement>("public_state_icon");
                var iconPathNoLock = GetIconsFolder();

                iconPathNoLock += _assetBundle.IsPublic ? "public" : "private";

                if (!CanSwitchPrivacy())
                {
                    iconPathNoLock += "_cooldown";
                }

                iconPathNoLock += ".png";

                Texture2D icon = AssetDatabase.LoadAssetAtPath<Texture2D>(iconPathNoLock);
                publicStateElement.style.backgroundImage = icon;

                UIToolkitHelper.SetActive(publicStateElement, true);
            }

            
            /// <summary>
            /// The pattern match both checks for a world and exposes its world-only fields; any
            /// other bundle type shows no world icons.
            /// </summary>
            private void SetupWorldInfoIcons()
            {

                if (_assetBundle is WorldDTO world)
                {
                    VisualElement scriptingIconElement = _infoHolder.Q<VisualElement>("scripting_icon");
                    var iconPathNoLock = GetIconsFolder();
                    iconPathNoLock += world.Scripting.ScriptingEnabled ? "scripting.png" : "scripting_disable.png";
                    
                    Texture2D icon = AssetDatabase.LoadAssetAtPath<Texture2D>(iconPathNoLock);
                    scriptingIconElement.style.backgroundImage = icon;
                    
                    UIToolkitHelper.SetActive(scriptingIconElement, true);

                    VisualElement iconElement = _infoHolder.Q<VisualElement>("icon");

                    var iconsFolder = GetIconsFolder();

                    // CACHET_ADA worlds always use the "Cardano/" folder; all other worlds use a
                    // folder named after their base world type.
                    if (world.BlockchainType == BlockchainType.CACHET_ADA)
                    {
                        iconsFolder += "Cardano/";
                    }
                    else
                    {
                        // Maps blockchain type and world size to a BaseWorldType, which chooses
                        // the icon folder and the beta badge.
                        var baseType = WorldSizeTypeHelper.ConvertToBase(world.BlockchainType, world.WorldSize);

                        // Keeps the text before the first underscore, so Beta_ADA and Beta both
                        // use the "Beta/" folder.
                        var iconName =baseType.ToString().Split('_')[0];
                        iconsFolder += iconName+ "/";

                        // Beta and Beta_ADA worlds also show the "icon_beta" badge.
                        switch (baseType)
                        {
                            case BaseWorldType.Beta:
                            case BaseWorldType.Beta_ADA:
                                UIToolkitHelper.SetActive(_infoHolder.Q<VisualElement>("icon_beta"), true);
                                break;
                        }
                    }

                    Texture2D icon1 = AssetDatabase.LoadAssetAtPath<Texture2D>(iconsFolder + "icon.png");
                    iconElement.style.backgroundImage = icon1;
                    UIToolkitHelper.SetActive(iconElement, true);
                }
            }

            /// <summary>
            /// Every item gets delete controls; only avatars get the public/private buttons.
            /// </summary>
            private void SetupInteractions()
            {
                SetupDeletingItemLogic();
                
                if (_assetBundle.Category == CategoryType.Avatars)
                {
                    InitPublicStateButtons();
                }
            }

            /// <summary>
            /// Wires two delete paths: a single delete through a confirm popup on the item, and a
            /// checkbox that adds the item to the window's bulk selection.
            /// </summary>
            private void SetupDeletingItemLogic()
            {
                VisualElement popUpDelete = _itemRoot.Q<VisualElement>("pop_up_delete");

                // This button in the interaction holder only opens the item's confirm popup; no
                // request is sent yet.
                var okButton = new CUIToolkitButton(_interactionHolder, Texts.REMOVE, () =>
                {
                    UIToolkitHelper.SetActive(popUpDelete, true);
                });

                // The confirm button sends a single-item deletion and first replaces IdsForRemove
                // with this item's id, so a world removal reports exactly this id.
                var removeButton = new CUIToolkitButton(_itemRoot, Texts.REMOVE_SIMPLE, () =>
                {
                    _windowDorranix.IdsForRemove = new List<int> { _assetBundle.Id };
                    AssetBundlesAPI.RequestAssetBundleDeletion(_assetBundle.Id, OnDeleteRequestFinished);
                });

                var cancelDeleteButton = new CUIToolkitButton(_itemRoot, Texts.REMOVE_CANCEL,
                    () => UIToolkitHelper.SetActive(popUpDelete, false));

                // Starts unchecked; each toggle forwards Add or Remove with this item to the
                // window.
                _deleteCheckbox = new CUIToolkitCheckbox(_interactionHolder, "", false);
                _deleteCheckbox.SetCallback(isOn =>
                {
                    if (isOn)
                    {
                        _windowDorranix.UpdateSelectedItems(SelectedAssetsAction.Add, this);
                    }
                    else
                    {
                        _windowDorranix.UpdateSelectedItems(SelectedAssetsAction.Remove, this);
                    }
                });
            }

            /// <summary>
            /// Same order as the bulk reply: refresh the active category, report a failure, cancel
            /// the selection, then announce removed worlds on success.
            /// </summary>
            private void OnDeleteRequestFinished(bool success)
            {
                _windowDorranix.SetupActiveAssetCategory(_windowDorranix.ActiveAssetbundleCategory);
                
                if (!success)
                {
                    WindowPopUpInfo.ShowError("AssetBundle removal", "Failed to remove AssetBundle");
                }

                _windowDorranix.UpdateSelectedItems(SelectedAssetsAction.CancelAndClose);
                if (success)
                {
                    _windowDorranix.ItemsWasRemoved();
                }
            }

            /// <summary>
            /// Creates both buttons, then shows the one that fits the current state; each passes
            /// its own element so the click handler can deactivate it.
            /// </summary>
            private void InitPublicStateButtons()
            {
                _privateButton = new CUIToolkitButton(_interactionHolder, Texts.MAKE_PRIVATE, () =>
                {
                    OnSwitchPublicStateClicked(false, _privateButton.MainVisualElement);
                });
                _publicButton = new CUIToolkitButton(_interactionHolder, Texts.MAKE_PUBLIC, () =>
                {
                    OnSwitchPublicStateClicked(true, _publicButton.MainVisualElement);
                });

                SetPublicStateButtonsState(_assetBundle.IsPublic);
            }

            /// <summary>
            /// Interaction controls and info icons take the same space and swap; exactly one holder
            /// is active.
            /// </summary>
            private void SetInteractionsState(bool isOn)
            {
                UIToolkitHelper.SetActive(_interactionHolder, isOn);
                UIToolkitHelper.SetActive(_infoHolder, !isOn);
            }

            /// <summary>
            /// A public avatar shows only "make private" and a private one only "make public"; the
            /// visible button's cooldown overlay is active while the 24-hour wait has not passed.
            /// </summary>
            private void SetPublicStateButtonsState(bool isPublic)
            {
                UIToolkitHelper.SetActive(_privateButton.MainVisualElement, isPublic);
                UIToolkitHelper.SetActive(_publicButton.MainVisualElement, !isPublic);

                if (isPublic)
                {
                    ActivateCooldownElement(_privateButton.MainVisualElement, !CanSwitchPrivacy());
                }
                else
                {
                    ActivateCooldownElement(_publicButton.MainVisualElement, !CanSwitchPrivacy());
                }
            }

            /// <summary>
            /// During the cooldown a dialog shows the time left and nothing is sent; otherwise the
            /// clicked button is deactivated until the reply, when SetPublicStateButtonsState
            /// activates the matching button again.
            /// </summary>
            private void OnSwitchPublicStateClicked(bool makePublic, VisualElement buttonElement)
            {
                if (!CanSwitchPrivacy())
                {
                    EditorUtility.DisplayDialog(Texts.WINDOW_INFO_WARNING, TimeToSwitchMessage(), Texts.WINDOW_INFO_BUTTON_OK);
                    return;
                }
                
                UIToolkitHelper.SetActive(buttonElement, false);
                AssetBundlesAPI.RequestSwitchPrivacy(_assetBundle.Id, makePublic, OnSwitchPrivacyFinished);
            }

            /// <summary>
            /// On success the local copy is flipped and LastSwitchDate set to now instead of
            /// re-reading the bundle, which starts a new cooldown and turns the icon to its
            /// "_cooldown" form; the buttons are reapplied on both outcomes.
            /// </summary>
            private void OnSwitchPrivacyFinished(bool success)
            {
                if (success)
                {
                    _assetBundle.IsPublic = !_assetBundle.IsPublic;
                    _assetBundle.LastSwitchDate = DateTime.UtcNow;

                    SetupPublicStateElement();
                }
                else
                {
                    Debug.LogError(Texts.AVATAR_VISIBILITY_STATE_SWITCH_FAILED);
                }

                SetPublicStateButtonsState(_assetBundle.IsPublic);
            }

            /// <summary>
            /// Called by the window's CancelAndClose to uncheck the item and return it to the info
            /// view.
            /// </summary>
            public void ResetInteractions()
            {
                _deleteCheckbox.SetValue(false);
                SetInteractionsState(false);
            }

            #endregion

            #region Hover events
            
            /// <summary>
            /// Swaps the normal and hover visuals; exactly one of the two is active.
            /// </summary>
            private void SetHoverState(bool isOn)
            {
                UIToolkitHelper.SetActive(_hoverState, isOn);
                UIToolkitHelper.SetActive(_normalState, !isOn);
            }

            #endregion

            #region Switch public/private

            /// <summary>
            /// Compared in UTC: a switch recorded at 10:00 UTC allows the next one from 10:00 UTC
            /// the following day.
            /// </summary>
            private bool CanSwitchPrivacy()
            {
                return DateTime.UtcNow >= _assetBundle.LastSwitchDate.AddHours(PUBLICITY_COOLDOWN_HOURS);
            }

            /// <summary>
            /// Remaining time is the cooldown minus time since the last switch; 20 h 30 min elapsed
            /// leaves 3 h 30 min, shown through FormatTimeSpan as hours 3, minutes 30, seconds 0.
            /// </summary>
            private string TimeToSwitchMessage()
            {
                var timeDifference = DateTime.UtcNow - _assetBundle.LastSwitchDate;
                var remainingTime = TimeSpan.FromHours(PUBLICITY_COOLDOWN_HOURS) - timeDifference;
                var formattedTime = FormatTimeSpan(remainingTime);

                return $"{Texts.WINDOW_INFO_DESCRIPTION_SWITCH_PUBLIC}{formattedTime}{Texts.WINDOW_INFO_DESCRIPTION_HHMMSS}";
            }
            
            /// <summary>
            /// Fills the HOURS_MINUTES_SECONDS format with the Hours, Minutes and Seconds
            /// components; days are not included, which suits a remaining time below 24 hours.
            /// </summary>
            private string FormatTimeSpan(TimeSpan ts)
            {
                return string.Format(Texts.HOURS_MINUTES_SECONDS, ts.Hours, ts.Minutes, ts.Seconds);
            }
            /// <summary>
            /// Looks up the element named "cooldown" inside the given button and sets it active or
            /// inactive.
            /// </summary>
            private void ActivateCooldownElement(VisualElement buttonParent, bool onCooldown)
            {
                var element = buttonParent.Q<VisualElement>("cooldown");
                UIToolkitHelper.SetActive(element, onCooldown);
            }

            #endregion
        }


        #endregion

        #region Login
        
        /// <summary>
        /// Enter on either the main keyboard or the keypad confirms the two-factor code.
        /// </summary>
        private void ConfirmTwoFAByKeyboard(KeyDownEvent keyEvent)
        {
            if (keyEvent.keyCode == KeyCode.Return || keyEvent.keyCode == KeyCode.KeypadEnter)
            {
                ConfirmTwoFA();
            }
        }
        
        private void LoginByKeyboard(KeyDownEvent keyEvent)
        {
            if (keyEvent.keyCode == KeyCode.Return || keyEvent.keyCode == KeyCode.KeypadEnter)
            {
                Login();
            }
        }
        
        /// <summary>
        /// Empty username or password stops here with a warning; otherwise LoginController receives
        /// three outcomes: a finished login, a two-factor requirement that opens method selection,
        /// and an error message shown as a warning.
        /// </summary>
        private void Login()
        {
            string username = _textFieldUsername.Input;
            string password = _textFieldPassword.Input;

            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                WindowPopUpInfo.ShowWarning(Texts.ENTER_USERNAME_PASSWORD_INPUT, Texts.EMPTY_INPUT_EMAIL_PASS);
                return;
            }
            
            LoginController.Login(new LoginModel(username, password), OnLoginResponse,OnLoginWith2FA,
                (error) => WindowPopUpInfo.ShowWarning(Texts.ENTER_USERNAME_PASSWORD_INPUT, error));
        }

        
        
        private void OnLoginResponse(SDKUserDTO dorranixUserDTO)
        {
            // The page switches only if the controller reports a logged-in state; the username
            // label is refreshed here because the constructor set it only once.
            if (LoginController.IsLoggedIn)
            {
                _labelUsername.text = DataController.GetNickName;
                ShowPageMain();
            }
        }

        /// <summary>
        /// Sends the code typed in the code field; the method chosen earlier is already stored in
        /// LoginController.SelectedTwoFAMethod.
        /// </summary>
        private void ConfirmTwoFA()
        {
            LoginController.LoginTwoFA(_textFieldCode.Input, OnLoginResponse,
                (error) => WindowPopUpInfo.ShowWarning(error, string.Empty));
        }
        
        private void OnLoginWith2FA(TwoFactorDTO twoFactorDTO)
        {
            SetupSelectionFormForTwoFactorMethod(twoFactorDTO);
        }
        
        /// <summary>
        /// Logs out first, then shows the login page, which also resets the login form and cancels
        /// any selection.
        /// </summary>
        private void LogOut()
        {
            LoginController.LogOut();
            ShowPage(PageType.Login);
        }
        
        /// <summary>
        /// Stores the chosen method and clears the code field before showing the code form, so a
        /// code from an earlier try is not reused.
        /// </summary>
        private void SelectTwoFAMethod(TwoFactorType twoFAType)
        {
            LoginController.SelectedTwoFAMethod = twoFAType;
            _textFieldCode.Input = string.Empty;
            ShowLoginForm(LoginFormType.AuthenticationEnter);

            switch (twoFAType)
            {
                case TwoFactorType.BackupCode:
                    _textFieldCode.SetupBackupFieldCodeSettings();
                    _authenticationInfo.text = Texts.BACKUP_CODE_INPUT_INFO_TEXT;
                    break;
                case TwoFactorType.SMS:
                    // The SMS is requested as soon as the method is chosen; an ERROR response
                    // shows the server's error title and description, and the form stays open.
                    LoginController.SendMessageTwoFA(response =>
                    {
                        if ((ResponseStatus)response == ResponseStatus.ERROR)
                        {
                            WindowPopUpInfo.ShowWarning(response.Error.Title, response.Error.Description);
                        }
                    });
                    _textFieldCode.SetupPassFieldCodeSettings();
                    // The info line ends with LoginController.HiddenPhoneNumber.
                    _authenticationInfo.text = Texts.FIELD_TWOFA_LOGIN_PLACEHOLDER+LoginController.HiddenPhoneNumber;
                    break;
                case TwoFactorType.Authenticator:
                    _textFieldCode.SetupPassFieldCodeSettings();
                    _authenticationInfo.text = Texts.GOOGLE_AUTHENTICATOR_INPUT_INFO_TEXT;
                    break;
            }
        }
        
        /// <summary>
        /// Exactly one of the three login sub-forms is active at a time.
        /// </summary>
        private void ShowLoginForm(LoginFormType loginType)
        {
            UIToolkitHelper.SetActive(_loginForm, loginType == LoginFormType.Login);
            UIToolkitHelper.SetActive(_authenticationMethodForm, loginType == LoginFormType.AuthenticationMethod);
            UIToolkitHelper.SetActive(_authenticationEnterForm, loginType == LoginFormType.AuthenticationEnter);
        }

        /// <summary>
        /// Opens method selection when the server requires a second factor; app and SMS buttons are
        /// disabled when the reply says they are not set up, and the backup-code button stays
        /// enabled.
        /// </summary>
        private void SetupSelectionFormForTwoFactorMethod(TwoFactorDTO twoFactorDTO)
        {
            ShowLoginForm(LoginFormType.AuthenticationMethod);

            _buttonAuthenticationApp.SetDisable(!twoFactorDTO.IsAuthenticatorConnected);
            _buttonSMS.SetDisable(!twoFactorDTO.IsSMSEnabled);
        }


        
        #endregion

        /// <summary>
        /// Sub-forms of the login page chosen by ShowLoginForm.
        /// </summary>
        private enum LoginFormType
        {
            Login,
            AuthenticationMethod,
            AuthenticationEnter
        }

        /// <summary>
        /// Pages chosen by ShowPage; the patch notes are an overlay handled separately by
        /// ShowPagePatchNote.
        /// </summary>
        private enum PageType
        {
            Login,
            Main,
            Feedback
        }

        /// <summary>
        /// Rotates a loading icon from EditorApplication.update until StopLoading is called or the
        /// timeout passes; StopLoading also unsubscribes and deactivates the icon.
        /// </summary>
        private class AssetPreviewAnimation
        {
            private readonly VisualElement LoadingIcon;
            private readonly double Timeout;
            private readonly double TimeAnimationStart;
            private readonly float Speed;

            private double TimeFrameStart;
            /// <summary>
            /// Cleared by StopLoading; while false, Animate calls StopLoading again.
            /// </summary>
            private bool IsAnimated;

            public void StopLoading()
            {
                IsAnimated = false;
                EditorApplication.update -= Animate;
                UIToolkitHelper.SetActive(LoadingIcon, false);
            }

            /// <summary>
            /// Timeout and speed are used as seconds and degrees per second; the icon starts
            /// turning on the next editor update after construction.
            /// </summary>
            public AssetPreviewAnimation(VisualElement loadingIcon, float speed, float timeout = 10)
            {
                Timeout = timeout;
                IsAnimated = true;
                Speed = speed;
                TimeAnimationStart = EditorApplication.timeSinceStartup;
                TimeFrameStart = EditorApplication.timeSinceStartup;
                LoadingIcon = loadingIcon;
                EditorApplication.update += Animate;
            }

            private void Animate()
            {
                // Stops after more than Timeout seconds since construction, even if the preview
                // reply never arrives.
                if (!IsAnimated || EditorApplication.timeSinceStartup - TimeAnimationStart > Timeout)
                {
                    StopLoading();
                }

                // Seconds since the previous tick, so the turn rate does not depend on how often
                // the editor updates.
                var timeFrameLonger = (float)(EditorApplication.timeSinceStartup - TimeFrameStart);

                // Adds Speed times elapsed seconds around the Z axis; at speed 180 a tick 0.1 s
                // after the previous one turns the icon by 18 degrees.
                LoadingIcon.transform.rotation =
                    Quaternion.Euler(LoadingIcon.transform.rotation.eulerAngles + new Vector3(0, 0, Speed * timeFrameLonger));

                TimeFrameStart = EditorApplication.timeSinceStartup;
            }
        }
    }
}
