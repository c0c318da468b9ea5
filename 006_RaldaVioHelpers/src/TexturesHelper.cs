/*
 * Estimates the memory held by a list of textures in whole megabytes. Only Texture2D items are
 * counted; other Texture types and null entries are skipped, and a null list throws. For each
 * Texture2D, the bytes-per-pixel value from GetTexture2DBytesPerPixel is applied to every mip
 * level, and the total is rounded to the nearest MB (1024 × 1024 bytes).
 */
using System.Collections.Generic;
using UnityEngine;

namespace RaldaVio.Helpers
{
    public class TexturesHelper
    {
        public static int CalculateTexturesMemoryUsageMB(List<Texture> textures)
        {
            long totalBytes = 0;
            foreach (Texture item in textures)
            {
                if (item is Texture2D texture2D)
                {
                    float texture2DBytesPerPixel = GetTexture2DBytesPerPixel(texture2D.format);
                    int width = item.width;
                    int height = item.height;
                    int mipmapCount = item.mipmapCount;
                    int pixelCount = width * height;
                    for (int i = 0; i < mipmapCount; i++)
                    {
                        // pixelCount >> 2 * i shifts by 2i, dividing the pixel count by 4 per
                        // level because width and height each halve. Example: a 1024×1024 RGBA32
                        // texture (4 bytes per pixel) with 11 mips gives 4194304 + 1048576 +
                        // 262144 + … ≈ 5.33 MB, reported as 5. The integer shift truncates, so
                        // small non-square levels can count as 0 pixels.
                        long mipBytes = Mathf.RoundToInt((pixelCount >> 2 * i) * texture2DBytesPerPixel);
                        totalBytes += mipBytes;
                    }
                }
            }

            return Mathf.RoundToInt(totalBytes / 1024f / 1024f);
        }

        /// <summary>
        /// Returns an estimated byte count per pixel for a format, with fractions for
        /// block-compressed formats; any format not listed falls through to 16, the largest value
        /// here, so unlisted formats push the estimate up rather than down.
        /// </summary>
        private static float GetTexture2DBytesPerPixel(TextureFormat _tFormat)
        {
            switch (_tFormat)
            {
                case TextureFormat.Alpha8:
                case TextureFormat.DXT5:
                case TextureFormat.BC6H:
                case TextureFormat.BC7:
                case TextureFormat.BC5:
                case TextureFormat.DXT5Crunched:
                case TextureFormat.EAC_RG:
                case TextureFormat.EAC_RG_SIGNED:
                case TextureFormat.ETC2_RGBA8:
                case TextureFormat.ASTC_4x4:
                case TextureFormat.R8:
                case TextureFormat.ETC2_RGBA8Crunched:
                    return 1f;
                case TextureFormat.ARGB4444:
                case TextureFormat.RGB565:
                case TextureFormat.R16:
                case TextureFormat.RGBA4444:
                case TextureFormat.RHalf:
                case TextureFormat.RG16:
                    return 2f;
                case TextureFormat.RGB24:
                case TextureFormat.RGBA32:
                case TextureFormat.ARGB32:
                case TextureFormat.BGRA32:
                case TextureFormat.RGHalf:
                case TextureFormat.RFloat:
                    return 4f;
                case TextureFormat.DXT1:
                case TextureFormat.BC4:
                case TextureFormat.DXT1Crunched:
                case TextureFormat.PVRTC_RGB4:
                case TextureFormat.PVRTC_RGBA4:
                case TextureFormat.ETC_RGB4:
                case TextureFormat.EAC_R:
                case TextureFormat.EAC_R_SIGNED:
                case TextureFormat.ETC2_RGB:
                case TextureFormat.ETC2_RGBA1:
                case TextureFormat.ETC_RGB4Crunched:
                    return 0.5f;
                case TextureFormat.RGBAHalf:
                case TextureFormat.RGFloat:
                    return 8f;
                case TextureFormat.RGBAFloat:
                    return 16f;
                case TextureFormat.PVRTC_RGB2:
                case TextureFormat.PVRTC_RGBA2:
                case TextureFormat.ASTC_8x8:
                    return 0.25f;
                case TextureFormat.ASTC_5x5:
                    return 0.64f;
                case TextureFormat.ASTC_6x6:
                    return 0.445f;
                case TextureFormat.ASTC_10x10:
                    return 0.16f;
                case TextureFormat.ASTC_12x12:
                    return 0.11125f;
                default:
                    return 16f;
            }
        }
    }
}
