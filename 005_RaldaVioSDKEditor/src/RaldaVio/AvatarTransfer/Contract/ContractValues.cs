/*
 * Plain value records for vectors, a quaternion, colors, animation curve keys and gradient keys,
 * with no UnityEngine dependency, so the JSON contract carries bare float fields such as X, Y, Z,
 * W or R, G, B, A. The small ones are structs, so an absent key reads as all zeros instead of
 * null; AnimationCurveData and GradientData are classes whose key lists start empty.
 */
using System;
using System.Collections.Generic;

namespace RaldaVio.AvatarTransfer.Contract
{
    [Serializable]
    internal struct Vector2Data
    {
        public float X;
        public float Y;

        public Vector2Data(float x, float y) { X = x; Y = y; }
    }

    [Serializable]
    internal struct Vector3Data
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3Data(float x, float y, float z) { X = x; Y = y; Z = z; }
    }

    [Serializable]
    internal struct Vector4Data
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4Data(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
    }

    /// <summary>
    /// An absent or default QuaternionData is (0,0,0,0), not the identity rotation (0,0,0,1).
    /// </summary>
    [Serializable]
    internal struct QuaternionData
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public QuaternionData(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
    }

    [Serializable]
    internal struct ColorData
    {
        public float R;
        public float G;
        public float B;
        public float A;

        public ColorData(float r, float g, float b, float a) { R = r; G = g; B = b; A = a; }
    }

    [Serializable]
    internal struct KeyframeData
    {
        public float Time;
        public float Value;
        public float InTangent;
        public float OutTangent;
        public float InWeight;
        public float OutWeight;
        public FadeDirection WeightedMode;
    }

    [Serializable]
    internal class AnimationCurveData
    {
        public AnimationWrapType PreWrapMode;
        public AnimationWrapType PostWrapMode;
        /// <summary>
        /// Keys start as an empty list, so a curve whose JSON omits Keys has zero keys instead of
        /// null.
        /// </summary>
        public List<KeyframeData> Keys = new List<KeyframeData>();
    }

    [Serializable]
    internal struct GradientColorKeyData
    {
        public ColorData Color;
        public float Time;
    }

    [Serializable]
    internal struct GradientAlphaKeyData
    {
        public float Alpha;
        public float Time;
    }

    [Serializable]
    internal class GradientData
    {
        public GradientBlendMode Mode;
        public List<GradientColorKeyData> ColorKeys = new List<GradientColorKeyData>();
        public List<GradientAlphaKeyData> AlphaKeys = new List<GradientAlphaKeyData>();
    }
}
