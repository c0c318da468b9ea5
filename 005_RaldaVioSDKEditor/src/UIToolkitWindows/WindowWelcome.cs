/*
 * An editor welcome window builds its UI from a UXML asset. It offers buttons that copy a starter
 * template scene into the project's user scene folder and open it, and it tracks login state and a
 * show-at-startup preference. On editor load, a session flag makes startup handling run once per
 * editor session; it then opens the window or closes open instances on the next delayCall. Each
 * scene button goes through SetupScene, which resolves source and target paths for its category
 * and warns if the template is missing. It then copies and opens the scene, or, if the target
 * exists, shows a confirmation popup whose Recreate button is locked behind a countdown.
 */
using System;
using System.IO;
using System.Linq;
using RaldaVio.SDK.Controllers;
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;
using RaldaVio.Bundles;

namespace RaldaVio.SDK.Editor.UIToolkitWindows
{
    public class WindowWelcome : EditorWindow
    {
        /// <summary>
        /// Set by GetOrCreateWindow to the window it last returned; nothing in this class clears
        /// it.
        /// </summary>
        public static WindowWelcome Instance;
        private VisualElement _root;

        /// <summary>
        /// Used as both minSize and maxSize in OnEnable, which fixes the window at 960 by 594.
        /// </summary>
        private readonly Vector2 _windowSize = new Vector2(960, 594);
        private CUIToolkitButton _buttonDorranixWindow;
        private CUIToolkitCheckbox _checkBoxShowAtStartup;

        //Popup
        private readonly SceneConfirmationPopup _sceneConfirmationPopup = new SceneConfirmationPopup();

        /// <summary>
        /// Last label text applied by CheckLoginStatePeriodically; it starts null, so the first
        /// update always differs and applies a label.
        /// </summary>
        private string _lastLoginState;

        private const string DOC_URL = "https://vrworld.example/documentation/sdk/start-creating";
        private const string SOURCE_ITEMS_SCENES_PATH = "Assets/RaldaVioTemplates/ItemsTemplate/Scenes";
        private const string SOURCE_WORLD_SCENE_PATH = "Assets/RaldaVioTemplates/SimpleWorldTemplate";
        /// <summary>
        /// Relative to the Assets folder: SetupScene prefixes "Assets" for asset-database paths and
        /// Application.dataPath for the file-system folder it creates.
        /// </summary>
        private const string TARGET_SCENES_PATH = "#User/SceneTemplates";
        private const string AVATARS_SCENE_NAME = "AvatarsScene.unity";
        private const string BUILDING_ITEMS_SCENE_NAME = "BuildingItemsScene.unity";
        private const string WEARABLES_SCENE_NAME = "WearablesScene.unity";
        private const string WORLD_SCENE_NAME = "SimpleWorldScene.unity";
        /// <summary>
        /// {0} receives the missing source scene path and {1} the starter asset pack name that
        /// SetupScene picks per category.
        /// </summary>
        private const string MISSING_TEMPLATE_ERROR = "Cannot find source scene path: \"{0}\". It looks like the related \"{1}\" is missing. Please open the \"Dorranix Examples\" tab in the Packages Manager to download it. You can access it via the \"Dorranix SDK/Packages Manager\" context menu.";

        
        public static WindowWelcome ShowWindow() => GetOrCreateWindow();

        /// <summary>
        /// Unity runs this after every script reload, not only at editor launch, so the
        /// SessionState guard below is what limits it to once per session.
        /// </summary>
        [InitializeOnLoadMethod]
        public static void CreateWindowAtStartup()
        {
            // SessionState values survive script reloads but are cleared when the editor quits, so
            // every recompile after the first run returns here.
            if (SessionState.GetBool($"{nameof(WindowWelcome)}.StartupHandled", false))
            {
                return;
            }

            SessionState.SetBool($"{nameof(WindowWelcome)}.StartupHandled", true);

            if (DataController.ShowAtStartUpWelcomeView)
            {
                // Deferred through delayCall so the window is created after the load callbacks
                // have finished rather than during them.
                EditorApplication.delayCall += () => { GetOrCreateWindow(); };
                return;
            }

            // With the preference off, any welcome windows that are already open are closed on the
            // next editor tick.
            EditorApplication.delayCall += () =>
            {
                Resources.FindObjectsOfTypeAll<WindowWelcome>()
                    .ToList()
                    .ForEach((window) => { window.Close(); });
            };
        }

        private static WindowWelcome GetOrCreateWindow()
        {
            // GetWindow reuses an existing instance when there is one, so Init rebuilds that
            // window's UI instead of stacking a second window.
            WindowWelcome window = GetWindow<WindowWelcome>(true);
            Instance = window;
            window.Init();
            return window;
        }

