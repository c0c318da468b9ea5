// Stand-in for UnityEngine.Cubemap and CustomRenderTexture. A cubemap keeps its six square faces (+X, -X, +Y,
// -Y, +Z, -Z). A custom render texture initialised from a material draws the material's cubemap as a
// latitude-longitude panorama (what the cubemap-to-2D shaders do); another material texture is copied as is.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum CustomRenderTextureInitializationSource { TextureAndColor = 0, Material = 1 }
    public enum CustomRenderTextureUpdateMode { OnLoad = 0, Realtime = 1, OnDemand = 2 }

    public partial class Cubemap : Texture
    {
        readonly Texture2D[] faces = new Texture2D[6];

        public Cubemap(int width, TextureFormat format, bool mipChain)
        {
            this.width = height = width;
            for (var i = 0; i < 6; i++) faces[i] = new Texture2D(width, width, format, mipChain);
        }

        /// <summary>A cubemap from a horizontal strip of six faces, as the editor imports a 6:1 image.</summary>
        public static Cubemap FromStrip(Texture2D strip)
        {
            var size = strip.height;
            var cube = new Cubemap(size, TextureFormat.RGBA32, false);
            for (var f = 0; f < 6; f++) cube.faces[f].SetPixels(strip.GetPixels(f * size, 0, size, size));
            return cube;
        }

        /// <summary>The colour seen along a direction.</summary>
        internal Color Sample(Vector3 d)
        {
            float ax = Math.Abs(d.x), ay = Math.Abs(d.y), az = Math.Abs(d.z);
            int face; float u, v, m;
            if (ax >= ay && ax >= az) { m = ax; face = d.x > 0 ? 0 : 1; u = d.x > 0 ? -d.z : d.z; v = d.y; }
            else if (ay >= az) { m = ay; face = d.y > 0 ? 2 : 3; u = d.x; v = d.y > 0 ? -d.z : d.z; }
            else { m = az; face = d.z > 0 ? 4 : 5; u = d.z > 0 ? d.x : -d.x; v = d.y; }
            return faces[face].GetPixelBilinear((u / m + 1f) / 2f, (v / m + 1f) / 2f);
        }
    }

    public partial class CustomRenderTexture : RenderTexture
    {
        public CustomRenderTexture(int width, int height) : base(width, height, 0) { }

        public CustomRenderTextureInitializationSource initializationSource { get; set; }
        public Material initializationMaterial { get; set; }
        public CustomRenderTextureUpdateMode initializationMode { get; set; }
        public CustomRenderTextureUpdateMode updateMode { get; set; }
        public bool useMipMap { get; set; }
        public float updatePeriod { get; set; }

        public void Initialize()
        {
            if (initializationSource != CustomRenderTextureInitializationSource.Material || initializationMaterial == null) return;
            var source = initializationMaterial.GetTexturePropertyNames().Select(initializationMaterial.GetTexture).FirstOrDefault(t => t != null);
            if (source is Cubemap cube)
            {
                for (var y = 0; y < height; y++)
                    for (var x = 0; x < width; x++)
                    {
                        double lon = ((x + 0.5) / width - 0.5) * 2 * Math.PI, lat = ((y + 0.5) / height - 0.5) * Math.PI;
                        SetPixel(x, y, cube.Sample(new Vector3((float)(Math.Cos(lat) * Math.Sin(lon)), (float)Math.Sin(lat), (float)(Math.Cos(lat) * Math.Cos(lon)))));
                    }
            }
            else if (source != null) Graphics.Blit(source, this);
        }
    }
}
