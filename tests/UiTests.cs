using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EditorHost;
using RaldaVio.SDK.Editor;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.UIToolkitWindows;
using RaldaVio.SDK.Editor.Windows;
using UnityEditor;
using UnityEngine.UIElements;
using Xunit;

namespace RaldaVio.Tests
{
    // The editor windows as the host shows them: opened by their menu item or their caller, driven by clicks.
    public class UiTests : IDisposable
    {
        /// <summary>
        /// A field initializer, so the folder exists before the constructor opens it as the
        /// project; it also holds users.json and the server's store.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// Stays null unless StartServer runs; Dispose stops it only when set.
        /// </summary>
        ApiServer.Server server;

        public UiTests()
        {
            Host.Start();
            Host.OpenProject(dir);
            Host.Frames(1);
            // Starts signed out, so windows never see a token left from an earlier test.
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
            // A single account, "maker" with password "right".
            File.WriteAllText(users, "[{ \"Name\": \"maker\", \"Password\": \"right\" }]");
            server = Fixtures.StartServer(users, Path.Combine(dir, "store"), out var port);
            // Dispose sets this back to null so later tests do not reach the stopped server.
            Environment.SetEnvironmentVariable("RALDAVIO_SERVER", "http://127.0.0.1:" + port);
        }

        /// <summary>
        /// Returns null when none is open and throws when two are.
        /// </summary>
        static T Window<T>() where T : EditorWindow => EditorWindow.OpenWindows.OfType<T>().SingleOrDefault();

        /// <summary>
        /// Every label with that name in tree order, for example the Title of each issue row.
        /// </summary>
        static string[] Texts(VisualElement root, string name) => root.Query<Label>(name).ToList().Select(l => l.text).ToArray();

        // Frames until the condition holds (web replies arrive on frames).
        static void FramesUntil(Func<bool> done)
        {
            // Stops after 20 seconds of wall time without failing; the caller's next assertion
            // reports the timeout.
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
            // Exactly one open window of the given type must exist, and every listed name must be
            // found in its tree.
            var root = EditorWindow.OpenWindows.Single(window.IsInstanceOfType).rootVisualElement;
            foreach (var name in names) Assert.NotNull(root.Q(name));
        }

        [Fact]
        public void UploadHistoryAsksToSignInWithoutAToken()
        {
            Host.RunMenu("Dorranix SDK/Upload History");
            // Signed out by the constructor, so the window shows the sign-in message.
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
            // The popup opens at once, so its labels are read straight away.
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
            // The collector is static, so earlier issues are cleared first.
            IssuesCollector.Clear();
            IssuesCollector.AddIssue(new IssueInfo("Missing script", "A component has no script.", IssueType.Error, () => fixedIssue = true));
            IssuesCollector.AddIssue(new IssueInfo("Large texture", "A texture is bigger than 2048.", IssueType.Warning));
            IssuesCollector.DisplayIssues();
            var root = Window<WindowIssuesInfo>().rootVisualElement;
            Assert.Equal(new[] { "Missing script", "Large texture" }, Texts(root, "Title"));
            // Two rows with a counter of 1; once Fix removes the error row the counter reads 0 and
            // the warning row stays.
            Assert.Equal("Issues: 1", root.Q<Label>("IssuesCounter").text);

            Host.Click(Host.FindElement("Fix", false));
            Assert.True(fixedIssue);
            Assert.Equal(new[] { "Large texture" }, Texts(root, "Title"));
            Assert.Equal("Issues: 0", root.Q<Label>("IssuesCounter").text);
        }

