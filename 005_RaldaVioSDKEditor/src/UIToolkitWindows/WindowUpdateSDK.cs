/*
 * Runs the editor dialog that checks for SDK updates, then walks the user through download and
 * install by switching between SetState_ methods. The static entry points create or reuse the
 * single window, attach an UpdateSDKController, and start the version check. That controller's
 * callbacks then move the window from checking to no-update, error or update-found, and from there
 * to downloading and ready-to-install. Update() runs the hexagon spinner and the auto-close
 * countdown from shared timing fields. After a script reload, any open instance is closed, and the
 * install step defers through chained delayCall ticks.
 */
using System;
using System.Linq;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Tools.Packages;
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;

namespace RaldaVio.SDK.Editor.UIToolkitWindows
{
    public class WindowUpdateSDK : EditorWindow
    {
        /// <summary>
        /// Fixed size; OnEnable sets both minSize and maxSize to it so the window cannot be
        /// resized, and OnEnable and GetWindow both center it on the main editor window.
        /// </summary>
        private readonly Vector2 WindowSize = new Vector2(620, 208);
        private const float AutoCloseTimeoutWhenNoFocus = 1.0f;
        private const string VERSION_HEADER = "RaldaVio SDK - Current version ";

        private VisualElement Root;
        private VisualElement Exagon_Rotating;
        private VisualElement Exagon_Full;
        private CUIToolkitButton Button;
        private Label Title;
        private Label TitleText;
        private Label UpdateText1;
        private Label UpdateText2;
        private VisualElement LoadingBarRoot;
        private VisualElement LoadingBarProgressionBar;

        /// <summary>
        /// Controller whose callbacks drive this window's states; OnDestroy unsubscribes it, and
        /// the null-conditional there covers a window closed before any controller was attached.
        /// </summary>
        private UpdateSDKController Updater = null;
        private Action<bool> OnVersionCheckedCallback;

        /// <summary>
        /// Used only by the startup path; held in a static field because OnVersionChecked is static
        /// and must read the check results from it.
        /// </summary>
        private static UpdateSDKController updateSDKController;

        /// <summary>
        /// LoadingMode switches the spinner on in Update, RotatingExagonT0 is the time of the last
        /// rotation step, and ExagonAngle is the angle to apply next.
        /// </summary>
        private bool LoadingMode = false;
        private double RotatingExagonT0;
        private float ExagonAngle;

        /// <summary>
        /// A value of 0 means the countdown is not running; Update sets it when the window first
        /// loses focus.
        /// </summary>
        private double AutoCloseStartTime;
        private bool AutoCloseTimeoutEnabled;

        private void OnDestroy()
        {
            this.Updater?.UnsubscribeFromEvents();
        }

        /// <summary>
        /// Runs after every script reload; the close is deferred with delayCall to a later editor
        /// tick, so no update window stays open across a reload.
        /// </summary>
        [InitializeOnLoadMethod]
        public static void CleanWindows()
        {
            EditorApplication.delayCall += () =>
            {
                Resources.FindObjectsOfTypeAll<WindowUpdateSDK>().ToList().ForEach(window => window.Close());
            };
        }

        private void OnEnable()
        {
            // Example: a main window centered at (960, 540) gives a top-left corner of (650, 436)
            // for the 620x208 window.
            this.position = new Rect(EditorGUIUtility.GetMainWindowPosition().center - this.WindowSize / 2, this.WindowSize);
            this.maxSize = this.WindowSize;
            this.minSize = this.WindowSize;

            this.AutoCloseTimeoutEnabled = false;

            // If the UXML is not found under Settings.PackageRootFolder, visualTree is null and
            // CloneTree throws, so every query below depends on that asset.
            VisualTreeAsset visualTree = AssetDatabase.LoadAssetAtPath<VisualTreeAsset>(Settings.PackageRootFolder + "/Editor/Resources/Uxml/WindowUpdateSDK.uxml");
            this.Root = this.rootVisualElement;
            visualTree.CloneTree(this.Root);

            this.Exagon_Rotating = this.Root.Q<VisualElement>("Exagon_Rotating");
            this.Exagon_Full = this.Root.Q<VisualElement>("Exagon_Full");
            this.Button = new CUIToolkitButton(this.Root, "Button");
            // The button stays disabled until a state gives it an action.
            this.Button.SetEnable(false);
            this.Title = this.Root.Q<Label>("Title");
            this.TitleText = this.Root.Q<Label>("Text");
            this.UpdateText1 = this.Root.Q<Label>("UpdateText1");
            this.UpdateText2 = this.Root.Q<Label>("UpdateText2");
            this.LoadingBarRoot = this.Root.Q<VisualElement>("LoadingBar");

            this.ExagonAngle = 0;
        }