        /// <summary>
        /// Overlay asking whether to open an existing copied scene or overwrite it; its Recreate
        /// choice is only enabled once a countdown reaches zero.
        /// </summary>
        private class SceneConfirmationPopup
        {
            private CUIToolkitButton _recreateButton;

            private GroupBox _popup;
            private Action _openExistedAction;
            private Action _recreateAction;
            private IVisualElementScheduledItem _countdownSchedule;
            /// <summary>
            /// Remaining countdown seconds, shared by the tick handler, the label text and the
            /// Until condition.
            /// </summary>
            private int _countdownSeconds = COUNTDOWN_TIME;
            private const int COUNTDOWN_TIME = 5; // seconds

            public void Init(VisualElement rootContainer)
            {
                _popup = rootContainer != null ? rootContainer.Q<GroupBox>("Popup") : null;

                if (_popup == null)
                {
                    Debug.LogError("WindowWelcome: Popup not found in UI document.");
                    return;
                }

                // Only the Recreate wrapper is kept, because its disabled state and label change
                // while the countdown runs.
                new CUIToolkitButton(_popup, "Close", CloseButtonPressed);
                new CUIToolkitButton(_popup, "Open Existed", OpenExistedButtonPressed);
                _recreateButton = new CUIToolkitButton(_popup, "Recreate", RecreateButtonPressed);
            }

            public void SetConfirmAction(Action openExisted, Action recreate)
            {
                _openExistedAction = openExisted;
                _recreateAction = recreate;
                if (_popup != null)
                {
                    _popup.style.display = DisplayStyle.Flex;
                }

                // Every showing restarts the countdown, so Recreate stays disabled for the full
                // five seconds each time the popup appears.
                StartCountdown(COUNTDOWN_TIME);
            }

            private void StartCountdown(int seconds)
            {
                _countdownSeconds = seconds;
                _recreateButton?.SetDisable(true);

                UpdateCountdownLabel();

                // Pausing the earlier schedule stops a previous countdown from also decrementing
                // the shared counter.
                _countdownSchedule?.Pause();
                // Ticks every 1000 ms until CheckCountdownFinished is true. Starting at 5, the
                // label shows "Recreate (5)", then (4) down to (1); the fifth tick reaches 0,
                // re-enables the button and restores the plain label.
                _countdownSchedule = _popup?.schedule.Execute(OnCountdownTick).Every(1000).Until(CheckCountdownFinished);
            }

            private void OnCountdownTick()
            {
                // Decrement happens before the check, so the tick that reaches zero never shows
                // "(0)".
                _countdownSeconds--;
                if (_countdownSeconds <= 0)
                {
                    _countdownSchedule.Pause();
                    _recreateButton?.SetDisable(false);

                    if (_recreateButton?.Textlabel == null)
                    {
                        return;
                    }

                    _recreateButton.Textlabel.text = "Recreate";
                    return;
                }

                UpdateCountdownLabel();
            }

            private void UpdateCountdownLabel()
            {
                if (_recreateButton?.Textlabel == null)
                {
                    return;
                }

                _recreateButton.Textlabel.text = $"Recreate ({_countdownSeconds})";
            }

            private bool CheckCountdownFinished() => _countdownSeconds <= 0;

            private void OpenExistedButtonPressed()
            {
                _openExistedAction?.Invoke();
                // Hides the popup after running the action but keeps the stored actions; Close is
                // the path that clears them.
                _popup.style.display = DisplayStyle.None;
            }

            private void RecreateButtonPressed()
            {
                _recreateAction?.Invoke();
                _popup.style.display = DisplayStyle.None;
            }

            private void CloseButtonPressed() => Close();

            /// <summary>
            /// Clearing both actions prevents callbacks captured for an earlier scene request from
            /// firing later.
            /// </summary>
            public void Close()
            {
                _popup.style.display = DisplayStyle.None;
                _openExistedAction = null;
                _recreateAction = null;
            }
        }


        /// <summary>
        /// Runs before Init, so _root is assigned here for Init to fill.
        /// </summary>
        private void OnEnable()
        {
            titleContent = new GUIContent("Welcome to RaldaVio");

            minSize = _windowSize;
            maxSize = _windowSize;
            _root = rootVisualElement;

            // Subscribed here and removed in OnDisable so a closed window stops polling.
            EditorApplication.update += CheckLoginStatePeriodically;
        }

        private void OnDisable()
        {
            EditorApplication.update -= CheckLoginStatePeriodically;
        }

