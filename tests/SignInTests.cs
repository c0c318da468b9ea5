/*
 * Drives the Dorranix window, the upload history window and the update window from their menu
 * items against a local server started per test on a free port. The server gets a users.json
 * written here and a copy of the sample store. The constructor points the SDK at it through
 * RALDAVIO_SERVER, opens a project in the same temp folder and logs out. Dispose lets pending
 * replies land, closes windows, logs out, stops the server and clears the variable. Input turns
 * name=value steps into field sets and bare names into clicks, and Until steps frames for up to 20
 * seconds.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ApiServer;
using EditorHost;
using Newtonsoft.Json.Linq;
using RaldaVio.SDK.Editor;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.UIToolkitWindows;
using RaldaVio.SDK.Helpers;
using UnityEditor;
using UnityEngine.UIElements;
using Xunit;

namespace RaldaVio.Tests
{
    // The Dorranix window and the update window run from their menu items against the back end's stand-in, which
    // holds the sample store (samples/ApiStore: the creator's two avatars, a world and a failed upload).
    public class SignInTests : IDisposable
    {
        /// <summary>
        /// One temp folder per test holds the users file, the store copy and the project, so the
        /// tests share nothing.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        readonly string store;
        readonly Server server;

        public SignInTests()
        {
            var users = Path.Combine(dir, "users.json");
            // Two accounts: a developer with a plain password, and one behind SMS two-factor with
            // a sign-in code and one backup code.
            File.WriteAllText(users, "[{ \"Name\": \"creator\", \"Password\": \"right\", \"Developer\": true }," +
                "{ \"Name\": \"guarded\", \"Password\": \"right\", \"TwoFactor\": \"SMS\", \"Code\": \"428913\", \"BackupCodes\": [\"KQ7X2M9DP4WZ8LR\"], \"Phone\": \"+15550104477\" }]");
            store = Path.Combine(dir, "store");
            Fixtures.CopySample("ApiStore", store);
            server = Fixtures.StartServer(users, store, out var port);
            Environment.SetEnvironmentVariable("RALDAVIO_SERVER", "http://127.0.0.1:" + port);
            Host.Start();
            Host.OpenProject(Path.Combine(dir, "project"));
            Host.Frames(1);
            // Logging out here means a session stored by an earlier test cannot start this one
            // signed in.
            LoginController.LogOut();
        }

        public void Dispose()
        {
            Host.Frames(20); // replies still on their way arrive before the server goes
            Host.CloseAll();
            LoginController.LogOut();
            server.Stop();
            Environment.SetEnvironmentVariable("RALDAVIO_SERVER", null);
        }

        static T Window<T>() where T : EditorWindow => EditorWindow.OpenWindows.OfType<T>().FirstOrDefault();

        static void Until(Func<bool> condition)
        {
            // Waits by wall clock rather than by frame count, because replies come from the server
            // process.
            for (var until = DateTime.Now.AddSeconds(20); !condition() && DateTime.Now < until;) Host.Frames(1);
            Assert.True(condition());
        }

        /// <summary>
        /// A step containing '=' sets a field, and any other step clicks the element with that
        /// name.
        /// </summary>
        static void Input(params string[] steps) =>
            Host.RunInput(steps.Select(s => s.Contains('=') ? ("--set", s) : ("--click", s)).ToList(), 2);

        static VisualElement Dorranix => Window<WindowDorranixMain>().rootVisualElement;

        /// <summary>
        /// Null while the main page is hidden (nobody signed in), otherwise the name label's text.
        /// </summary>
        static string UserShown => Dorranix.Q("main_page").style.display == DisplayStyle.None ? null : Dorranix.Q<Label>("username").text;

        /// <summary>
        /// Sorted, so the order of the server's reply does not matter.
        /// </summary>
        static string[] Items => Dorranix.Q("uploaded_items").Query<Label>("name").ToList().Select(l => l.text).OrderBy(n => n).ToArray();

        [Fact]
        public void SignInTakesOnlyTheRightPassword()
        {
            Assert.True(Host.RunMenu("Dorranix SDK/Dorranix Window"));
            Input("Log in");
            // Logging in with empty fields only opens a pop-up.
            Assert.Equal("Enter your username and password.", Window<WindowPopUpInfo>().rootVisualElement.Q<Label>("Text").text);
            // CloseButton2 closes the pop-up before the fields are filled.
            Input("CloseButton2", "Username=creator", "Password=wrong", "Log in");
            Until(() => Window<WindowPopUpInfo>()?.rootVisualElement.Q<Label>("Text").text.StartsWith("Wrong login or password") == true);
            Input("CloseButton2", "Password=right", "Log in");
            Until(() => UserShown == "creator");
            Assert.True(LoginController.IsLoggedIn);

            Input("Log out");
            Assert.False(LoginController.IsLoggedIn);
            Assert.Null(UserShown);
        }

        [Fact]
        public void TwoFactorAccountSignsInWithABackupCode()
        {
            Assert.True(Host.RunMenu("Dorranix SDK/Dorranix Window"));
            Input("Username=guarded", "Password=right", "Log in");
            Until(() => Dorranix.Q("authentication_method_form").style.display != DisplayStyle.None);
            // The SMS code is entered as a backup code and is refused with a pop-up, leaving
            // nobody signed in; the real backup code then works.
            Input("Backup code", "Code=428913", "Confirm");
            Until(() => Window<WindowPopUpInfo>() != null);
            Assert.Null(UserShown);
            Input("CloseButton2", "Code=KQ7X2M9DP4WZ8LR", "Confirm");
            Until(() => UserShown == "guarded");
        }

        [Fact]
        public void AvatarListShowsTheCreatorsAvatarsAndDeletesThem()
        {
            Assert.True(Host.RunMenu("Dorranix SDK/Dorranix Window"));
            Input("Username=creator", "Password=right", "Log in");
            Until(() => Items.Length == 2);
            Assert.Equal(new[] { "Fox", "Knight" }, Items);
            Assert.Equal("2", Dorranix.Q("Avatars").Q<Label>("quantity").text);
            // Waits until every card's image has a loaded texture.
            Until(() => Dorranix.Query("image").ToList().All(i => i.style.backgroundImage.value.texture != null));

            // One by its own Remove button (shown while the pointer is over the card) ...
            var fox = Dorranix.Query<Label>("name").ToList().First(l => l.text == "Fox").parent;
            // The card's Remove button shows only while the pointer is over it.
            fox.SendEvent(new PointerEnterEvent());
            Input("Remove", "Yes, remove");
            Until(() => Items.SequenceEqual(new[] { "Knight" }));
            // The store keeps the upload's record and marks it Deleted.
            Assert.True((bool)JObject.Parse(File.ReadAllText(Path.Combine(store, "uploads", "1", "record.json")))["Deleted"]);

            // ... the rest ticked (by the tick box, not by the card's own buttons) and removed together.
            Dorranix.Q("uploaded_items").Query<Label>("name").First().parent.SendEvent(new PointerEnterEvent());
            // "Make public" must not open the removal confirmation.
            Input("Make public");
            Assert.Equal(DisplayStyle.None, Dorranix.Q("delete_asset_confirm").style.display);
            Host.Click(Dorranix.Q("interactions_holder").Q(""));
            Assert.Equal("1+", Dorranix.Q<Label>("amount_to_remove").text);
            Host.Click(Dorranix.Q("delete_asset_confirm").Q("Remove"));
            Until(() => Items.Length == 0 && Dorranix.Q("Avatars").Q<Label>("quantity").text == "0");
        }

        [Fact]
        public void UploadHistoryListsTheRecordsAndWritesTheUploadLog()
        {
            Assert.True(Host.RunMenu("Dorranix SDK/Dorranix Window"));
            Input("Username=creator", "Password=right", "Log in");
            Until(() => UserShown == "creator");
            Assert.True(Host.RunMenu("Dorranix SDK/Upload History"));
            var root = Window<UploadHistoryWindow>().rootVisualElement;
            // The store holds four uploads for this user, one of them failed.
            Until(() => root.Q<Label>("LabelRecordsCount").text == "4 uploads");
            Assert.Equal(new[] { "Failed", "Uploaded", "Uploaded", "Uploaded" }, root.Query<Label>("labelStatus").ToList().Select(l => l.text).OrderBy(s => s));
            Input("View Upload LOG");
            // The log is written into the project under Assets/Tools/Logs and named by the
            // upload's id.
            Assert.StartsWith("08:00:02 bundle data stored", File.ReadAllText(Path.Combine(dir, "project", "Assets", "Tools", "Logs", "4.log")));
        }

        [Fact]
        public void UpdateWindowOffersANewerVersionAndInstallsIt()
        {
            // A version newer than any installed one makes the window offer the update.
            File.WriteAllText(Path.Combine(store, "version.json"), "{ \"id\": 2, \"versionName\": \"99.0.0\", \"hash\": \"sdk-99\", \"maintenance\": false }");
            // The package: a gzipped tar holding one asset folder (pathname and asset).
            Directory.CreateDirectory(Path.Combine(store, "files"));
            using (var gz = new System.IO.Compression.GZipStream(File.Create(Path.Combine(store, "files", "RaldaVioSDK.unitypackage")), System.IO.Compression.CompressionMode.Compress))
                foreach (var (name, text) in new[] { ("a1/pathname", "Assets/RaldaVioSDK/Version.txt"), ("a1/asset", "99.0.0") })
                {
                    // A tar entry is a 512-byte header, with the name at offset 0 and the size at
                    // offset 124 as 11 octal digits (6 bytes gives "00000000006"), followed by the
                    // data padded to 512 bytes.
                    var header = new byte[512];
                    Encoding.ASCII.GetBytes(name).CopyTo(header, 0);
                    Encoding.ASCII.GetBytes(Convert.ToString(text.Length, 8).PadLeft(11, '0')).CopyTo(header, 124);
                    var body = new byte[512];
                    Encoding.ASCII.GetBytes(text).CopyTo(body, 0);
                    gz.Write(header, 0, 512);
                    gz.Write(body, 0, 512);
                }
            // Deleted first so the window finds no earlier download, and again at the end so the
            // next test finds none.
            File.Delete(FilesHelper.SDKUpdateFilePath);

            Assert.True(Host.RunMenu("Dorranix SDK/Check Update Window"));
            var root = Window<WindowUpdateSDK>().rootVisualElement;
            Until(() => root.Q<Label>("Title").text == "RaldaVio SDK - Update found");
            Input("Download");
            Until(() => root.Q<Label>("Title").text == "RaldaVio SDK - Update downloaded");
            Input("Install");
            // Install extracts the asset to the path held in its pathname entry.
            Until(() => File.Exists(Path.Combine(dir, "project", "Assets", "RaldaVioSDK", "Version.txt")));
            Assert.Equal("99.0.0", File.ReadAllText(Path.Combine(dir, "project", "Assets", "RaldaVioSDK", "Version.txt")));
            File.Delete(FilesHelper.SDKUpdateFilePath);
        }
    }
}
