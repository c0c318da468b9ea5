using System;
using System.IO;
using System.Linq;
using EditorHost;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.BuildingInteraction;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Editor.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.SDK.Editor.Controllers;
using UnityEngine;
using Xunit;

namespace RaldaVio.Tests
{
    public class ConfigsTests
    {
        /// <summary>A new project with a bundle root carrying its config and SDK config (signed out: nothing is requested).</summary>
        static TSDK Bundle<TConfig, TSDK>(string name) where TConfig : BundleObjectConfig where TSDK : SDKConfigWrapper<TConfig>
        {
            Host.OpenProject(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName);
            Host.Start();
            DataController.ClearUser();
            var root = new GameObject(name);
            var sdk = root.AddComponent<TSDK>();
            sdk.Config = root.GetComponent<TConfig>();
            return sdk;
        }

        static void AssertNoExceptionsSince(int logged)
        {
            lock (Debug.Entries)
                Assert.DoesNotContain(Debug.Entries.Skip(logged), e => e.Item1 == LogType.Exception);
        }

        static Mesh Triangles(int count)
        {
            var vertices = Enumerable.Range(0, count * 3).Select(i => new Vector3(i % 3, i / 3, 0)).ToArray();
            return new Mesh { vertices = vertices, triangles = Enumerable.Range(0, count * 3).ToArray() };
        }

        [Fact]
        public void WorldInspectorSetsSpawnPointAndRespawnHeight()
        {
            var world = Bundle<WorldConfig, WorldSDKConfig>("InspectedWorld").Config;
            var logged = Debug.Entries.Count;
            Assert.True(Host.Inspect("InspectedWorld"));
            Host.RunInput(new[] { ("--click", "Unlock spawn point to be edited"), ("--set", "Respawn Position=(1,2,3)"), ("--set", "Respawn Height Y=-5") }, 1);

            Assert.Equal(new Vector3(1, 2, 3), world.SpawnPointPos);
            Assert.Equal(-5f, world.RespawnHeightY);
            AssertNoExceptionsSince(logged);
            Host.CloseAll();
        }

        [Fact]
        public void CreateWorldInfoAddsTheWorldSdkConfigWhoseInspectorDrawsSignedIn()
        {
            Host.OpenProject(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName);
            Host.Start();
            var root = new GameObject("WorldRoot");
            root.AddComponent<WorldConfig>();
            DataController.Token = "token"; // signed in: the world limits are asked for and don't come
            try
            {
                var logged = Debug.Entries.Count;
                Assert.True(Host.Inspect("WorldRoot"));
                Host.RunInput(new[] { ("--click", "Create World Info") }, 2);

                Assert.NotNull(root.GetComponent<WorldSDKConfig>());
                Assert.Contains(Host.Inspectors.OfType<WorldSDKConfigEditor>().Single().LastControls, c => c.Label == "Refresh Owned Tokens");
                lock (Debug.Entries) // the token and the back end's missing answers log exceptions of their own
                    Assert.DoesNotContain(Debug.Entries.Skip(logged), e => e.Item2.Contains("OnInspectorGUI failed"));
            }
            finally { DataController.ClearUser(); Host.CloseAll(); }
        }

        [Fact]
        public void WorldValidationReportsTwoDirectionalLightsAndPassesOne()
        {
            var extension = new WorldSDKConfigExtension(Bundle<WorldConfig, WorldSDKConfig>("ValidatedWorld"));
            var lights = new[] { "Sun", "Moon" }.Select(n => new GameObject(n).AddComponent<Light>()).ToArray();
            foreach (var light in lights) light.type = LightType.Directional;

            string Issues()
            {
                IssuesCollector.Clear();
                extension.ValidateMainRequirements();
                IssuesCollector.DisplayIssues();
                var shown = Host.DescribeUI();
                Host.CloseAll();
                return shown;
            }

            Assert.Contains("SDKDirectionalLightAmount_Description", Issues());
            UnityEngine.Object.DestroyImmediate(lights[1].gameObject);
            var shownWithOne = Issues();
            Assert.DoesNotContain("SDKDirectionalLightAmount_Description", shownWithOne);
            Assert.DoesNotContain("SDKDirectionalLightRequired_Description", shownWithOne);
        }

