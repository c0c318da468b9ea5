/*
 * Serializable data holders that flatten a mesh's parts (UV value streams, submesh index lists and
 * blend shape frames) into plain arrays and lists, which the partial CompactMeshDefinition class
 * keeps.
 */
using System;
using System.Collections.Generic;

namespace RaldaVio.AvatarTransfer.Contract
{
    [Serializable]
    internal class CompactVectorCloud
    {
        public int Dimension;

        /// <summary>Dimension zero means that this UV channel is absent.</summary>
        public bool IsPresent => Dimension > 0;
        /// <summary>
        /// Starts as an empty array instead of null, so an absent channel still has a usable
        /// zero-length array.
        /// </summary>
        public float[] Values = Array.Empty<float>();
    }

    [Serializable]
    internal class CompactSubMeshDefinition
    {
        public int Topology;
        public int BaseVertex;
        public int[] Indices = Array.Empty<int>();
    }

    [Serializable]
    internal class CompactBlendShapeDefinition
    {
        public string Name = string.Empty;
        public List<CompactBlendShapeFrame> Frames = new List<CompactBlendShapeFrame>();
    }

    [Serializable]
    internal class CompactBlendShapeFrame
    {
        public float Weight;
        public float[] DeltaVertices = Array.Empty<float>();
        /// <summary>
        /// Unlike DeltaVertices, these start null, so code that reads them must check for null
        /// first.
        /// </summary>
        public float[] DeltaNormals;
        public float[] DeltaTangents;
    }
}
