/*
 * Shows a single fixed-size utility popup in the editor for info, warning, error and success
 * messages, and can switch it into an upload-progress mode. The static Show methods open or reuse
 * the one window through GetWindow, fill it through Setup and write the same message to the
 * console. OnEnable builds the UI from a UXML asset, caches its labels and buttons, and stores the
 * instance in a static field that the upload methods read. Update runs at most about sixty times a
 * second; it flashes the panel, counts down to closing when the window loses focus, and eases the
 * progress bar toward its latest target. The upload methods do nothing unless
 * ShowStartUploadingProgress has put the stored window into progress mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaldaVio.SDK.Editor.Helpers;
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;

namespace RaldaVio.SDK.Editor.UIToolkitWindows
{
    public class WindowPopUpInfo : EditorWindow
    {
        #region Variables

        /// <summary>
        /// Chooses which icon container is shown, the title colour, the type label and the window
        /// title, all in Setup.
        /// </summary>
        private enum PopUpType
        {
            Info = 0,
            Warning = 1,
            Error = 2,
            Success = 3
        }

        private const double MAX_BLINK_TIME = 1.0;
        private const double AUTO_CLOSE_TIMEOUT_WITHOUT_FOCUS = 5.0;
        /// <summary>
        /// One sixtieth of a second; Update returns early when less than this has passed since its
        /// last run.
        /// </summary>
        private const double MIN_UPDATE_INTERVAL = 0.016666666666666666;
        private const string UPLOADING_TEXT = "Uploading...";
        private const string CLOSE_TEXT = "Close";
        private const string HIDE_TEXT = "Hide";
        private const string PROGRESS_HINT_TEXT = "Hiding this window does not stop the upload. Progress stays in the status bar at the bottom right.";

        private readonly Vector2 _windowSize = new Vector2(500, 320);

        /// <summary>
        /// Set to the most recently enabled instance, and cleared in OnDisable only if it still
        /// points to that instance.
        /// </summary>
        private static WindowPopUpInfo _openWindow;

        private VisualElement _root;
        private VisualElement _firstContainer;
        private Label _windowTypeLabel;
        private Label _titleLabel;
        private Label _textLabel;
        private Label _headerCloseLabel;
        private Label _closeButtonLabel;
        private Label _progressHintLabel;
        private VisualElement _loadingBarRoot;
        private VisualElement _loadingBarProgression;
        private Label _loadingBarLabel;
        private CUIToolkitButton _actionButton1;
        private CUIToolkitButton _actionButton2;
        private Vector2 _dragOffset = Vector2.zero;
        private double _lastUpdateTime;
        /// <summary>
        /// Starts as true so the first Update after OnEnable begins a flash.
        /// </summary>
        private bool _isBlinkRestartRequested = true;
        private bool _isBlinking;
        private double _blinkStartTime;
        /// <summary>
        /// Zero means no countdown is running; UpdateAutoClose sets it on the first unfocused
        /// update and resets it to zero while focused.
        /// </summary>
        private double _autoCloseStartTime;
        private bool _isProgressBarActive;
        private double _lastProgressValueTime;
        /// <summary>
        /// Distance divided by the seconds between the last two values; UpdateProgressBar uses it,
        /// clamped to 0 to 0.5, as the share of the remaining gap covered per update.
        /// </summary>
        private float _progressBarSpeed;
        private float _shownProgress;
        private float _targetProgress;
        private bool _isProgressMode;

        private readonly Dictionary<PopUpType, Color> _popUpTypeColors = new Dictionary<PopUpType, Color>
        {
            { PopUpType.Info, UIToolkitHelper.ColorHex("40484E") },
            { PopUpType.Warning, UIToolkitHelper.ColorHex("E27D60") },
            { PopUpType.Error, UIToolkitHelper.ColorHex("A93B59") },
            { PopUpType.Success, UIToolkitHelper.ColorHex("659A90") }
        };

        #endregion

        #region Methods

        /// <summary>
        /// Runs after each script reload and defers the work with delayCall, then closes every
        /// loaded instance of this window, including ones restored with the layout.
        /// </summary>
        [InitializeOnLoadMethod]
        public static void CleanWindows()
        {
            EditorApplication.delayCall += delegate { Resources.FindObjectsOfTypeAll<WindowPopUpInfo>().ToList().ForEach(delegate(WindowPopUpInfo window) { window.Close(); }); };
        }

        private static WindowPopUpInfo ShowWindow(PopUpType type, string title, string text, bool loadingBar)
        {
            // Read before GetWindow, whose OnEnable sets the static field; only a newly created
            // window gets centered, so a reused one keeps the place it was dragged to.
            bool openWindow = _openWindow != null;
            // GetWindow returns the existing instance if there is one, so only one popup exists;
            // true opens it as a utility window.
            WindowPopUpInfo window = GetWindow<WindowPopUpInfo>(true);
            window.Setup(type, title, text, loadingBar, openWindow == false);
            return window;
        }

        public static WindowPopUpInfo ShowInfo(string title, string text)
        {
            WindowPopUpInfo window = ShowWindow(PopUpType.Info, title, text, false);
            Debug.Log("[RaldaVio.SDK] INFO: " + title + "\nInfo: " + text);
            return window;
        }

        public static WindowPopUpInfo ShowWarning(string title, string text)
        {
            WindowPopUpInfo window = ShowWindow(PopUpType.Warning, title, text, false);
            Debug.LogWarning("[RaldaVio.SDK] WARNING: " + title + "\nWARNING: " + text);
            return window;
        }

        public static WindowPopUpInfo ShowError(string title, string text)
        {
            WindowPopUpInfo window = ShowWindow(PopUpType.Error, title, text, false);
            Debug.LogError("[RaldaVio.SDK] ERROR: " + title + "\nERROR: " + text);
            return window;
        }

        public static WindowPopUpInfo ShowSuccess(string title, string text)
        {
            WindowPopUpInfo window = ShowWindow(PopUpType.Success, title, text, false);
            Debug.Log("[RaldaVio.SDK] SUCCESS: " + title + "\nSUCCESS: " + text);
            return window;
        }

        public static bool IsOpen => _openWindow != null;

        /// <summary>
        /// True only when a window exists and is in progress mode.
        /// </summary>
        public static bool IsUploadingProgressShown => TryGetProgressWindow(out _);

        /// <summary>
        /// Setup always turns progress mode off, so progress mode must be set after it; the bar
        /// stays hidden until the first update call shows it.
        /// </summary>
        public static WindowPopUpInfo ShowStartUploadingProgress(string title = "Build & Upload", string text = "Uploading...")
        {
            WindowPopUpInfo window = ShowWindow(PopUpType.Info, title, text, false);
            window.SetProgressMode(true);
            return window;
        }

        public static void ShowUpdateUploadingProgress(float progression, string progressionText, string title = "Build & Upload")
        {
            // Ignored silently when no window is open or it is not in progress mode, for example
            // after the user closed it.
            if (!TryGetProgressWindow(out WindowPopUpInfo window)) return;

            window.SetTitle(title);
            UIToolkitHelper.SetActive(window._loadingBarRoot, true);
            window.SetProgressBarValue(progression, progressionText);
        }

        public static void ShowResetUploadingProgress(string title = "Build & Upload")
        {
            if (!TryGetProgressWindow(out WindowPopUpInfo window)) return;

            window.SetText("Uploading...");
            // Passing 0 takes the reset branch of SetProgressBarValue, so the bar snaps to empty
            // instead of easing back.
            ShowUpdateUploadingProgress(0, "Starting...", title);
        }

        public static void ShowUploadingNotice(string notice)
        {
            if (!TryGetProgressWindow(out WindowPopUpInfo window)) return;

            // Replaces the hint text until SetProgressMode next writes the default hint back.
            window._progressHintLabel.text = notice;
        }

        public static void ShowUploadingStatus(string title, string text)
        {
            if (!TryGetProgressWindow(out WindowPopUpInfo window)) return;

            window.SetTitle(title);
            window.SetText(text);
            // Keeps progress mode but hides the bar, so only the status title and text remain.
            UIToolkitHelper.SetActive(window._loadingBarRoot, false);
        }

        private static bool TryGetProgressWindow(out WindowPopUpInfo window)
        {
            window = _openWindow;
            return window != null
                   && window._isProgressMode;
        }

        private void SetTitle(string title)
        {
            if (_titleLabel != null) _titleLabel.text = title;
        }

        private void SetText(string text)
        {
            if (_textLabel != null) _textLabel.text = text;
        }
        
        private void Update()
        {
            double currentTime = EditorApplication.timeSinceStartup;
            if (currentTime - _lastUpdateTime < MIN_UPDATE_INTERVAL) return;
            _lastUpdateTime = currentTime;

            UpdateBlink(currentTime);
            // If the countdown closed the window, the progress bar is not touched again.
            if (UpdateAutoClose(currentTime)) return;
            UpdateProgressBar();
        }

        private void UpdateBlink(double currentTime)
        {
            if (_isBlinkRestartRequested)
            {
                _blinkStartTime = currentTime;
                _isBlinkRestartRequested = false;
                _isBlinking = true;
            }

            if (_isBlinking)
            {
                double t = currentTime - _blinkStartTime;
                
                // At t = 0 the cosine term gives 0, at 0.25 s it gives 1, at 0.5 s 0, at 0.75 s 1
                // and at 1 s 0 again, so the panel flashes white twice; the fourth power narrows
                // each flash. After one second alpha is set to 0 once and flashing stops.
                float alpha = t < MAX_BLINK_TIME ? Mathf.Pow(Mathf.Cos((float)t * 4f * Mathf.PI + Mathf.PI) * .5f + .5f, 4f) : 0f;
                if (t >= MAX_BLINK_TIME) _isBlinking = false;
                _firstContainer.style.backgroundColor = new Color(1, 1, 1, alpha);
            }
        }

        private bool UpdateAutoClose(double currentTime)
        {
            // The countdown runs only outside progress mode and while another window has focus.
            // Example: focus lost at 100 s; at 102.3 s remaining is 2.7 and the button reads
            // "Close 3"; after 105 s the window closes. Regaining focus resets the start, so the
            // next countdown starts again from five seconds.
            if (!_isProgressMode && focusedWindow != this)
            {
                if (_autoCloseStartTime == 0) _autoCloseStartTime = currentTime;
                double remaining = AUTO_CLOSE_TIMEOUT_WITHOUT_FOCUS - (currentTime - _autoCloseStartTime);
                if (remaining < 0)
                {
                    Close();
                    return true;
                }

                SetCloseButtonLabelText("Close " + Mathf.CeilToInt((float)remaining));
                return false;
            }

            _autoCloseStartTime = 0;
            SetCloseButtonLabelText(GetCloseButtonText());
            return false;
        }

        private void SetCloseButtonLabelText(string text)
        {
            // Writes only on change, since this is called on every update.
            if (_closeButtonLabel.text != text) _closeButtonLabel.text = text;
        }

        private void UpdateProgressBar()
        {
            if (!_isProgressBarActive) return;
            // Stops easing once shown and target progress are approximately equal.
            if (Mathf.Approximately(_shownProgress, _targetProgress)) return;

            float diff = _targetProgress - _shownProgress;
            // Example: shown 0.2, target 0.6, speed 2 clamped to 0.5 gives 0.4, then 0.5, then
            // 0.55, halving the gap each update. A negative speed clamps to 0, so the bar does not
            // move backwards this way.
            _shownProgress += diff * Mathf.Clamp(_progressBarSpeed, 0f, .5f);
            ApplyProgressBarValue(_shownProgress);
        }

        private void ApplyProgressBarValue(float progression)
        {
            // The fill slides in from the left: 0 gives a left offset of -100 percent, 1 gives 0
            // percent, and 0.3 gives -70 percent. The value is not clamped, so values outside 0 to
            // 1 move the fill past these ends.
            _loadingBarProgression.style.left = new Length(-100f + progression * 100f, LengthUnit.Percent);
        }

        public void SetProgressBarValue(float progression, string progressionText)
        {
            // Exactly zero resets shown and target values and speed, and draws an empty bar at
            // once.
            if (progression == 0)
            {
                _shownProgress = 0;
                _targetProgress = 0;
                _progressBarSpeed = 0;
                ApplyProgressBarValue(0);
            }
            else
            {
                // The first nonzero value after the bar becomes active is drawn directly, which
                // makes the gap, and so the speed, zero.
                if (!_isProgressBarActive)
                {
                    _shownProgress = progression;
                    ApplyProgressBarValue(progression);
                }

                double now = EditorApplication.timeSinceStartup;
                // Example: shown 0.2, new value 0.5 arriving 3 s after the last one gives a speed
                // of 0.1, so the bar covers a tenth of the remaining gap per update; values
                // arriving quicker than this gap allows reach the 0.5 cap.
                float time = (float)(now - _lastProgressValueTime);
                float diff = progression - _shownProgress;
                _targetProgress = progression;
                _progressBarSpeed = diff / time;
            }

            _lastProgressValueTime = EditorApplication.timeSinceStartup;
            _isProgressBarActive = true;
            
            _loadingBarLabel.text = progressionText;
        }

        /// <summary>
        /// Writes the default hint on every call and shows it only in progress mode; both close
        /// labels read Hide in progress mode and Close otherwise.
        /// </summary>
        private void SetProgressMode(bool isProgressMode)
        {
            _isProgressMode = isProgressMode;
            _progressHintLabel.text = PROGRESS_HINT_TEXT;
            UIToolkitHelper.SetActive(_progressHintLabel, isProgressMode);
            _headerCloseLabel.text = GetCloseButtonText();
            _closeButtonLabel.text = GetCloseButtonText();
        }

        private string GetCloseButtonText()
        {
            return _isProgressMode ? HIDE_TEXT : CLOSE_TEXT;
        }

        /// <summary>
        /// The action buttons start disabled in OnEnable; callers configure them on the window
        /// returned by a Show method.
        /// </summary>
        public void SetupAction1Button(string buttonText, Action onPressCallback)
        {
            _actionButton1.SetEnable(true);
            _actionButton1.Textlabel.text = buttonText;
            _actionButton1.SetOnPressCallback(onPressCallback);
        }

        public void SetupAction2Button(string buttonText, Action onPressCallback)
        {
            _actionButton2.SetEnable(true);
            _actionButton2.Textlabel.text = buttonText;
            _actionButton2.SetOnPressCallback(onPressCallback);
        }

        /// <summary>
        /// Runs when the window is created and after reloads; clearing the root first keeps the
        /// cloned UXML tree from being added twice. Setup depends on the labels cached here.
        /// </summary>
        private void OnEnable()
        {
            _openWindow = this;
            _isProgressBarActive = false;
            _lastUpdateTime = EditorApplication.timeSinceStartup;
            rootVisualElement.Clear();
            _isBlinkRestartRequested = true;

            UnityEngine.UIElements.VisualTreeAsset uxml = AssetDatabase.LoadAssetAtPath<UnityEngine.UIElements.VisualTreeAsset>("Assets/UIToolkit/UIElements/(UXML) SDK Editor.uxml");
            _root = rootVisualElement;
            uxml.CloneTree(_root);

            _firstContainer = _root.Q<VisualElement>("UI-Container");

            // Both close buttons call Close; only the second one's label is kept, so the countdown
            // text appears there while the header label is set only by SetProgressMode.
            new CUIToolkitButton(_root, "CloseButton", Close);
            CUIToolkitButton closeButton = new CUIToolkitButton(_root, "CloseButton2", Close);
            _closeButtonLabel = closeButton.MainVisualElement.Q<Label>("DarkButtonLabel");

            _actionButton1 = new CUIToolkitButton(_root, "DarkButton", null);
            _actionButton1.SetEnable(false);
            _actionButton2 = new CUIToolkitButton(_root, "LightButton", null);
            _actionButton2.SetEnable(false);

            _loadingBarRoot = _firstContainer.Q<VisualElement>("LoadingBar");
            UIToolkitHelper.SetActive(_loadingBarRoot, false);
            _loadingBarProgression = _loadingBarRoot.Q<VisualElement>("Progression");
            // Queried inside the bar root, so it finds the bar's own label and not the one with
            // the same name in the close button.
            _loadingBarLabel = _loadingBarRoot.Q<Label>("DarkButtonLabel");
            _loadingBarLabel.text = "Uploading...";
            ApplyProgressBarValue(0);

            _windowTypeLabel = _root.Q<Label>("WindowType");
            _titleLabel = _root.Q<Label>("Title");
            _textLabel = _root.Q<Label>("Text");
            _headerCloseLabel = _root.Q<Label>("HeaderCloseText");
            _progressHintLabel = _root.Q<Label>("ProgressHintText");
            SetProgressMode(false);

            // Equal minimum and maximum sizes fix the window at 500 by 320.
            maxSize = _windowSize;
            minSize = _windowSize;
            titleContent = new GUIContent("Creator SDK");
        }

        private void OnDisable()
        {
            if (_openWindow == this) _openWindow = null;
        }
        
        private void OnGUI()
        {
            Event e = Event.current;
            switch (e.type)
            {
                case EventType.MouseDown:
                    // The left-press point is stored and each drag moves the window by the mouse's
                    // offset from it, so the grabbed spot stays under the cursor.
                    if (e.button == 0) _dragOffset = e.mousePosition;
                    break;
                case EventType.MouseDrag:
                    position = new Rect(position.position + (e.mousePosition - _dragOffset), position.size);
                    break;
                // Escape, Return and Space close the window in every mode, including progress
                // mode.
                case EventType.KeyDown:
                    switch (e.keyCode)
                    {
                        case KeyCode.Escape:
                        case KeyCode.Return:
                        case KeyCode.Space:
                            Close();
                            break;
                    }
                    break;
            }
        }

        private void Setup(PopUpType type, string title, string text, bool loadingBar, bool isCentered)
        {
            // Places the window's centre on the centre of the main editor window.
            if (isCentered)
            {
                Rect mainWindowPosition = EditorGUIUtility.GetMainWindowPosition();
                Vector2 center = mainWindowPosition.center;
                position = new Rect(center - _windowSize / 2f, _windowSize);
            }
            
            // Resetting progress mode, countdown and flash here lets a reused window show a new
            // message as if freshly opened.
            SetProgressMode(false);
            _autoCloseStartTime = 0;
            UIToolkitHelper.SetActive(_loadingBarRoot, loadingBar);
            _isBlinkRestartRequested = true;

            // Shows only the icon container that matches the type and hides the other three.
            UIToolkitHelper.SetActive(_root.Q<VisualElement>("Container-UIInfo"), type == PopUpType.Info);
            UIToolkitHelper.SetActive(_root.Q<VisualElement>("Container-UIWarning"), type == PopUpType.Warning);
            UIToolkitHelper.SetActive(_root.Q<VisualElement>("Container-UIError"), type == PopUpType.Error);
            UIToolkitHelper.SetActive(_root.Q<VisualElement>("Container-UISuccess"), type == PopUpType.Success);

            _titleLabel.style.color = _popUpTypeColors[type];
            _titleLabel.text = title;
            _textLabel.text = text;

            _windowTypeLabel.text = type.ToString();
            // The editor tab title is the enum name, replacing the title set in OnEnable.
            titleContent = new GUIContent(type.ToString());
        }

        #endregion
    }
}
