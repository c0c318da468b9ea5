// Stand-in for the members the avatar converter calls on UnityEngine's maths, shader, material and mesh types:
// colour-space conversion, unclamped colour lerp, Quaternion.ToAngleAxis, shader property ids, local keywords,
// and the mesh's vertex-attribute queries (VertexAttribute, VertexAttributeFormat) over the data the mesh keeps.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum VertexAttribute { Position, Normal, Tangent, Color, TexCoord0, TexCoord1, TexCoord2, TexCoord3, TexCoord4, TexCoord5, TexCoord6, TexCoord7, BlendWeight, BlendIndices }
    public enum VertexAttributeFormat { Float32, Float16, UNorm8, SNorm8, UNorm16, SNorm16, UInt8, SInt8, UInt16, SInt16, UInt32, SInt32 }

    public struct LocalKeyword
    {
        /// <summary>
        /// Here isValid needs only a shader and a non-empty name, even a name the shader lacks.
        /// Unity marks such a keyword invalid.
        /// </summary>
        public LocalKeyword(Shader shader, string name) { this.name = name; isValid = shader != null && !string.IsNullOrEmpty(name); }
        public string name { get; }
        public bool isValid { get; }
    }
}

namespace UnityEngine
{
    public static partial class Mathf
    {
        public static float GammaToLinearSpace(float value) => new Color(value, value, value).linear.r;
        public static float LinearToGammaSpace(float value) => new Color(value, value, value).gamma.r;
    }

    public partial struct Color
    {
        public static Color LerpUnclamped(Color a, Color b, float t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }

    public partial struct Quaternion
    {
        /// <summary>The rotation as an angle in degrees (0..360) around a unit axis.</summary>
        public void ToAngleAxis(out float angle, out Vector3 axis)
        {
            var length = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
            var cw = Math.Max(-1f, Math.Min(1f, w / length));
            angle = (float)(2 * Math.Acos(cw) * Mathf.Rad2Deg);
            var s = (float)Math.Sqrt(1 - cw * cw);
            axis = s < 1e-6f ? Vector3.right : new Vector3(x / length / s, y / length / s, z / length / s);
        }
    }

    public sealed partial class Shader
    {
        public int GetPropertyNameId(int index) => PropertyToID(properties[index].name);
    }

    public partial class Material
    {
        public void SetKeyword(ref LocalKeyword keyword, bool value)
        {
            if (value) EnableKeyword(keyword.name);
            else DisableKeyword(keyword.name);
        }
    }

    public sealed partial class Mesh
    {
        bool colorsAre8Bit;

        public bool HasVertexAttribute(VertexAttribute attribute)
        {
            switch (attribute)
            {
                case VertexAttribute.Position: return vertices_.Length > 0;
                case VertexAttribute.Normal: return normals_.Length > 0;
                case VertexAttribute.Tangent: return tangents_.Length > 0;
                case VertexAttribute.Color: return colors_.Length > 0;
                case VertexAttribute.BlendWeight: case VertexAttribute.BlendIndices: return boneWeights_.Length > 0;
            }
            var channel = attribute - VertexAttribute.TexCoord0;
            // TexCoord4 to TexCoord7 always report false here, though Unity meshes can hold eight
            // UV channels.
            return channel < 4 && Channel(channel).Length > 0;
        }

        /// <summary>Colours set as Color32 are stored as 8-bit values, the other attributes as 32-bit floats.</summary>
        public VertexAttributeFormat GetVertexAttributeFormat(VertexAttribute attribute) =>
            attribute == VertexAttribute.Color && colorsAre8Bit ? VertexAttributeFormat.UNorm8 : VertexAttributeFormat.Float32;

        /// <summary>Components per vertex; for UV channels the fewest that hold the stored values.</summary>
        public int GetVertexAttributeDimension(VertexAttribute attribute)
        {
            switch (attribute)
            {
                case VertexAttribute.Position: case VertexAttribute.Normal: return 3;
                case VertexAttribute.Tangent: case VertexAttribute.Color: case VertexAttribute.BlendWeight: case VertexAttribute.BlendIndices: return 4;
            }
            var uv = Channel(attribute - VertexAttribute.TexCoord0);
            // The UV size is guessed from the values, so Vector4 UVs whose z and w are all zero
            // report 2. Unity keeps the size they were set with.
            return uv.Any(v => v.w != 0) ? 4 : uv.Any(v => v.z != 0) ? 3 : 2;
        }

        public void GetTangents(List<Vector4> tangents) { tangents.Clear(); tangents.AddRange(tangents_); }
        public void GetColors(List<Color> colors) { colors.Clear(); colors.AddRange(colors_); }
        public void GetColors(List<Color32> colors) { colors.Clear(); colors.AddRange(colors_.Select(c => (Color32)c)); }
        public uint GetBaseVertex(int submesh) => (uint)subMeshes[submesh].baseVertex;
        public int[] GetIndices(int submesh, bool applyBaseVertex) => applyBaseVertex ? GetIndices(submesh) : (int[])subMeshes[submesh].indices.Clone();
    }
}
