// Stand-in for UnityEngine.Light, RenderSettings, LightmapSettings/LightmapData and ReflectionProbe: what the
// scene holds (light type, skybox, lightmaps, baked probe textures); nothing is lit or baked.
namespace UnityEngine
{
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Rectangle = 3, Disc = 4 }

    public partial class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
    }

    public static partial class RenderSettings
    {
        public static Material skybox { get; set; }
        public static Texture customReflectionTexture { get; set; }
    }

    public partial class LightmapData
    {
        public Texture2D lightmapColor { get; set; }
        public Texture2D lightmapDir { get; set; }
        public Texture2D shadowMask { get; set; }
    }

    public static partial class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
    }

    public partial class ReflectionProbe : Behaviour
    {
        public Texture customBakedTexture { get; set; }
    }
}