        // Files dragged over the editor from outside the project open the Import window (WindowGenerator's update);
        // dropped on its Avatar view they are listed, and Import copies them (a dragged folder's file under that
        // folder's name) into the folder picked under Assets; a folder picked outside Assets gets nothing. Entering
        // play mode closes an open SDK window.
        [Fact]
        public void DraggedFilesAreImportedIntoThePickedAssetsFolder()
        {
            // Creates outside/Textures and keeps its parent, so outside holds the two text files
            // and the Textures folder.
            var outside = Directory.CreateDirectory(Path.Combine(dir, "outside", "Textures")).Parent.FullName;
            var files = new[] { "a.txt", "b.txt", "Textures/c.png" };
            // Each file holds its own relative path, so the final check tests both location and
            // content.
            foreach (var f in files) File.WriteAllText(Path.Combine(outside, f), f);
            var target = Directory.CreateDirectory(Path.Combine(dir, "Assets", "Imported")).FullName;
            var from = UnityEngine.Debug.Entries.Count;

            Host.RunInput(new[] { ("--drag", Path.Combine(outside, "a.txt")), ("--drag", Path.Combine(outside, "b.txt")), ("--drag", Path.Combine(outside, "Textures")) }, 1);
            Assert.NotNull(Window<ImportWindow>());
            // Picking outside, which is not under Assets, must log the select-path warning and
            // import nothing; outside still has its 3 files.
            Host.RunInput(new[] { ("--drop", "Avatar"), ("--answer", outside), ("--click", "Import") }, 1);
            // Every dragged name, including c.png from the folder, must appear among the listed
            // controls.
            Assert.Subset(new HashSet<string>(Window<ImportWindow>().LastControls.Select(c => c.Label)), new HashSet<string> { "a.txt", "b.txt", "c.png" });
            Assert.Contains(UnityEngine.Debug.Entries.Skip(from), e => e.message == RaldaVio.SDK.Editor.Css.ValidationMessage.SELECT_PATH_WARNING_MESSAGE);
            Assert.Equal(3, Directory.GetFiles(outside, "*", SearchOption.AllDirectories).Length);

            Host.RunInput(new[] { ("--answer", target), ("--click", "Import") }, 1);
            // c.png lands under Textures in the target, named after the dragged folder.
            Assert.Equal(files, files.Select(f => File.ReadAllText(Path.Combine(target, f))));
            Assert.Null(Window<ImportWindow>());

            Host.RunInput(new[] { ("--drag", Path.Combine(outside, "a.txt")) }, 1);
            Assert.NotNull(Window<ImportWindow>());
            Host.EnterPlayMode();
            // Read while in play mode and asserted after leaving, so a failure still leaves the
            // host out of play mode.
            var closed = Window<ImportWindow>() == null;
            Host.ExitPlayMode();
            Assert.True(closed);
        }

        [Fact]
        public void AFileWithoutExtensionIsImportedBesideTheExistingOneOfThatName()
        {
            var license = Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "outside")).FullName, "LICENSE");
            File.WriteAllText(license, "new");
            var target = Directory.CreateDirectory(Path.Combine(dir, "Assets", "Imported")).FullName;
            File.WriteAllText(Path.Combine(target, "LICENSE"), "old");

            Host.RunInput(new[] { ("--drag", license) }, 3);
            Host.RunInput(new[] { ("--drop", "Avatar") }, 1);
            Host.RunInput(new[] { ("--answer", target), ("--click", "Import") }, 1);
            // The existing LICENSE is kept and the new file becomes LICENSE_1, the suffix added to
            // the bare name.
            Assert.Equal(new[] { "old", "new" }, new[] { "LICENSE", "LICENSE_1" }.Select(f => File.ReadAllText(Path.Combine(target, f))));
        }

        [Fact]
        public void AFolderDroppedTwiceIsImportedOnce()
        {
            var textures = Directory.CreateDirectory(Path.Combine(dir, "outside", "Textures")).FullName;
            File.WriteAllText(Path.Combine(textures, "c.png"), "c");
            var target = Directory.CreateDirectory(Path.Combine(dir, "Assets", "Imported")).FullName;

            Host.RunInput(new[] { ("--drag", textures) }, 3);
            // The same folder is dropped twice; the target must end up with a single PNG in
            // Textures.
            Host.RunInput(new[] { ("--drop", "Avatar"), ("--drag", textures), ("--drop", "Avatar") }, 1);
            Host.RunInput(new[] { ("--answer", target), ("--click", "Import") }, 1);
            Assert.Equal(new[] { "c.png" }, Directory.GetFiles(Path.Combine(target, "Textures"), "*.png").Select(Path.GetFileName));
        }
    }
}
