// Stand-in for UnityGLTF's exporter (GLTFSettings, export plugins, ExportContext, GLTFSceneExporter and the
// GLTF.Schema root it hands to callbacks): writes a real .glb through SharpGLTF. Nodes, meshes (one primitive
// per submesh), skins, blend shapes as morph targets, PBR materials and textures (JPEG, or PNG when alpha is
// kept) are written; X is mirrored, V flipped and winding reversed for glTF's right-handed space.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SharpGLTF.Memory;
using SharpGLTF.Schema2;
using UnityEngine;
using UnityGLTF.Plugins;
using GMaterial = SharpGLTF.Schema2.Material;
using Material = UnityEngine.Material;
using Mesh = UnityEngine.Mesh;
using NVector3 = System.Numerics.Vector3;
using Texture = UnityEngine.Texture;

namespace GLTF.Schema
{
    /// <summary>
    /// Only Extras reaches the written file, through Build; Generator and Version are not copied
    /// into the .glb's asset, unlike UnityGLTF, whose root is the document it serializes.
    /// </summary>
    public class Asset { public JToken Extras; public string Generator = "UnityGLTF"; public string Version = "2.0"; }
    public class GLTFRoot { public Asset Asset = new Asset(); }
    public class GLTFMaterial { public string Name; }
}

namespace UnityGLTF.Plugins
{
    public abstract class GLTFPlugin : ScriptableObject { public bool Enabled = true; }
    public abstract class GLTFExportPlugin : GLTFPlugin { }
    public abstract class GLTFImportPlugin : GLTFPlugin { }
    /// <summary>
    /// These plugins are empty markers, so listing or enabling them changes nothing in the written
    /// file, whereas UnityGLTF's plugins write the KHR_lights_punctual, KHR_materials_variants and
    /// KHR_texture_transform extensions.
    /// </summary>
    public class LightsPunctualExport : GLTFExportPlugin { }
    public class MaterialVariantsExport : GLTFExportPlugin { }
    public class TextureTransformExport : GLTFExportPlugin { }
    public class LightsPunctualImport : GLTFImportPlugin { }
}

namespace UnityGLTF
{
    public class GLTFSettings : ScriptableObject
    {
        public bool UseMainCameraVisibility = true;
        public bool ExportDisabledGameObjects;
        public bool ExportAnimations = true;
        public int DefaultJpegQuality = 90;
        public List<GLTFExportPlugin> ExportPlugins = new List<GLTFExportPlugin>();
        public List<GLTFImportPlugin> ImportPlugins = new List<GLTFImportPlugin>();

        /// <summary>A fresh settings object with the default plugins.</summary>
        public static GLTFSettings GetDefaultSettings()
        {
            var s = CreateInstance<GLTFSettings>();
            s.ExportPlugins.Add(CreateInstance<LightsPunctualExport>());
            s.ExportPlugins.Add(CreateInstance<MaterialVariantsExport>());
            s.ExportPlugins.Add(CreateInstance<TextureTransformExport>());
            s.ImportPlugins.Add(CreateInstance<LightsPunctualImport>());
            return s;
        }
    }

    public delegate void AfterSceneExportDelegate(GLTFSceneExporter exporter, GLTF.Schema.GLTFRoot gltfRoot);
    public delegate bool BeforeMaterialExportDelegate(GLTFSceneExporter exporter, GLTF.Schema.GLTFRoot gltfRoot, Material material, GLTF.Schema.GLTFMaterial materialNode);
    public delegate void BeforeTextureExportDelegate(GLTFSceneExporter exporter, ref GLTFSceneExporter.UniqueTexture texture, string textureSlot);

    public class ExportContext
    {
        public readonly GLTFSettings settings;
        public ExportContext() : this(GLTFSettings.GetDefaultSettings()) { }
        public ExportContext(GLTFSettings settings) { this.settings = settings; }
        public event AfterSceneExportDelegate AfterSceneExport;
        public event BeforeMaterialExportDelegate BeforeMaterialExport;
        public event BeforeTextureExportDelegate BeforeTextureExport;

