using System;
using System.Linq;
using UnityEngine;

namespace RaldaVio.AvatarTransfer.Contract
{
    /// <summary>
    /// 型変換用Extensionメソッド集
    /// </summary>
    internal static class ネ
    {
        /// <summary>
        /// Vector2
        /// </summary>
        public static ö ó(this Vector2 source)
        {
            return new ö(source.x, source.y);
        }

        /// <summary>
        /// Vector3
        /// </summary>
        public static 方 J(this Vector3 source)
        {
            return new 方(source.x, source.y, source.z);
        }

        /// <summary>
        /// Vector4
        /// </summary>
        public static d ぬ(this Vector4 source)
        {
            return new d(source.x, source.y, source.z, source.w);
        }

        /// <summary>
        /// Quaternion
        /// </summary>
        public static т 要(this Quaternion source)
        {
            return new т(source.x, source.y, source.z, source.w);
        }

        /// <summary>
        /// Color
        /// </summary>
        public static ウ О(this Color source)
        {
            return new ウ(source.r, source.g, source.b, source.a);
        }

        /// <summary>
        /// Bounds
        /// </summary>
        public static 在 ґ(this Bounds source)
        {
            return new 在
                {
                    Center = J(source.center),
                    Extents = J(source.extents)
                };
        }

        /// <summary>
        /// Vector2
        /// </summary>
        public static Vector2 成(this ö source)
        {
            return new Vector2(source.X, source.Y);
        }

        /// <summary>
        /// Vector3
        /// </summary>
        public static Vector3 间(this 方 source)
        {
            return new Vector3(source.X, source.Y, source.Z);
        }

        /// <summary>
        /// Vector4
        /// </summary>
        public static Vector4 ú(this d source)
        {
            return new Vector4(source.X, source.Y, source.Z, source.W);
        }

        /// <summary>
        /// Quaternion
        /// </summary>
        public static Quaternion Μ(this т source)
        {
            return new Quaternion(source.X, source.Y, source.Z, source.W);
        }

        /// <summary>
        /// Color
        /// </summary>
        /// <returns></returns>
        public static Color 二(this ウ source)
        {
            return new Color(source.R, source.G, source.B, source.A);
        }

        /// <summary>
        /// Bounds
        /// </summary>
        public static Bounds タ(this 在 source)
        {
            return new Bounds(
                source.Center.间()
                , source.Extents.间() * 2.0f
                );
        }

        /// <summary>
        /// AnimationCurve
        /// </summary>
        /// <returns></returns>
        public static ο の(this AnimationCurve source)
        {
            ο result;

            if (source != null)
            {
                result = new ο();
                result.PreWrapMode = source.preWrapMode;
                result.PostWrapMode = source.postWrapMode;

                var keys = source.keys;
                for (var index = 0; index < keys.Length; index++)
                {
                    var key = keys[index];
                    result.Keys.Add(
                        new В()
                            {
                                Time = key.time,
                                Value = key.value,
                                InTangent = key.inTangent,
                                OutTangent = key.outTangent,
                                InWeight = key.inWeight,
                                OutWeight = key.outWeight,
                                WeightedMode = key.weightedMode
                            }
                    );
                }
            }
            else
            {
                result = new ο();
            }
            return result;
        }

        /// <summary>
        /// AnimationCurve
        /// </summary>
        public static AnimationCurve 时(this ο source)
        {
            var keyframes = new Keyframe[source.Keys.Count];

            for (var index = 0; index < keyframes.Length; index++)
            {
                var key = source.Keys[index];
                keyframes[index] = new Keyframe(
                    key.Time, key.Value, key.InTangent, key.OutTangent, key.InWeight, key.OutWeight
                    )
                        {
                            weightedMode = key.WeightedMode
                        };
            }
            return new AnimationCurve(keyframes)
                {
                    preWrapMode = source.PreWrapMode
                    , postWrapMode = source.PostWrapMode
                };
        }

        public static Ж Ï(this Gradient source)
        {
            Ж result;

            if (source != null)
            {
                result = new Ж();
                result.Mode = source.mode;

                var colorKeys = source.colorKeys;
                for (var index = 0; index < colorKeys.Length; index++)
                {
                    var colorKey = colorKeys[index];
                    result.ColorKeys.Add(
                        new 的()
                            {
                                Color = colorKey.color.О(),
                                Time = colorKey.time
                            }
                    );
                }

                var alphaKeys = source.alphaKeys;
                for (var alphaIndex = 0; alphaIndex < alphaKeys.Length; alphaIndex++)
                {
                    var alphaKey = alphaKeys[alphaIndex];
                    result.AlphaKeys.Add(
                        new く()
                            {
                                Alpha = alphaKey.alpha,
                                Time = alphaKey.time
                            }
                    );
                }
            }
            else
            {
                result = new Ж();
            }
            return result;
        }

        public static Gradient 这(this Ж source)
        {
            var result = new Gradient
                {
                    mode = source.Mode
                };
            if (source.ColorKeys.Count <= 0 || source.AlphaKeys.Count <= 0)
            {
                return result;
            }
            result.SetKeys(
                source.ColorKeys.Select(key => new GradientColorKey(key.Color.二(), key.Time)).ToArray(),
                source.AlphaKeys.Select(key => new GradientAlphaKey(key.Alpha, key.Time)).ToArray());
            return result;
        }
    }
}
