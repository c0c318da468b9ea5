/*
 * Estimates imported texture memory by rounding each texture's sides to a power of two, shrinking
 * them to the role's size cap, then applying bytes per pixel and a mipmap factor. GetMegabytes
 * sums these per-texture byte counts into whole megabytes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Arithmetic-only estimation of the memory imported textures take.
    /// </summary>
    internal class TextureMemoryCalculator
    {
        private const float BYTES_PER_PIXEL = 0.5f;
        private const float BYTES_PER_PIXEL_WITH_ALPHA = 1f;
        /// <summary>
        /// A full mip chain adds about a third to the base level.
        /// </summary>
        private const float MIPMAP_FACTOR = 4f / 3f;
        private const float BYTES_PER_MEGABYTE = 1024f * 1024f;

        private int GetImportedSide(int side)
        {
            // Rounds to the nearest power of two, so 1600 becomes 2048; zero or negative sides
            // count as 1.
            return Mathf.ClosestPowerOfTwo(Mathf.Max(1, side));
        }

        private float GetBytes(PlannedTexture texture, int maxTextureSize)
        {
            float width = GetImportedSide(texture.Width);
            float height = GetImportedSide(texture.Height);

            var side = Mathf.Max(width, height);
            // A cap of zero or less means uncapped; 4096x2048 capped at 1024 scales by 0.25 to
            // 1024x512.
            if (maxTextureSize > 0 && side > maxTextureSize)
            {
                var ratio = maxTextureSize / side;
                width *= ratio;
                height *= ratio;
            }

            var bytesPerPixel = texture.IsNormalMap || texture.HasAlpha ? BYTES_PER_PIXEL_WITH_ALPHA : BYTES_PER_PIXEL;
            var factor = texture.HasMipmaps ? MIPMAP_FACTOR : 1f;
            return width * height * bytesPerPixel * factor;
        }

        public int GetMegabytes(IReadOnlyList<PlannedTexture> textures, TextureSizeLimits limits)
        {
            double total = 0;
            foreach (var texture in textures)
                total += GetBytes(texture, limits.GetLimit(texture.Role));

            // A 2048x2048 texture with alpha and mipmaps is about 5.59 million bytes, which rounds
            // to 5.
            return Mathf.RoundToInt((float)(total / BYTES_PER_MEGABYTE));
        }

        public int GetLargestImportedSide(IReadOnlyList<PlannedTexture> textures)
        {
            var largest = 0;
            foreach (var texture in textures)
                largest = Mathf.Max(largest, GetImportedSide(texture.Width), GetImportedSide(texture.Height));

            return largest;
        }
    }
}