        internal void OnAfterSceneExport(GLTFSceneExporter e, GLTF.Schema.GLTFRoot root) => AfterSceneExport?.Invoke(e, root);
        internal bool OnBeforeMaterialExport(GLTFSceneExporter e, GLTF.Schema.GLTFRoot root, Material m, GLTF.Schema.GLTFMaterial node) =>
            BeforeMaterialExport?.GetInvocationList().Cast<BeforeMaterialExportDelegate>().Aggregate(false, (done, d) => d(e, root, m, node) || done) ?? false;
        internal void OnBeforeTextureExport(GLTFSceneExporter e, ref GLTFSceneExporter.UniqueTexture t, string slot)
        {
            if (BeforeTextureExport == null) return;
            foreach (BeforeTextureExportDelegate d in BeforeTextureExport.GetInvocationList()) d(e, ref t, slot);
        }
    }

    public class GLTFSceneExporter
    {
        public struct TextureExportSettings
        {
            public enum AlphaMode { Heuristic, Always, Never }
            public AlphaMode alphaMode;
            public bool linear;
        }

        public struct UniqueTexture
        {
            public Texture Texture;
            public int MaxSize;
            public TextureExportSettings ExportSettings;
            float Scale => Texture == null || MaxSize <= 0 ? 1f : Math.Min(1f, (float)MaxSize / Math.Max(Texture.width, Texture.height));
            public int GetWidth() => Texture == null ? 0 : Math.Max(1, (int)(Texture.width * Scale));
            public int GetHeight() => Texture == null ? 0 : Math.Max(1, (int)(Texture.height * Scale));
        }

        readonly Transform[] roots;
        readonly ExportContext context;
        readonly Dictionary<Transform, Node> nodes = new Dictionary<Transform, Node>();
        readonly Dictionary<Material, GMaterial> materials = new Dictionary<Material, GMaterial>();
        readonly Dictionary<(Texture, string, TextureExportSettings.AlphaMode, int), SharpGLTF.Schema2.Texture> textures = new Dictionary<(Texture, string, TextureExportSettings.AlphaMode, int), SharpGLTF.Schema2.Texture>();
        ModelRoot model;

        public GLTFSceneExporter(Transform[] rootTransforms, ExportContext context)
        {
            roots = rootTransforms;
            this.context = context;
        }

        /// <summary>The path of the file a save would write: the name in the folder, with the extension. An extension
        /// given as a hidden-string token can't be read, so for a name already saved it is that saved file.</summary>
        public static string GetFileName(string directory, string fileNameThatMayHaveExtension, string requiredExtension)
        {
            if (saved.TryGetValue(Path.Combine(directory, fileNameThatMayHaveExtension), out var file) && !requiredExtension.Contains(".")) return file;
            var ext = requiredExtension.StartsWith(".") ? requiredExtension : "." + requiredExtension;
            var path = Path.Combine(directory, fileNameThatMayHaveExtension);
            return Path.GetExtension(path).Equals(ext, StringComparison.OrdinalIgnoreCase) ? path : path + ext;
        }

        /// <summary>The glTF node index of an exported transform, -1 when it was not exported.</summary>
        public int GetTransformIndex(Transform transform) => transform != null && nodes.TryGetValue(transform, out var n) ? n.LogicalIndex : -1;

        static readonly Dictionary<string, string> saved = new Dictionary<string, string>();

        public void SaveGLB(string path, string fileName)
        {
            Directory.CreateDirectory(path);
            Build().SaveGLB(saved[Path.Combine(path, fileName)] = GetFileName(path, fileName, ".glb"));
        }

        ModelRoot Build()
        {
            model = ModelRoot.CreateModel();
            var scene = model.UseScene("Scene");
            // Of the settings, only ExportDisabledGameObjects and DefaultJpegQuality are read in
            // this export. ExportAnimations, UseMainCameraVisibility and the plugin list have no
            // effect, so no animations, lights or cameras are written, unlike UnityGLTF.
            var settings = context.settings;
            void Walk(Transform t, Node parent)
            {
                if (!settings.ExportDisabledGameObjects && !t.gameObject.activeSelf) return;
                var node = parent == null ? scene.CreateNode(t.name) : parent.CreateNode(t.name);
                var r = t.localRotation;
                node.LocalTransform = new SharpGLTF.Transforms.AffineTransform(
                    new NVector3(t.localScale.x, t.localScale.y, t.localScale.z),
                    new System.Numerics.Quaternion(r.x, -r.y, -r.z, r.w),
                    new NVector3(-t.localPosition.x, t.localPosition.y, t.localPosition.z));
                nodes[t] = node;
                foreach (Transform child in t) Walk(child, node);
            }
            foreach (var root in roots) Walk(root, null);
            foreach (var pair in nodes.ToList()) ExportRenderer(pair.Key, pair.Value);
            var gltfRoot = new GLTF.Schema.GLTFRoot();
            // Handlers get a fresh root holding only an Asset, not the model being built, so apart
            // from Asset.Extras nothing they change reaches the file.
            context.OnAfterSceneExport(this, gltfRoot);
            if (gltfRoot.Asset.Extras != null) model.Asset.Extras = System.Text.Json.Nodes.JsonNode.Parse(gltfRoot.Asset.Extras.ToString(Newtonsoft.Json.Formatting.None));
            return model;
        }

