/*
 * Draws one texture over another of the same size with the standard alpha "over" operation and
 * returns a new texture, leaving both inputs unchanged.
 */
using System;
using UnityEngine;

namespace RaldaVio.SDK.Helpers
{
    public static class ImageHelper
    {
        public static Texture2D AlphaBlend(this Texture2D aBottom, Texture2D aTop)
        {
            // Pixels are paired by array index, which only lines up when both textures have the
            // same dimensions.
            if (aBottom.width != aTop.width || aBottom.height != aTop.height)
                throw new InvalidOperationException("Textures should be the same size to blend them");
            Color[] bottomC = aBottom.GetPixels();
            Color[] topC = aTop.GetPixels();
            int len = bottomC.Length;
            Color[] res = new Color[len];
            for (int i = 0; i < len; i++)
            {
                Color T = topC[i];
                Color B = bottomC[i];
                float aB = B.a;
                float ia = 1f - T.a;
                float alpha = T.a + ia * aB;
                // Each colour is weighted by its alpha and the sum is divided by the result alpha.
                // For example, half-transparent red over opaque blue gives alpha 1 and colour
                // (0.5, 0, 0.5).
                Color col = alpha > 0f ? (T * T.a + B * aB * ia) / alpha : Color.clear;
                col.a = alpha;
                res[i] = col;
            }
            var result = new Texture2D(aTop.width, aTop.height);
            result.SetPixels(res);
            result.Apply();
            return result;
        }
    }
}
