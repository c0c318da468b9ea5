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
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        ApiServer.Server server;

        public UiTests()
        {
            Host.Start();
            Host.OpenProject(dir);
            Host.Frames(1);
            LoginController.LogOut();
        }

        public void Dispose()
        {
            Host.CloseAll();
            LoginController.LogOut();
            server?.Stop();
            Environment.SetEnvironmentVariable("RALDAVIO_SERVER", null);
        }

        // The back end's stand-in on a free port, with one user; the parts' addresses point at it.
        void StartServer()
        {
            var users = Path.Combine(dir, "users.json");
            File.WriteAllText(users, "[{ \"Name\": \"maker\", \"Password\": \"right\" }]");
            server = Fixtures.StartServer(users, Path.Combine(dir, "store"), out var port);
            Environment.SetEnvironmentVariable("RALDAVIO_SERVER", "http://127.0.0.1:" + port);
        }

        static T Window<T>() where T : EditorWindow => EditorWindow.OpenWindows.OfType<T>().SingleOrDefault();

        static string[] Texts(VisualElement root, string name) => root.Query<Label>(name).ToList().Select(l => l.text).ToArray();

        // Frames until the condition holds (web replies arrive on frames).
        static void FramesUntil(Func<bool> done)
        {
            for (var until = DateTime.Now.AddSeconds(20); !done() && DateTime.Now < until;) Host.Frames(1);
        }

        [Theory]
        [InlineData("Welcome Window", typeof(WindowWelcome), "ButtonsHolder", "Avatars", "World", "Building Items", "Wearable Items", "Show at startup", "Popup")]
        [InlineData("Dorranix Window", typeof(WindowDorranixMain), "login_page", "Username", "Password", "Log in", "main_page", "feedback_page", "patch_note_page", "text_dorranix_sdk_version")]
        [InlineData("Check Update Window", typeof(WindowUpdateSDK), "Title", "Text", "UpdateText1", "LoadingBar", "Button")]
        [InlineData("World Testing Window", typeof(WindowWorldTesting), "windowWorldTestingButtonsContainer", "Documentation", "Autolaunch")]
        [InlineData("Upload History", typeof(UploadHistoryWindow), "WindowUploadHistory", "UploadsScrollViewbody", "uploadsContainer", "EmptyState", "ErrorState", "ButtonEventAdd")]
        public void MenuItemOpensItsWindow(string item, Type window, params string[] names)
        {
            Assert.True(Host.RunMenu("Dorranix SDK/" + item));
            Host.Frames(2);
            var root = EditorWindow.OpenWindows.Single(window.IsInstanceOfType).rootVisualElement;
            foreach (var name in names) Assert.NotNull(root.Q(name));
        }

        [Fact]
        public void UploadHistoryAsksToSignInWithoutAToken()
        {
            Host.RunMenu("Dorranix SDK/Upload History");
            Assert.Equal("Sign in to synchronize the latest upload history from the server.", Window<UploadHistoryWindow>().rootVisualElement.Q<Label>("LabelErrorMessage").text);
        }

        [Fact]
        public void UpdateWindowFindsNoUpdateWhenTheServerHasThisVersion()
        {
            StartServer();
            Host.RunMenu("Dorranix SDK/Check Update Window");
            var title = Window<WindowUpdateSDK>().rootVisualElement.Q<Label>("Text");
            FramesUntil(() => title.text == "No update has been found.");
            Assert.Equal("No update has been found.", title.text);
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
