// Stand-in for UnityEngine.Texture2D: keeps its pixels (RGBA floats) in memory.
using System;

namespace UnityEngine
{
    public partial class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public bool isReadable { get; set; } = true;
        public bool alphaIsTransparency { get; set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height, format, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear)
        {
            this.width = Math.Max(1, width);
            this.height = Math.Max(1, height);
            this.format = format;
            mipmapCount = mipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(this.width, this.height), 2)) : 1;
            pixels = new Color[this.width * this.height];
        }
        public Texture2D(int width, int height, TextureFormat format, int mipCount, bool linear) : this(width, height, format, mipCount > 1, linear) { }

        /// <summary>
        /// Builds a new 4x4 texture on every read, whereas Unity returns one shared built-in
        /// texture.
        /// </summary>
        public static Texture2D whiteTexture { get { var t = new Texture2D(4, 4); t.SetPixels(Filled(16, Color.white)); return t; } }
        public static Texture2D blackTexture { get { var t = new Texture2D(4, 4); t.SetPixels(Filled(16, Color.black)); return t; } }
        static Color[] Filled(int n, Color c) { var a = new Color[n]; for (var i = 0; i < n; i++) a[i] = c; return a; }

        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge, whereas Unity clamps or repeats
        /// them according to wrapMode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        /// <summary>
        /// Samples the nearest pixel with no filtering, unlike Unity, which blends the four
        /// surrounding pixels.
        /// </summary>
        public Color GetPixelBilinear(float u, float v) => GetPixel((int)(u * (width - 1) + 0.5f), (int)(v * (height - 1) + 0.5f));
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public Color[] GetPixels() => (Color[])pixels.Clone();
        /// <summary>
        /// The mip argument is ignored and level 0 is returned, since only that level is stored.
        /// </summary>
        public Color[] GetPixels(int mip) => GetPixels();
        public Color[] GetPixels(int x, int y, int w, int h)
        {
            var r = new Color[w * h];
            for (var j = 0; j < h; j++) for (var i = 0; i < w; i++) r[j * w + i] = GetPixel(x + i, y + j);
            return r;
        }
        public void SetPixels(Color[] colors) { if (colors.Length == pixels.Length) Array.Copy(colors, pixels, colors.Length); }
        public void SetPixels(Color[] colors, int mip) => SetPixels(colors);
        public void SetPixels(int x, int y, int w, int h, Color[] colors) { for (var j = 0; j < h; j++) for (var i = 0; i < w; i++) SetPixel(x + i, y + j, colors[j * w + i]); }
        public Color32[] GetPixels32() { var r = new Color32[pixels.Length]; for (var i = 0; i < r.Length; i++) r[i] = pixels[i]; return r; }
        public Color32[] GetPixels32(int mip) => GetPixels32();
        public void SetPixels32(Color32[] colors) { for (var i = 0; i < colors.Length && i < pixels.Length; i++) pixels[i] = colors[i]; }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { if (makeNoLongerReadable) isReadable = false; }
        public bool Reinitialize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; return true; }
        public bool Reinitialize(int w, int h, TextureFormat f, bool mip) { format = f; return Reinitialize(w, h); }
        public bool Resize(int w, int h) => Reinitialize(w, h);
        public byte[] GetRawTextureData()
        {
            var data = new byte[pixels.Length * 4];
            for (var i = 0; i < pixels.Length; i++) { Color32 c = pixels[i]; data[i * 4] = c.r; data[i * 4 + 1] = c.g; data[i * 4 + 2] = c.b; data[i * 4 + 3] = c.a; }
            return data;
        }
        public void LoadRawTextureData(byte[] data)
        {
            for (var i = 0; i < pixels.Length && i * 4 + 3 < data.Length; i++) pixels[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
        }
    }
}
