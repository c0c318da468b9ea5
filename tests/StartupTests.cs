/*
 * Checks what the SDK does on its own at editor start and quit, plus the settings check and the
 * Welcome window's scene buttons, each test in a fresh temporary project. The constructor starts
 * the host and opens that project. Tests then drive the host through reloads, menu items, clicks
 * and quitting, and read the static DataController settings, which all tests share. Dialogs appear
 * as log entries starting with "[Dialog]", so tests count Debug.Entries before an action and
 * inspect only what follows. Dispose closes every window and writes back the two startup flags;
 * other shared values are restored in each test's own finally block.
 */
using System;
using System.IO;
using System.Linq;
using EditorHost;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Editor.UIToolkitWindows;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using Xunit;

namespace RaldaVio.Tests
{
    // The jobs the Editor starts by itself (load hooks, quitting), Check And Fix Settings and the Welcome window's scenes.
    public class StartupTests : IDisposable
    {
        readonly string project;
        /// <summary>
        /// These initializers run before any test body, so they hold the flags as they were;
        /// Dispose writes them back.
        /// </summary>
        readonly bool showWelcome = DataController.ShowAtStartUpWelcomeView, showMain = DataController.ShowAtStartUpLoginView;

        public StartupTests()
        {
            Host.Start();
            // A GUID folder under the temp path gives each test instance its own project; format
            // "N" gives 32 hex digits with no hyphens.
            project = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            Host.OpenProject(project);
            Host.Frames(1);
        }

        public void Dispose()
        {
            Host.CloseAll();
            DataController.ShowAtStartUpWelcomeView = showWelcome;
            DataController.ShowAtStartUpLoginView = showMain;
        }

        /// <summary>
        /// Returns null when no Welcome window is open and throws if two are, so a duplicate window
        /// also fails the test.
        /// </summary>
        static WindowWelcome Welcome() => EditorWindow.OpenWindows.OfType<WindowWelcome>().SingleOrDefault();

        /// <summary>
        /// Messages logged from index from onward: with 10 entries before an action and 12 after,
        /// Logged(10) returns the last two.
        /// </summary>
        static string[] Logged(int from) => Debug.Entries.Skip(from).Select(e => e.message).ToArray();

        [Fact]
        public void StartOpensTheWelcomeWindowOnlyWhenShowAtStartupIsOn()
        {
            DataController.ClearUser(); // no token: the reload's sign-in stays off the network (the stored token is shared)
            DataController.ShowAtStartUpLoginView = false;
            DataController.ShowAtStartUpWelcomeView = true;
            SessionState.SetBool("WindowWelcome.StartupHandled", false); // a new editor session
            // With the session flag cleared and welcome-at-startup on, the reload must open the
            // window.
            Host.Reload();
            Host.Frames(1);
            Assert.NotNull(Welcome());

            Welcome().Close();
            Host.Reload(); // a recompile: the closed window stays closed
            Host.Frames(1);
            Assert.Null(Welcome());

            // With the startup option off, even a fresh session opens nothing.
            DataController.ShowAtStartUpWelcomeView = false;
            SessionState.SetBool("WindowWelcome.StartupHandled", false);
            Host.Reload();
            Host.Frames(1);
            Assert.Null(Welcome());

            // The menu opens the window although the startup option is still off.
            Assert.True(Host.RunMenu("Dorranix SDK/Welcome Window"));
            Host.Reload(); // a recompile: the window opened from the menu stays open
            Host.Frames(1);
            Assert.NotNull(Welcome());
        }

        [Fact]
        public void CheckAndFixSettingsRepairsAWrongSettingThenSaysConfigured()
        {
            // The first run brings every setting into line, so the next run sees exactly one wrong
            // value.
            Assert.True(Host.RunMenu("Dorranix SDK/Check And Fix Settings"));
            // Gamma is the single broken setting; the next run must set Linear and report
            // "repaired 1 setting".
            PlayerSettings.colorSpace = ColorSpace.Gamma;
            var logged = Debug.Entries.Count;

            Assert.True(Host.RunMenu("Dorranix SDK/Check And Fix Settings"));
            Assert.Equal(ColorSpace.Linear, PlayerSettings.colorSpace);
            Assert.Contains(Logged(logged), m => m.StartsWith("[Dialog] RaldaVio Essentials: Project settings compliance repaired 1 setting"));

            // Nothing is left to fix, so the third run reports the configured message.
            logged = Debug.Entries.Count;
            Assert.True(Host.RunMenu("Dorranix SDK/Check And Fix Settings"));
            Assert.Contains(Logged(logged), m => m.StartsWith("[Dialog] Unity Editor Settings: The settings are now configured"));
        }

