/*
 * Serializable report of a preview-model export: renderer counts by category, geometry and texture
 * totals, nested results from each processing stage, and lists of materials, conversions, texture
 * exports and warnings.
 */
using System;
using System.Collections.Generic;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    [Serializable]
    internal class GlbModelReport
    {
        public string SourceName;
        public int ExportedRendererCount;
        public int SkinnedRendererCount;
        public int SkippedRendererCount;
        public int UnsupportedRendererCount;
        public int ExtraLodRendererCount;
        public int VertexCount;
        public int TriangleCount;
        public int BlendShapeCount;
        public int ReferencedTextureCount;
        public int ExpectedTextureCount;
        public long ExpectedTexturePixels;
        public string LargestExpectedTextureDescription;
        public GlbImageStatistics ImageStatistics;
        public GlbMeshCombineResult MeshCombine;
        public GlbMeshSimplifyResult MeshSimplify;
        public GlbAvatarMetadata AvatarMetadata;
        public GlbTPoseResult TPose;
        public GlbSkeletonNormalizeResult SkeletonNormalize;
        /// <summary>
        /// The lists start empty so that callers can append to them directly. The nested result
        /// objects stay null until something assigns them.
        /// </summary>
        public List<GlbMaterialInfo> Materials = new();
        public List<GlbMaterialConversion> Conversions = new();
        public List<GlbTextureExport> TextureExports = new();
        public List<string> Warnings = new();
    }
}
