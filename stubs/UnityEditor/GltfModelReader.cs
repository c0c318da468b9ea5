// Stand-in for UnityGLTF's importer: reads a .glb/.gltf through SharpGLTF into a GameObject hierarchy with
// meshes (one submesh per primitive), skinning, blend shapes, materials and textures. glTF is right-handed:
// X is mirrored, V is flipped and triangle winding reversed, as the importer does.
using System;
using System.Collections.Generic;
using System.Linq;
using SharpGLTF.Schema2;
using UnityEngine;
using GMesh = SharpGLTF.Schema2.Mesh;
using Mesh = UnityEngine.Mesh;
using Material = UnityEngine.Material;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static class GltfModelReader
    {
        static Vector3 P(System.Numerics.Vector3 v) => new Vector3(-v.X, v.Y, v.Z);
        static Quaternion Q(System.Numerics.Quaternion q) => new Quaternion(q.X, -q.Y, -q.Z, q.W);

        /// <summary>A glTF (row-vector) matrix as a Unity matrix in Unity's space.</summary>
        static Matrix4x4 M(System.Numerics.Matrix4x4 g)
        {
            float[,] a =
            {
                { g.M11, g.M21, g.M31, g.M41 }, { g.M12, g.M22, g.M32, g.M42 }, { g.M13, g.M23, g.M33, g.M43 }, { g.M14, g.M24, g.M34, g.M44 }
            };
            var m = new Matrix4x4();
            for (var i = 0; i < 4; i++)
                for (var j = 0; j < 4; j++) m[i, j] = a[i, j] * (i == 0 ? -1 : 1) * (j == 0 ? -1 : 1);
            return m;
        }

        public static (GameObject root, List<Object> assets) Read(string path, ModelImporter importer)
        {
            var model = ModelRoot.Load(path);
            var assets = new List<Object>();
            var root = new GameObject(System.IO.Path.GetFileNameWithoutExtension(path));
            var nodes = new Dictionary<Node, GameObject>();

            void Make(Node node, Transform parent)
            {
                var go = new GameObject(string.IsNullOrEmpty(node.Name) ? "Node" + node.LogicalIndex : node.Name);
                go.transform.SetParent(parent, false);
                var t = node.LocalTransform.GetDecomposed();
                go.transform.localPosition = P(t.Translation);
                go.transform.localRotation = Q(t.Rotation);
                go.transform.localScale = new Vector3(t.Scale.X, t.Scale.Y, t.Scale.Z);
                nodes[node] = go;
                foreach (var child in node.VisualChildren) Make(child, go.transform);
            }
            foreach (var node in (model.DefaultScene ?? model.LogicalScenes.FirstOrDefault())?.VisualChildren ?? Enumerable.Empty<Node>()) Make(node, root.transform);

            // Texture samplers are not read, so wrap and filter modes stay at the new Texture2D's
            // defaults, unlike UnityGLTF, which applies each glTF sampler to its texture.
            var textures = model.LogicalTextures.Select(t =>
            {
                var tex = new Texture2D(2, 2) { name = t.PrimaryImage?.Name ?? "Texture" + t.LogicalIndex };
                var content = t.PrimaryImage?.Content.Content.ToArray();
                if (content != null) tex.LoadImage(content);
                tex.isReadable = importer?.isReadable ?? false;
                assets.Add(tex);
                return tex;
            }).ToList();

            var importMaterials = importer == null || importer.materialImportMode != ModelImporterMaterialImportMode.None;
            var materials = model.LogicalMaterials.Select(m =>
            {
                if (!importMaterials) return null;
                var mat = new Material(Shader.Find("UnityGLTF/PBRGraph")) { name = m.Name ?? "Material" + m.LogicalIndex };
                void Channel(string key, string color, string texture)
                {
                    var ch = m.FindChannel(key);
                    if (ch == null) return;
                    if (color != null) { var c = ch.Value.Color; mat.SetColor(color, new Color(c.X, c.Y, c.Z, c.W)); }
                    if (ch.Value.Texture != null) mat.SetTexture(texture, textures[ch.Value.Texture.LogicalIndex]);
                }
                // Only base color, normal and emissive are set, so metallic-roughness and
                // occlusion textures and factors are dropped, unlike UnityGLTF, which imports them
                // into the PBR material.
                Channel("BaseColor", "baseColorFactor", "baseColorTexture");
                Channel("Normal", null, "normalTexture");
                Channel("Emissive", "emissiveFactor", "emissiveTexture");
                if (m.Alpha == AlphaMode.MASK) { mat.SetFloat("alphaCutoff", m.AlphaCutoff); mat.renderQueue = 2450; }
                if (m.Alpha == AlphaMode.BLEND) mat.renderQueue = 3000;
                if (m.DoubleSided) mat.SetFloat("_Cull", 0f);
                assets.Add(mat);
                return mat;
            }).ToList();

            var meshes = new Dictionary<GMesh, (Mesh mesh, Material[] mats)>();
            foreach (var pair in nodes.Where(p => p.Key.Mesh != null))
            {
                var node = pair.Key;
                var go = pair.Value;
                if (!meshes.TryGetValue(node.Mesh, out var built))
                {
                    built = BuildMesh(node.Mesh, materials, importer);
                    built.mesh.name = node.Mesh.Name ?? go.name;
                    assets.Add(built.mesh);
                    meshes[node.Mesh] = built;
                }
                if (node.Skin != null || built.mesh.blendShapeCount > 0)
                {
                    var smr = go.AddComponent<SkinnedMeshRenderer>();
                    smr.sharedMesh = built.mesh;
                    smr.sharedMaterials = built.mats;
                    if (node.Skin != null)
                    {
                        var joints = Enumerable.Range(0, node.Skin.JointsCount).Select(i => node.Skin.GetJoint(i)).ToList();
                        smr.bones = joints.Select(j => nodes.TryGetValue(j.Item1, out var b) ? b.transform : null).ToArray();
                        built.mesh.bindposes = joints.Select(j => M(j.Item2)).ToArray();
                        smr.rootBone = node.Skin.Skeleton != null && nodes.TryGetValue(node.Skin.Skeleton, out var s) ? s.transform : smr.bones.FirstOrDefault();
                    }
                }
                else
                {
                    go.AddComponent<MeshFilter>().sharedMesh = built.mesh;
                    go.AddComponent<MeshRenderer>().sharedMaterials = built.mats;
                }
            }
            // No animation clips are built from the file's animations, unlike UnityGLTF's
            // importer, which imports them as assets.
            return (root, assets);
        }

        static (Mesh mesh, Material[] mats) BuildMesh(GMesh gm, List<Material> materials, ModelImporter importer)
        {
            var mesh = new Mesh();
            var v = new List<Vector3>();
            var n = new List<Vector3>();
            var t = new List<Vector4>();
            var uv = new List<Vector2>();
            var c = new List<Color>();
            var w = new List<BoneWeight>();
            var subs = new List<int[]>();
            var mats = new List<Material>();
            var shapes = new Dictionary<int, (List<Vector3> dv, List<Vector3> dn)>();
            foreach (var prim in gm.Primitives)
            {
                var start = v.Count;
                var pos = prim.GetVertexAccessor("POSITION").AsVector3Array();
                var count = pos.Count;
                v.AddRange(pos.Select(P));
                var normals = prim.GetVertexAccessor("NORMAL")?.AsVector3Array();
                n.AddRange(normals != null ? normals.Select(P) : Enumerable.Repeat(Vector3.up, count));
                var tangents = prim.GetVertexAccessor("TANGENT")?.AsVector4Array();
                if (tangents != null) t.AddRange(tangents.Select(x => new Vector4(-x.X, x.Y, x.Z, -x.W)));
                var uvs = prim.GetVertexAccessor("TEXCOORD_0")?.AsVector2Array();
                uv.AddRange(uvs != null ? uvs.Select(x => new Vector2(x.X, 1f - x.Y)) : Enumerable.Repeat(Vector2.zero, count));
                var colors = prim.GetVertexAccessor("COLOR_0")?.AsColorArray(1f);
                if (colors != null) c.AddRange(colors.Select(x => new Color(x.X, x.Y, x.Z, x.W)));
                var joints = prim.GetVertexAccessor("JOINTS_0")?.AsVector4Array();
                var weights = prim.GetVertexAccessor("WEIGHTS_0")?.AsVector4Array();
                for (var i = 0; joints != null && weights != null && i < count; i++)
                    w.Add(new BoneWeight
                    {
                        boneIndex0 = (int)joints[i].X, boneIndex1 = (int)joints[i].Y, boneIndex2 = (int)joints[i].Z, boneIndex3 = (int)joints[i].W,
                        weight0 = weights[i].X, weight1 = weights[i].Y, weight2 = weights[i].Z, weight3 = weights[i].W
                    });
                var tris = new List<int>();
                foreach (var (a, b, d) in prim.GetTriangleIndices()) { tris.Add(start + a); tris.Add(start + d); tris.Add(start + b); }
                subs.Add(tris.ToArray());
                mats.Add(prim.Material != null ? materials[prim.Material.LogicalIndex] : null);
                for (var k = 0; importer?.importBlendShapes != false && k < prim.MorphTargetsCount; k++)
                {
                    if (!shapes.TryGetValue(k, out var s)) shapes[k] = s = (new List<Vector3>(), new List<Vector3>());
                    var target = prim.GetMorphTargetAccessors(k);
                    while (s.dv.Count < start) { s.dv.Add(Vector3.zero); s.dn.Add(Vector3.zero); }
                    var dp = target.TryGetValue("POSITION", out var pa) ? pa.AsVector3Array().Select(P).ToList() : Enumerable.Repeat(Vector3.zero, count).ToList();
                    var dn = target.TryGetValue("NORMAL", out var na) ? na.AsVector3Array().Select(P).ToList() : Enumerable.Repeat(Vector3.zero, count).ToList();
                    s.dv.AddRange(dp); s.dn.AddRange(dn);
                }
            }
            mesh.indexFormat = v.Count > 65535 ? UnityEngine.Rendering.IndexFormat.UInt32 : UnityEngine.Rendering.IndexFormat.UInt16;
            mesh.SetVertices(v);
            mesh.SetNormals(n);
            if (t.Count == v.Count) mesh.SetTangents(t);
            mesh.SetUVs(0, uv);
            if (c.Count == v.Count) mesh.SetColors(c);
            if (w.Count == v.Count) mesh.boneWeights = w.ToArray();
            mesh.subMeshCount = subs.Count;
            for (var i = 0; i < subs.Count; i++) mesh.SetTriangles(subs[i], i);
            var names = gm.Extras?["targetNames"]?.AsArray().Select(x => x?.ToString()).ToList();
            foreach (var k in shapes.Keys.OrderBy(x => x))
            {
                var s = shapes[k];
                while (s.dv.Count < v.Count) { s.dv.Add(Vector3.zero); s.dn.Add(Vector3.zero); }
                mesh.AddBlendShapeFrame(names != null && k < names.Count ? names[k] : "blendShape" + k, 100f, s.dv.ToArray(), s.dn.ToArray(), null);
            }
            mesh.RecalculateBounds();
            return (mesh, mats.ToArray());
        }
    }
}
