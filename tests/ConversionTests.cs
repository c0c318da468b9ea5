// Avatar Converter: an export folder made here (manifest with sizes and SHA-256, rig, one skinned mesh payload,
// one material and texture) is read, verified and converted into a prefab.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using RaldaVio.AvatarTransfer.Contract;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.AvatarConversion;
using UnityEditor;
using UnityEngine;
using Xunit;

namespace RaldaVio.Tests
{
    /// <summary>
    /// Round-trips an avatar export: MakeExport writes the folder, ExportFolderReader checks it
    /// against its manifest, and the converter or importer turns it into project assets.
    /// </summary>
    public class ConversionTests
    {
        /// <summary>
        /// Every call returns a new, empty temp folder named by a GUID.
        /// </summary>
        static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        [Fact]
        public void ReaderAcceptsTheExportAndRejectsAChangedFile()
        {
            var folder = MakeExport(NewFolder());
            var package = new ExportFolderReader().Read(folder);
            Assert.Equal("Sample Avatar", package.Manifest.AvatarName);
            // Rig.json lists Root, Body and the 17 bones, 19 transforms in all, so Count - 1 is
            // 18.
            Assert.Equal(18, package.Rig.Transforms.Count - 1);
            Assert.Equal("skin", package.Materials.Materials[0].Common.MainTexture.TextureId);
            Assert.Empty(package.Effects.AudioClips);

            // A trailing space changes Rig.json's size and hash from the manifest's record. Read
            // must throw an ImportException that names the file.
            File.AppendAllText(Path.Combine(folder, "Rig.json"), " ");
            var error = Assert.Throws<ImportException>(() => new ExportFolderReader().Read(folder));
            Assert.Contains("Rig.json", error.Message);
        }

        static readonly string[] Bones = { "Hips", "Spine", "Chest", "Neck", "Head", "LeftUpperLeg", "LeftLowerLeg", "LeftFoot", "RightUpperLeg", "RightLowerLeg", "RightFoot", "LeftUpperArm", "LeftLowerArm", "LeftHand", "RightUpperArm", "RightLowerArm", "RightHand" };

        [Fact]
        public void ConverterMenuTurnsTheExportIntoAPrefab()
        {
            var project = NewFolder();
            EditorHost.Host.OpenProject(project);
            var folder = MakeExport(Path.Combine(project, "Exports", "Sample"));
            // The texture-memory rules request goes to a closed loopback port, not the real back end: the limit stays 160 MB.
            Environment.SetEnvironmentVariable("RALDAVIO_SERVER", "http://127.0.0.1:9");
            try
            {
                Assert.True(EditorHost.Host.RunMenu("Dorranix SDK/Avatar Converter"));
                EditorHost.Host.Frames(1);
                // The folder path is given as an answer before the browse button is clicked.
                // Conversion then runs on that source.
                EditorHost.Host.RunInput(new[] { ("--answer", folder), ("--click", "source-browse-button"), ("--click", "convert-button") }, 1);
            }
            finally
            {
                EditorHost.Host.CloseAll();
                Environment.SetEnvironmentVariable("RALDAVIO_SERVER", null);
            }

            // Single requires that the conversion wrote exactly one prefab anywhere under Assets.
            var prefabFile = Directory.GetFiles(Path.Combine(project, "Assets"), "*.prefab", SearchOption.AllDirectories).Single();
            var prefab = AssetDatabase.LoadAssetAtPath<GameObject>(AssetDatabase.ToAssetPath(prefabFile));
            Assert.Equal("Sample Avatar", prefab.GetComponent<AvatarSDKConfig>().AssetName);
            Assert.True(prefab.GetComponent<Animator>().avatar.isHuman);
            var body = prefab.GetComponentInChildren<SkinnedMeshRenderer>();
            Assert.Equal(3, body.sharedMesh.vertexCount);
            // The material asset is named after its MaterialId "skin", not its display Name
            // "Skin".
            Assert.Equal("skin", body.sharedMaterials.Single().name);
            // The two bones come from the renderer's BonePaths: Hips and the Head path.
            Assert.Equal(2, body.bones.Length);
        }

