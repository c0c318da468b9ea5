/*
 * Holds measured counts for an avatar fallback beside their limits, with properties that compare
 * each count to its limit.
 */
using System;
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;

namespace RaldaVio.SDK.Editor.Helpers
{
    [Serializable()]
    public class AvatarFallbackValidationResult
    {
        public bool result = false;
        public string message = string.Empty;

        public int SkinnedMeshRendererCount = 0;
        public int MaterialCount = 0;
        public int TriangleCount = 0;
        public int TextureMemoryUsageMB = 0;

        /// <summary>
        /// Limits are plain fields, so a caller can change them after construction; the validity
        /// properties read whatever values they hold at that moment.
        /// </summary>
        public int MaxSkinnedMeshRendererCount = 1;
        public int MaxMaterialCount = 1;
        public int MaxTriangleCount = AvatarFallbackValidationHelper.FALLBACK_TRIANGLES;
        public int MaxTextureMemoryUsageMB = AvatarFallbackValidationHelper.FALLBACK_TEXTURE_MEMORY_MB;

        /// <summary>
        /// Exact equality, not an upper bound: with a limit of 1, both 0 and 2 renderers are
        /// invalid.
        /// </summary>
        public bool IsSkinnedMeshRendererCountValid => SkinnedMeshRendererCount == MaxSkinnedMeshRendererCount;

        public bool IsMaterialCountValid => MaterialCount == MaxMaterialCount;

        /// <summary>
        /// Inclusive: a count exactly at the limit is still valid.
        /// </summary>
        public bool IsTriangleCountValid => TriangleCount <= MaxTriangleCount;

        public bool IsTextureMemoryValid => TextureMemoryUsageMB <= MaxTextureMemoryUsageMB;
    }
}
