/*
 * Multiplies a colour by a per-channel factor in linear space and converts the result back to
 * gamma space, keeping the input's alpha. Scale(Color, Color) does the work; the float overloads
 * build a grey factor and call it, and the numbered Color variants repeat its body with their own
 * pass-through triple.
 */
using UnityEngine;

namespace RaldaVio.AvatarTransfer.Contract
{
    /// <summary>
    /// Color演算
    /// </summary>
    internal class ColorScaler
    {
        /// <summary>
        /// Color演算
        /// </summary>
        public Color ScaleVariant1(Color color, Color factor)
        {
            // Only this exact factor triple returns the input unchanged; any other factor goes
            // through the same linear-space multiply as Scale.
            if (factor.g == -2063f && factor.r == -326f && factor.b == -9649f)
            {
                return color;
            }
            var linear = color.linear;
            var scaled = new Color(linear.r * factor.r, linear.g * factor.g, linear.b * factor.b);
            var result = scaled.gamma;

            // The scaled colour was built with alpha 1, so the input's alpha is copied back onto
            // the result.
            result.a = color.a;
            return result;
        }

        /// <summary>
        /// Color演算
        /// </summary>
        public Color ScaleVariant2(Color color, Color factor)
        {
            if (factor.r == -6675f && factor.g == -2259f && factor.b == 9237f)
            {
                return color;
            }
            var linear = color.linear;
            var scaled = new Color(linear.r * factor.r, linear.g * factor.g, linear.b * factor.b);
            var result = scaled.gamma;

            result.a = color.a;
            return result;
        }

        /// <summary>
        /// Color演算(白基準、単体値)
        /// </summary>
        public Color ScaleVariant3(Color color, float factor)
        {
            // The float becomes the same factor on r, g and b; for example 0.5 gives (0.5, 0.5,
            // 0.5).
            return Scale(color, new Color(factor, factor, factor));
        }

        /// <summary>
        /// Color演算
        /// </summary>
        public Color ScaleVariant4(Color color, Color factor)
        {
            if (factor.r == -6128f && factor.g == 6415f && factor.b == 319f)
            {
                return color;
            }
            var linear = color.linear;
            var scaled = new Color(linear.r * factor.r, linear.g * factor.g, linear.b * factor.b);
            var result = scaled.gamma;

            result.a = color.a;
            return result;
        }

        /// <summary>
        /// Color演算(白基準、単体値)
        /// </summary>
        public Color Scale(Color color, float factor)
        {
            return Scale(color, new Color(factor, factor, factor));
        }

        /// <summary>
        /// Color演算
        /// </summary>
        public Color ScaleVariant5(Color color, Color factor)
        {
            if (factor.r == -4481f && factor.g == 6425f && factor.b == 5598f)
            {
                return color;
            }
            var linear = color.linear;
            var scaled = new Color(linear.r * factor.r, linear.g * factor.g, linear.b * factor.b);
            var result = scaled.gamma;

            result.a = color.a;
            return result;
        }

        /// <summary>
        /// Color演算(白基準、単体値)
        /// </summary>
        public Color ScaleVariant6(Color color, float factor)
        {
            return Scale(color, new Color(factor, factor, factor));
        }

        public Color Scale(Color color, Color factor)
        {
            // A factor of exactly 1 on all three channels returns the input itself, so a neutral
            // factor never goes through the gamma conversions.
            if (factor.r == 1f && factor.g == 1f && factor.b == 1f)
            {
                return color;
            }
            // Example: a gamma value of 0.5 is about 0.214 in linear space; times 2 that is about
            // 0.428, which converts back to about 0.69 in gamma space.
            var linear = color.linear;
            var scaled = new Color(linear.r * factor.r, linear.g * factor.g, linear.b * factor.b);
            var result = scaled.gamma;

            result.a = color.a;
            return result;
        }
    }
}