        [Fact]
        public void AFailingStepRollsTheImportBack()
        {
            var project = NewFolder();
            EditorHost.Host.OpenProject(project);
            // The renderer points to mesh id "missing", which Meshes does not list. All file
            // hashes still match, so reading succeeds and the failure comes during import.
            var package = new ExportFolderReader().Read(MakeExport(Path.Combine(project, "Exports", "Broken"), "missing"));
            var catalog = new ShaderTargetCatalog();
            var targets = new MaterialTargetSelection(catalog.Fallback, catalog.Fallback, catalog.EffectTarget, package.GetEffectOnlyMaterialIds());

            // Counts scene roots named after the avatar, so a half-built object left behind would
            // raise the count.
            int Roots() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects().Count(root => root.name == "Sample Avatar");
            var roots = Roots();
            var error = Assert.Throws<ImportException>(() => new AvatarConversionImporter().Import(package, new AvatarImportOptions(targets, new TextureSizeLimits(0), 160)));
            Assert.Contains("missing", error.Message);
            // The Imported folder has to exist, or GetFileSystemEntries throws, and it has to be
            // empty after the failed import.
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(project, "Assets", "MarketAvatarConvert", "Assets", "Imported")));
            Assert.Equal(roots, Roots());
        }

        /// <summary>Writes an export folder; the renderer uses the mesh id given.</summary>
        internal static string MakeExport(string folder, string rendererMeshId = "body")
        {
            // Collects the path, size and uppercase hex SHA-256 of each written file.
            // Manifest.json is written last, so its Files list covers every other file but not
            // itself.
            var files = new List<object>();
            void Write(string path, byte[] bytes)
            {
                var full = Path.Combine(folder, path);
                Directory.CreateDirectory(Path.GetDirectoryName(full));
                File.WriteAllBytes(full, bytes);
                using (var sha = SHA256.Create())
                    files.Add(new { Path = path, SizeBytes = bytes.Length, Sha256 = string.Concat(sha.ComputeHash(bytes).Select(b => b.ToString("X2"))) });
            }
            void Json(string path, object value) => Write(path, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)));

            // Each bone's path is its parent's path plus "/" and its name. LeftHand, for example,
            // becomes Hips/Spine/Chest/LeftUpperArm/LeftLowerArm/LeftHand. Every parent appears in
            // the tuple list before its children.
            var paths = new Dictionary<string, string> { ["Hips"] = "Hips" };
            foreach (var (bone, parent) in new[] { ("Spine", "Hips"), ("Chest", "Spine"), ("Neck", "Chest"), ("Head", "Neck"), ("LeftUpperLeg", "Hips"), ("LeftLowerLeg", "LeftUpperLeg"), ("LeftFoot", "LeftLowerLeg"),
                ("RightUpperLeg", "Hips"), ("RightLowerLeg", "RightUpperLeg"), ("RightFoot", "RightLowerLeg"), ("LeftUpperArm", "Chest"), ("LeftLowerArm", "LeftUpperArm"), ("LeftHand", "LeftLowerArm"),
                ("RightUpperArm", "Chest"), ("RightLowerArm", "RightUpperArm"), ("RightHand", "RightLowerArm") })
                paths[bone] = paths[parent] + "/" + bone;
            // Anonymous objects give only the fields they set. A rotation with only W = 1 is the
            // identity, and Root and Body have no LocalPosition at all.
            var one = new { X = 1f, Y = 1f, Z = 1f };
            var transforms = new List<object> { new { Path = RigPaths.Root, Name = "Root", LocalScale = one, LocalRotation = new { W = 1f }, IsActive = true },
                new { Path = "Body", Name = "Body", LocalScale = one, LocalRotation = new { W = 1f }, IsActive = true } };
            // Each bone sits 0.1 above its parent, with unit scale and identity rotation.
            transforms.AddRange(Bones.Select(b => new { Path = paths[b], Name = b, LocalPosition = new { Y = 0.1f }, LocalScale = one, LocalRotation = new { W = 1f }, IsActive = true }));
            Json("Rig.json", new
            {
                RootName = "Sample Avatar",
                Transforms = transforms,
                Humanoid = new
                {
                    Bones = Bones.Select(b => new { HumanBoneName = HumanTrait.BoneName[(int)Enum.Parse(typeof(HumanBodyBones), b)], Path = paths[b] }),
                    Skeleton = Bones.Select(b => new { Path = paths[b], Scale = one, Rotation = new { W = 1f } }),
                }
            });
            Write("Meshes/body.bin", MeshPayload());
            Json("Renderers.json", new
            {
                Meshes = new[] { new { MeshId = "body", Name = "Body", File = ContractDocument.MeshesFolderName + "/body" + ContractDocument.MeshFileExtension } },
                Renderers = new[] { new { Path = "Body", MeshId = rendererMeshId, Kind = RendererKind.SkinnedMesh, Enabled = true, CastShadows = ShadowCastingType.On, MaterialIds = new[] { "skin" },
                    Skinning = new { BonePaths = new[] { "Hips", paths["Head"] }, RootBonePath = "Hips", LocalBounds = new { Extents = one } } } }
            });
            var texture = new Texture2D(4, 4);
            // A 4×4 texture filled with one colour (16 pixels), written as PNG.
            texture.SetPixels(Enumerable.Repeat(new Color(0.8f, 0.5f, 0.4f), 16).ToArray());
            Write(ContractDocument.TexturesFolderName + "/skin" + ContractDocument.TextureFileExtension, texture.EncodeToPNG());
            Json("Materials.json", new
            {
                Textures = new[] { new { TextureId = "skin", Name = "Skin", File = ContractDocument.TexturesFolderName + "/skin" + ContractDocument.TextureFileExtension, Width = 4, Height = 4, MipmapsEnabled = true } },
                Materials = new[] { new { MaterialId = "skin", Name = "Skin", ShaderName = "Standard", Family = ShaderFamily.Standard, RenderQueue = 2000, Cull = CullModeType.Back, Keywords = new string[0], RawProperties = new object[0],
                    Common = new { MainTexture = new { TextureId = "skin", Scale = new { X = 1f, Y = 1f } }, MainColor = new { R = 1f, G = 1f, B = 1f, A = 1f } } } }
            });
            Json("Manifest.json", new
            {
                SchemaVersion = "1.0", AvatarName = "Sample Avatar", CreatedUtc = "2026-01-05T10:00:00Z", ExporterVersion = "1.0.0",
                Source = new { Kind = SourcePlatform.VRChat, UnityVersion = "2022.3.22f1" },
                Attestation = new { OwnsOrIsLicensed = true, StatementText = "I own this avatar.", AttestedUtc = "2026-01-05T10:00:00Z" },
                PreValidationMessages = new object[0], Files = files
            });
            return folder;
        }

        /// <summary>A three-vertex skinned triangle in the payload layout the reader reads.</summary>
        static byte[] MeshPayload()
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            // The payload opens with the header magic and two ushort values.
            w.Write(Encoding.ASCII.GetBytes(ArchiveFormat.HEADER_MAGIC)); w.Write((ushort)1); w.Write((ushort)0);
            // The name is written as its UTF-8 byte count, as an int, followed by the bytes.
            var name = Encoding.UTF8.GetBytes("Body"); w.Write(name.Length); w.Write(name);
            w.Write(3); w.Write((byte)0);
            foreach (var f in new[] { 0f, 0.5f, 0f, 0.5f, 0.5f, 0.1f }) w.Write(f);
            w.Write((byte)1); foreach (var f in new[] { 0f, 0f, 0f, 0f, 1f, 0f, 1f, 0f, 0f }) w.Write(f);
            w.Write((byte)0); w.Write((byte)0); w.Write((byte)0);
            w.Write((byte)2); foreach (var f in new[] { 0f, 0f, 0f, 1f, 1f, 0f }) w.Write(f);
            for (var i = 1; i < 8; i++) w.Write((byte)0);
            w.Write(1); w.Write((byte)0); w.Write(0); w.Write(3); w.Write((ushort)0); w.Write((ushort)1); w.Write((ushort)2);
            // i % 16 % 5 == 0 holds at i = 0, 5, 10, 15 and again at 16, 21, 26, 31. The 32 floats
            // therefore form two 4×4 identity matrices.
            w.Write(2); for (var i = 0; i < 32; i++) w.Write(i % 16 % 5 == 0 ? 1f : 0f);
            w.Write((byte)1); w.Write(new byte[] { 1, 1, 1 }); w.Write(3);
            foreach (var bone in new[] { 0, 1, 1 }) { w.Write(bone); w.Write(1f); }
            w.Write(0);
            // The payload ends with the footer magic.
            w.Write(Encoding.ASCII.GetBytes(ArchiveFormat.FOOTER_MAGIC));
            return stream.ToArray();
        }
    }
}