        private void Update()
        {
            if (this.LoadingMode)
            {
                // Steps at most once per 0.1 s, 60 degrees each, so the hexagon cycles through 0,
                // 60, 120, 180, 240 and 300 degrees, then returns to 0; the angle is applied
                // before being advanced, so the first step shows 0.
                if (EditorApplication.timeSinceStartup - this.RotatingExagonT0 > 0.1f)
                {
                    this.Exagon_Rotating.transform.rotation = Quaternion.Euler(0, 0, this.ExagonAngle);
                    this.ExagonAngle = (this.ExagonAngle + 60) % 360;
                    this.RotatingExagonT0 = EditorApplication.timeSinceStartup;
                }
            }

            if (this.AutoCloseTimeoutEnabled)
            {
                // The countdown only runs while another window has focus; refocusing falls through
                // to reset the start time and restore the "Close" label.
                if (EditorWindow.focusedWindow != this)
                {
                    if (this.AutoCloseStartTime == 0)
                    {
                        this.AutoCloseStartTime = EditorApplication.timeSinceStartup;
                    }
                    // Example: 0.4 s after focus was lost the label reads "(closing in 1" because
                    // 0.6 formats to "1" with F0; after 1 s the window closes.
                    if (EditorApplication.timeSinceStartup - this.AutoCloseStartTime > 1)
                    {
                        this.Close();
                        return;
                    }
                    this.Button.Textlabel.text = "(closing in " + (1 - (EditorApplication.timeSinceStartup - this.AutoCloseStartTime)).ToString("F0");
                    return;
                }
                this.AutoCloseStartTime = 0;
                this.Button.Textlabel.text = "Close";
            }
        }

        /// <summary>
        /// Every SetState_ method sets all four labels, the loading mode, the progress bar
        /// visibility, the button's enabled state and the auto-close flag, so each state overrides
        /// the previous one.
        /// </summary>
        public void SetState_CheckingForUpdate()
        {
            this.Title.text = "RaldaVio SDK - Checking for update...";
            this.TitleText.text = "If an update is found, you will be prompted to install it.";
            this.UpdateText1.text = GetSDKVersionInfo();
            this.UpdateText2.text = "";

            this.SetLoadingMode(true);

            this.LoadingBarRoot.style.display = DisplayStyle.None;

            this.Button.SetEnable(false);

            this.AutoCloseTimeoutEnabled = false;
        }

        public void SetState_DownloadingUpdate()
        {
            this.Title.text = "RaldaVio SDK - Downloading update...";
            this.TitleText.text = "Your SDK update is being downloaded and prepared for installation.";
            this.UpdateText1.text = GetSDKVersionInfo();
            this.UpdateText2.text = "Please don't close Unity during this operation.";

            this.LoadingBarRoot.style.display = DisplayStyle.Flex;
            // The bar element is looked up only here, so SetProgressBarValue needs this state to
            // have been entered first; -100% left places the bar fully outside its track, which
            // reads as empty.
            this.LoadingBarProgressionBar = this.LoadingBarRoot.Q<VisualElement>("BarProgression");
            this.LoadingBarProgressionBar.style.left = new Length(-100.0f, LengthUnit.Percent);

            this.SetLoadingMode(true);

            this.Button.SetEnable(false);

            this.AutoCloseTimeoutEnabled = false;
        }

        public void SetState_ReadyToInstall(Action pressInstallCallback = null)
        {
            this.Title.text = "RaldaVio SDK - Update downloaded";
            this.TitleText.text = "The update has been prepared for installation.";
            this.UpdateText1.text = GetSDKVersionInfo();
            this.UpdateText2.text = "";

            this.SetLoadingMode(false);

            this.LoadingBarRoot.style.display = DisplayStyle.None;

            this.Button.Textlabel.text = "Install";
            // pressInstallCallback defaults to null when the caller supplies none.
            this.Button.SetOnPressCallback(pressInstallCallback);

            this.Button.SetEnable(true);

            this.AutoCloseTimeoutEnabled = false;
        }

