/*
 * Sets up editor-wide SDK behaviour when the editor loads. It runs a delayed one-time startup step
 * and opens the import window for drags from outside the project. It maximizes the game window for
 * play sessions started by the upload flow and clears the user on quit unless remembered.
 * InitializeOnLoad runs the static constructor on every load, so all hooks are re-wired each time.
 */
using System;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.Helpers.UnitySettings;
using RaldaVio.SDK.Editor.UIToolkitWindows;
using RaldaVio.SDK.Editor.Utilities;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace RaldaVio.SDK.Editor.Windows
{
    [InitializeOnLoad]
    public class WindowGenerator
    {
        private const string StartPlaymodeByUploadWindow = "StartPlaymodeByUploadWindow";
        
        public static bool IsOpenImportWindow = false;
        public static Action<PlayModeStateChange> OnSwitchPlayMode;
        
        /// <summary>
        /// Also creates the main-thread dispatcher, publishes it as the shared instance and pumps
        /// it from the editor update loop.
        /// </summary>
        static WindowGenerator()
        {
            EditorApplication.update += LocalUpdate;
            EditorApplication.update += EditorUpdate;
            EditorApplication.playModeStateChanged += state =>
            {
                OnSwitchPlayMode?.Invoke(state);
                if (state == PlayModeStateChange.EnteredPlayMode || state == PlayModeStateChange.ExitingPlayMode) ChangeStateGameWindow(state == PlayModeStateChange.EnteredPlayMode);
            };
            EditorApplication.quitting += EditorApplication_quitting;
            
            var dispatcher = new UnityMainThreadDispatcher();
            UnityMainThreadDispatcher.Instance = dispatcher;
            EditorApplication.update += dispatcher.Update;
        }

        /// <summary>
        /// Reduced by Time.deltaTime on each editor update until it drops to zero.
        /// </summary>
        private static float _startTimer = 5f;
        private static void LocalUpdate()
        {
            _startTimer -= Time.deltaTime;
            if (_startTimer > 0) return;

            // Unsubscribes itself so the startup step runs at most once per load, and skips it
            // when already in play mode.
            EditorApplication.update -= LocalUpdate;

            if (EditorApplication.isPlaying) return;
            
            UnitySettingsEnforcer.Enforce( true);

            WindowUpdateSDK.ShowAtStartup();
        }
        
        private static void EditorApplication_quitting()
        {
            if(DataController.RememberMe == false)
            {
                DataController.ClearUser();
            }
        }
        
        /// <summary>
        /// Returns null in play mode, so callers must handle a missing window.
        /// </summary>
        public static SDKWindow GenerateSDKWindow(SDKWindowType windowType)
        {
            if (Application.isPlaying)
            {
                Debug.LogWarning("Plese close game mode when open sdk window");
                return null;
            }

            return SDKWindowHelper.GetWindow( windowType);
        }
        
        public static void EditorUpdate()
        {
            if(!DataController.IsShowImportView) return;
            
            if(DragAndDrop.paths == null) return;
            
            if(DragAndDrop.paths.Length == 0) return;
            
            // Only the first path is checked; one starting with "Assets" is taken to come from
            // inside the project.
            if(DragAndDrop.paths[0].StartsWith("Assets")) return;
            
            // This class never sets IsOpenImportWindow; while it stays false, each update during
            // such a drag requests the window again.
            if(!IsOpenImportWindow)
            {
                GenerateSDKWindow( SDKWindowType.IMPORT);
            }
            
            EditorWindow.FocusWindowIfItsOpen(typeof(ImportWindow));
        }
        
        public static void SetPlaymodeByUploadWindowState(bool activateByUploadWindow)
        {
            if (activateByUploadWindow)
            {
                // Kept in PlayerPrefs as 1 or 0; an unset key reads as false.
                PlayerPrefs.SetInt(StartPlaymodeByUploadWindow, 1);
            }
            else
            {
                PlayerPrefs.SetInt(StartPlaymodeByUploadWindow, 0);
            }
        }

        public static bool GetPlaymodeByUploadWindowState()
        {
            return PlayerPrefs.GetInt(StartPlaymodeByUploadWindow, 0) == 1;
        }

        private static void ChangeStateGameWindow(bool maximized)
        {
            EditorWindow gameWindow = 
                UnityEditorWindowTypeHelper.GetUintyEditorWindow(
                    UnityEditorWindowType.GAME);
            
            if (gameWindow != null)
            {
                if (maximized)
                {
                    // On entering play mode the game window is maximized only when the upload flow
                    // set the flag, and the flag is then cleared; on exiting it is always
                    // restored.
                    if (!GetPlaymodeByUploadWindowState())
                    {
                        return;
                    }
                    
                    SetPlaymodeByUploadWindowState(false);
                }

                gameWindow.maximized = maximized;
                
                InternalEditorUtility.RepaintAllViews();
            }
        }
    }
}