        private void Init()
        {
            // Clearing first lets repeated calls to GetOrCreateWindow replace the UI rather than
            // duplicate it.
            _root?.Clear();
            VisualTreeAsset uiDocumentAsset = AssetDatabase.LoadAssetAtPath<VisualTreeAsset>("Packages/com.raldavio.sdk/Editor/Resources/UIToolkit/WindowWelcome.uxml");

            if (uiDocumentAsset == null)
            {
                Debug.LogError("ShowWindowWelcome: UI document not found for Welcome window.");
                return;
            }

            uiDocumentAsset.CloneTree(_root);
            // Every button below is looked up by name inside this container of the cloned tree.
            VisualElement buttonsContainer = _root?.Q("ButtonsHolder");

            new CUIToolkitButton(buttonsContainer, "Avatars", CreateScenesForAvatars);
            new CUIToolkitButton(buttonsContainer, "World", CreateScenesForWorld);
            new CUIToolkitButton(buttonsContainer, "Building Items", CreateScenesForBuildingItems);
            new CUIToolkitButton(buttonsContainer, "Wearable Items", CreateScenesForWearableItems);

            new CUIToolkitButton(buttonsContainer, "Go to documentation >", () => { Application.OpenURL(DOC_URL); });

            // The label reflects token state when the UI is built; CheckLoginStatePeriodically
            // keeps it current afterwards.
            _buttonDorranixWindow = new CUIToolkitButton(buttonsContainer, DataController.IsHaveToken ? "Open Dorranix SDK Window" : "Log in to RaldaVio",
                OpenDorranixSdkWindows);

            _buttonDorranixWindow?.SetTextForLabelStates(DataController.IsHaveToken ? "Open Dorranix SDK Window" : "Log in to RaldaVio");

            _checkBoxShowAtStartup = new CUIToolkitCheckbox(buttonsContainer, "Show at startup", DataController.ShowAtStartUpWelcomeView, SetShowAtStartup);

            // Must follow CloneTree because the popup searches the cloned tree for its "Popup"
            // element.
            _sceneConfirmationPopup?.Init(_root);
        }

        private void CheckLoginStatePeriodically()
        {
            // Compares label strings rather than a bool, so the button is only relabelled when the
            // login state actually changes.
            string currentState = DataController.IsHaveToken ? "Open Dorranix SDK Window" : "Log in to RaldaVio";
            if (currentState != _lastLoginState)
            {
                _lastLoginState = currentState;
                _buttonDorranixWindow?.SetTextForLabelStates(currentState);
            }
        }

        private void CreateScenesForAvatars()
        {
            SetupScene(CategoryType.Avatars);
        }

        private void CreateScenesForWearableItems()
        {
            SetupScene(CategoryType.Wearables);
        }

        private void CreateScenesForBuildingItems()
        {
            SetupScene(CategoryType.BuildingItems);
        }

        private void CreateScenesForWorld()
        {
            SetupScene(CategoryType.Worlds);
        }

