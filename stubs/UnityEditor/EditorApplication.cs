// Stand-in for UnityEditor.EditorApplication: the host pumps update and delayCall once a frame.
using System;

namespace UnityEditor
{
    public enum PlayModeStateChange { EnteredEditMode, ExitingEditMode, EnteredPlayMode, ExitingPlayMode }

    public static partial class EditorApplication
    {
        public delegate void CallbackFunction();

        public static CallbackFunction update;
        public static CallbackFunction delayCall;
        public static CallbackFunction hierarchyChanged;
        public static CallbackFunction projectChanged;
        public static event Action<PlayModeStateChange> playModeStateChanged;
        public static event Func<bool> wantsToQuit;
        public static event Action quitting;

        public static bool isPlaying { get => UnityEngine.Application.isPlaying; set => UnityEngine.Application.isPlaying = value; }
        public static bool isPlayingOrWillChangePlaymode => isPlaying;
        public static bool isCompiling => false;
        public static bool isUpdating => false;
        public static double timeSinceStartup => UnityEngine.Time.realtimeSinceStartup;
        public static string applicationPath => "/opt/Unity/Editor/Unity";
        public static string applicationContentsPath => "/opt/Unity/Editor/Data";

        /// <summary>Runs one editor frame: queued main-thread work, delayCall (once), update, then the recorded undo.</summary>
        public static void Step()
        {
            UnityEngine.MainThread.RunPending();
            var calls = delayCall;
            delayCall = null;
            calls?.Invoke();
            update?.Invoke();
            Undo.FlushRecords();
        }

        public static void RaisePlayModeStateChanged(PlayModeStateChange change) => playModeStateChanged?.Invoke(change);

        /// <summary>Closes the editor: the quitting hooks run.</summary>
        public static void Exit(int code)
        {
            wantsToQuit?.Invoke();
            quitting?.Invoke();
        }

        public static void QueuePlayerLoopUpdate() { }
        public static void RepaintHierarchyWindow() { }
        public static void RepaintProjectWindow() { }
        public static bool ExecuteMenuItem(string menuItemPath) => MenuRunner?.Invoke(menuItemPath) ?? false;

        /// <summary>Set by the host: runs a menu item by its path.</summary>
        public static Func<string, bool> MenuRunner;
    }
}
