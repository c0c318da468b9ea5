// Stand-in for UnityEngine.Material and Shader: Shader.Find gives a shader of that name; a shader declares each
// property its materials were given; a material keeps its property values, keywords, tags and render queue.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShaderPropertyType { Color, Vector, Float, Range, Texture, Int }

    [Flags]
    public enum ShaderPropertyFlags
    {
        None = 0, HideInInspector = 1, PerRendererData = 2, NoScaleOffset = 4, Normal = 8, HDR = 16, Gamma = 32,
        NonModifiableTextureData = 64, MainTexture = 128, MainColor = 256
    }

    public enum CullMode { Off, Front, Back }
    public enum BlendMode { Zero, One, DstColor, SrcColor, OneMinusDstColor, SrcAlpha, OneMinusSrcColor, DstAlpha, OneMinusDstAlpha, SrcAlphaSaturate, OneMinusSrcAlpha }
    public enum RenderQueue { Background = 1000, Geometry = 2000, AlphaTest = 2450, GeometryLast = 2500, Transparent = 3000, Overlay = 4000 }
}

namespace UnityEngine
{
    [Flags]
    public enum MaterialGlobalIlluminationFlags { None = 0, RealtimeEmissive = 1, BakedEmissive = 2, AnyEmissive = 3, EmissiveIsBlack = 4 }

    public sealed partial class Shader : Object
    {
        [Serializable]
        internal class Property
        {
            public string name, description;
            public ShaderPropertyType type;
            public ShaderPropertyFlags flags;
            public string[] attributes = new string[0];
            public float defaultValue;
        }

        static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();
        static readonly List<string> ids = new List<string>();
        internal readonly List<Property> properties = new List<Property>();

        Shader() { }

