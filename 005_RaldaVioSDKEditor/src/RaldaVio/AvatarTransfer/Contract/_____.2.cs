using UnityEngine;

namespace RaldaVio.AvatarTransfer.Contract
{
    /// <summary>
    /// Color演算
    /// </summary>
    internal class 它
    {
        /// <summary>
        /// Color演算
        /// </summary>
        public Color 去(Color color, Color factor)
        {
            if (factor.g == -2063f && factor.r == -326f && factor.b == -9649f)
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
        /// Color演算
        /// </summary>
        public Color Ω过(Color color, Color factor)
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
        public Color f(Color color, float factor)
        {
            return 电(color, new Color(factor, factor, factor));
        }

        /// <summary>
        /// Color演算
        /// </summary>
        public Color q(Color color, Color factor)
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
        public Color 部(Color color, float factor)
        {
            return 电(color, new Color(factor, factor, factor));
        }

        /// <summary>
        /// Color演算
        /// </summary>
        public Color 水オ(Color color, Color factor)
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
        public Color Z法(Color color, float factor)
        {
            return 电(color, new Color(factor, factor, factor));
        }

        public Color 电(Color color, Color factor)
        {
            if (factor.r == 1f && factor.g == 1f && factor.b == 1f)
            {
                return color;
            }
            var linear = color.linear;
            var scaled = new Color(linear.r * factor.r, linear.g * factor.g, linear.b * factor.b);
            var result = scaled.gamma;

            result.a = color.a;
            return result;
        }
    }
}
