/*
 * Keeps one shared list of issue records that callers append to, query and clear, and hands that
 * list to the issues window for display. Four methods empty the list and four open the window with
 * it, each pair doing the same work. The window receives the list object itself, so any later add
 * or clear acts on that same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaldaVio.SDK.Editor.UIToolkitWindows;

namespace RaldaVio.SDK.Editor.Controllers
{
    public static class IssuesCollector
    {
        /// <summary>
        /// Static state shared by every caller, with no locking around reads or writes.
        /// </summary>
        private static List<IssueInfo> _collectedIssues = new List<IssueInfo>();

        public static void Clear()
        {
            _collectedIssues.Clear();
        }

        public static void ResetIssues()
        {
            _collectedIssues.Clear();
        }

        public static void ShowIssues(Action onContinueButtonPressed = null)
        {
            // The continue callback is passed through unchanged and may be null.
            WindowIssuesInfo.GetOrCreateWindow().SetupIssuesWindow(_collectedIssues, onContinueButtonPressed);
        }

        public static bool HasIssues()
        {
            return _collectedIssues.Count > 0;
        }

        public static void OpenIssuesWindow(Action onContinueButtonPressed = null)
        {
            WindowIssuesInfo.GetOrCreateWindow().SetupIssuesWindow(_collectedIssues, onContinueButtonPressed);
        }

        public static bool HasCriticalIssues()
        {
            // Only Error issues count here, so a list holding just other types gives false while
            // HasIssues gives true.
            return _collectedIssues.Any(issue => issue.Type == IssueType.Error);
        }

        public static void ShowIssuesWindow(Action onContinueButtonPressed = null)
        {
            WindowIssuesInfo.GetOrCreateWindow().SetupIssuesWindow(_collectedIssues, onContinueButtonPressed);
        }

        public static void ClearAll()
        {
            _collectedIssues.Clear();
        }

        public static void ClearCollected()
        {
            _collectedIssues.Clear();
        }

        public static void AddIssue(IssueInfo issueInfo)
        {
            // Null and duplicate entries are stored as given.
            _collectedIssues.Add(issueInfo);
        }

        public static void DisplayIssues(Action onContinueButtonPressed = null)
        {
            WindowIssuesInfo.GetOrCreateWindow().SetupIssuesWindow(_collectedIssues, onContinueButtonPressed);
        }
    }
}
