/*
 * Tests the SDK's editor helpers called directly, without windows: avatar preview export and its
 * report, model import settings, fallback mesh UVs, settings enforcement, mesh bounds and fallback
 * validation. Most tests open a new temporary project with NewProject and build their subject in
 * code, often from the Humanoid fixture. Each then checks files, importers or returned results,
 * and most destroy the scene objects they created. The host keeps one open project and global
 * settings, so the assembly attribute makes xUnit run tests one after another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using RaldaVio.SDK.Editor.Helpers.UnitySettings;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.PreviewModel;
using RaldaVio.SDK.Editor.Validation.MeshBounds;
using UnityEditor;
using UnityEditor.Build;
using UnityEngine;
using Xunit;

// The stand-ins keep process-wide state (open project, scenes, settings): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RaldaVio.Tests
{
    public class ToolsTests
    {
        /// <summary>
        /// Opens an empty project in a unique temp folder and returns its full path; it does not
        /// call Host.Start.
        /// </summary>
        static string NewProject()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            EditorHost.Host.OpenProject(dir);
            return dir;
        }

        /// <summary>A T-posed humanoid: bones by name and height, one skinned triangle at each hand, foot and the head.</summary>
        static GameObject Humanoid(string name)
        {
            var root = new GameObject(name);
            // Fixtures.HumanoidBones returns the bones by name; the lookups below need "Hips" and
            // the five leaf names.
            var bones = Fixtures.HumanoidBones(root);

            var leaves = new[] { "Head", "LeftHand", "RightHand", "LeftFoot", "RightFoot" };
            var skin = new GameObject("Body");
            skin.transform.SetParent(root.transform, false);
            var smr = skin.AddComponent<SkinnedMeshRenderer>();
            // Renderer bone i is the bone for leaves[i], which the weight index i below relies on.
            var boneArray = leaves.Select(l => bones[l]).ToArray();
            var vertices = new List<Vector3>();
            var weights = new List<BoneWeight>();
            for (var i = 0; i < leaves.Length; i++)
            {
                var p = boneArray[i].position;
                // Three vertices per leaf: the bone position and points 0.05 units along +x and
                // +y, so five leaves give 15 vertices.
                vertices.AddRange(new[] { p, p + new Vector3(0.05f, 0, 0), p + new Vector3(0, 0.05f, 0) });
                // All weight on bone i, so each triangle follows only its own leaf.
                weights.AddRange(Enumerable.Repeat(new BoneWeight { boneIndex0 = i, weight0 = 1 }, 3));
            }
            var mesh = new Mesh { name = "Body" };
            mesh.SetVertices(vertices);
            // Indices 0 to 14 in order, so vertices 3i to 3i+2 form triangle i.
            mesh.triangles = Enumerable.Range(0, vertices.Count).ToArray();
            mesh.RecalculateNormals();
            mesh.boneWeights = weights.ToArray();
            // Each bind pose maps mesh space into that bone's space at rest, so skinning leaves
            // the vertices where they were placed.
            mesh.bindposes = boneArray.Select(b => b.worldToLocalMatrix * skin.transform.localToWorldMatrix).ToArray();
            smr.sharedMesh = mesh;
            smr.bones = boneArray;
            smr.rootBone = bones["Hips"];
            // Shader.Find looks the shader up by name, so the URP Lit shader must be available in
            // the host.
            var material = new Material(Shader.Find("Universal Render Pipeline/Lit")) { name = "Skin" };
            material.SetColor("_BaseColor", Color.white);
            smr.sharedMaterial = material;
            return root;
        }

        [Fact]
        public void GlbPreviewExportWritesRigAndBounds()
        {
            var dir = NewProject();
            var avatar = Humanoid("Avatar");
            var exporter = new PreviewModelExporterFactory().Create(PreviewModelExportMode.OptimizedWithMeshSimplification);

            Assert.True(exporter.TryExport(avatar, dir, "Avatar", out var exported));

            var glb = Path.Combine(dir, "Avatar.glb");
            Assert.True(File.Exists(glb), exported);
            var bytes = File.ReadAllBytes(glb);
            // Per the binary glTF layout, the first chunk's length is at byte 12 and its data
            // starts at byte 20; that first chunk is the JSON read here.
            var json = JObject.Parse(System.Text.Encoding.UTF8.GetString(bytes, 20, BitConverter.ToInt32(bytes, 12)));
            // The exporter's avatar metadata sits under asset.extras.
            var extras = (JObject)json["asset"]["extras"]["dorranixAvatar"];
            Assert.Equal("humanoid", (string)extras["rig"]);
            // The expected height and minimum bound come from the bone positions set by
            // Fixtures.HumanoidBones; they are compared to two decimal places.
            Assert.Equal(1.57, (double)extras["height"], 2);
            Assert.Equal(-0.75, (double)extras["bounds"]["boundsMin"][0], 2);
            Assert.NotNull(extras["humanoid"]["leftHand"]);
            UnityEngine.Object.DestroyImmediate(avatar);
        }

        [Fact]
        public void GlbPreviewReportsAFadeStandardMaterialAsBlended()
        {
            var dir = NewProject();
            var avatar = Humanoid("Avatar");
            var fade = new Material(Shader.Find("Standard")) { name = "Fade" };
            // _Mode 2 is the Standard shader's Fade mode; the report written beside the GLB must
            // describe it as Blend.
            fade.SetFloat("_Mode", 2f);
            avatar.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial = fade;

            Assert.True(new PreviewModelExporterFactory().Create(PreviewModelExportMode.OptimizedWithMeshSimplification).TryExport(avatar, dir, "Avatar", out var exported), exported);
            Assert.Contains("Alpha: Blend", File.ReadAllText(Path.Combine(dir, "Avatar_report.txt")));
            UnityEngine.Object.DestroyImmediate(avatar);
        }

        [Fact]
        public void AvatarImportCheckSetsItsModelToHumanoidAndReadable()
        {
            var dir = NewProject();
            var avatar = Humanoid("Avatar");
            var exporter = new PreviewModelExporterFactory().Create(PreviewModelExportMode.OptimizedWithMeshSimplification);
            // Exporting into Assets makes the GLB a project asset, so it can be loaded by asset
            // path and has a ModelImporter.
            Assert.True(exporter.TryExport(avatar, Path.Combine(dir, "Assets"), "Model", out var exported), exported);
            UnityEngine.Object.DestroyImmediate(avatar);

            // Components are added to an instance, not to the asset.
            var root = (GameObject)UnityEngine.Object.Instantiate(AssetDatabase.LoadAssetAtPath<GameObject>("Assets/Model.glb"));
            var sdk = root.AddComponent<RaldaVio.SDK.Configs.AvatarSDKConfig>();
            // Reuses an AvatarConfig already on the model, otherwise adds one, then runs the check
            // that edits the model's importer.
            sdk.Config = root.GetComponent<RaldaVio.Bundles.Configs.AvatarConfig>() ?? root.AddComponent<RaldaVio.Bundles.Configs.AvatarConfig>();
            new RaldaVio.SDK.Editor.Configs.Extensions.AvatarSDKConfigExtension(sdk).CheckImportSettings();

            // A fresh read shows the check set the animation type to Human and made the mesh
            // readable.
            var importer = (ModelImporter)AssetImporter.GetAtPath("Assets/Model.glb");
            Assert.Equal(ModelImporterAnimationType.Human, importer.animationType);
            Assert.True(importer.isReadable);
            UnityEngine.Object.DestroyImmediate(root);
        }

        [Fact]
        public void FallbackMeshKeepsEdgeUvsInsideTheirAtlasRect()
        {
            NewProject();
            var root = new GameObject("Avatar");
            var quad = new GameObject("Quad");
            quad.transform.SetParent(root.transform, false);
            var mesh = new Mesh();
            mesh.vertices = new[] { Vector3.zero, Vector3.right, Vector3.up, new Vector3(1, 1, 0) };
            // A unit quad whose UVs span 0 to 1, with vertex 3 at UV (1,1).
            mesh.uv = new[] { Vector2.zero, new Vector2(1, 0), new Vector2(0, 1), Vector2.one };
            mesh.triangles = new[] { 0, 2, 1, 2, 3, 1 };
            quad.AddComponent<MeshFilter>().sharedMesh = mesh;
            var material = new Material(Shader.Find("Universal Render Pipeline/Lit"));
            quad.AddComponent<MeshRenderer>().sharedMaterial = material;

            // The rect starts at u 0.5 and is 0.5 wide and tall, so (u, v) maps to (0.5 + 0.5u,
            // 0.5v); vertex 3's (1,1) becomes (1, 0.5), the rect's right and top edges.
            var result = AvatarFallbackMeshCombinerHelper.Combine(new Renderer[] { quad.GetComponent<MeshRenderer>() }, root.transform,
                new List<Material> { material }, new[] { new Rect(0.5f, 0f, 0.5f, 0.5f) }, "Avatar");

            Assert.Equal(new Vector2(1f, 0.5f), result.Mesh.uv[3]);
            UnityEngine.Object.DestroyImmediate(root);
        }

        [Fact]
        public void SettingsEnforcerRepairsWrongSettingAndKeepsRightOne()
        {
            NewProject();
            EditorHost.Host.Start();
            PlayerSettings.colorSpace = ColorSpace.Gamma;
            // Mono is set as well, yet the report must not mention the scripting backend, so the
            // enforcer leaves this value alone.
            PlayerSettings.SetScriptingBackend(NamedBuildTarget.Standalone, ScriptingImplementation.Mono2x);
            var matrix = UnitySettingsDefinition.CollisionMatrix;
            // Sets every pair to the expected matrix: layers a and b collide when bit b of
            // matrix[a] is 1. The call sets the pair both ways, so b starts at a.
            for (var a = 0; a < 32; a++)
                for (var b = a; b < 32; b++) Physics.IgnoreLayerCollision(a, b, (matrix[a] >> b & 1) == 0);
            // Flips only the 3 and 5 pair, so exactly one pair needs repair.
            Physics.IgnoreLayerCollision(3, 5, !Physics.GetIgnoreLayerCollision(3, 5));
            var logged = Debug.Entries.Count;

            // The enforcer runs on leaving edit mode; raising the event runs it without entering
            // play mode.
            EditorApplication.RaisePlayModeStateChanged(PlayModeStateChange.ExitingEditMode);

            Assert.Equal(ColorSpace.Linear, PlayerSettings.colorSpace);
            var report = Debug.Entries.Skip(logged).Select(e => e.message).Single(m => m.StartsWith("Enforced project settings"));
            // The added ";" lets the match hold whether this part ends the report or another part
            // follows it.
            Assert.Contains("Collision matrix: repaired layer pairs: 1;", report + ";");
            Assert.DoesNotContain("Scripting backend", report);
            Assert.Equal((matrix[3] >> 5 & 1) == 0, Physics.GetIgnoreLayerCollision(3, 5));
        }

        [Fact]
        public void MeshBoundsCheckFindsOversizedBoundsAndFixShrinksThem()
        {
            NewProject();
            var avatar = Humanoid("Oversized");
            var body = avatar.GetComponentInChildren<SkinnedMeshRenderer>();
            // 20 units on each side, far beyond the 5 by 6 by 5 limit.
            body.localBounds = new Bounds(Vector3.zero, Vector3.one * 20f);
            var maxSize = new Vector3(5f, 6f, 5f);
            var size = MeshBoundsHelper.GetCombinedMeshBounds(avatar).size;
            Assert.False(MeshBoundsHelper.IsBoundsFit(size, maxSize));

            var issues = new MeshBoundsIssueFactory().CreateIssues(avatar, avatar.name, size, maxSize);

            // Exactly one issue may carry a fix, and it must point at the Body object.
            var fixable = issues.Single(issue => issue.FixAction != null);
            Assert.Same(body.gameObject, fixable.RelatedGameObject);
            fixable.FixAction();
            // The fix shrinks the bounds below 2 units tall, and the combined size then fits.
            Assert.True(body.localBounds.size.y < 2f);
            Assert.True(MeshBoundsHelper.IsBoundsFit(MeshBoundsHelper.GetCombinedMeshBounds(avatar).size, maxSize));
            UnityEngine.Object.DestroyImmediate(avatar);
        }

        [Fact]
        public void CustomFallbackValidationPassesValidAndNamesMissingBone()
        {
            NewProject();
            var avatar = Humanoid("Wearer");
            // Builds a fallback prefab whose bones follow the given paths, then returns the saved
            // asset.
            GameObject Fallback(string path, params string[] bonePaths)
            {
                var root = new GameObject("Fallback");
                foreach (var bonePath in bonePaths)
                {
                    var parent = root.transform;
                    foreach (var part in bonePath.Split('/'))
                        parent = parent.Find(part) ?? new GameObject(part) { transform = { parent = parent } }.transform;
                }
                var body = new GameObject("Body");
                body.transform.SetParent(root.transform, false);
                var smr = body.AddComponent<SkinnedMeshRenderer>();
                var mesh = new Mesh();
                mesh.vertices = new[] { new Vector3(0, 1, 0), new Vector3(0.2f, 1, 0), new Vector3(0, 1.5f, 0) };
                mesh.triangles = new[] { 0, 1, 2 };
                // All weight on bone index 0, the first path given.
                mesh.boneWeights = Enumerable.Repeat(new BoneWeight { weight0 = 1 }, 3).ToArray();
                smr.sharedMesh = mesh;
                smr.bones = bonePaths.Select(p => root.transform.Find(p)).ToArray();
                smr.sharedMaterial = new Material(Shader.Find("Universal Render Pipeline/Unlit"));
                var asset = PrefabUtility.SaveAsPrefabAsset(root, path);
                // The prefab is saved, so the scene copy is destroyed.
                UnityEngine.Object.DestroyImmediate(root);
                return asset;
            }
            var valid = Fallback("Assets/Valid.prefab", "Hips", "Hips/Spine", "Hips/Spine/Head");
            // Hips/Tail is not among the wearer's bones; with strictBones on, the message must
            // name that path.
            var tailed = Fallback("Assets/Tailed.prefab", "Hips", "Hips/Spine", "Hips/Tail");

            var passed = AvatarFallbackValidationHelper.ValidateCustomFallbackAvatar(avatar, valid);
            var missing = AvatarFallbackValidationHelper.ValidateCustomFallbackAvatar(avatar, tailed, strictBones: true);

            Assert.True(passed.result, passed.message);
            Assert.False(missing.result);
            Assert.Equal("Fallback bone missing from avatar: Hips/Tail.", missing.message);
            UnityEngine.Object.DestroyImmediate(avatar);
        }
    }
}