        public void SetState_InstallingUpdate()
        {
            this.Title.text = "RaldaVio SDK - Installing update...";
            this.TitleText.text = "This can take some time.";
            this.UpdateText1.text = GetSDKVersionInfo();
            this.UpdateText2.text = "";

            this.SetLoadingMode(true);

            this.LoadingBarRoot.style.display = DisplayStyle.None;

            this.Button.SetEnable(false);

            this.AutoCloseTimeoutEnabled = false;
        }

        public void SetState_NoUpdateFound()
        {
            this.Title.text = "RaldaVio SDK - Update";
            this.TitleText.text = "No update has been found.";
            this.UpdateText1.text = GetSDKVersionInfo();
            this.UpdateText2.text = "";

            this.SetLoadingMode(false);

            this.LoadingBarRoot.style.display = DisplayStyle.None;

            this.Button.Textlabel.text = "Close";
            this.Button.SetOnPressCallback(this.Close);

            this.Button.SetEnable(true);

            // This is the only state that turns auto-close on.
            this.AutoCloseTimeoutEnabled = true;
        }

        public void SetState_UpdateReadyToDownload(Action pressDownloadCallback = null)
        {
            this.Title.text = "RaldaVio SDK - Update found";
            this.TitleText.text = "An update is available.";
            this.UpdateText1.text = GetSDKVersionInfo();
            this.UpdateText2.text = "";

            this.SetLoadingMode(false);

            this.LoadingBarRoot.style.display = DisplayStyle.None;

            this.Button.Textlabel.text = "Download";
            this.Button.SetOnPressCallback(pressDownloadCallback);

            this.Button.SetEnable(true);

            this.AutoCloseTimeoutEnabled = false;
        }

        public void SetState_Error(string title, string subtitle)
        {
            this.Title.text = title;
            this.TitleText.text = subtitle;
            // Version lines are blanked because the error text replaces the normal content.
            this.UpdateText1.text = "";
            this.UpdateText2.text = "";

            this.SetLoadingMode(false);

            this.LoadingBarRoot.style.display = DisplayStyle.None;

            this.Button.Textlabel.text = "Close";
            this.Button.SetOnPressCallback(this.Close);

            this.Button.SetEnable(true);

            this.AutoCloseTimeoutEnabled = false;
        }

        public void SetProgressBarValue(float value)
        {
            // Expects 0 to 1: 0 gives -100% (empty), 0.5 gives -50%, and 1 gives 0% (full).
            this.LoadingBarProgressionBar.style.left = new Length(-100 + value * 100, LengthUnit.Percent);
        }

        private string GetSDKVersionInfo()
        {
            // When CurrentVersionSDK is null, the ?. yields null and the concatenation returns
            // just the header.
            return VERSION_HEADER + DataController.CurrentVersionSDK?.ToString();
        }

        private void SetLoadingMode(bool loadingMode)
        {
            // Resetting the timestamp delays the first rotation step by 0.1 s after the state
            // change.
            this.RotatingExagonT0 = EditorApplication.timeSinceStartup;
            this.LoadingMode = loadingMode;
            if (loadingMode)
            {
                this.Exagon_Rotating.style.display = DisplayStyle.Flex;
                this.Exagon_Full.style.display = DisplayStyle.None;
            }
            else
            {
                this.Exagon_Rotating.style.display = DisplayStyle.None;
                this.Exagon_Full.style.display = DisplayStyle.Flex;
            }
        }

        /// <summary>
        /// On the startup path, a window opens only after a successful check reports an outdated
        /// version; a failed check or an up-to-date SDK shows nothing.
        /// </summary>
        private static void CheckIfNeedToShowWindowAtStartup()
        {
            updateSDKController = new UpdateSDKController(OnVersionChecked);
            updateSDKController.CheckUpdateSDK();
        }

        /// <summary>
        /// The decision reads IsCheckSuccessfull and IsActualVersionSDK on the static controller
        /// rather than the bool argument.
        /// </summary>
        private static void OnVersionChecked(bool checkedVersion)
        {
            if (updateSDKController != null)
            {
                if (!updateSDKController.IsCheckSuccessfull)
                {
                    return;
                }

                if (!updateSDKController.IsActualVersionSDK)
                {
                    var window = GetWindow();
                    // Attaching the controller lets OnDestroy unsubscribe it and lets
                    // SetWindowUpdateState reuse it for the download.
                    window.Updater = updateSDKController;
                    window.SetState_UpdateReadyToDownload(() =>
                    {
                        SetWindowUpdateState(window);
                    });
                }
            }
        }

