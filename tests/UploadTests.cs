using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ApiServer;
using EditorHost;
using Newtonsoft.Json.Linq;
using RaldaVio.Bundles.Configs;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.UIToolkitWindows;
using RaldaVio.User;
using RaldaVio.User.Authentication;
using UnityEngine.UIElements;
using UnityEditor;
using UnityEngine;
using Xunit;

namespace RaldaVio.Tests
{
    // Build & Upload from the inspectors against the back end's stand-in, signed in as the login window does.
    public class UploadTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own folder, accounts
        /// file, store and project.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        readonly Server server;

        public UploadTests()
        {
            var users = Path.Combine(dir, "users.json");
            File.WriteAllText(users, "[{ \"Name\": \"maker\", \"Password\": \"right\", \"Tier\": \"Unrestricted\", \"Developer\": true, \"MaxBundles\": 5, \"FreeWorlds\": { \"MaxCount\": 1, \"AvailableSize\": 104857600 }, " +
                "\"WorldTokens\": { \"Ethereum\": [ { \"SizeInt\": 100, \"Size\": \"S\", \"MaxCount\": 2 } ] } }]");
            server = Fixtures.StartServer(users, Path.Combine(dir, "store"), out var port);
            // Set before Host.Start and cleared in Dispose, so the value only lives for one test.
            Environment.SetEnvironmentVariable("RALDAVIO_SERVER", "http://127.0.0.1:" + port);
            Host.Start();
            Host.OpenProject(Path.Combine(dir, "project"));
            // An empty scene: objects that other tests left in theirs (the sample world's Crate) are not found by name.
            UnityEditor.SceneManagement.EditorSceneManager.NewScene(UnityEditor.SceneManagement.NewSceneSetup.EmptyScene);
            Host.Frames(1);
            // Other tests may leave a failed version check behind; the SDK checks it again on the first upload.
            UpdateSDKController.VersionCheckStatus = UpdateSDKController.VersionCheck.VERSION_NOT_CHECKED;
            var signedIn = false;
            // The success callback only raises a flag and no failure callback is passed, so a
            // refused login surfaces as Until's assertion after 60 seconds.
            LoginController.Login(new LoginModel("maker", "right"), user => signedIn = true, null);
            Until(() => signedIn);
        }

        public void Dispose()
        {
            Host.CloseAll();
            // Destroys whatever the test left in the active scene, so the next test's lookups by
            // name can't hit a leftover object.
            foreach (var go in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects()) UnityEngine.Object.DestroyImmediate(go);
            LoginController.LogOut();
            Environment.SetEnvironmentVariable("RALDAVIO_SERVER", null);
            server.Stop();
        }

        static void Until(Func<bool> done, int seconds = 60)
        {
            // Pumps one editor frame per poll, so UI callbacks and network replies get processed
            // between checks.
            for (var until = DateTime.Now.AddSeconds(seconds); !done() && DateTime.Now < until;) Host.Frames(1);
            // Runs only on timeout: the UI tree and logged entries are printed before the failing
            // assert to show where the flow stopped.
            if (!done()) { Console.WriteLine(Host.DescribeUI()); foreach (var e in Debug.Entries) Console.WriteLine(e); }
            Assert.True(done());
        }

        /// <summary>
        /// Unity's bool conversion on a UnityEngine.Object makes the predicate skip windows that
        /// were already destroyed but are still listed.
        /// </summary>
        static T Window<T>() where T : EditorWindow => EditorWindow.OpenWindows.OfType<T>().FirstOrDefault(w => w);