        void ExportRenderer(Transform t, Node node)
        {
            var smr = t.GetComponent<SkinnedMeshRenderer>();
            var mr = t.GetComponent<MeshRenderer>();
            Renderer renderer = smr != null ? (Renderer)smr : mr;
            var mesh = smr != null ? smr.sharedMesh : t.GetComponent<MeshFilter>()?.sharedMesh;
            if (renderer == null || !renderer.enabled || mesh == null || mesh.vertexCount == 0) return;
            var bones = smr?.bones ?? new Transform[0];
            var skinned = smr != null && bones.Length > 0 && bones.All(b => b != null && nodes.ContainsKey(b)) && mesh.boneWeights.Length == mesh.vertexCount;
            var gm = model.CreateMesh(mesh.name);
            var mats = renderer.sharedMaterials;
            var positions = mesh.vertices.Select(v => new NVector3(-v.x, v.y, v.z)).ToArray();
            var normals = mesh.normals.Length == mesh.vertexCount ? mesh.normals.Select(v => new NVector3(-v.x, v.y, v.z)).ToArray() : null;
            var uvs = mesh.uv.Length == mesh.vertexCount ? mesh.uv.Select(v => new System.Numerics.Vector2(v.x, 1f - v.y)).ToArray() : null;
            var weights = mesh.boneWeights;
            for (var s = 0; s < mesh.subMeshCount; s++)
            {
                if (mesh.GetTopology(s) != MeshTopology.Triangles) continue;
                var tris = mesh.GetTriangles(s);
                var prim = gm.CreatePrimitive();
                prim.SetVertexAccessor("POSITION", Floats(positions.SelectMany(v => new[] { v.X, v.Y, v.Z }), positions.Length, DimensionType.VEC3));
                if (normals != null) prim.SetVertexAccessor("NORMAL", Floats(normals.SelectMany(v => new[] { v.X, v.Y, v.Z }), normals.Length, DimensionType.VEC3));
                if (uvs != null) prim.SetVertexAccessor("TEXCOORD_0", Floats(uvs.SelectMany(v => new[] { v.X, v.Y }), uvs.Length, DimensionType.VEC2));
                if (skinned)
                {
                    prim.SetVertexAccessor("JOINTS_0", Joints(weights));
                    prim.SetVertexAccessor("WEIGHTS_0", Floats(weights.SelectMany(w => new[] { w.weight0, w.weight1, w.weight2, w.weight3 }), weights.Length, DimensionType.VEC4));
                }
                var indices = new List<int>();
                for (var i = 0; i + 2 < tris.Length; i += 3) { indices.Add(tris[i]); indices.Add(tris[i + 2]); indices.Add(tris[i + 1]); }
                prim.SetIndexAccessor(Indices(indices));
                for (var k = 0; k < mesh.blendShapeCount; k++)
                {
                    var f = mesh.GetBlendShapeFrameCount(k) - 1;
                    var dv = new Vector3[mesh.vertexCount]; var dn = new Vector3[mesh.vertexCount];
                    mesh.GetBlendShapeFrameVertices(k, f, dv, dn, null);
                    prim.SetMorphTargetAccessors(k, new Dictionary<string, Accessor>
                    {
                        ["POSITION"] = Floats(dv.SelectMany(v => new[] { -v.x, v.y, v.z }), dv.Length, DimensionType.VEC3),
                        ["NORMAL"] = Floats(dn.SelectMany(v => new[] { -v.x, v.y, v.z }), dn.Length, DimensionType.VEC3)
                    });
                }
                var mat = s < mats.Length ? mats[s] : mats.LastOrDefault();
                if (mat != null) prim.Material = ExportMaterial(mat);
            }
            if (gm.Primitives.Count == 0) return;
            if (mesh.blendShapeCount > 0)
            {
                gm.SetMorphWeights(Enumerable.Range(0, mesh.blendShapeCount).Select(k => smr != null ? smr.GetBlendShapeWeight(k) / 100f : 0f).ToArray());
                gm.Extras = System.Text.Json.Nodes.JsonNode.Parse(new JObject { ["targetNames"] = new JArray(Enumerable.Range(0, mesh.blendShapeCount).Select(mesh.GetBlendShapeName)) }.ToString());
            }
            node.Mesh = gm;
            if (!skinned) return;
            var skin = model.CreateSkin(t.name);
            var bindposes = mesh.bindposes;
            skin.BindJoints(bones.Select((b, i) => (nodes[b], Numerics(i < bindposes.Length ? bindposes[i] : Matrix4x4.identity))).ToList());
            node.Skin = skin;
        }

