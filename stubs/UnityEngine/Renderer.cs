// Stand-in for UnityEngine.Renderer, MeshRenderer, MeshFilter, SkinnedMeshRenderer (skinning on the CPU for
// BakeMesh and bounds), LODGroup and LOD.
using System;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2, CustomProvided = 4 }
    public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
}

namespace UnityEngine
{
    public enum MotionVectorGenerationMode { Camera, Object, ForceNoMotion }
    public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }
    public enum LODFadeMode { None, CrossFade, SpeedTree }

    public partial class Renderer : Component
    {
        Material[] materials_ = new Material[0];

        public bool enabled { get; set; } = true;
        /// <summary>
        /// Here visibility is only the enabled flag plus being active in the hierarchy, whereas
        /// Unity's isVisible is true only while some camera actually renders the renderer.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public bool receiveShadows { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public MotionVectorGenerationMode motionVectorGenerationMode { get; set; } = MotionVectorGenerationMode.Object;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public bool allowOcclusionWhenDynamic { get; set; } = true;
        public Transform probeAnchor { get; set; }
        public int sortingOrder { get; set; }
        public int lightmapIndex { get; set; } = -1;

        public Material[] sharedMaterials { get => (Material[])materials_.Clone(); set => materials_ = (Material[])(value ?? new Material[0]).Clone(); }
        public Material sharedMaterial
        {
            get => materials_.Length > 0 ? materials_[0] : null;
            set { if (materials_.Length == 0) materials_ = new Material[1]; materials_[0] = value; }
        }
        /// <summary>
        /// Returns a copy of the shared array, whereas Unity's materials getter instantiates
        /// per-renderer copies of the materials, so edits made through it here change the shared
        /// materials.
        /// </summary>
        public Material[] materials { get => sharedMaterials; set => sharedMaterials = value; }
        /// <summary>
        /// Gives the shared material itself, whereas Unity's material getter makes and assigns a
        /// per-renderer instance on first access.
        /// </summary>
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
        public void GetSharedMaterials(System.Collections.Generic.List<Material> m) { m.Clear(); m.AddRange(materials_); }

        /// <summary>World-space box around the renderer's local bounds.</summary>
        public Bounds bounds => TransformBounds(BoundsSpace().localToWorldMatrix, localBounds);
        public virtual Bounds localBounds { get; set; }
        internal virtual Transform BoundsSpace() => transform;

        internal static Bounds TransformBounds(Matrix4x4 m, Bounds b)
        {
            var c = m.MultiplyPoint3x4(b.center);
            var e = b.extents;
            var ext = new Vector3(
                Math.Abs(m.m00) * e.x + Math.Abs(m.m01) * e.y + Math.Abs(m.m02) * e.z,
                Math.Abs(m.m10) * e.x + Math.Abs(m.m11) * e.y + Math.Abs(m.m12) * e.z,
                Math.Abs(m.m20) * e.x + Math.Abs(m.m21) * e.y + Math.Abs(m.m22) * e.z);
            return new Bounds(c, ext * 2f);
        }
    }

    public partial class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Same object as sharedMesh, whereas Unity's mesh getter duplicates the shared mesh for
        /// this filter on first access.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public partial class MeshRenderer : Renderer
    {
        public Mesh additionalVertexStreams { get; set; }
        public override Bounds localBounds
        {
            get { var mesh = GetComponent<MeshFilter>()?.sharedMesh; return mesh != null ? mesh.bounds : new Bounds(); }
            // Assignments are dropped, so these bounds always follow the mesh, whereas Unity keeps
            // a set localBounds until ResetLocalBounds is called.
            set { }
        }
    }

    public partial class SkinnedMeshRenderer : Renderer
    {
        Mesh mesh_;
        Transform[] bones_ = new Transform[0];
        float[] weights = new float[0];
        Bounds? localBounds_;

        public Mesh sharedMesh { get => mesh_; set { mesh_ = value; localBounds_ = null; } }
        public Transform[] bones { get => (Transform[])bones_.Clone(); set => bones_ = (Transform[])(value ?? new Transform[0]).Clone(); }
        public Transform rootBone { get; set; }
        public SkinQuality quality { get; set; }
        public bool updateWhenOffscreen { get; set; }
        public bool skinnedMotionVectors { get; set; } = true;
        public override Bounds localBounds { get => localBounds_ ?? (mesh_ != null ? mesh_.bounds : new Bounds()); set => localBounds_ = value; }
        internal override Transform BoundsSpace() => rootBone != null ? rootBone : transform;

        public float GetBlendShapeWeight(int index) => index >= 0 && index < weights.Length ? weights[index] : 0f;
        public void SetBlendShapeWeight(int index, float value)
        {
            if (index < 0) return;
            if (index >= weights.Length) Array.Resize(ref weights, index + 1);
            weights[index] = value;
        }

        /// <summary>The posed mesh (blend shapes, then skinning) in this renderer's space: with useScale the
        /// full local space, else relative to its position and rotation only.</summary>
        public void BakeMesh(Mesh mesh) => BakeMesh(mesh, false);
        public void BakeMesh(Mesh mesh, bool useScale)
        {
            var src = mesh_;
            if (src == null || mesh == null) return;
            var v = src.vertices;
            var n = src.normals;
            // Only each shape's last frame is used, scaled linearly by the weight over that
            // frame's weight (last frame weight 100, weight 50: half its deltas are added),
            // whereas Unity interpolates between frames for shapes that have several.
            for (var s = 0; s < src.blendShapeCount; s++)
            {
                var w = GetBlendShapeWeight(s);
                var frames = src.GetBlendShapeFrameCount(s);
                if (w == 0 || frames == 0) continue;
                var last = frames - 1;
                var dv = new Vector3[v.Length]; var dn = new Vector3[v.Length];
                src.GetBlendShapeFrameVertices(s, last, dv, dn, null);
                var f = w / src.GetBlendShapeFrameWeight(s, last);
                for (var i = 0; i < v.Length; i++) { v[i] += dv[i] * f; if (i < n.Length) n[i] += dn[i] * f; }
            }
            var toSpace = useScale ? transform.worldToLocalMatrix : Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
            var bw = src.boneWeights;
            var bp = src.bindposes;
            var skinned = bw.Length == v.Length && bp.Length > 0 && bones_.Length > 0;
            var boneMatrices = skinned ? bones_.Select((b, i) => b != null && i < bp.Length ? b.localToWorldMatrix * bp[i] : Matrix4x4.zero).ToArray() : null;
            for (var i = 0; i < v.Length; i++)
            {
                var m = skinned ? Blend(boneMatrices, bw[i]) : transform.localToWorldMatrix;
                m = toSpace * m;
                v[i] = m.MultiplyPoint3x4(v[i]);
                if (i < n.Length) n[i] = m.MultiplyVector(n[i]).normalized;
            }
            mesh.Clear();
            mesh.vertices = v;
            mesh.normals = n;
            mesh.tangents = src.tangents;
            mesh.uv = src.uv;
            mesh.colors = src.colors;
            mesh.indexFormat = src.indexFormat;
            mesh.subMeshCount = src.subMeshCount;
            for (var i = 0; i < src.subMeshCount; i++) mesh.SetIndices(src.GetIndices(i), src.GetTopology(i), i, false);
            mesh.RecalculateBounds();
        }

        static Matrix4x4 Blend(Matrix4x4[] bones, BoneWeight w)
        {
            var r = new Matrix4x4();
            void Add(int index, float weight)
            {
                if (weight <= 0 || index < 0 || index >= bones.Length) return;
                for (var k = 0; k < 16; k++) r[k] += bones[index][k] * weight;
            }
            Add(w.boneIndex0, w.weight0); Add(w.boneIndex1, w.weight1); Add(w.boneIndex2, w.weight2); Add(w.boneIndex3, w.weight3);
            return r;
        }
    }

    [Serializable]
    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public float fadeTransitionWidth;
        public Renderer[] renderers;
        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            fadeTransitionWidth = 0;
            this.renderers = renderers;
        }
    }

    public partial class LODGroup : Component
    {
        LOD[] lods = new LOD[0];
        public bool enabled { get; set; } = true;
        public LODFadeMode fadeMode { get; set; }
        public bool animateCrossFading { get; set; }
        public Vector3 localReferencePoint { get; set; }
        public float size { get; set; } = 1f;
        public int lodCount => lods.Length;
        /// <summary>The level forced by ForceLOD, -1 when none.</summary>
        public int forcedLevel { get; private set; } = -1;

        public LOD[] GetLODs() => (LOD[])lods.Clone();
        public void SetLODs(LOD[] value) => lods = (LOD[])(value ?? new LOD[0]).Clone();
        public void ForceLOD(int index) => forcedLevel = index;
        public void RecalculateBounds()
        {
            var rs = lods.SelectMany(l => l.renderers ?? new Renderer[0]).Where(r => r != null).ToArray();
            if (rs.Length == 0) return;
            var b = rs[0].bounds;
            foreach (var r in rs) b.Encapsulate(r.bounds);
            localReferencePoint = transform.InverseTransformPoint(b.center);
            size = Mathf.Max(b.size.x, b.size.y, b.size.z);
        }
    }
}