        [Fact]
        public void WelcomeCopiesTheTemplateSceneOpensItAndOffersTheExistingCopy()
        {
            // The template the Avatars button copies is an empty scene with one root object,
            // "Stage", so the copy can be recognised.
            var template = "Assets/RaldaVioTemplates/ItemsTemplate/Scenes/AvatarsScene.unity";
            // The folder is created inside the temporary project before SaveScene writes there.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(project, template)));
            EditorSceneManager.NewScene(NewSceneSetup.EmptyScene);
            new GameObject("Stage");
            EditorSceneManager.SaveScene(SceneManager.GetActiveScene(), template);
            Assert.True(Host.RunMenu("Dorranix SDK/Welcome Window"));

            // The first click copies the template under Assets/#User/SceneTemplates and opens the
            // copy.
            Host.Click(Host.FindElement("Avatars", false));
            Assert.Equal("Assets/#User/SceneTemplates/AvatarsScene.unity", SceneManager.GetActiveScene().path);
            Assert.Contains(SceneManager.GetActiveScene().GetRootGameObjects(), go => go.name == "Stage");

            // The copy now exists, so the second click shows the Popup element with an "Open
            // Existed" button instead of copying again.
            Host.Click(Host.FindElement("Avatars", false));
            Assert.Equal(DisplayStyle.Flex, Welcome().rootVisualElement.Q("Popup").style.display.value);
            Assert.NotNull(Host.FindElement("Open Existed", false));
        }

        [Fact]
        public void WelcomeWarnsWhenTheTemplateIsMissing()
        {
            Assert.True(Host.RunMenu("Dorranix SDK/Welcome Window"));
            // This project has no World template, so the click must show a popup naming the
            // missing path and write no copy.
            Host.Click(Host.FindElement("World", false));
            var popup = EditorWindow.OpenWindows.OfType<WindowPopUpInfo>().Single();
            Assert.StartsWith("Cannot find source scene path: \"Assets/RaldaVioTemplates/SimpleWorldTemplate/SimpleWorldScene.unity\"", popup.rootVisualElement.Q<Label>("Text").text);
            Assert.False(File.Exists(Path.Combine(project, "Assets/#User/SceneTemplates/SimpleWorldScene.unity")));
        }

        [Fact]
        public void StartStoresTheInstalledPipelineVersionAndEmptyForAMissingPackage()
        {
            // Both stored versions are saved for the finally block; null becomes an empty string
            // there.
            var (pipeline, xr) = (DataController.VersionOfRenderPipeline, DataController.VersionOfOpenXR);
            try
            {
                DataController.ClearUser();
                Directory.CreateDirectory(Path.Combine(project, "Packages"));
                // A manifest listing only the universal render pipeline package, at 14.0.11.
                File.WriteAllText(Path.Combine(project, "Packages", "manifest.json"), "{\"dependencies\":{\"com.unity.render-pipelines.universal\":\"14.0.11\"}}");
                // A non-empty XR version set first shows that the reload writes an empty string
                // for the absent package instead of keeping the old value.
                DataController.SetPackageVersion(RaldaVio.Common.SDK.PackagesType.XR, "1.0");
                Host.Reload();
                Host.Frames(2);
                Assert.Equal("14.0.11", DataController.VersionOfRenderPipeline);
                Assert.Equal("", DataController.VersionOfOpenXR);
            }
            finally
            {
                DataController.SetPackageVersion(RaldaVio.Common.SDK.PackagesType.RENDER_PIPELINE, pipeline ?? "");
                DataController.SetPackageVersion(RaldaVio.Common.SDK.PackagesType.XR, xr ?? "");
            }
        }

        [Fact]
        public void ImportTurnsAudioPreloadBackOn()
        {
            // Writing the file and refreshing makes it an asset, so GetAtPath returns an
            // AudioImporter.
            File.WriteAllBytes(Path.Combine(project, "Assets", "click.wav"), new byte[44]);
            AssetDatabase.Refresh();
            var importer = (AudioImporter)AssetImporter.GetAtPath("Assets/click.wav");
            // Saving with preload off reimports; a freshly read importer must show preload turned
            // back on.
            importer.defaultSampleSettings = new AudioImporterSampleSettings { preloadAudioData = false };
            importer.SaveAndReimport();
            Assert.True(((AudioImporter)AssetImporter.GetAtPath("Assets/click.wav")).defaultSampleSettings.preloadAudioData);
        }

        [Fact]
        public void QuittingSignsOutUnlessRemembered()
        {
            // RememberMe and the token are stored state shared with other tests, so finally clears
            // the user and restores the flag.
            var remember = DataController.RememberMe;
            try
            {
                DataController.RememberMe = true;
                DataController.Token = "token";
                // In the host, Exit runs the quit handling and returns, so the token can be
                // checked afterwards.
                EditorApplication.Exit(0);
                Assert.Equal("token", DataController.Token);

                DataController.RememberMe = false;
                EditorApplication.Exit(0);
                // With RememberMe off, quitting clears the token.
                Assert.False(DataController.IsHaveToken);
            }
            finally { DataController.ClearUser(); DataController.RememberMe = remember; }
        }
    }
}
