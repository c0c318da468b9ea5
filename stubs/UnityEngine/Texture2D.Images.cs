// Stand-in for Texture2D's image calls and UnityEngine.ImageConversion: PNG and JPG are decoded with StbImageSharp
// and encoded with StbImageWriteSharp; PackTextures lays textures out in rows and shrinks them until they fit.
using System;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public partial class Texture2D
    {
        public byte[] EncodeToPNG() => ImageConversion.EncodeToPNG(this);
        public byte[] EncodeToJPG() => ImageConversion.EncodeToJPG(this, 75);
        public byte[] EncodeToJPG(int quality) => ImageConversion.EncodeToJPG(this, quality);
        public bool LoadImage(byte[] data) => ImageConversion.LoadImage(this, data, false);
        public bool LoadImage(byte[] data, bool markNonReadable) => ImageConversion.LoadImage(this, data, markNonReadable);

        /// <summary>Copies a block of the active render texture into this texture at (x, y).</summary>
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
        /// <summary>
        /// recalculateMipMaps is ignored because only one pixel level is kept.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            var rt = RenderTexture.active;
            if (rt == null) throw new InvalidOperationException("ReadPixels needs an active RenderTexture");
            for (var y = 0; y < (int)source.height; y++)
                for (var x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, rt.GetPixel((int)source.x + x, (int)source.y + y));
        }

        /// <summary>Packs the textures into this one (at most maximumSize square) and returns each one's
        /// rectangle in 0..1 UV space.</summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding) => PackTextures(textures, padding, 2048);
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumSize) => PackTextures(textures, padding, maximumSize, false);
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumSize, bool makeNoLongerReadable)
        {
            for (var scale = 1f; ; scale *= 0.5f)
            {
                var sizes = textures.Select(t => new Vector2Int(Math.Max(1, (int)(t.width * scale)), Math.Max(1, (int)(t.height * scale)))).ToArray();
                var order = Enumerable.Range(0, textures.Length).OrderByDescending(i => sizes[i].y).ToArray();
                var pos = new Vector2Int[textures.Length];
                int x = 0, y = 0, rowHeight = 0, usedWidth = 0;
                foreach (var i in order)
                {
                    if (x > 0 && x + sizes[i].x > maximumSize) { x = 0; y += rowHeight + padding; rowHeight = 0; }
                    pos[i] = new Vector2Int(x, y);
                    x += sizes[i].x + padding;
                    usedWidth = Math.Max(usedWidth, x - padding);
                    rowHeight = Math.Max(rowHeight, sizes[i].y);
                }
                var usedHeight = y + rowHeight;
                if ((usedWidth > maximumSize || usedHeight > maximumSize) && scale > 1f / 4096) continue;
                int w = Math.Min(maximumSize, Mathf.NextPowerOfTwo(usedWidth)), h = Math.Min(maximumSize, Mathf.NextPowerOfTwo(usedHeight));
                Reinitialize(w, h);
                var rects = new Rect[textures.Length];
                for (var i = 0; i < textures.Length; i++)
                {
                    for (var py = 0; py < sizes[i].y; py++)
                        for (var px = 0; px < sizes[i].x; px++)
                            SetPixel(pos[i].x + px, pos[i].y + py, textures[i].GetPixelBilinear((px + 0.5f) / sizes[i].x, (py + 0.5f) / sizes[i].y));
                    rects[i] = new Rect((float)pos[i].x / w, (float)pos[i].y / h, (float)sizes[i].x / w, (float)sizes[i].y / h);
                }
                if (makeNoLongerReadable) isReadable = false;
                return rects;
            }
        }
    }

    public static class ImageConversion
    {
        /// <summary>Rows top to bottom, RGBA bytes (the file order; Unity keeps rows bottom to top).</summary>
        static byte[] TopDown(Texture2D t)
        {
            var raw = t.GetRawTextureData();
            var data = new byte[raw.Length];
            var row = t.width * 4;
            for (var y = 0; y < t.height; y++) Buffer.BlockCopy(raw, y * row, data, (t.height - 1 - y) * row, row);
            return data;
        }

        public static byte[] EncodeToPNG(Texture2D tex)
        {
            using (var ms = new MemoryStream())
            {
                new ImageWriter().WritePng(TopDown(tex), tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }

        public static byte[] EncodeToJPG(Texture2D tex, int quality)
        {
            using (var ms = new MemoryStream())
            {
                new ImageWriter().WriteJpg(TopDown(tex), tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, Mathf.Clamp(quality, 1, 100));
                return ms.ToArray();
            }
        }
        public static byte[] EncodeToJPG(Texture2D tex) => EncodeToJPG(tex, 75);

        public static bool LoadImage(Texture2D tex, byte[] data) => LoadImage(tex, data, false);
        public static bool LoadImage(Texture2D tex, byte[] data, bool markNonReadable)
        {
            ImageResult image;
            // StbImageSharp also decodes formats such as BMP, TGA and GIF, so data that Unity's
            // LoadImage rejects can load here.
            try { image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            // The texture keeps its format, whereas Unity changes it to match the loaded image
            // data.
            tex.Reinitialize(image.Width, image.Height);
            var raw = new byte[image.Data.Length];
            var row = image.Width * 4;
            for (var y = 0; y < image.Height; y++) Buffer.BlockCopy(image.Data, y * row, raw, (image.Height - 1 - y) * row, row);
            tex.LoadRawTextureData(raw);
            if (markNonReadable) tex.isReadable = false;
            return true;
        }
    }
}
