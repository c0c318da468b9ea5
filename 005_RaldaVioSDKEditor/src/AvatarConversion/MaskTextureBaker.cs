/*
 * Bakes a decoded source texture into a one-channel mask, capping each side at 4096 and sampling
 * the source once at each output pixel's centre. Each sample is reduced to one value from the
 * chosen channel, optionally inverted, and stored either as alpha over white (Alpha layout) or as
 * equal grey RGB.
 */
using RaldaVio.AvatarTransfer.Contract;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class MaskTextureBaker
    {
        private const int MAX_SIZE = 4096;
        private float GetChannelValue(Color sample, TextureChannel channel)
        {
            switch (channel)
            {
                case TextureChannel.Green:
                    return sample.g;

                case TextureChannel.Blue:
                    return sample.b;

                case TextureChannel.Alpha:
                    return sample.a;

                case TextureChannel.Rgba:
                    // Alpha-weighted mean of RGB; for example, (1, 0.5, 0) with alpha 0.5 gives
                    // 0.5 × 0.5 = 0.25.
                    return ((sample.r + sample.g + sample.b) / 3f) * sample.a;
            }

            // Red, and any channel value not matched above, reads the red component.
            return sample.r;
        }
        public Texture2D Bake(DecodedTexture source, TextureChannel channel, bool isInverted, MaskTextureLayout layout)
        {
            int width = GetBakedSize(source.Width);
            int height = GetBakedSize(source.Height);
            Color32[] pixels = new Color32[width * height];
            bool hasAlphaChannel = layout == MaskTextureLayout.Alpha;
            for (int i = 0; i < height; i++)
            {
                // Samples at pixel centres, so with height 4 row 0 reads v = 0.125.
                float v = (i + 0.5f) / height;
                for (int j = 0; j < width; j++)
                {
                    float value = GetChannelValue(source.Sample((j + 0.5f) / width, v), channel);

                    if (isInverted)
                        value = 1f - value;
                    // Clamping before scaling keeps the byte cast in range, so an inverted or
                    // averaged 1.2 becomes 255.
                    byte level = (byte)Mathf.RoundToInt(Mathf.Clamp01(value) * 255f);
                    pixels[i * width + j] = (hasAlphaChannel ? new Color32(255, 255, 255, level) : new Color32(level, level, level, 255));
                }
            }
            // The texture is linear with no mipmaps, so Apply(false) only uploads the single
            // level.
            Texture2D texture = new Texture2D(width, height, hasAlphaChannel ? TextureFormat.RGBA32 : TextureFormat.RGB24, false, true);
            texture.SetPixels32(pixels);
            texture.Apply(false);
            return texture;
        }
        /// <summary>
        /// Each axis is capped on its own, so 8192×2048 becomes 4096×2048 and the aspect ratio is
        /// not kept.
        /// </summary>
        public int GetBakedSize(int sourceSize) => Mathf.Min(sourceSize, MAX_SIZE);
    }
}