        /// <summary>A Unity matrix as a glTF (row-vector) matrix in glTF's space.</summary>
        static System.Numerics.Matrix4x4 Numerics(Matrix4x4 u)
        {
            float E(int r, int c) => u[r, c] * (r == 0 ? -1 : 1) * (c == 0 ? -1 : 1);
            return new System.Numerics.Matrix4x4(
                E(0, 0), E(1, 0), E(2, 0), E(3, 0), E(0, 1), E(1, 1), E(2, 1), E(3, 1),
                E(0, 2), E(1, 2), E(2, 2), E(3, 2), E(0, 3), E(1, 3), E(2, 3), E(3, 3));
        }

        Accessor Floats(IEnumerable<float> values, int count, DimensionType dim)
        {
            var data = values.ToArray();
            var bytes = new byte[data.Length * 4];
            System.Buffer.BlockCopy(data, 0, bytes, 0, bytes.Length);
            var acc = model.CreateAccessor();
            acc.SetVertexData(model.UseBufferView(bytes, 0, null, 0, BufferMode.ARRAY_BUFFER), 0, count, dim, EncodingType.FLOAT, false);
            return acc;
        }

        Accessor Joints(BoneWeight[] weights)
        {
            var data = weights.SelectMany(w => new[] { (ushort)w.boneIndex0, (ushort)w.boneIndex1, (ushort)w.boneIndex2, (ushort)w.boneIndex3 }).ToArray();
            var bytes = new byte[data.Length * 2];
            System.Buffer.BlockCopy(data, 0, bytes, 0, bytes.Length);
            var acc = model.CreateAccessor();
            acc.SetVertexData(model.UseBufferView(bytes, 0, null, 0, BufferMode.ARRAY_BUFFER), 0, weights.Length, DimensionType.VEC4, EncodingType.UNSIGNED_SHORT, false);
            return acc;
        }

        Accessor Indices(List<int> indices)
        {
            var data = indices.Select(i => (uint)i).ToArray();
            var bytes = new byte[data.Length * 4];
            System.Buffer.BlockCopy(data, 0, bytes, 0, bytes.Length);
            var acc = model.CreateAccessor();
            acc.SetIndexData(model.UseBufferView(bytes, 0, null, 0, BufferMode.ELEMENT_ARRAY_BUFFER), 0, data.Length, IndexEncodingType.UNSIGNED_INT);
            return acc;
        }

        static string First(Material m, params string[] names) => names.FirstOrDefault(m.HasProperty);

