// Stand-in for UnityEngine.RenderTexture, Graphics (Blit and CopyTexture move pixels) and Camera (no renderer:
// a render clears the target to the background colour).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum TextureDimension { Unknown = -1, None = 0, Any = 1, Tex2D = 2, Tex3D = 3, Cube = 4, Tex2DArray = 5, CubeArray = 6 }
}

namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, ARGBFloat = 11, RGFloat = 12, DefaultHDR = 9, R8 = 16 }
    public enum RenderTextureReadWrite { Default, Linear, sRGB }
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public partial class RenderTexture : Texture
    {
        Color[] pixels;
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = Math.Max(1, width);
            this.height = Math.Max(1, height);
            this.depth = depth;
            this.format = format;
            pixels = new Color[this.width * this.height];
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public TextureDimension dimension { get; set; } = TextureDimension.Tex2D;
        /// <summary>
        /// Both always give true here, whereas a new Unity render texture reports false from
        /// IsCreated until it is created.
        /// </summary>
        public bool IsCreated() => true;
        public bool Create() => true;
        public void Release() { }

        public static RenderTexture GetTemporary(int width, int height) => GetTemporary(width, height, 0);
        public static RenderTexture GetTemporary(int width, int height, int depth) => GetTemporary(width, height, depth, RenderTextureFormat.Default);
        public static RenderTexture GetTemporary(int width, int height, int depth, RenderTextureFormat format) => GetTemporary(width, height, depth, format, RenderTextureReadWrite.Default);
        public static RenderTexture GetTemporary(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) => new RenderTexture(width, height, depth, format);
        /// <summary>
        /// Each GetTemporary call allocates a new texture and ReleaseTemporary does nothing,
        /// whereas Unity pools temporary textures for reuse.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture rt) { }

        internal Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        internal void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        internal void Fill(Color c) { for (var i = 0; i < pixels.Length; i++) pixels[i] = c; }
    }

    public static partial class Graphics
    {
        static Color Sample(Texture t, float u, float v)
        {
            if (t is Texture2D t2) return t2.GetPixelBilinear(u, v);
            if (t is RenderTexture rt) return rt.GetPixel((int)(u * rt.width), (int)(v * rt.height));
            return Color.white;
        }

        public static void Blit(Texture source, RenderTexture dest) => Blit(source, dest, Vector2.one, Vector2.zero);
        /// <summary>Each target pixel takes the source at uv * scale + offset (a scale of -1 mirrors).</summary>
        public static void Blit(Texture source, RenderTexture dest, Vector2 scale, Vector2 offset)
        {
            if (dest == null) return;
            for (var y = 0; y < dest.height; y++)
                for (var x = 0; x < dest.width; x++)
                {
                    float u = (x + 0.5f) / dest.width * scale.x + offset.x, v = (y + 0.5f) / dest.height * scale.y + offset.y;
                    dest.SetPixel(x, y, Sample(source, u - (float)Math.Floor(u), v - (float)Math.Floor(v)));
                }
        }

        /// <summary>
        /// The element and mip arguments are ignored and the source is resampled to the destination
        /// size, whereas Unity copies the given element and mip without scaling.
        /// </summary>
        public static void CopyTexture(Texture src, int srcElement, int srcMip, Texture dst, int dstElement, int dstMip)
        {
            for (var y = 0; y < dst.height; y++)
                for (var x = 0; x < dst.width; x++)
                {
                    var c = Sample(src, (x + 0.5f) / dst.width, (y + 0.5f) / dst.height);
                    if (dst is Texture2D t2) t2.SetPixel(x, y, c);
                    else if (dst is RenderTexture rt) rt.SetPixel(x, y, c);
                }
        }
        public static void CopyTexture(Texture src, Texture dst) => CopyTexture(src, 0, 0, dst, 0, 0);
    }

    public partial class Camera : Behaviour
    {
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
        public RenderTexture targetTexture { get; set; }
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;

        /// <summary>No renderer here: the target is cleared to the background colour.</summary>
        public void Render() => targetTexture?.Fill(backgroundColor);
        /// <summary>
        /// The faceMask is ignored and the whole cubemap takes the background colour, whereas Unity
        /// renders the scene into the chosen faces.
        /// </summary>
        public bool RenderToCubemap(RenderTexture cubemap) { cubemap?.Fill(backgroundColor); return cubemap != null; }
        public bool RenderToCubemap(RenderTexture cubemap, int faceMask) => RenderToCubemap(cubemap);
    }
}
