/*
 * Exercises the world, wearable, building-item and sitting configs in the editor host. Some tests
 * drive an inspector with scripted input and check the fields it writes. Others call a config
 * extension's validation, model-info, LOD or interaction checks directly. Bundle builds each scene
 * in a fresh project with the user signed out, and Triangles makes meshes with a chosen triangle
 * count. IssuesCollector and Debug.Entries are static and shared, so tests clear the collector
 * before validating and compare against a log count taken just before the step under test.
 */
using System;
using System.IO;
using System.Linq;
using EditorHost;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.BuildingInteraction;
using RaldaVio.Bundles.Validation;
using RaldaVio.SDK;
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
            NewProject();
            // The user is cleared after the project opens, so no token set by an earlier test
            // carries into this one.
            DataController.ClearUser();
            var root = new GameObject(name);
            var sdk = root.AddComponent<TSDK>();
            // Config is read back with GetComponent instead of being added, so the tests depend on
            // the SDK component bringing its TConfig with it.
            sdk.Config = root.GetComponent<TConfig>();
            return sdk;
        }

        /// <summary>A new, empty project folder, opened, with the parts loaded.</summary>
        static void NewProject()
        {
            Host.OpenProject(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName);
            Host.Start();
        }

        static Mesh Triangles(int count)
        {
            // Makes count*3 vertices at (i % 3, i / 3). For count=2 that gives (0,0),(1,0),(2,0)
            // and (0,1),(1,1),(2,1). Each triangle's three vertices share the row y = triangle
            // index, so only the vertex and triangle counts carry meaning.
            var vertices = Enumerable.Range(0, count * 3).Select(i => new Vector3(i % 3, i / 3, 0)).ToArray();
            // The triangle indices run 0, 1, 2, …, so each triangle uses its own three vertices
            // and none are shared.
            return new Mesh { vertices = vertices, triangles = Enumerable.Range(0, count * 3).ToArray() };
        }

        [Fact]
        public void WorldInspectorSetsSpawnPointAndRespawnHeight()
        {
            var world = Bundle<WorldConfig, WorldSDKConfig>("InspectedWorld").Config;
            var logged = Debug.Entries.Count;
            Assert.True(Host.Inspect("InspectedWorld"));
            // The spawn point is unlocked first. The position is then set as the text "(1,2,3)"
            // and the respawn height as -5.
            Host.RunInput(new[] { ("--click", "Unlock spawn point to be edited"), ("--set", "Respawn Position=(1,2,3)"), ("--set", "Respawn Height Y=-5") }, 1);

            Assert.Equal(new Vector3(1, 2, 3), world.SpawnPointPos);
            Assert.Equal(-5f, world.RespawnHeightY);
            Fixtures.AssertNoExceptionsSince(logged);
            Host.CloseAll();
        }

        [Fact]
        public void CreateWorldInfoAddsTheWorldSdkConfigWhoseInspectorDrawsSignedIn()
        {
            NewProject();
            var root = new GameObject("WorldRoot");
            root.AddComponent<WorldConfig>();
            DataController.Token = "token"; // signed in: the world limits are asked for and don't come
            try
            {
                var logged = Debug.Entries.Count;
                Assert.True(Host.Inspect("WorldRoot"));
                // The button adds WorldSDKConfig to the root. The asserts then check both the new
                // component and its own editor's "Refresh Owned Tokens" control.
                Host.RunInput(new[] { ("--click", "Create World Info") }, 2);

                Assert.NotNull(root.GetComponent<WorldSDKConfig>());
                Assert.Contains(Host.Inspectors.OfType<WorldSDKConfigEditor>().Single().LastControls, c => c.Label == "Refresh Owned Tokens");
                // The list is locked while it is enumerated. Only OnInspectorGUI failures count as
                // errors here, not every exception logged.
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

            // Clears the collector, validates, shows the issues and captures the host's UI text.
            // It then closes all windows, so every call starts without a leftover issues window.
            string Issues()
            {
                IssuesCollector.Clear();
                extension.ValidateMainRequirements();
                IssuesCollector.DisplayIssues();
                var shown = Host.DescribeUI();
                Host.CloseAll();
                return shown;
            }

            // Two directional lights produce the amount issue. After the second is destroyed,
            // neither the amount issue nor the required issue appears, so exactly one light
            // passes.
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
            // Strap and Buckle become the bones of the only skinned mesh, in that order.
            body.bones = bones;

            var logged = Debug.Entries.Count;
            Assert.True(Host.Inspect("InspectedWearable"));
            Host.RunInput(new[] { ("--click", "▶   Auto Wearing Settings"), ("--set", "Buckle=Chest") }, 1);

            // AutoRigConfig holds one entry per bone of the first skinned mesh, in bone order.
            // Strap was never set and stays LastBone; Buckle was set to Chest.
            Assert.Equal(new[] { HumanBodyBones.LastBone, HumanBodyBones.Chest }, wearable.AutoRigConfig.Select(b => b.Bone).ToArray());
            Assert.Equal(bones, wearable.AutoRigConfig.Select(b => b.BoneTransform).ToArray());
            Fixtures.AssertNoExceptionsSince(logged);
            Host.CloseAll();
        }

        [Fact]
        public void WearableScaledTwiceFitsItsAnimationBounds()
        {
            var sdk = Bundle<WearableConfig, WearableSDKConfig>("ScaledHat");
            // With scale 2 on the root, the brim's vertices from (0,0,0) to (2,2,2) reach 4 on
            // every axis. That fits the (5,6,5) limit.
            sdk.transform.localScale = Vector3.one * 2f;
            var brim = new GameObject("Brim");
            brim.transform.SetParent(sdk.transform, false);
            brim.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, new Vector3(2, 2, 2), new Vector3(2, 0, 0) }, triangles = new[] { 0, 1, 2 } };
            brim.AddComponent<MeshRenderer>();
            // A one-second clip gives the check an animation whose bounds it can measure.
            sdk.gameObject.AddComponent<Animation>().AddClip(new AnimationClip { length = 1f }, "Spin");

            IssuesCollector.Clear();
            new WearableSDKConfigExtension(sdk).ValidateAnimationsBounds(new Vector3(5f, 6f, 5f));
            Assert.False(IssuesCollector.HasIssues());
        }

        [Fact]
        public void EmptyMaterialSlotDoesNotHideACustomShader()
        {
            var sdk = Bundle<WearableConfig, WearableSDKConfig>("ShadedHat");
            var band = new GameObject("Band");
            band.transform.SetParent(sdk.transform, false);
            // The first material slot is null and the second uses a custom shader. The attribute
            // must still read "Yes", so a null slot must not end the scan early.
            band.AddComponent<MeshRenderer>().sharedMaterials = new Material[] { null, new Material(Shader.Find("Custom/Toon")) };
            Assert.Equal("Yes", new WearableSDKConfigExtension(sdk).GetAttribute((int)WearableAttributeType.CUSTOM_SHADERS).Value);
        }

        [Fact]
        public void WearableModelInfoCountsDistinctBonesAndShaders()
        {
            var sdk = Bundle<WearableConfig, WearableSDKConfig>("CountedWearable");
            var bones = new[] { "Strap", "Buckle", "Clasp" }.Select(n => new GameObject(n).transform).ToArray();
            foreach (var bone in bones) bone.SetParent(sdk.transform, false);
            var shader = Shader.Find("Standard");
            foreach (var name in new[] { "Body", "Trim" })
            {
                var body = new GameObject(name).AddComponent<SkinnedMeshRenderer>();
                body.transform.SetParent(sdk.transform, false);
                body.sharedMesh = Triangles(1);
                body.bones = bones;
                // Both renderers share the same three bones, and each has two materials on the
                // same shader.
                body.sharedMaterials = new[] { new Material(shader), new Material(shader) };
            }

            new WearableSDKConfigExtension(sdk).GenerateModelInfo();

            string Value(WearableValidationRulesType type) => sdk.GetValidationData().Single(d => d.InfoType == (int)type).Value;
            // Bones counts distinct transforms, 3 rather than 6. Shaders counts distinct shaders,
            // 1 rather than 4.
            Assert.Equal("3", Value(WearableValidationRulesType.Bones));
            Assert.Equal("1", Value(WearableValidationRulesType.Shaders));
        }

        [Fact]
        public void BuildingItemSimplifiedLodRefusesABigMeshAndBuildsALodForASmallOne()
        {
            var item = Bundle<BuildingItemConfig, BuildingItemSDKConfig>("InspectedItem").Config;
            var lod = new GameObject("Lod");
            lod.transform.SetParent(item.transform, false);
            var lodFilter = lod.AddComponent<MeshFilter>();
            // A 1001-triangle LOD next to a 2000-triangle model; the inspector must reject it and
            // leave LODObject null.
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

            // After the mesh shrinks to 12 triangles, the same object is set again, this time
            // accepted.
            lodFilter.sharedMesh = Triangles(12);
            Host.RunInput(new[] { ("--set", "LOD Object=InspectedItem/Lod") }, 1);
            Assert.Equal(lod.transform, item.LODObject);

            // PrepareComponentsForBuild builds a LODGroup: level 0 holds only the model's
            // renderer, and level 1 holds only the LOD object's renderer.
            Host.Inspectors.OfType<BuildingItemSDKConfigEditor>().Single().Extension.PrepareComponentsForBuild();
            var lods = item.GetComponent<LODGroup>().GetLODs();
            Assert.Equal(new[] { model.GetComponent<MeshRenderer>() }, lods[0].renderers);
            Assert.Equal(new Renderer[] { lodRenderer }, lods[1].renderers);
            Host.CloseAll();
        }

        [Fact]
        public void BuildingItemLodWithoutAMeshIsRefusedWithoutAnException()
        {
            var item = Bundle<BuildingItemConfig, BuildingItemSDKConfig>("InspectedItem").Config;
            var lod = new GameObject("Lod");
            lod.transform.SetParent(item.transform, false);
            // The LOD candidate has a renderer and a material but no MeshFilter. Picking it must
            // be refused without throwing.
            lod.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));

            var logged = Debug.Entries.Count;
            Assert.True(Host.Inspect("InspectedItem"));
            Host.RunInput(new[] { ("--click", "▶   Setup Simplified LOD"), ("--set", "LOD Object=InspectedItem/Lod") }, 1);
            Assert.Null(item.LODObject);
            Fixtures.AssertNoExceptionsSince(logged);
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
            // Init runs after the config is attached to the interaction and the interaction's
            // object is set.
            config.Init(interaction);
            sdk.Config.InteractionsObj = new System.Collections.Generic.List<BuildingInteractionObject> { interaction };
            var extension = new BuildingItemSDKConfigExtension(sdk);

            config.DoorTransform = door.transform;
            config.DoorMeshTransform = door.transform;
            // With the door and mesh transforms set but the handle missing, setup is not complete;
            // setting the handle completes it.
            Assert.False(extension.IsAllInteractionSetupDone());
            config.DoorHandleTransform = door.transform;
            Assert.True(extension.IsAllInteractionSetupDone());
        }

        [Fact]
        public void SittingInspectorClosesQuietlyWhenItsUnsetConfigIsRemoved()
        {
            NewProject();
            // A sitting config on a bare object, with no SDK root. It is destroyed between two
            // drawn frames while its inspector is open.
            var sitting = new GameObject("Chair").AddComponent<SittingInteractionConfig>();
            var logged = Debug.Entries.Count;
            Assert.True(Host.Inspect("Chair"));
            Host.Frames(1);
            UnityEngine.Object.DestroyImmediate(sitting);
            Host.Frames(1);
            Host.CloseAll();
            // Windows are closed before the log check, so anything logged while closing is counted
            // too.
            Fixtures.AssertNoExceptionsSince(logged);
        }
    }
}
