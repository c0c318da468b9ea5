using System;
using System.Collections.Generic;

namespace RaldaVio.AvatarTransfer.Contract
{
    [Serializable]
    internal partial class CompactMeshDefinition
    {
        /// <summary>Name of the source mesh, if known.</summary>
        public string Name = string.Empty;

        /// <summary>Bounds center of the original mesh (x, y, z).</summary>
        public float[] BoundsCenter = new float[3];

        /// <summary>Bounds extents of the original mesh (x, y, z).</summary>
        public float[] BoundsExtents = new float[3];

        /// <summary>Vertex count.</summary>
        public int VertexCount;

        /// <summary>Index format.</summary>
        public IndexFormatType IndexFormat;

        /// <summary>Vertex positions packed as Float32 x,y,z per vertex.</summary>
        public float[] Positions = Array.Empty<float>();

        /// <summary>Normals packed as Float32 x,y,z per vertex. Optional.</summary>
        public float[] Normals;

        /// <summary>Tangents packed as Float32 x,y,z,w per vertex. Optional.</summary>
        public float[] Tangents;

        /// <summary>Color kind.</summary>
        public VertexColorType ColorKind;

        /// <summary>Colors packed as Float32 RGBA per vertex.</summary>
        public float[] Colors;

        /// <summary>Colors packed as 8-bit RGBA per vertex.</summary>
        public byte[] Colors32;

        /// <summary>UV channels. Index 0 = UV0, ... index 7 = UV7. Channels without data have a dimension of zero.</summary>
        public CompactVectorCloud[] UvChannels = CreateUvChannels();

        /// <summary>Bone influence counts per vertex as 8-bit values. Optional.</summary>
        public byte[] BonesPerVertex;

        /// <summary>Bone weight bone indices. Optional and paired with BoneWeightValues.</summary>
        public int[] BoneWeightIndices;

        /// <summary>Bone weight values paired with BoneWeightIndices and BonesPerVertex.</summary>
        public float[] BoneWeightValues;

        /// <summary>Bind poses packed as 16 floats per bind pose. BindPoseCount = BindPoses.Length / 16.</summary>
        public float[] BindPoses = Array.Empty<float>();

        /// <summary>Mesh submeshes.</summary>
        public List<CompactSubMeshDefinition> SubMeshes = new List<CompactSubMeshDefinition>();

        /// <summary>Blend shapes.</summary>
        public List<CompactBlendShapeDefinition> BlendShapes = new List<CompactBlendShapeDefinition>();

        /// <summary>True when the source mesh had bone weights.</summary>
        public bool HasBoneWeights => BonesPerVertex != null;

        /// <summary>Gets the number of bind poses in the compact mesh.</summary>
        public int BindPoseCount => BindPoses.Length / 16;

    }
}
