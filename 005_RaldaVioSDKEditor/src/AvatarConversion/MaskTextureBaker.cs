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
                    return ((sample.r + sample.g + sample.b) / 3f) * sample.a;
            }

            return sample.r;
        }
        public Texture2D Bake(DecodedTexture source, TextureChannel channel, bool isInverted, MaskTextureLayout layout)
        {
            int num = GetBakedSize(source.Width);
            int num2 = GetBakedSize(source.Height);
            Color32[] array = new Color32[num * num2];
            bool hasAlphaChannel = layout == MaskTextureLayout.Alpha;
            for (int i = 0; i < num2; i++)
            {
                float v = (i + 0.5f) / num2;
                for (int j = 0; j < num; j++)
                {
                    float num3 = GetChannelValue(source.Sample((j + 0.5f) / num, v), channel);

                    if (isInverted)
                        num3 = 1f - num3;
                    byte b = (byte)Mathf.RoundToInt(Mathf.Clamp01(num3) * 255f);
                    array[i * num + j] = (hasAlphaChannel ? new Color32(255, 255, 255, b) : new Color32(b, b, b, 255));
                }
            }
            Texture2D val = new Texture2D(num, num2, hasAlphaChannel ? TextureFormat.RGBA32 : TextureFormat.RGB24, false, true);
            val.SetPixels32(array);
            val.Apply(false);
            return val;
        }
        public int GetBakedSize(int sourceSize) => Mathf.Min(sourceSize, MAX_SIZE);
    }
}
