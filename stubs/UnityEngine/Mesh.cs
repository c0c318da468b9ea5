// Stand-in for UnityEngine.Mesh, BoneWeight, BoneWeight1 and Unity.Collections.NativeArray: a mesh keeps its
// vertex data, submeshes, skin weights, bind poses and blend shapes in memory; arrays handed out are copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16, UInt32 }
}

namespace Unity.Collections
{
    public enum Allocator { Invalid, None, Temp, TempJob, Persistent }

    /// <summary>Stand-in for NativeArray: a plain array.</summary>
    public struct NativeArray<T> : IEnumerable<T>, IDisposable where T : struct
    {
        readonly T[] items;
        public NativeArray(T[] array, Allocator allocator) { items = (T[])array.Clone(); }
        public NativeArray(int length, Allocator allocator) { items = new T[length]; }
        public int Length => items?.Length ?? 0;
        public bool IsCreated => items != null;
        public T this[int index] { get => items[index]; set => items[index] = value; }
        public T[] ToArray() => (T[])items.Clone();
        /// <summary>
        /// This frees nothing, and the allocator arguments are ignored because the items live in a
        /// managed array, unlike Unity's NativeArray, whose unmanaged memory is released by
        /// Dispose.
        /// </summary>
        public void Dispose() { }
        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)(items ?? new T[0])).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    [Serializable]
    public struct BoneWeight : IEquatable<BoneWeight>
    {
        public float weight0, weight1, weight2, weight3;
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
        public bool Equals(BoneWeight o) => weight0 == o.weight0 && weight1 == o.weight1 && weight2 == o.weight2 && weight3 == o.weight3
            && boneIndex0 == o.boneIndex0 && boneIndex1 == o.boneIndex1 && boneIndex2 == o.boneIndex2 && boneIndex3 == o.boneIndex3;
        public override bool Equals(object o) => o is BoneWeight b && Equals(b);
        public override int GetHashCode() => boneIndex0 ^ (boneIndex1 << 8) ^ weight0.GetHashCode();
        public static bool operator ==(BoneWeight a, BoneWeight b) => a.Equals(b);
        public static bool operator !=(BoneWeight a, BoneWeight b) => !a.Equals(b);
    }

    [Serializable]
    public struct BoneWeight1
    {
        public float weight;
        public int boneIndex;
    }

    public sealed partial class Mesh : Object
    {
        [Serializable]
        internal class SubMesh { public int[] indices = new int[0]; public MeshTopology topology; public int baseVertex; }

        [Serializable]
        internal class BlendShapeFrame { public float weight; public Vector3[] vertices, normals, tangents; }

        [Serializable]
        internal class BlendShape { public string name; public BlendShapeFrame[] frames = new BlendShapeFrame[0]; }

        Vector3[] vertices_ = new Vector3[0];
        Vector3[] normals_ = new Vector3[0];
        Vector4[] tangents_ = new Vector4[0];
        Color[] colors_ = new Color[0];
        Vector4[] uv0 = new Vector4[0], uv1 = new Vector4[0], uv2_ = new Vector4[0], uv3_ = new Vector4[0];
        BoneWeight[] boneWeights_ = new BoneWeight[0];
        Matrix4x4[] bindposes_ = new Matrix4x4[0];
        SubMesh[] subMeshes = { new SubMesh() };
        BlendShape[] blendShapes = new BlendShape[0];
        Bounds bounds_;

        public Mesh() { name = ""; }

        public IndexFormat indexFormat { get; set; } = IndexFormat.UInt16;
        /// <summary>
        /// This stays true here even after UploadMeshData(true), whereas in Unity that call frees
        /// the CPU copy and isReadable then gives false.
        /// </summary>
        public bool isReadable => true;
        public int vertexCount => vertices_.Length;
        public Bounds bounds { get => bounds_; set => bounds_ = value; }

        public Vector3[] vertices { get => (Vector3[])vertices_.Clone(); set => vertices_ = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector3[] normals { get => (Vector3[])normals_.Clone(); set => normals_ = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector4[] tangents { get => (Vector4[])tangents_.Clone(); set => tangents_ = (Vector4[])(value ?? new Vector4[0]).Clone(); }
        public Color[] colors { get => (Color[])colors_.Clone(); set { colors_ = (Color[])(value ?? new Color[0]).Clone(); colorsAre8Bit = false; } }
        public Color32[] colors32 { get => colors_.Select(c => (Color32)c).ToArray(); set { colors_ = (value ?? new Color32[0]).Select(c => (Color)c).ToArray(); colorsAre8Bit = true; } }
        public Vector2[] uv { get => ToV2(uv0); set => uv0 = ToV4(value); }
        public Vector2[] uv2 { get => ToV2(uv1); set => uv1 = ToV4(value); }
        public Vector2[] uv3 { get => ToV2(uv2_); set => uv2_ = ToV4(value); }
        public Vector2[] uv4 { get => ToV2(uv3_); set => uv3_ = ToV4(value); }
        public BoneWeight[] boneWeights { get => (BoneWeight[])boneWeights_.Clone(); set => boneWeights_ = (BoneWeight[])(value ?? new BoneWeight[0]).Clone(); }
        public Matrix4x4[] bindposes { get => (Matrix4x4[])bindposes_.Clone(); set => bindposes_ = (Matrix4x4[])(value ?? new Matrix4x4[0]).Clone(); }

        static Vector2[] ToV2(Vector4[] a) => a.Select(v => new Vector2(v.x, v.y)).ToArray();
        static Vector4[] ToV4(Vector2[] a) => (a ?? new Vector2[0]).Select(v => (Vector4)v).ToArray();

        public void SetVertices(List<Vector3> v) => vertices = v.ToArray();
        public void SetVertices(Vector3[] v) => vertices = v;
        public void GetVertices(List<Vector3> v) { v.Clear(); v.AddRange(vertices_); }
        public void SetNormals(List<Vector3> v) => normals = v.ToArray();
        public void SetNormals(Vector3[] v) => normals = v;
        public void GetNormals(List<Vector3> v) { v.Clear(); v.AddRange(normals_); }
        public void SetTangents(List<Vector4> v) => tangents = v.ToArray();
        public void SetTangents(Vector4[] v) => tangents = v;
        public void SetColors(List<Color> c) => colors = c.ToArray();
        public void SetColors(Color[] c) => colors = c;
        public void SetColors(List<Color32> c) => colors32 = c.ToArray();
        public void SetColors(Color32[] c) => colors32 = c;

        Vector4[] Channel(int i) => i == 0 ? uv0 : i == 1 ? uv1 : i == 2 ? uv2_ : uv3_;
        void SetChannel(int i, Vector4[] v) { if (i == 0) uv0 = v; else if (i == 1) uv1 = v; else if (i == 2) uv2_ = v; else uv3_ = v; }
        public void SetUVs(int channel, List<Vector2> uvs) => SetChannel(channel, uvs.Select(v => (Vector4)v).ToArray());
        public void SetUVs(int channel, Vector2[] uvs) => SetChannel(channel, uvs.Select(v => (Vector4)v).ToArray());
        public void SetUVs(int channel, List<Vector3> uvs) => SetChannel(channel, uvs.Select(v => (Vector4)v).ToArray());
        public void SetUVs(int channel, List<Vector4> uvs) => SetChannel(channel, uvs.ToArray());
        public void GetUVs(int channel, List<Vector2> uvs) { uvs.Clear(); uvs.AddRange(Channel(channel).Select(v => new Vector2(v.x, v.y))); }
        public void GetUVs(int channel, List<Vector4> uvs) { uvs.Clear(); uvs.AddRange(Channel(channel)); }

        public int subMeshCount
        {
            get => subMeshes.Length;
            set
            {
                var n = Math.Max(0, value);
                var a = new SubMesh[n];
                for (var i = 0; i < n; i++) a[i] = i < subMeshes.Length ? subMeshes[i] : new SubMesh();
                subMeshes = a;
            }
        }
        public MeshTopology GetTopology(int submesh) => subMeshes[submesh].topology;
        public uint GetIndexCount(int submesh) => (uint)subMeshes[submesh].indices.Length;
        public int[] GetIndices(int submesh) => subMeshes[submesh].indices.Select(i => i + subMeshes[submesh].baseVertex).ToArray();
        public int[] GetTriangles(int submesh) => subMeshes[submesh].topology == MeshTopology.Triangles ? GetIndices(submesh) : new int[0];
        public int[] triangles
        {
            get => Enumerable.Range(0, subMeshes.Length).SelectMany(GetTriangles).ToArray();
            set { subMeshes = new[] { new SubMesh { indices = (int[])value.Clone() } }; RecalculateBounds(); }
        }
        public void SetTriangles(int[] tris, int submesh) => SetTriangles(tris, submesh, true, 0);
        public void SetTriangles(int[] tris, int submesh, bool calculateBounds, int baseVertex = 0) => SetIndices(tris, MeshTopology.Triangles, submesh, calculateBounds, baseVertex);
        public void SetTriangles(List<int> tris, int submesh) => SetTriangles(tris.ToArray(), submesh);
        public void SetTriangles(List<int> tris, int submesh, bool calculateBounds, int baseVertex = 0) => SetTriangles(tris.ToArray(), submesh, calculateBounds, baseVertex);
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) => SetIndices(indices, topology, submesh, true, 0);
        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds, int baseVertex = 0)
        {
            // A submesh index past the end grows the submesh count here, whereas Unity's
            // SetIndices and SetTriangles report an error for an index that is not below
            // subMeshCount.
            if (submesh >= subMeshes.Length) subMeshCount = submesh + 1;
            subMeshes[submesh] = new SubMesh { indices = (int[])indices.Clone(), topology = topology, baseVertex = baseVertex };
            if (calculateBounds) RecalculateBounds();
        }

        public Unity.Collections.NativeArray<BoneWeight1> GetAllBoneWeights() => new Unity.Collections.NativeArray<BoneWeight1>(AllWeights().ToArray(), Unity.Collections.Allocator.None);
        public Unity.Collections.NativeArray<byte> GetBonesPerVertex() =>
            new Unity.Collections.NativeArray<byte>(boneWeights_.Select(w => (byte)(w.weight3 > 0 ? 4 : w.weight2 > 0 ? 3 : w.weight1 > 0 ? 2 : w.weight0 > 0 ? 1 : 0)).ToArray(), Unity.Collections.Allocator.None);
        IEnumerable<BoneWeight1> AllWeights()
        {
            foreach (var w in boneWeights_)
            {
                if (w.weight0 > 0) yield return new BoneWeight1 { boneIndex = w.boneIndex0, weight = w.weight0 };
                if (w.weight1 > 0) yield return new BoneWeight1 { boneIndex = w.boneIndex1, weight = w.weight1 };
                if (w.weight2 > 0) yield return new BoneWeight1 { boneIndex = w.boneIndex2, weight = w.weight2 };
                if (w.weight3 > 0) yield return new BoneWeight1 { boneIndex = w.boneIndex3, weight = w.weight3 };
            }
        }
        public void SetBoneWeights(Unity.Collections.NativeArray<byte> bonesPerVertex, Unity.Collections.NativeArray<BoneWeight1> weights)
        {
            var result = new BoneWeight[bonesPerVertex.Length];
            var k = 0;
            for (var v = 0; v < result.Length; v++)
            {
                var w = new BoneWeight();
                // Bones past the fourth of a vertex are dropped here, though k still advances past
                // them, whereas Unity's SetBoneWeights keeps up to 255 bones per vertex.
                for (var j = 0; j < bonesPerVertex[v]; j++, k++)
                {
                    if (j == 0) { w.boneIndex0 = weights[k].boneIndex; w.weight0 = weights[k].weight; }
                    else if (j == 1) { w.boneIndex1 = weights[k].boneIndex; w.weight1 = weights[k].weight; }
                    else if (j == 2) { w.boneIndex2 = weights[k].boneIndex; w.weight2 = weights[k].weight; }
                    else if (j == 3) { w.boneIndex3 = weights[k].boneIndex; w.weight3 = weights[k].weight; }
                }
                result[v] = w;
            }
            boneWeights_ = result;
        }

        public int blendShapeCount => blendShapes.Length;
        public string GetBlendShapeName(int index) => blendShapes[index].name;
        public int GetBlendShapeIndex(string n) => Array.FindIndex(blendShapes, b => b.name == n);
        public int GetBlendShapeFrameCount(int shape) => blendShapes[shape].frames.Length;
        public float GetBlendShapeFrameWeight(int shape, int frame) => blendShapes[shape].frames[frame].weight;
        public void GetBlendShapeFrameVertices(int shape, int frame, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            var f = blendShapes[shape].frames[frame];
            Copy(f.vertices, deltaVertices); Copy(f.normals, deltaNormals); Copy(f.tangents, deltaTangents);
        }
        static void Copy(Vector3[] from, Vector3[] to)
        {
            if (to == null) return;
            for (var i = 0; i < to.Length; i++) to[i] = from != null && i < from.Length ? from[i] : Vector3.zero;
        }
        public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            var frame = new BlendShapeFrame
            {
                weight = frameWeight,
                vertices = (Vector3[])deltaVertices?.Clone(),
                normals = (Vector3[])deltaNormals?.Clone(),
                tangents = (Vector3[])deltaTangents?.Clone()
            };
            var index = GetBlendShapeIndex(shapeName);
            var shapes = blendShapes.ToList();
            if (index < 0) shapes.Add(new BlendShape { name = shapeName, frames = new[] { frame } });
            else shapes[index] = new BlendShape { name = shapeName, frames = shapes[index].frames.Concat(new[] { frame }).ToArray() };
            blendShapes = shapes.ToArray();
        }
        public void ClearBlendShapes() => blendShapes = new BlendShape[0];

        public void Clear() => Clear(true);
        public void Clear(bool keepVertexLayout)
        {
            vertices_ = new Vector3[0]; normals_ = new Vector3[0]; tangents_ = new Vector4[0]; colors_ = new Color[0];
            uv0 = uv1 = uv2_ = uv3_ = new Vector4[0]; boneWeights_ = new BoneWeight[0];
            subMeshes = new[] { new SubMesh() }; blendShapes = new BlendShape[0]; bounds_ = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (vertices_.Length == 0) { bounds_ = new Bounds(); return; }
            var b = new Bounds(vertices_[0], Vector3.zero);
            foreach (var v in vertices_) b.Encapsulate(v);
            bounds_ = b;
        }

        /// <summary>Area-weighted face normals summed per vertex.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[vertices_.Length];
            var tris = triangles;
            for (var i = 0; i + 2 < tris.Length; i += 3)
            {
                var face = Vector3.Cross(vertices_[tris[i + 1]] - vertices_[tris[i]], vertices_[tris[i + 2]] - vertices_[tris[i]]);
                n[tris[i]] += face; n[tris[i + 1]] += face; n[tris[i + 2]] += face;
            }
            normals_ = n.Select(v => v.normalized).ToArray();
        }

        /// <summary>Tangents along the first UV direction of each face, orthogonal to the normal.</summary>
        public void RecalculateTangents()
        {
            var t = new Vector3[vertices_.Length];
            var tris = triangles;
            for (var i = 0; uv0.Length == vertices_.Length && i + 2 < tris.Length; i += 3)
            {
                int a = tris[i], b = tris[i + 1], c = tris[i + 2];
                Vector3 e1 = vertices_[b] - vertices_[a], e2 = vertices_[c] - vertices_[a];
                float du1 = uv0[b].x - uv0[a].x, dv1 = uv0[b].y - uv0[a].y, du2 = uv0[c].x - uv0[a].x, dv2 = uv0[c].y - uv0[a].y;
                var d = du1 * dv2 - du2 * dv1;
                if (Math.Abs(d) < 1e-12f) continue;
                var dir = (e1 * dv2 - e2 * dv1) / d;
                t[a] += dir; t[b] += dir; t[c] += dir;
            }
            tangents_ = new Vector4[vertices_.Length];
            for (var i = 0; i < t.Length; i++)
            {
                var normal = i < normals_.Length ? normals_[i] : Vector3.up;
                var v = Vector3.ProjectOnPlane(t[i], normal).normalized;
                // The w component is always 1 here, whereas Unity sets it to -1 or 1 from the UV
                // winding so that mirrored UVs get a flipped bitangent.
                tangents_[i] = new Vector4(v.x, v.y, v.z, 1f);
            }
        }

        /// <summary>
        /// This does nothing, whereas Unity uploads the data to the GPU and, when
        /// markNoLongerReadable is true, frees the CPU copy.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }
        public void MarkDynamic() { }
        /// <summary>
        /// Optimize leaves the mesh as it is here, whereas Unity reorders vertices and indices for
        /// the GPU, and MarkDynamic likewise has no effect.
        /// </summary>
        public void Optimize() { }
    }
}
