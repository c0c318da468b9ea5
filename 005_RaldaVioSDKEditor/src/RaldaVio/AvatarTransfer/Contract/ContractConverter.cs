/*
 * Converts Unity math, colour, curve and gradient values to the contract's data types and back
 * through extension methods. Each pair copies the fields one to one in matching order, so a value
 * survives a round trip. Null curves and gradients become empty data objects rather than null.
 */
using System;
using System.Linq;
using UnityEngine;

namespace RaldaVio.AvatarTransfer.Contract
{
    /// <summary>
    /// 型変換用Extensionメソッド集
    /// </summary>
    internal static class ContractConverter
    {
        /// <summary>
        /// Vector2
        /// </summary>
        public static Vector2Data ToVector2Data(this Vector2 source)
        {
            return new Vector2Data(source.x, source.y);
        }

        /// <summary>
        /// Vector3
        /// </summary>
        public static Vector3Data ToVector3Data(this Vector3 source)
        {
            return new Vector3Data(source.x, source.y, source.z);
        }

        /// <summary>
        /// Vector4
        /// </summary>
        public static Vector4Data ToVector4Data(this Vector4 source)
        {
            return new Vector4Data(source.x, source.y, source.z, source.w);
        }

        /// <summary>
        /// Quaternion
        /// </summary>
        public static QuaternionData ToQuaternionData(this Quaternion source)
        {
            return new QuaternionData(source.x, source.y, source.z, source.w);
        }

        /// <summary>
        /// Color
        /// </summary>
        public static ColorData ToColorData(this Color source)
        {
            return new ColorData(source.r, source.g, source.b, source.a);
        }

        /// <summary>
        /// Bounds
        /// </summary>
        public static BoundsData ToBoundsData(this Bounds source)
        {
            // The data keeps half sizes (extents), not the full size.
            return new BoundsData
                {
                    Center = ToVector3Data(source.center),
                    Extents = ToVector3Data(source.extents)
                };
        }

        /// <summary>
        /// Vector2
        /// </summary>
        public static Vector2 ToVector2(this Vector2Data source)
        {
            return new Vector2(source.X, source.Y);
        }

        /// <summary>
        /// Vector3
        /// </summary>
        public static Vector3 ToVector3(this Vector3Data source)
        {
            return new Vector3(source.X, source.Y, source.Z);
        }

        /// <summary>
        /// Vector4
        /// </summary>
        public static Vector4 ToVector4(this Vector4Data source)
        {
            return new Vector4(source.X, source.Y, source.Z, source.W);
        }

        /// <summary>
        /// Quaternion
        /// </summary>
        public static Quaternion ToQuaternion(this QuaternionData source)
        {
            return new Quaternion(source.X, source.Y, source.Z, source.W);
        }

        /// <summary>
        /// Color
        /// </summary>
        /// <returns></returns>
        public static Color ToColor(this ColorData source)
        {
            return new Color(source.R, source.G, source.B, source.A);
        }

        /// <summary>
        /// Bounds
        /// </summary>
        public static Bounds ToBounds(this BoundsData source)
        {
            // The Bounds constructor takes a full size, so the stored extents are doubled.
            // Example: extents (2, 1, 1) give size (4, 2, 2), the same box that was saved.
            return new Bounds(
                source.Center.ToVector3()
                , source.Extents.ToVector3() * 2.0f
                );
        }

        /// <summary>
        /// AnimationCurve
        /// </summary>
        /// <returns></returns>
        public static AnimationCurveData ToAnimationCurveData(this AnimationCurve source)
        {
            AnimationCurveData result;

            // A null curve gives an empty AnimationCurveData, not null, so callers always get an
            // object back.
            if (source != null)
            {
                result = new AnimationCurveData();
                // The wrap modes and weighted mode are numeric enum casts, so a round trip keeps a
                // value only where the two enums share that number.
                result.PreWrapMode = (AnimationWrapType)source.preWrapMode;
                result.PostWrapMode = (AnimationWrapType)source.postWrapMode;

                var keys = source.keys;
                for (var index = 0; index < keys.Length; index++)
                {
                    var key = keys[index];
                    // Keys are added in curve order, so index i in the data list is key i of the
                    // source curve.
                    result.Keys.Add(
                        new KeyframeData()
                            {
                                Time = key.time,
                                Value = key.value,
                                InTangent = key.inTangent,
                                OutTangent = key.outTangent,
                                InWeight = key.inWeight,
                                OutWeight = key.outWeight,
                                WeightedMode = (FadeDirection)key.weightedMode
                            }
                    );
                }
            }
            else
            {
                result = new AnimationCurveData();
            }
            return result;
        }

        /// <summary>
        /// AnimationCurve
        /// </summary>
        public static AnimationCurve ToAnimationCurve(this AnimationCurveData source)
        {
            // The source must not be null; an empty key list gives a curve with no keys.
            var keyframes = new Keyframe[source.Keys.Count];

            for (var index = 0; index < keyframes.Length; index++)
            {
                var key = source.Keys[index];
                keyframes[index] = new Keyframe(
                    key.Time, key.Value, key.InTangent, key.OutTangent, key.InWeight, key.OutWeight
                    )
                        {
                            weightedMode = (WeightedMode)key.WeightedMode
                        };
            }
            // The wrap modes are cast back with the same numeric mapping used when saving.
            return new AnimationCurve(keyframes)
                {
                    preWrapMode = (WrapMode)source.PreWrapMode
                    , postWrapMode = (WrapMode)source.PostWrapMode
                };
        }

        public static GradientData ToGradientData(this Gradient source)
        {
            GradientData result;

            // A null gradient gives an empty GradientData; the colour and alpha keys are stored in
            // two separate lists.
            if (source != null)
            {
                result = new GradientData();
                result.Mode = (GradientBlendMode)source.mode;

                var colorKeys = source.colorKeys;
                for (var index = 0; index < colorKeys.Length; index++)
                {
                    var colorKey = colorKeys[index];
                    result.ColorKeys.Add(
                        new GradientColorKeyData()
                            {
                                Color = colorKey.color.ToColorData(),
                                Time = colorKey.time
                            }
                    );
                }

                var alphaKeys = source.alphaKeys;
                for (var alphaIndex = 0; alphaIndex < alphaKeys.Length; alphaIndex++)
                {
                    var alphaKey = alphaKeys[alphaIndex];
                    result.AlphaKeys.Add(
                        new GradientAlphaKeyData()
                            {
                                Alpha = alphaKey.alpha,
                                Time = alphaKey.time
                            }
                    );
                }
            }
            else
            {
                result = new GradientData();
            }
            return result;
        }

        public static Gradient ToGradient(this GradientData source)
        {
            var result = new Gradient
                {
                    mode = (GradientMode)source.Mode
                };
            // SetKeys is skipped when either list is empty, so the result keeps the default keys a
            // new Gradient starts with and only its mode is taken from the data.
            if (source.ColorKeys.Count <= 0 || source.AlphaKeys.Count <= 0)
            {
                return result;
            }
            // The colour and alpha keys are set together in one call, each list in its stored
            // order.
            result.SetKeys(
                source.ColorKeys.Select(key => new GradientColorKey(key.Color.ToColor(), key.Time)).ToArray(),
                source.AlphaKeys.Select(key => new GradientAlphaKey(key.Alpha, key.Time)).ToArray());
            return result;
        }
    }
}