        [Fact]
        public void WearableAutoWearingMapsTheFirstSkinnedMeshBones()
        {
            var wearable = Bundle<WearableConfig, WearableSDKConfig>("InspectedWearable").Config;
            var bones = new[] { "Strap", "Buckle" }.Select(n => new GameObject(n).transform).ToArray();
            foreach (var bone in bones) bone.SetParent(wearable.transform, false);
            var body = new GameObject("Body").AddComponent<SkinnedMeshRenderer>();
            body.transform.SetParent(wearable.transform, false);
            body.sharedMesh = Triangles(1);
            body.bones = bones;

            var logged = Debug.Entries.Count;
            Assert.True(Host.Inspect("InspectedWearable"));
            Host.RunInput(new[] { ("--click", "▶   Auto Wearing Settings"), ("--set", "Buckle=Chest") }, 1);

            Assert.Equal(new[] { HumanBodyBones.LastBone, HumanBodyBones.Chest }, wearable.AutoRigConfig.Select(b => b.Bone).ToArray());
            Assert.Equal(bones, wearable.AutoRigConfig.Select(b => b.BoneTransform).ToArray());
            AssertNoExceptionsSince(logged);
            Host.CloseAll();
        }

        [Fact]
        public void BuildingItemSimplifiedLodRefusesABigMeshAndBuildsALodForASmallOne()
        {
            var item = Bundle<BuildingItemConfig, BuildingItemSDKConfig>("InspectedItem").Config;
            var lod = new GameObject("Lod");
            lod.transform.SetParent(item.transform, false);
            var lodFilter = lod.AddComponent<MeshFilter>();
            lodFilter.sharedMesh = Triangles(1001);
            var lodRenderer = lod.AddComponent<MeshRenderer>();
            lodRenderer.sharedMaterial = new Material(Shader.Find("Standard"));
            var model = new GameObject("Model");
            model.transform.SetParent(item.transform, false);
            model.AddComponent<MeshFilter>().sharedMesh = Triangles(2000);
            model.AddComponent<MeshRenderer>();

            Assert.True(Host.Inspect("InspectedItem"));
            Host.RunInput(new[] { ("--click", "▶   Setup Simplified LOD"), ("--set", "LOD Object=InspectedItem/Lod") }, 1);
            Assert.Null(item.LODObject);

            lodFilter.sharedMesh = Triangles(12);
            Host.RunInput(new[] { ("--set", "LOD Object=InspectedItem/Lod") }, 1);
            Assert.Equal(lod.transform, item.LODObject);

            Host.Inspectors.OfType<BuildingItemSDKConfigEditor>().Single().Extension.PrepareComponentsForBuild();
            var lods = item.GetComponent<LODGroup>().GetLODs();
            Assert.Equal(new[] { model.GetComponent<MeshRenderer>() }, lods[0].renderers);
            Assert.Equal(new Renderer[] { lodRenderer }, lods[1].renderers);
            Host.CloseAll();
        }

        [Fact]
        public void DoorInteractionNeedsItsThreeTransforms()
        {
            var sdk = Bundle<BuildingItemConfig, BuildingItemSDKConfig>("DoorItem");
            var door = new GameObject("Door");
            door.transform.SetParent(sdk.transform, false);
            var interaction = new BuildingInteractionObject(BuildingInteractionType.Door) { InteractionObj = door };
            var config = door.AddComponent<DoorInteractionConfig>();
            interaction.InteractionConfig = config;
            config.Init(interaction);
            sdk.Config.InteractionsObj = new System.Collections.Generic.List<BuildingInteractionObject> { interaction };
            var extension = new BuildingItemSDKConfigExtension(sdk);

            config.DoorTransform = door.transform;
            config.DoorMeshTransform = door.transform;
            Assert.False(extension.IsAllInteractionSetupDone());
            config.DoorHandleTransform = door.transform;
            Assert.True(extension.IsAllInteractionSetupDone());
        }
    }
}
