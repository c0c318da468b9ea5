using System;
using System.IO;
using System.Linq;
using EditorHost;
using RaldaVio.SDK.Editor;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.UIToolkitWindows;
using UnityEditor;
using UnityEngine.UIElements;
using Xunit;

namespace RaldaVio.Tests
{
    // The editor windows as the host shows them: opened by their menu item or their caller, driven by clicks.
    public class UiTests : IDisposable
    {
        public UiTests()
        {
            Host.Start();
            Host.OpenProject(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName);
            Host.Frames(1);
        }

        public void Dispose() => Host.CloseAll();

        static T Window<T>() where T : EditorWindow => EditorWindow.OpenWindows.OfType<T>().SingleOrDefault();

        static string[] Texts(VisualElement root, string name) => root.Query<Label>(name).ToList().Select(l => l.text).ToArray();

        [Fact]
        public void UploadHistoryMenuOpensTheHistoryView()
        {
            LoginController.LogOut();
            Assert.True(Host.RunMenu("Dorranix SDK/Upload History"));
            var root = Window<UploadHistoryWindow>().rootVisualElement;
            foreach (var name in new[] { "WindowUploadHistory", "UploadsScrollViewbody", "uploadsContainer", "EmptyState", "ErrorState", "ButtonEventAdd" })
                Assert.NotNull(root.Q(name));
            // Without a token the window asks to sign in.
            Assert.Equal("ERROR Loading Upload History", root.Q<Label>("LabelRecordsCount").text);
        }

        [Fact]
        public void PopUpShowsItsTitleAndClosesOnItsButton()
        {
            WindowPopUpInfo.ShowWarning("Upload", "The bundle is too big.");
            var root = Window<WindowPopUpInfo>().rootVisualElement;
            Assert.Equal("Upload", root.Q<Label>("Title").text);
            Assert.Equal("The bundle is too big.", root.Q<Label>("Text").text);

            Host.Click(Host.FindElement("Close", false));
            Assert.Null(Window<WindowPopUpInfo>());
        }

        [Fact]
        public void IssuesWindowListsTheIssuesAndFixRemovesTheFixedOne()
        {
            var fixedIssue = false;
            IssuesCollector.Clear();
            IssuesCollector.AddIssue(new IssueInfo("Missing script", "A component has no script.", IssueType.Error, () => fixedIssue = true));
            IssuesCollector.AddIssue(new IssueInfo("Large texture", "A texture is bigger than 2048.", IssueType.Warning));
            IssuesCollector.DisplayIssues();
            var root = Window<WindowIssuesInfo>().rootVisualElement;
            Assert.Equal(new[] { "Missing script", "Large texture" }, Texts(root, "Title"));
            Assert.Equal("Issues: 1", root.Q<Label>("IssuesCounter").text);

            Host.Click(Host.FindElement("Fix", false));
            Assert.True(fixedIssue);
            Assert.Equal(new[] { "Large texture" }, Texts(root, "Title"));
            Assert.Equal("Issues: 0", root.Q<Label>("IssuesCounter").text);
        }
    }
}