        /// <summary>
        /// Builds matching source and target paths for the category, then decides between warning,
        /// direct copy or confirmation popup. Backslashes are replaced so paths stay in the
        /// forward-slash form the asset database uses on every platform.
        /// </summary>
        private void SetupScene(CategoryType categoryType)
        {
            // Stays empty only for the default case, which returns before the path is used.
            string sourceScenePath = string.Empty;
            switch (categoryType)
            {
                case CategoryType.Avatars:
                {
                    sourceScenePath = Path.Combine(SOURCE_ITEMS_SCENES_PATH, AVATARS_SCENE_NAME).Replace("\\", "/");
                    break;
                }
                case CategoryType.BuildingItems:
                {
                    sourceScenePath = Path.Combine(SOURCE_ITEMS_SCENES_PATH, BUILDING_ITEMS_SCENE_NAME).Replace("\\", "/");
                    break;
                }
                case CategoryType.Wearables:
                {
                    sourceScenePath = Path.Combine(SOURCE_ITEMS_SCENES_PATH, WEARABLES_SCENE_NAME).Replace("\\", "/");
                    break;
                }
                case CategoryType.Worlds:
                {
                    sourceScenePath = Path.Combine(SOURCE_WORLD_SCENE_PATH, WORLD_SCENE_NAME).Replace("\\", "/");
                    break;
                }
                default:
                {
                    Debug.LogError($"Unsupported category type for copy scene: {categoryType}");
                    return;
                }
            }

            // Yields "Assets/#User/SceneTemplates", to which the category's scene file name is
            // appended below.
            string targetScenePath = Path.Combine("Assets", TARGET_SCENES_PATH).Replace("\\", "/");

            switch (categoryType)
            {
                case CategoryType.Avatars:
                {
                    targetScenePath = Path.Combine(targetScenePath, AVATARS_SCENE_NAME).Replace("\\", "/");
                    break;
                }
                case CategoryType.BuildingItems:
                {
                    targetScenePath = Path.Combine(targetScenePath, BUILDING_ITEMS_SCENE_NAME).Replace("\\", "/");
                    break;
                }
                case CategoryType.Wearables:
                {
                    targetScenePath = Path.Combine(targetScenePath, WEARABLES_SCENE_NAME).Replace("\\", "/");
                    break;
                }
                case CategoryType.Worlds:
                {
                    targetScenePath = Path.Combine(targetScenePath, WORLD_SCENE_NAME).Replace("\\", "/");
                    break;
                }
            }

            // File-system counterpart of the target folder; it is created up front so CopyAsset
            // has a destination folder.
            var prefabPath = Path.Combine(Application.dataPath, TARGET_SCENES_PATH).Replace("\\", "/");

            if (!Directory.Exists(prefabPath))
            {
                Directory.CreateDirectory(prefabPath);
            }

            // A missing template produces a warning naming the starter asset pack that provides
            // it, and nothing is copied.
            if (AssetDatabase.LoadAssetAtPath<SceneAsset>(sourceScenePath) == null)
            {
                switch (categoryType)
                {
                    case CategoryType.Avatars:
                    case CategoryType.Wearables:
                    case CategoryType.BuildingItems:
                    {
                        WindowPopUpInfo.ShowWarning("Warning", string.Format(MISSING_TEMPLATE_ERROR, sourceScenePath, "Avatars And Wearable Starter Assets"));
                        return;
                    }
                    case CategoryType.Worlds:
                    {
                        WindowPopUpInfo.ShowWarning("Warning", string.Format(MISSING_TEMPLATE_ERROR, sourceScenePath, "Basic World Starter Assets"));
                        return;
                    }
                }

                return;
            }

            // An existing copy is selected in the Project window and left untouched until the user
            // chooses to open it or recreate it in the popup.
            if (AssetDatabase.LoadAssetAtPath<SceneAsset>(targetScenePath) != null)
            {
                HighlightSceneInProject(targetScenePath);
                _sceneConfirmationPopup.SetConfirmAction(() => { OpenScene(targetScenePath); }, () =>
                {
                    // Recreate overwrites the existing copy with a fresh copy of the template
                    // before opening it.
                    CreateCopyScene(sourceScenePath, targetScenePath);
                    OpenScene(targetScenePath);
                });

                return;
            }

            // Hides and clears any popup left open by an earlier request for another category
            // before the new copy is made.
            _sceneConfirmationPopup.Close();
            CreateCopyScene(sourceScenePath, targetScenePath);
            OpenScene(targetScenePath);
        }

        private void CreateCopyScene(string sourcePath, string targetPath)
        {
            // CopyAsset reports failure through its return value; the refresh only runs when the
            // copy succeeded.
            bool copySuccess = AssetDatabase.CopyAsset(sourcePath, targetPath);
            if (!copySuccess)
            {
                Debug.LogError("Осиьѕфт яюёшЄ№ шч: " + sourcePath + " т: " + targetPath);
                return;
            }

            AssetDatabase.Refresh();
        }

        private void OpenScene(string targetPath)
        {
            // The relative asset path resolves against the editor's working directory, which is
            // the project root.
            if (!File.Exists(targetPath))
            {
                Debug.LogError("яюшёъ эх эрщфхэ: " + targetPath);
                return;
            }

            var activeScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();

            // A scene that has a file path is saved without asking; an untitled dirty scene
            // prompts the user instead, and cancelling aborts the open.
            if (!string.IsNullOrEmpty(activeScene.path))
            {
                UnityEditor.SceneManagement.EditorSceneManager.SaveScene(activeScene);
            }
            else if (activeScene.isDirty && !UnityEditor.SceneManagement.EditorSceneManager.SaveCurrentModifiedScenesIfUserWantsTo())
            {
                return;
            }

            // Single mode closes all open scenes and replaces them with the target.
            UnityEditor.SceneManagement.EditorSceneManager.OpenScene(targetPath, UnityEditor.SceneManagement.OpenSceneMode.Single);
            HighlightSceneInProject(targetPath);
        }

        private static void OpenDorranixSdkWindows()
        {
            WindowDorranixMain.GetOrCreateWindow();
        }

        private void SetShowAtStartup(bool value)
        {
            // Stores the preference that CreateWindowAtStartup reads in later editor sessions,
            // then keeps the checkbox in step.
            DataController.ShowAtStartUpWelcomeView = value;
            _checkBoxShowAtStartup?.SetValue(value);
        }

        /// <summary>
        /// Selects and pings the scene asset in the Project window; does nothing if no scene asset
        /// is found at the path.
        /// </summary>
        private void HighlightSceneInProject(string scenePath)
        {
            var sceneAsset = AssetDatabase.LoadAssetAtPath<SceneAsset>(scenePath);

            if (sceneAsset != null)
            {
                Selection.activeObject = sceneAsset;
                EditorGUIUtility.PingObject(sceneAsset);
            }
        }
    }
}