        /// <summary>A plain humanoid with one skinned mesh and material, its SDK config filled in as a creator would.</summary>
        static GameObject Avatar()
        {
            // With the default seconds, every wait below is bounded; only the upload waits pass
            // 120.
            var root = new GameObject("Avatar");
            var bones = Fixtures.HumanoidBones(root);
            var skin = new GameObject("Body");
            skin.transform.SetParent(root.transform, false);
            // The five leaf bones, in this order, become the renderer's bone list; the weights and
            // bind poses below index into the same array.
            var leaves = new[] { "Head", "LeftHand", "RightHand", "LeftFoot", "RightFoot" }.Select(l => bones[l]).ToArray();
            // Three vertices per bone, 15 in all, making a small triangle at each bone's world
            // position.
            var vertices = leaves.SelectMany(b => new[] { b.position, b.position + new Vector3(0.05f, 0, 0), b.position + new Vector3(0, 0.05f, 0) }).ToList();
            var mesh = new Mesh { name = "Body" };
            mesh.SetVertices(vertices);
            // Indices 0..14 in order make 5 triangles, each built only from one bone's three
            // vertices.
            mesh.triangles = Enumerable.Range(0, vertices.Count).ToArray();
            mesh.RecalculateNormals();
            // i / 3 gives each triangle to a single bone at full weight, for example vertex 7 goes
            // to index 2, RightHand.
            mesh.boneWeights = Enumerable.Range(0, vertices.Count).Select(i => new BoneWeight { boneIndex0 = i / 3, weight0 = 1 }).ToArray();
            // One bind pose per entry of leaves, in the same order. It maps the skin's space into
            // the bone's space.
            mesh.bindposes = leaves.Select(b => b.worldToLocalMatrix * skin.transform.localToWorldMatrix).ToArray();
            var smr = skin.AddComponent<SkinnedMeshRenderer>();
            smr.sharedMesh = mesh;
            smr.bones = leaves;
            smr.rootBone = bones["Hips"];
            smr.sharedMaterial = new Material(Shader.Find("Universal Render Pipeline/Lit")) { name = "Skin" };

            var config = root.AddComponent<AvatarSDKConfig>();
            config.Config = root.GetComponent<AvatarConfig>();
            config.AssetName = "Test Avatar";
            config.AssetDescription = "A plain humanoid with one skinned mesh and one material.";
            config.PreviewTexture = Preview();
            return root;
        }

        /// <summary>A preview picture of the size uploads take, as an asset of the project.</summary>
        static Texture2D Preview()
        {
            // 630 by 410 is the picture size the summary says uploads take.
            var texture = new Texture2D(630, 410);
            File.WriteAllBytes(Path.Combine(Application.dataPath, "Preview.png"), texture.EncodeToPNG());
            // The refresh imports the freshly written PNG, so the load below returns the texture
            // asset. Each call overwrites the same Assets/Preview.png.
            AssetDatabase.Refresh();
            return AssetDatabase.LoadAssetAtPath<Texture2D>("Assets/Preview.png");
        }

        /// <summary>Build &amp; Upload from the inspector of the object as a creator goes: issues window, build window, upload.</summary>
        static void PressBuildAndUpload(string path, params (string, string)[] input)
        {
            Host.Inspect(path);
            // The world inspector draws its button once the account's world limitations came in.
            Until(() => Host.Inspectors.Any(e => e.LastControls.Any(c => c.ToString().Contains("BuildAndUploadToDorranix"))));
            // The extra inputs are replayed before the final click on the button waited for above,
            // for example picking a tag and confirming for an avatar.
            Host.RunInput(input.Concat(new[] { ("--click", "BuildAndUploadToDorranix") }).ToList(), 1);
            // Either window may come first. The issues window shows when validation has something
            // to say, otherwise the build window opens directly.
            Until(() => Window<WindowIssuesInfo>() != null || BuildWindowReady());
        }

        /// <summary>
        /// Stays false until the build window is open and its LoadingLogo element is hidden. The
        /// null checks cover both a missing window and a missing element.
        /// </summary>
        static bool BuildWindowReady() => Window<WindowBuildAndUpload>()?.rootVisualElement.Q("LoadingLogo")?.style.display == DisplayStyle.None;

        static void ContinueAndPressBuild()
        {
            // Continue is only pressed when the issues window is open. With no issues, this goes
            // straight to waiting for the build window.
            if (Window<WindowIssuesInfo>() != null) Host.Click(Host.FindElement("Continue", false));
            Until(BuildWindowReady);
            Host.Click(Host.FindElement("BuildButton", false));
        }

        static void ContinueAndBuild()
        {
            ContinueAndPressBuild();
            // The wait ends only on the "Upload Complete" title, so an upload that fails makes
            // Until assert after 120 seconds.
            Until(() => Window<WindowPopUpInfo>()?.rootVisualElement.Q<Label>("Title")?.text == "Upload Complete", 120);
        }

