/*
 * Builds an avatar root in a fresh temporary project, then checks its SDK config in two ways: by
 * driving the inspector through the editor host with scripted clicks and field sets, or by calling
 * the config extension's validation directly. Avatar gives each test its own project and root
 * object. The host and Debug.Entries are static, though, so tests record the log count just before
 * inspecting and only judge the entries added after it. Inspector tests end with Host.CloseAll.
 */
using System;
using System.IO;
using System.Linq;
using EditorHost;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Editor.Controllers;
using UnityEngine;
using Xunit;

namespace RaldaVio.Tests
{
    public class AvatarInspectorTests
    {
        /// <summary>
        /// Fifteen viseme names. They are added to the mesh before the blink and gaze shapes, so
        /// they take blendshape indices 0 to 14. The auto-assign test expects exactly these indices
        /// back as VisemeIds.
        /// </summary>
        static readonly string[] Visemes = { "v_sil", "v_pp", "v_ff", "v_th", "v_dd", "v_kk", "v_ch", "v_ss", "v_nn", "v_rr", "v_aa", "v_e", "v_ih", "v_oh", "v_ou" };

        /// <summary>An avatar (not humanoid): a head with eye bones named as the rigs name them, and a mesh with the
        /// viseme, blink and gaze blendshapes.</summary>
        static AvatarSDKConfig Avatar(string name)
        {
            // Every call opens a new project in a GUID-named temp folder and starts the host, so
            // each avatar begins from an empty project.
            Host.OpenProject(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName);
            Host.Start();
            var root = new GameObject(name);
            var sdk = root.AddComponent<AvatarSDKConfig>();
            // Config is read back with GetComponent, not added. The tests therefore depend on
            // adding AvatarSDKConfig also placing an AvatarConfig on the root; otherwise every
            // later sdk.Config access would hit null.
            sdk.Config = root.GetComponent<AvatarConfig>();
            var head = new GameObject("Head").transform;
            head.SetParent(root.transform, false);
            head.localPosition = new Vector3(0, 1.6f, 0);
            // The eye bones are bare children of Head, and the inspector test expects these exact
            // names in EyeBoneLeft and EyeBoneRight.
            foreach (var eye in new[] { "LeftEye", "RightEye" }) new GameObject(eye).transform.SetParent(head, false);
            // One triangle carries all the blendshapes. Each frame moves only the third vertex, by
            // Vector3.up, at weight 100.
            var mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 } };
            // Indices come out as visemes 0 to 14, then the two blink shapes at 15 and 16, then
            // the two gaze shapes at 17 and 18.
            foreach (var shape in Visemes.Concat(new[] { "eye_l_blink", "eye_r_blink", "eye_l_up", "eye_r_up" }))
                mesh.AddBlendShapeFrame(shape, 100, new[] { Vector3.zero, Vector3.zero, Vector3.up }, null, null);
            var body = new GameObject("Body");
            body.transform.SetParent(root.transform, false);
            body.AddComponent<SkinnedMeshRenderer>().sharedMesh = mesh;
            return sdk;
        }

        [Fact]
        public void InspectorDrawsAndAutoAssignFindsEyeBonesAndVisemes()
        {
            var sdk = Avatar("InspectedAvatar");
            // AssertNoExceptionsSince looks only at log entries from this index on, so errors
            // logged while the avatar was being built are not counted.
            var logged = Debug.Entries.Count;
            Assert.True(Host.Inspect("InspectedAvatar"));
            Host.Frames(2);
            // The EyeMovement foldout must be among the drawn controls before any input is sent.
            Assert.Contains(Host.Inspectors.OfType<AvatarSDKConfigEditor>().Single().LastControls, c => c.Label.EndsWith("EyeMovement"));

            // Labels that start with the arrow are foldout headers. Each batch clicks one open
            // before setting or clicking the controls inside it.
            Host.RunInput(new[] { ("--click", "▶   EyeMovement"), ("--set", "AvatarSdk_Gaze_Type=Bones") }, 1);
            // The lip-sync type is set to Visemes before the two auto-assign buttons are clicked
            // in the same batch.
            Host.RunInput(new[] { ("--click", "▶   SHOW_LIPSYNCH"), ("--set", "LIPSYNCH_TYPE=Visemes"), ("--click", "LIPSYNCH_AUTO_ASSIGN"), ("--click", "AUTO_ASSIGN_VISEMES") }, 1);
            // The Gestures "+" adds one gesture to the hand shown (the right one at first), which then draws; the
            // second "+" drawn adds an animator action to that gesture.
            Host.RunInput(new[] { ("--click", "▶   Gestures"), ("--click", "+"), ("--click", "+") }, 1);

            var config = sdk.Config;
            Assert.Equal("LeftEye", config.EyeMovement.EyeBoneLeft.name);
            Assert.Equal("RightEye", config.EyeMovement.EyeBoneRight.name);
            // Expects 0 through 14, one id per viseme in array order, because the visemes occupy
            // the first fifteen blendshape slots.
            Assert.Equal(Enumerable.Range(0, Visemes.Length), config.LipSync.VisemeIds);
            // The nested Assert.Single requires exactly one right-hand gesture holding exactly one
            // animator action, one for each "+" click.
            Assert.Single(Assert.Single(config.GesturesConfig.RightHandGestures).AnimatorActions);
            Assert.Empty(config.GesturesConfig.LeftHandGestures);
            Assert.Contains(Host.Inspectors.OfType<AvatarSDKConfigEditor>().Single().LastControls, c => c.Label == "Action on animator");
            Fixtures.AssertNoExceptionsSince(logged); // the start-up hooks log errors of their own whenever their count-down ends or their notes arrive
            Host.CloseAll();
        }

        [Fact]
        public void StoredRightHandGesturesOpenWithoutAnException()
        {
            var sdk = Avatar("GesturedAvatar");
            // Two gestures are stored on the right hand before the inspector opens, so the
            // Gestures foldout draws entries that already exist.
            sdk.Config.GesturesConfig.RightHandGestures.Add(new Gesture { Type = GestureType.Victory });
            sdk.Config.GesturesConfig.RightHandGestures.Add(new Gesture { Type = GestureType.Sit });
            var logged = Debug.Entries.Count;
            Assert.True(Host.Inspect("GesturedAvatar"));
            Host.RunInput(new[] { ("--click", "▶   Gestures") }, 1);

            // The count is still 2 after drawing, so opening the foldout neither adds nor drops a
            // stored gesture.
            Assert.Equal(2, sdk.Config.GesturesConfig.RightHandGestures.Count);
            Fixtures.AssertNoExceptionsSince(logged);
            Host.CloseAll();
        }

        [Fact]
        public void ValidationReportsMissingLipSyncAndPassesCompleteOne()
        {
            var sdk = Avatar("ValidatedAvatar");
            var config = sdk.Config;
            // Lip sync is set to Visemes with no morph mesh or viseme ids. The first validation
            // must find a critical issue here.
            config.LipSync = new LipSyncConfig { Type = LipSyncType.Visemes };
            config.FaceTracking = new FaceTrackingConfig();
            config.Tags = 2;
            sdk.AssetName = "Avatar";
            sdk.AssetDescription = "An avatar built in the test: eye bones, blinking, gaze and visemes.";
            sdk.PreviewTexture = new Texture2D(630, 410);
            var extension = new AvatarSDKConfigExtension(sdk);
            // The default camera view is set up and then marked confirmed, so the camera setup is
            // present in both validation runs.
            extension.SetupDefalutCameraViewPosition();
            sdk.CameraPositionIsConfirmed = true;

            // IssuesCollector is static, so it is cleared before each validation to keep the
            // checks from seeing each other's issues.
            IssuesCollector.Clear();
            extension.ValidateConfigSettings();
            Assert.True(IssuesCollector.HasCriticalIssues());

            // Body's renderer is the only SkinnedMeshRenderer under the root, so
            // GetComponentInChildren picks it.
            config.LipSync.MorphMesh = config.GetComponentInChildren<SkinnedMeshRenderer>();
            config.LipSync.VisemeIds = extension.FindVisemeBlendshapes(config.LipSync.MorphMesh);
            IssuesCollector.Clear();
            extension.ValidateConfigSettings();
            // Once the morph mesh and the found viseme ids are filled in, HasIssues must be false,
            // not just free of critical issues.
            Assert.False(IssuesCollector.HasIssues());
        }
    }
}