        public static WindowUpdateSDK ShowWindow()
        {
            return BuildWindow();
        }

        /// <summary>
        /// Works like ShowWindow, but the callback receives true when the SDK is current and false
        /// when an update exists; it is not invoked when the check fails.
        /// </summary>
        public static WindowUpdateSDK CheckVersionOnlyWindow(Action<bool> onVersionCheckedCallback)
        {
            var window = BuildWindow(onVersionCheckedCallback);
            return window;
        }

        public static void ShowAtStartup()
        {
            // Deferred so the check starts only after the editor finishes its current load step.
            EditorApplication.delayCall += CheckIfNeedToShowWindowAtStartup;
        }

        private static WindowUpdateSDK BuildWindow(Action<bool> onVersionCheckedCallback = null)
        {
            var updateWindow = GetWindow();
            updateWindow.OnVersionCheckedCallback = onVersionCheckedCallback;

            updateWindow.SetState_CheckingForUpdate();

            // Updater is assigned before CheckUpdateSDK runs because the callback reads
            // updateWindow.Updater.IsCheckSuccessfull.
            updateWindow.Updater = new UpdateSDKController(versionIsUpToDate =>
            {
                if (!updateWindow.Updater.IsCheckSuccessfull)
                {
                    updateWindow.SetState_Error("Error", "While downloading the update, an error occured. If you don't have an internet connection, check if you need to make update in your offline app folder.");
                    return;
                }

                if (versionIsUpToDate)
                {
                    updateWindow.SetState_NoUpdateFound();
                    updateWindow.OnVersionCheckedCallback?.Invoke(true);
                    return;
                }

                // The caller is notified before the window switches to the download prompt; in the
                // up-to-date case the state changes first.
                updateWindow.OnVersionCheckedCallback?.Invoke(false);
                updateWindow.SetState_UpdateReadyToDownload(() =>
                {
                    SetWindowUpdateState(updateWindow);
                });
            });
            updateWindow.Updater.CheckUpdateSDK();

            return updateWindow;
        }

        private static WindowUpdateSDK GetWindow()
        {
            // GetWindow<T>(true) returns the existing instance or creates a utility window, so
            // repeated calls share one window and overwrite its Updater and callback.
            var updateWindow = GetWindow<WindowUpdateSDK>(true);
            // Gets the parent window position for centering the window
            Rect parentWindowPosition = EditorGUIUtility.GetMainWindowPosition();
            var parentCenterPosition = parentWindowPosition.center;
            // Re-centers the window even when it was already open.
            updateWindow.position = new Rect(parentCenterPosition - updateWindow.WindowSize / 2, updateWindow.WindowSize);
            return updateWindow;
        }

        /// <summary>
        /// Starts the download stage; progress goes through SetProgressBarValue, failure shows the
        /// error state, and success shows the Install button.
        /// </summary>
        private static void SetWindowUpdateState(WindowUpdateSDK updateWindow)
        {
            updateWindow.SetState_DownloadingUpdate();

            updateWindow.Updater.GetActualVersionSDK(success =>
            {
                if (!success)
                {
                    updateWindow.SetState_Error("Error", "While downloading the update, an error occured. If you don't have an internet connection, check if you need to make update in your offline app folder.");
                }
                else
                {
                    updateWindow.SetState_ReadyToInstall(() =>
                    {
                        // Each nested delayCall runs on a later editor tick: the SDK main window
                        // is closed first, the packages window several ticks later, and the update
                        // only after that.
                        EditorApplication.delayCall += () =>
                        {
                            CloseDorranixWindow();
                            EditorApplication.delayCall += () =>
                            {
                                EditorApplication.delayCall += () =>
                                {
                                    EditorApplication.delayCall += () =>
                                    {
                                        PackagesManagerWindow.CloseWindow();
                                        EditorApplication.delayCall += () =>
                                        {
                                            // Close is passed as the completion callback of
                                            // UpdateSDK.
                                            updateWindow.Updater.UpdateSDK(updateWindow.Close);
                                        };
                                    };
                                };
                            };
                        };

                    });
                }


            }, updateWindow.SetProgressBarValue);

        }

        private static void CloseDorranixWindow()
        {
            // GetWindow(Type) returns the open instance or creates one, so this call ends with the
            // main SDK window closed either way.
            var sdkWindow = (WindowDorranixMain)GetWindow(typeof(WindowDorranixMain));
            if (sdkWindow != null)
            {
                sdkWindow.Close();
            }
        }
    }
}