        GMaterial ExportMaterial(Material mat)
        {
            if (materials.TryGetValue(mat, out var known)) return known;
            var gm = model.CreateMaterial(mat.name);
            materials[mat] = gm;
            // Handlers see a new root and a material node that holds just the name, not the model.
            // When any of them returns true, the glTF material keeps only its name, and nothing a
            // handler writes to the node is carried over.
            if (context.OnBeforeMaterialExport(this, new GLTF.Schema.GLTFRoot(), mat, new GLTF.Schema.GLTFMaterial { Name = mat.name })) return gm;
            // Only the base color, metallic and roughness factors, alpha mode and cutoff,
            // double-siding, and the base color, normal and emission maps are written;
            // metallic-gloss and occlusion maps are left out, unlike UnityGLTF, which exports
            // them.
            gm.InitializePBRMetallicRoughness();
            var colorProperty = First(mat, "_BaseColor", "_Color");
            var color = colorProperty != null ? mat.GetColor(colorProperty) : Color.white;
            var baseColor = gm.FindChannel("BaseColor").Value;
            baseColor.Color = new System.Numerics.Vector4(color.r, color.g, color.b, color.a);
            var transparent = mat.renderQueue >= 3000 || mat.IsKeywordEnabled("_ALPHABLEND_ON");
            var cutout = !transparent && (mat.renderQueue >= 2450 || mat.IsKeywordEnabled("_ALPHATEST_ON"));
            gm.Alpha = transparent ? AlphaMode.BLEND : cutout ? AlphaMode.MASK : AlphaMode.OPAQUE;
            if (cutout && mat.HasProperty("_Cutoff")) gm.AlphaCutoff = mat.GetFloat("_Cutoff");
            gm.DoubleSided = mat.HasProperty("_Cull") && mat.GetFloat("_Cull") == 0f;
            var metallic = gm.FindChannel("MetallicRoughness").Value;
            if (mat.HasProperty("_Metallic")) metallic.SetFactor("MetallicFactor", mat.GetFloat("_Metallic"));
            var smoothness = First(mat, "_Smoothness", "_Glossiness");
            if (smoothness != null) metallic.SetFactor("RoughnessFactor", 1f - mat.GetFloat(smoothness));
            SetTexture(baseColor, mat, First(mat, "_BaseMap", "_MainTex"), "baseColorTexture", gm.Alpha != AlphaMode.OPAQUE);
            SetTexture(gm.FindChannel("Normal").Value, mat, First(mat, "_BumpMap"), "normalTexture", false);
            if (mat.IsKeywordEnabled("_EMISSION") && mat.HasProperty("_EmissionColor"))
            {
                var e = mat.GetColor("_EmissionColor");
                var emissive = gm.FindChannel("Emissive").Value;
                emissive.Color = new System.Numerics.Vector4(e.r, e.g, e.b, 1f);
                SetTexture(emissive, mat, First(mat, "_EmissionMap"), "emissiveTexture", false);
            }
            return gm;
        }

        void SetTexture(MaterialChannel channel, Material mat, string property, string slot, bool alpha)
        {
            var source = property == null ? null : mat.GetTexture(property) as Texture2D;
            if (source == null) return;
            var unique = new UniqueTexture
            {
                Texture = source,
                MaxSize = Math.Max(source.width, source.height),
                ExportSettings = new TextureExportSettings { alphaMode = TextureExportSettings.AlphaMode.Heuristic, linear = slot == "normalTexture" }
            };
            context.OnBeforeTextureExport(this, ref unique, slot);
            var key = (unique.Texture, slot, unique.ExportSettings.alphaMode, unique.MaxSize);
            if (!textures.TryGetValue(key, out var texture))
            {
                var tex = Resized((Texture2D)unique.Texture, unique.GetWidth(), unique.GetHeight());
                var keepAlpha = unique.ExportSettings.alphaMode == TextureExportSettings.AlphaMode.Always
                    || (unique.ExportSettings.alphaMode == TextureExportSettings.AlphaMode.Heuristic && alpha && tex.GetPixels32().Any(c => c.a < 255));
                var bytes = keepAlpha ? tex.EncodeToPNG() : tex.EncodeToJPG(context.settings.DefaultJpegQuality);
                var image = model.UseImage(new MemoryImage(bytes));
                image.Name = unique.Texture.name;
                textures[key] = texture = model.UseTexture(image, null);
            }
            channel.SetTexture(0, texture);
        }

        static Texture2D Resized(Texture2D t, int w, int h)
        {
            if (t.width == w && t.height == h) return t;
            var r = new Texture2D(w, h);
            for (var y = 0; y < h; y++)
                for (var x = 0; x < w; x++) r.SetPixel(x, y, t.GetPixelBilinear((x + 0.5f) / w, (y + 0.5f) / h));
            return r;
        }
    }
}
