/*
 * Checks the editor's package manager against a throwaway project whose Packages/manifest.json
 * starts from the required package list and is then changed by each test. Project starts the host,
 * waits out the start-up check, closes every window, opens a fresh temp project and writes the
 * manifest. Tests then run the start-up check or open the Packages Manager window from its menu,
 * click through it with the host's input runner, and read the manifest back with Dependencies.
 * Until steps frames because the manager finishes its work over later frames.
 */
using System;
using System.IO;
using System.Linq;
using EditorHost;
using Newtonsoft.Json.Linq;
using RaldaVio.SDK.Tools.Data;
using RaldaVio.SDK.Tools.Packages;
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace RaldaVio.Tests
{
    public class PackagesTests
    {
        /// <summary>
        /// Each package name paired with its required version. Project builds the manifest from
        /// this list, so every test starts fully up to date, and only the test's change makes a
        /// package missing or outdated.
        /// </summary>
        static readonly (string name, string version)[] Required =
        {
            (SupportedPackages.VRC_SDK_BASE_NAME, SupportedPackages.VRC_SDK_BASE_REQUIRED_VERSION),
            (SupportedPackages.UDON_NAME, SupportedPackages.UDON_REQUIRED_VERSION),
            (SupportedPackages.VRC_SDK_BASE_WORLDS_NAME, SupportedPackages.VRC_SDK_BASE_WORLDS_REQUIRED_VERSION),
            (SupportedPackages.VRC_SDK_AVATARS, SupportedPackages.VRC_SDK_AVATARS_REQUIRED_VERSION),
            (SupportedPackages.VRC_SDK_WORLDS_NAME, SupportedPackages.VRC_SDK_WORLDS_NAME_REQUIRED_VERSION),
            (SupportedPackages.DORRANIX_UDON, SupportedPackages.DORRANIX_UDON_REQUIRED_VERSION),
            (SupportedPackages.DORRANIX_SHARED, SupportedPackages.DORRANIX_SHARED_REQUIRED_VERSION),
            (SupportedPackages.DORRANIX_AVATARS_SDK, SupportedPackages.DORRANIX_AVATARS_SDK_REQUIRED_VERSION),
            (SupportedPackages.DORRANIX_WORLDS_SDK, SupportedPackages.DORRANIX_WORLDS_SDK_REQUIRED_VERSION),
            (SupportedPackages.DORRANIX_EMOTES, SupportedPackages.DORRANIX_EMOTES_REQUIRED_VERSION),
        };

        /// <summary>
        /// Advances the host one frame at a time, up to 3000 frames, until done holds. The final
        /// assert fails the test instead of letting it hang when the condition never comes true.
        /// </summary>
        static void Until(Func<bool> done)
        {
            for (var i = 0; i < 3000 && !done(); i++) Host.Frames(1);
            Assert.True(done());
        }

        /// <summary>A new project whose manifest holds every required package at its version, changed by the test.</summary>
        static string Project(Action<JObject> change)
        {
            Host.Start();
            // The load hook's own check fetches the content notes first: let it finish before the test's project opens.
            Until(() => PackagesManager.ContentNotesInfo != "Loading...");
            // CloseAll runs after a few settling frames, so a window left over from the start-up
            // hooks cannot count in the tests' OpenWindows checks.
            Host.Frames(5);
            Host.CloseAll();
            // A folder under the temp path named by a new GUID, so no two tests share a project.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            Host.OpenProject(dir);
            // Each Required pair becomes one property of dependencies, for example name → required
            // version, before the test's change is applied.
            var deps = new JObject(Required.Select(p => new JProperty(p.name, p.version)));
            change(deps);
            var manifest = Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "Packages")).FullName, "manifest.json");
            File.WriteAllText(manifest, new JObject { ["dependencies"] = deps }.ToString());
            return manifest;
        }

        /// <summary>
        /// Reads the file again on every call, so a polling Until sees what the window wrote.
        /// </summary>
        static JObject Dependencies(string manifest) => (JObject)JObject.Parse(File.ReadAllText(manifest))["dependencies"];

        [Fact]
        public void StartupCheckReportsMissingAndOutdatedPackages()
        {
            Project(deps =>
            {
                // One package is missing (an error is expected) and one is older than required (a
                // warning is expected).
                deps.Remove(SupportedPackages.DORRANIX_EMOTES);
                deps[SupportedPackages.UDON_NAME] = "0.1";
                deps[SupportedPackages.DORRANIX_SHARED] = "1.2.0"; // newer than required: not reported
            });
            // Entries from this index on belong to the check started below.
            var logged = Debug.Entries.Count;

            PackagesManager.CheckActualPackages();
            Until(() => Debug.Entries.Skip(logged).Any(e => e.type == LogType.Warning && e.message.Contains(" package ")));

            // Only the packages' entries: the start-up hooks may log theirs meanwhile.
            var entries = Debug.Entries.Skip(logged).Where(e => e.message.Contains(" package ")).ToList();
            // Single also proves that only one error and one warning were logged, so the newer
            // DORRANIX_SHARED version produced nothing.
            Assert.Equal(SupportedPackages.DORRANIX_EMOTES_DISPLAY_NAME + " package not installed. Press menu Dorranix SDK/Packages Manager to install it.",
                entries.Single(e => e.type == LogType.Error).message);
            Assert.StartsWith(SupportedPackages.UDON_DISPLAY_NAME + " package is not actual.", entries.Single(e => e.type == LogType.Warning).message);
            // Besides logging, the check leaves the Packages Manager window open.
            Assert.Contains(EditorWindow.OpenWindows, w => w is PackagesManagerWindow);
        }

        [Fact]
        public void InstallThroughTheWindowAddsTheRequiredVersion()
        {
            // Removing a package is what makes an Install button appear.
            var manifest = Project(deps => deps.Remove(SupportedPackages.DORRANIX_SHARED));

            Assert.True(Host.RunMenu("Dorranix SDK/Packages Manager"));
            Until(() => Host.FindElement("Install", false) != null);
            // An up-to-date package stays listed, and its ▼ only shows its details.
            Assert.NotNull(Host.FindElement(SupportedPackages.VRC_SDK_BASE_DISPLAY_NAME + " - " + SupportedPackages.VRC_SDK_BASE_REQUIRED_VERSION, false));
            // A byte-for-byte comparison shows that expanding details writes nothing to the
            // manifest.
            var before = File.ReadAllText(manifest);
            Host.RunInput(new[] { ("--click", "▼") }, 2);
            Assert.Equal(before, File.ReadAllText(manifest));
            Host.RunInput(new[] { ("--click", "Install") }, 2);

            // Install adds the package at its required version and then closes the window.
            Until(() => Dependencies(manifest)[SupportedPackages.DORRANIX_SHARED] != null);
            Assert.Equal(SupportedPackages.DORRANIX_SHARED_REQUIRED_VERSION, (string)Dependencies(manifest)[SupportedPackages.DORRANIX_SHARED]);
            Assert.DoesNotContain(EditorWindow.OpenWindows, w => w is PackagesManagerWindow);
        }

        [Fact]
        public void APreReleaseVersionStillListsThePackages()
        {
            // A version with a pre-release suffix must not stop the list: the entry appears with
            // the suffix kept in its label.
            Project(deps => deps[SupportedPackages.DORRANIX_SHARED] = "1.0.0-pre.1");

            Assert.True(Host.RunMenu("Dorranix SDK/Packages Manager"));
            Until(() => Host.FindElement(SupportedPackages.DORRANIX_SHARED_DISPLAY_NAME + " - 1.0.0-pre.1", false) != null);
        }

        [Fact]
        public void RemoveOnTheAdditionalTabTakesThePackageOut()
        {
            var manifest = Project(deps =>
            {
                deps["com.unity.modules.audio"] = "1.0.0"; // a built-in module: not listed
                deps["com.example.tool"] = "2.0.0";
            });

            Host.RunMenu("Dorranix SDK/Packages Manager");
            Until(() => Host.FindElement("ADDITIONAL", false) != null);
            Host.RunInput(new[] { ("--click", "ADDITIONAL") }, 2);
            // Exactly one info label on the ADDITIONAL tab, so the built-in module is filtered
            // out.
            Assert.Equal(new[] { "com.example.tool - 2.0.0" },
                PackagesManagerWindow.Instance.rootVisualElement.Q("packagesContainer").Query<Label>("info").ToList().Select(l => l.text));
            Host.RunInput(new[] { ("--click", "REMOVE") }, 2);

            // REMOVE deletes only the listed package's entry, and the module's entry stays.
            Assert.Null(Dependencies(manifest)["com.example.tool"]);
            Assert.NotNull(Dependencies(manifest)["com.unity.modules.audio"]);
        }
    }
}
