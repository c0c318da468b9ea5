/*
 * Shows a fixed-size editor window that lists validation issues and gates a continue action on
 * them. A caller gets the window through GetOrCreateWindow, which loads the layout, and then calls
 * SetupIssuesWindow with the issue list and an optional continue callback. Each issue becomes an
 * IssueItem row built from a UXML template, with Find and Fix buttons added only when the issue
 * has a GameObject or a fix. Applying a fix removes that issue from the shared list and rebuilds
 * the rows and counters, and Continue stays disabled while any error remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Object = UnityEngine.Object;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;

namespace RaldaVio.SDK.Editor.UIToolkitWindows
{
    public class WindowIssuesInfo : EditorWindow
    {
        private class IssueItem
        {
            private VisualElement _element;

            private IssueInfo _issueInfo;
            
            private Action<IssueInfo> _onRefreshInfo;

            /// <summary>
            /// Only Warning and Error have colors here; an issue with any other type value makes
            /// the lookup in SetupInfo throw KeyNotFoundException.
            /// </summary>
            readonly Dictionary<IssueType, Color> IssueColors = new()
            {
                { IssueType.Warning, UIToolkitHelper.ColorHex("FF9445")},
                { IssueType.Error, UIToolkitHelper.ColorHex("FF5858")}
            };
            
            /// <summary>
            /// The template instance is added to the container before the fields are stored, and
            /// SetupInfo runs last because it reads _issueInfo.
            /// </summary>
            public IssueItem(VisualElement rootContainer,VisualTreeAsset template,IssueInfo issueInfo, Action<IssueInfo> onRefreshInfo)
            {
                _element = template.Instantiate();
                rootContainer.Add(_element);
                _issueInfo = issueInfo;
                _onRefreshInfo = onRefreshInfo;
                SetupInfo();
            }

            void SetupInfo()
            {
                _element.Q<Label>("Title").text = _issueInfo.Name;
                _element.Q<Label>("Description").text = _issueInfo.Description;
                _element.Q<ScrollView>("DescriptionContainer");

                // The left, top and bottom borders take the severity color, while the right border
                // keeps its template style.
                var borderBox = _element.Q<VisualElement>("Container");
                var color = IssueColors[_issueInfo.Type];
                borderBox.style.borderLeftColor = color;
                borderBox.style.borderTopColor = color;
                borderBox.style.borderBottomColor = color;

                SetupFindAction();
                SetupFixAction();
            }

            void SetupFindAction()
            {
                if(_issueInfo.RelatedGameObject==null)return;
                CUIToolkitButton f = new CUIToolkitButton(_element, "Find", FindGameobject);
                f.SetEnable(true);
            }

            void SetupFixAction()
            {
                if(_issueInfo.FixAction==null)return;
                CUIToolkitButton f = new CUIToolkitButton(_element, "Fix", Fix);
                f.SetEnable(true);
            }

            /// <summary>
            /// The issue is handed back to the window even if the callback threw, since FixIssue
            /// catches and logs the exception; the window then removes it and rebuilds every row,
            /// including this one.
            /// </summary>
            void Fix()
            {
                _issueInfo.FixIssue();
                _onRefreshInfo?.Invoke(_issueInfo);
            }

            void FindGameobject()
            {
                _issueInfo.FindGameObject();
            }

        }
        
        public static WindowIssuesInfo Instance;
        
        private readonly Vector2 WindowSize = new Vector2(800f, 800f);
        private VisualTreeAsset _issueItemAsset;
        public static  VisualElement Root;
        
        /// <summary>
        /// Runs when the editor loads scripts; delayCall defers closing every open window of this
        /// type until the editor's next update.
        /// </summary>
        [InitializeOnLoadMethod]
        public static void CleanWindows()
        {
            EditorApplication.delayCall += () =>
            {
                Resources.FindObjectsOfTypeAll<WindowIssuesInfo>().ToList().ForEach(window => window.Close());

            };
        }

        /// <summary>
        /// GetWindow with true opens a utility window or focuses the existing one, and Init clears
        /// and rebuilds the layout on every call, so earlier rows are discarded.
        /// </summary>
        public static WindowIssuesInfo GetOrCreateWindow()
        {
            var window = GetWindow<WindowIssuesInfo>(true);
            Instance = window;
            window.Init();
            return window;
        }

        public static void CloseWindow()
        {
            if (Instance != null)
            {
                Instance.Close();
                Instance = null;
                return;
            }
            GetWindow<WindowIssuesInfo>().Close();
        }
        
        List<IssueInfo> _collectedIssues = new List<IssueInfo>();
        
        private VisualElement _issuesSection;
        private ScrollView _issuesScrollView;
        private VisualElement _issuesContainer;
        
        private VisualElement _resultsSection;
        private Label _hasIssuesHeader;
        private Label _hasWarningsHeader;
        private Label _issuesCounter;
        private Label _warningsCounter;
        private CUIToolkitButton _continueButton;
        private CUIToolkitButton _infoButton;


        private Action _onContinueButtonPressed;

        /// <summary>
        /// Root is static, so it refers to the most recently enabled window's root; Init depends on
        /// OnEnable having set it.
        /// </summary>
        private void OnEnable()
        {
            titleContent = new GUIContent("Issues Info");
            minSize = WindowSize;
            maxSize = WindowSize;
            Root = rootVisualElement;
        }

        private void Init()
        {
            Root.Clear();
            AssetDatabase.LoadAssetAtPath<VisualTreeAsset>("Assets/SDK/Editor/UIToolkitWindows/WindowIssuesInfo.uxml").CloneTree(Root);

            var mainWindowRect = EditorGUIUtility.GetMainWindowPosition();
            var center = mainWindowRect.center;
            // Centers the window on the main editor window: with a main window centered at (960,
            // 540), the 800x800 window starts at (560, 140).
            position = new Rect(center - WindowSize / 2f, WindowSize);

            _issueItemAsset = AssetDatabase.LoadAssetAtPath<VisualTreeAsset>("Assets/SDK/Editor/UIToolkitWindows/IssueItem.uxml");

            _issuesSection = Root.Q<VisualElement>("IssuesSection");
            _issuesScrollView = _issuesSection.Q<ScrollView>("IssuesScrollView");
            _issuesContainer = _issuesScrollView.Q<VisualElement>("IssuesContainer");

            _resultsSection = Root.Q<VisualElement>("ResultsSection");
            _hasIssuesHeader = _resultsSection.Q<Label>("HasIssuesHeader");
            _hasWarningsHeader = _resultsSection.Q<Label>("HasWarningsHeader");
            _issuesCounter = _resultsSection.Q<Label>("IssuesCounter");
            _warningsCounter = _resultsSection.Q<Label>("WarningsCounter");
            _continueButton = new CUIToolkitButton(_resultsSection, "Continue", ContinueButtonAction);
            _infoButton = new CUIToolkitButton(_resultsSection, "Info", InfoButtonAction);
        }

        /// <summary>
        /// The list is kept by reference, so applying fixes removes entries from the caller's own
        /// list.
        /// </summary>
        public void SetupIssuesWindow(List<IssueInfo> collectedIssues, Action onContinueButtonPressed=null)
        {
            _collectedIssues = collectedIssues;
            _onContinueButtonPressed = onContinueButtonPressed;
            SetupIssuesList();
            SetupResults();
        }
        
        void SetupIssuesList()
        {
            _issuesContainer.Clear();
            for (int i = 0; i < _collectedIssues.Count; i++)
            {
                // Each row attaches itself to the container in its constructor, so the created
                // object is not kept.
                _ = new IssueItem(_issuesContainer,_issueItemAsset,_collectedIssues[i],Setupinfo);
            }
        }

        private void Setupinfo(IssueInfo issue)
        {
            _collectedIssues.Remove(issue);
            SetupIssuesList();
            SetupResults();
        }
        
        void SetupResults()
        {
            // Every issue that is not an error counts as a warning: with 2 errors and 3 other
            // issues the counters read "Issues: 2" and "Warnings: 3".
            var issuesCount = _collectedIssues.Count( issue => issue.Type == IssueType.Error);
            var warningsCount = _collectedIssues.Count - issuesCount;

            if (issuesCount > 0) UIToolkitHelper.SetActive(_hasIssuesHeader, true); 
            else UIToolkitHelper.SetActive(_hasIssuesHeader, false); 

            if(warningsCount>0) UIToolkitHelper.SetActive(_hasWarningsHeader, true); 
            else UIToolkitHelper.SetActive(_hasWarningsHeader, false);

            _issuesCounter.text = "Issues: "+issuesCount.ToString();
            _warningsCounter.text = "Warnings: "+warningsCount.ToString();
            
            // Continue is enabled only when no errors remain, so warnings alone do not block it.
            _continueButton.SetDisable((issuesCount>0 ));
        }

        /// <summary>
        /// Reachable only while no errors remain, because SetupResults disables the button
        /// otherwise.
        /// </summary>
        private void ContinueButtonAction()
        {
            Close();
            _onContinueButtonPressed?.Invoke();
        }

        void InfoButtonAction()
        {
            Application.OpenURL("https://hardcore-morrow-4c7.notion.site/SDK-Warning-Errors-1299a38409d44745a0f7239475b7f118");
        }
    }
}