        /// <summary>The shader of that name (one instance per name).</summary>
        public static Shader Find(string name)
        {
            // Any non-empty name gives a shader here, created on first request, whereas Unity's
            // Shader.Find gives null for a name that no loaded shader has.
            if (string.IsNullOrEmpty(name)) return null;
            lock (byName)
            {
                if (!byName.TryGetValue(name, out var s) || !s) byName[name] = s = new Shader { name = name };
                return s;
            }
        }

        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                var i = ids.IndexOf(name);
                if (i < 0) { ids.Add(name); i = ids.Count - 1; }
                return i;
            }
        }
        internal static string IDToName(int id) { lock (ids) return id >= 0 && id < ids.Count ? ids[id] : null; }

        /// <summary>
        /// This is always true here, whereas Unity reports false when the shader cannot run on the
        /// current hardware.
        /// </summary>
        public bool isSupported => true;
        public int renderQueue { get; set; } = (int)RenderQueue.Geometry;

        /// <summary>
        /// A property is added to a shader here when a material using it first sets a value of that
        /// name, taking the type of that first set, whereas Unity shaders declare their properties
        /// in shader code.
        /// </summary>
        internal Property Declare(string name, ShaderPropertyType type)
        {
            var p = properties.FirstOrDefault(x => x.name == name);
            if (p == null) properties.Add(p = new Property { name = name, description = name, type = type, flags = name == "_BumpMap" ? ShaderPropertyFlags.Normal : ShaderPropertyFlags.None });
            return p;
        }

        public int GetPropertyCount() => properties.Count;
        public string GetPropertyName(int index) => properties[index].name;
        public string GetPropertyDescription(int index) => properties[index].description;
        public ShaderPropertyType GetPropertyType(int index) => properties[index].type;
        public ShaderPropertyFlags GetPropertyFlags(int index) => properties[index].flags;
        public string[] GetPropertyAttributes(int index) => (string[])properties[index].attributes.Clone();
        public int FindPropertyIndex(string name) => properties.FindIndex(p => p.name == name);
        public float GetPropertyDefaultFloatValue(int index) => properties[index].defaultValue;
        public int GetPropertyDefaultIntValue(int index) => (int)properties[index].defaultValue;
    }

    public partial class Material : Object
    {
        [Serializable]
        internal class Value
        {
            public string name;
            public ShaderPropertyType type;
            public Color color;
            public float number;
            public Texture texture;
            public Vector2 scale = Vector2.one, offset;
        }

        Shader shader_;
        List<Value> values = new List<Value>();
        List<string> keywords = new List<string>();
        List<string> tags = new List<string>();
        int renderQueue_ = -1;

        Material() { }
        public Material(Shader shader) { shader_ = shader; name = ""; }
        public Material(Material source)
        {
            shader_ = source.shader_;
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get => shader_; set => shader_ = value; }
        public int renderQueue { get => renderQueue_ >= 0 ? renderQueue_ : shader_?.renderQueue ?? 2000; set => renderQueue_ = value; }
        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; } = MaterialGlobalIlluminationFlags.EmissiveIsBlack;
        public bool enableInstancing { get; set; }
        public bool doubleSidedGI { get; set; }
        public string[] shaderKeywords { get => keywords.ToArray(); set => keywords = (value ?? new string[0]).ToList(); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public void CopyPropertiesFromMaterial(Material m)
        {
            values = m.values.Select(v => new Value { name = v.name, type = v.type, color = v.color, number = v.number, texture = v.texture, scale = v.scale, offset = v.offset }).ToList();
            keywords = m.keywords.ToList();
            tags = m.tags.ToList();
            renderQueue_ = m.renderQueue_;
            globalIlluminationFlags = m.globalIlluminationFlags;
        }

        Value Find(string n) => values.FirstOrDefault(v => v.name == n);
        Value Get(string n, ShaderPropertyType type)
        {
            shader_?.Declare(n, type);
            var v = Find(n);
            if (v == null) values.Add(v = new Value { name = n, type = type, color = type == ShaderPropertyType.Color ? Color.white : default });
            return v;
        }
        ShaderPropertyType? TypeOf(string n) => Find(n)?.type ?? shader_?.properties.FirstOrDefault(p => p.name == n)?.type;

        public bool HasProperty(string n) => TypeOf(n) != null;
        public bool HasProperty(int id) => HasProperty(Shader.IDToName(id));
        public bool HasColor(string n) => TypeOf(n) == ShaderPropertyType.Color;
        public bool HasFloat(string n) => TypeOf(n) is ShaderPropertyType t && (t == ShaderPropertyType.Float || t == ShaderPropertyType.Range);
        public bool HasInt(string n) => TypeOf(n) == ShaderPropertyType.Int;
        public bool HasInteger(string n) => HasInt(n);
        public bool HasTexture(string n) => TypeOf(n) == ShaderPropertyType.Texture;
        public bool HasVector(string n) => TypeOf(n) == ShaderPropertyType.Vector || HasColor(n);

        public Color GetColor(string n) => Find(n)?.color ?? default;
        public Color GetColor(int id) => GetColor(Shader.IDToName(id));
        public void SetColor(string n, Color c) => Get(n, ShaderPropertyType.Color).color = c;
        public void SetColor(int id, Color c) => SetColor(Shader.IDToName(id), c);
        public Vector4 GetVector(string n) { var c = GetColor(n); return new Vector4(c.r, c.g, c.b, c.a); }
        public void SetVector(string n, Vector4 v) => Get(n, TypeOf(n) == ShaderPropertyType.Color ? ShaderPropertyType.Color : ShaderPropertyType.Vector).color = new Color(v.x, v.y, v.z, v.w);
        public float GetFloat(string n) => Find(n)?.number ?? 0f;
        public float GetFloat(int id) => GetFloat(Shader.IDToName(id));
        public void SetFloat(string n, float f) => Get(n, TypeOf(n) ?? ShaderPropertyType.Float).number = f;
        public void SetFloat(int id, float f) => SetFloat(Shader.IDToName(id), f);
        public int GetInt(string n) => (int)GetFloat(n);
        public int GetInteger(string n) => GetInt(n);
        public void SetInt(string n, int i) => Get(n, TypeOf(n) ?? ShaderPropertyType.Int).number = i;
        public void SetInteger(string n, int i) => SetInt(n, i);
        public Texture GetTexture(string n) => Find(n)?.texture;
        public Texture GetTexture(int id) => GetTexture(Shader.IDToName(id));
        public void SetTexture(string n, Texture t) => Get(n, ShaderPropertyType.Texture).texture = t;
        public void SetTexture(int id, Texture t) => SetTexture(Shader.IDToName(id), t);
        public Vector2 GetTextureScale(string n) => Find(n)?.scale ?? Vector2.one;
        public void SetTextureScale(string n, Vector2 s) => Get(n, ShaderPropertyType.Texture).scale = s;
        public Vector2 GetTextureOffset(string n) => Find(n)?.offset ?? Vector2.zero;
        public void SetTextureOffset(string n, Vector2 o) => Get(n, ShaderPropertyType.Texture).offset = o;
        public string[] GetTexturePropertyNames() =>
            (shader_?.properties.Where(p => p.type == ShaderPropertyType.Texture).Select(p => p.name) ?? new string[0])
            .Union(values.Where(v => v.type == ShaderPropertyType.Texture).Select(v => v.name)).ToArray();
        public void GetTexturePropertyNames(List<string> result) { result.Clear(); result.AddRange(GetTexturePropertyNames()); }

        public bool IsKeywordEnabled(string k) => keywords.Contains(k);
        public void EnableKeyword(string k) { if (!keywords.Contains(k)) keywords.Add(k); }
        public void DisableKeyword(string k) => keywords.Remove(k);

        public string GetTag(string tag, bool searchFallbacks) => GetTag(tag, searchFallbacks, "");
        /// <summary>
        /// The searchFallbacks argument is ignored and only tags set with SetOverrideTag are found,
        /// whereas Unity also looks up the tags of the material's shader.
        /// </summary>
        public string GetTag(string tag, bool searchFallbacks, string defaultValue)
        {
            var i = tags.IndexOf(tag);
            return i >= 0 && i % 2 == 0 && i + 1 < tags.Count ? tags[i + 1] : defaultValue;
        }
        public void SetOverrideTag(string tag, string val)
        {
            for (var i = 0; i + 1 < tags.Count; i += 2)
                if (tags[i] == tag) { tags[i + 1] = val; return; }
            tags.Add(tag); tags.Add(val);
        }
    }
}
