// Stand-in for UnityEditor.EditorUtility (dialogs answered by the host's scripted answers, the progress bar,
// file panels) and Selection.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static partial class EditorUtility
    {
        /// <summary>Scripted answers for the next dialogs and file panels, taken in order ("yes", "no", or a path).</summary>
        public static readonly Queue<string> Answers = new Queue<string>();
        /// <summary>The progress bar shown now (null when none).</summary>
        public static (string title, string info, float progress)? ProgressBar;

        static string Answer(string what)
        {
            var answer = Answers.Count > 0 ? Answers.Dequeue() : null;
            Debug.Log($"[Dialog] {what} -> {answer ?? "(no scripted answer)"}");
            return answer;
        }

        /// <summary>True for the ok button: answered "yes", or unanswered (as in batch mode).</summary>
        public static bool DisplayDialog(string title, string message, string ok, string cancel = "") =>
            Answer($"{title}: {message} [{ok}{(string.IsNullOrEmpty(cancel) ? "" : "/" + cancel)}]") != "no" || string.IsNullOrEmpty(cancel);
        /// <summary>0 for ok ("yes" or unanswered), 1 for cancel ("no"), 2 for alt ("alt").</summary>
        public static int DisplayDialogComplex(string title, string message, string ok, string cancel, string alt)
        {
            var answer = Answer($"{title}: {message} [{ok}/{cancel}/{alt}]");
            return answer == "no" ? 1 : answer == "alt" ? 2 : 0;
        }
        public static void DisplayProgressBar(string title, string info, float progress) => ProgressBar = (title, info, progress);
        /// <summary>
        /// This stub always returns false, so a loop that checks for cancel never stops early; in
        /// Unity it returns true once the user presses Cancel.
        /// </summary>
        public static bool DisplayCancelableProgressBar(string title, string info, float progress) { DisplayProgressBar(title, info, progress); return false; }
        public static void ClearProgressBar() => ProgressBar = null;

        static string Panel(string title, string directory)
        {
            var answer = Answer($"{title} ({directory})");
            return answer == null || answer == "no" ? "" : answer;
        }
        public static string OpenFolderPanel(string title, string folder, string defaultName) => Panel(title, folder);
        public static string OpenFilePanel(string title, string directory, string extension) => Panel(title, directory);
        public static string OpenFilePanelWithFilters(string title, string directory, string[] filters) => Panel(title, directory);
        public static string SaveFilePanel(string title, string directory, string defaultName, string extension) => Panel(title, directory);
        public static string SaveFilePanelInProject(string title, string defaultName, string extension, string message) => Panel(title, "Assets");
        public static string SaveFolderPanel(string title, string folder, string defaultName) => Panel(title, folder);
        /// <summary>
        /// This method and RevealInFinder only log the path here, whereas Unity opens the file or
        /// shows it in the system file browser.
        /// </summary>
        public static void OpenWithDefaultApp(string fileName) => Debug.Log("[Open] " + fileName);
        public static void RevealInFinder(string path) => Debug.Log("[Reveal] " + path);
        public static void FocusProjectWindow() { }
    }

    public static class Selection
    {
        static Object[] objects_ = new Object[0];
        public static event Action selectionChanged;

        public static Object[] objects
        {
            get => objects_.Where(o => o).ToArray();
            set { objects_ = value ?? new Object[0]; selectionChanged?.Invoke(); }
        }
        public static Object activeObject { get => objects.FirstOrDefault(); set => objects = value ? new[] { value } : new Object[0]; }
        public static GameObject activeGameObject { get => activeObject as GameObject ?? (activeObject as Component)?.gameObject; set => activeObject = value; }
        public static Transform activeTransform { get => activeGameObject?.transform; set => activeObject = value?.gameObject; }
        public static int activeInstanceID => activeObject?.GetInstanceID() ?? 0;
        public static GameObject[] gameObjects => objects.OfType<GameObject>().ToArray();
        public static Transform[] transforms => gameObjects.Select(g => g.transform).ToArray();
        public static bool Contains(Object obj) => objects.Contains(obj);
    }
}