        /// <summary>The uploaded bundle as the platform reads it, decrypted with the signed-in user's key.</summary>
        static string DecryptedBundle(string upload)
        {
            byte[] bundle = null;
            using (var done = new System.Threading.ManualResetEventSlim())
            {
                // The key is the hash string of the signed-in session's token, so this only works
                // while the constructor's login is still active.
                new RaldaVio.Helpers.Cryptography.AESHelper().DecryptFile(Path.Combine(upload, "bundle"), new RaldaVio.Helpers.Cryptography.AESCryptoTransform(RaldaVio.Helpers.HashHelper.GetHashString(RaldaVio.SDK.Controllers.DataController.Token)),
                    bytes => { bundle = bytes; done.Set(); }, e => done.Set());
                // Both the success and the error callback release the wait. Only a callback that
                // never fires trips this 10 second assert.
                Assert.True(done.Wait(10000));
            }
            // Reading the bytes as UTF-8 lets tests search the bundle for type names and
            // serialized JSON text.
            return System.Text.Encoding.UTF8.GetString(bundle);
        }

        [Fact]
        public void AvatarPassesValidationAndUploadsBundleDataAndPreviewModel()
        {
            Avatar();
            // Only warnings (no toe bones, straight legs) once a tag is picked and the camera position is confirmed.
            PressBuildAndUpload("Avatar", ("--click", "Add tags..."), ("--click", "Human"), ("--click", "Confirm"));
            ContinueAndBuild();

            // Folder 1 is the first upload in this test's fresh store.
            var upload = Path.Combine(dir, "store", "uploads", "1");
            var record = JObject.Parse(File.ReadAllText(Path.Combine(upload, "record.json")));
            Assert.Equal("Test Avatar", (string)record["Dto"]["Name"]);
            Assert.Equal(2, (int)record["Dto"]["Tags"]);
            // Checked against the stand-in's rules (data/rules.json: triangles of an avatar).
            Assert.Single(record["Dto"]["ValidationRecords"]);
            Assert.Equal(1, (int)record["Status"]);
            Assert.Equal(1, (int)record["PreviewStatus"]);
            Assert.True(File.Exists(Path.Combine(upload, "image")));
            // The bundle and the preview model arrive encrypted: neither reads as what was built.
            Assert.DoesNotContain("AssetBundle", System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(upload, "bundle"))));
            // The first four bytes of a plain GLB are the ASCII magic "glTF", so a mismatch shows
            // the file was stored transformed.
            Assert.NotEqual("glTF", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(Path.Combine(upload, "preview.glb")), 0, 4));
        }

        [Fact]
        public void AvatarUploadKeepsItsColliders()
        {
            var avatar = Avatar();
            avatar.transform.Find("Hips").gameObject.AddComponent<BoxCollider>();
            PressBuildAndUpload("Avatar", ("--click", "Add tags..."), ("--click", "Human"), ("--click", "Confirm"));
            ContinueAndBuild();

            // The collider's type name has to appear in the decrypted bundle text.
            Assert.Contains("UnityEngine.BoxCollider", DecryptedBundle(Path.Combine(dir, "store", "uploads", "1")));
        }

        [Fact]
        public void AvatarBundleThatNeverReachesTheUploadAddressIsNotShownAsUploaded()
        {
            Avatar();
            PressBuildAndUpload("Avatar", ("--click", "Add tags..."), ("--click", "Human"), ("--click", "Confirm"));
            ContinueAndPressBuild();
            // The upload address can't store the file: a folder stands where the bundle would be written.
            var upload = Path.Combine(dir, "store", "uploads", "1");
            Until(() =>
            {
                // Polled every frame. As soon as the server creates the upload folder, a directory
                // takes the bundle's file name, so writing the bundle fails.
                if (Directory.Exists(upload)) Directory.CreateDirectory(Path.Combine(upload, "bundle"));
                // Either title ends the wait, so the assertion below reports which of the two
                // outcomes was reached.
                return Window<WindowPopUpInfo>()?.rootVisualElement.Q<Label>("Title")?.text is "Upload Complete" or "Upload Exception";
            }, 120);

            Assert.Equal("Upload Exception", Window<WindowPopUpInfo>().rootVisualElement.Q<Label>("Title").text);
        }

        [Fact]
        public void BuildingItemUploads()
        {
            var item = new GameObject("Crate");
            var mesh = new Mesh { name = "Crate" };
            mesh.SetVertices(new List<Vector3> { Vector3.zero, Vector3.up, Vector3.right });
            // A single triangle gives the crate the smallest mesh that can be rendered.
            mesh.triangles = new[] { 0, 1, 2 };
            item.AddComponent<MeshFilter>().sharedMesh = mesh;
            item.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Universal Render Pipeline/Lit"));
            item.AddComponent<BoxCollider>();
            var config = item.AddComponent<BuildingItemSDKConfig>();
            config.AssetName = "Crate";
            config.AssetDescription = "A plain wooden crate to stand in a room of a building.";
            config.PreviewTexture = Preview();
            PressBuildAndUpload("Crate");
            ContinueAndBuild();

            var record = JObject.Parse(File.ReadAllText(Path.Combine(dir, "store", "uploads", "1", "record.json")));
            Assert.Equal("Crate", (string)record["Dto"]["Name"]);
            Assert.Equal(1, (int)record["Status"]);

            // Then the wearable sample (samples/Upload), checked against the stand-in's wearable rules.
            Host.CloseAll();
            // Copied into Assets so the scene can be opened by its asset path.
            File.Copy(Fixtures.Sample("Upload", "Assets", "Scenes", "Wearable.unity"), Path.Combine(Application.dataPath, "Wearable.unity"));
            UnityEditor.SceneManagement.EditorSceneManager.OpenScene("Assets/Wearable.unity");
            PressBuildAndUpload("Hat");
            ContinueAndBuild();
            // The second upload in the same store lands in folder 2.
            record = JObject.Parse(File.ReadAllText(Path.Combine(dir, "store", "uploads", "2", "record.json")));
            Assert.Equal("Helmet", (string)record["Dto"]["Name"]);
            Assert.Single(record["Dto"]["ValidationRecords"]);
        }

        [Fact]
        public void SampleWorldUploads()
        {
            // samples/UploadWorld: surfaces on the user layers its TagManager names as the SDK settings do.
            var project = Path.Combine(dir, "world");
            Fixtures.CopySample("UploadWorld", project);
            // This opens a second project from the copied sample, so the world's assets and layers
            // come from there and not from the constructor's project.
            Host.OpenProject(project);
            UnityEditor.SceneManagement.EditorSceneManager.OpenScene("Assets/Scenes/World.unity");
            // A respawn height set in the inspector marks the scene dirty, so the build saves the scene first.
            PressBuildAndUpload("World", ("--set", "Respawn Height Y=-7.5"), ("--click", "Capture"));
            ContinueAndBuild();

            var upload = Path.Combine(dir, "store", "uploads", "1");
            var record = JObject.Parse(File.ReadAllText(Path.Combine(upload, "record.json")));
            Assert.Equal("Seaside Quay", (string)record["Dto"]["Name"]);
            Assert.Equal(1, (int)record["Status"]);
            Assert.True(File.Exists(Path.Combine(upload, "preview360")));
            // The value set in the inspector has to appear in the bundle's serialized JSON.
            Assert.Contains("\"RespawnHeightY\": -7.5", DecryptedBundle(upload));
        }

        [Fact]
        public void WorldWithTwoDirectionalLightsStopsAtTheIssuesWindow()
        {
            var world = new GameObject("World");
            var config = world.AddComponent<WorldSDKConfig>();
            config.AssetName = "Harbour";
            config.AssetDescription = "A small harbour with two suns over it and nothing else.";
            config.PreviewTexture = Preview();
            foreach (var name in new[] { "Sun", "Second Sun" })
                new GameObject(name).AddComponent<Light>().type = LightType.Directional;
            PressBuildAndUpload("World");

            var root = Window<WindowIssuesInfo>().rootVisualElement;
            // The issues window shows description keys as label text, so the check compares
            // against the key itself.
            Assert.Contains("SDKDirectionalLightAmount_Description", root.Query<Label>("Description").ToList().Select(l => l.text));
            // No build window means the flow stopped at the issues window and Continue was never
            // pressed.
            Assert.Null(Window<WindowBuildAndUpload>());
        }
    }
}
