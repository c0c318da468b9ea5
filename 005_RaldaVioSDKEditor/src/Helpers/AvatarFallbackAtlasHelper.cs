/*
 * Builds texture atlases from an ordered list of materials in the Unity editor. BuildAtlas makes a
 * readable, tint-multiplied copy of each material's chosen texture, or a solid swatch when it has
 * none, and packs them with PackTextures. It returns the atlas together with UV rects indexed like
 * the materials list. The emission methods take those same rects to place each emissive material's
 * contribution, either into a separate emission atlas or added onto an existing atlas. Emission
 * maps are made readable and resized through temporary render textures, and the intermediate
 * textures are destroyed once their pixels are copied.
 */
using RaldaVio.Helpers;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine.Rendering;

namespace RaldaVio.SDK.Editor.Helpers
{
    public static class AvatarFallbackAtlasHelper
    {
        /// <summary>
        /// Walks TintPropertyNames in order and returns the first one the material has, so a
        /// material with both _Color and _BaseColor yields _Color. If it has none of them, the
        /// caller's fallback is returned.
        /// </summary>
        private static Color GetMaterialMainTint(Material mat, Color fallback)
        {
            foreach (var prop in TintPropertyNames)
            {
                if (!mat.HasProperty(prop)) continue;
                return mat.GetColor(prop);
            }

            return fallback;
        }
        /// <summary>
        /// A 4x4 texture of one colour, so a material without a texture still gets its own rect in
        /// the packed atlas.
        /// </summary>
        private static Texture2D MakeSolid(Color c) {
            var t = new Texture2D(4, 4);
            var pixels = Enumerable.Repeat(c, 4 * 4).ToArray();
            t.SetPixels(pixels);
            t.Apply();
            return t;
        }
        /// <summary>
        /// Blits src into a temporary sRGB ARGB32 render texture and reads it back into a new
        /// uncompressed texture, so GetPixels works even when the source asset is not CPU-readable
        /// or is compressed. The previously active render texture is restored before the temporary
        /// one is released. The caller owns the returned texture and must destroy it.
        /// </summary>
        private static Texture2D MakeReadable(Texture2D src) {
            var rt = RenderTexture.GetTemporary(src.width, src.height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
            Graphics.Blit(src, rt);
            var prev = RenderTexture.active;
            RenderTexture.active = rt;
            var dst = new Texture2D(src.width, src.height, TextureFormat.RGBA32, false);
            dst.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
            dst.Apply();
            RenderTexture.active = prev;
            RenderTexture.ReleaseTemporary(rt);
            return dst;
        }
        /// <summary>
        /// Entry i of the returned rects belongs to materials[i], and the emission methods rely on
        /// that order. The rects are in normalised 0..1 atlas coordinates.
        /// </summary>
        public static (Texture2D atlas, Rect[] uvRects) BuildAtlas(List<Material> materials, string texProp, Color fallback, int resolution) {
            var sources = new Texture2D[materials.Count];
            for (int i = 0; i < materials.Count; i++) {
                var mat = materials[i];
                Texture2D tex = null;
                if (mat.HasProperty(texProp))
                    tex = mat.GetTexture(texProp) as Texture2D;
                // Only when texProp is "_BaseMap" and that slot is empty or missing is "_MainTex"
                // tried as a second source.
                if (tex == null && texProp == "_BaseMap" && mat.HasProperty("_MainTex"))
                    tex = mat.GetTexture("_MainTex") as Texture2D;
                Color tint = GetMaterialMainTint(mat, fallback);
                if (tex == null) {
                    sources[i] = MakeSolid(tint);
                    continue;
                }
                var readable = MakeReadable(tex);
                // A white tint leaves pixels unchanged, so the per-pixel pass is skipped. For
                // example, pixel (0.8, 0.5, 0.2, 1) with tint (0.5, 1, 1, 1) becomes (0.4, 0.5,
                // 0.2, 1).
                if (!IsApproxWhite(tint)) {
                    var pixels = readable.GetPixels();
                    for (int p = 0; p < pixels.Length; p++) {
                        pixels[p].r = Mathf.Clamp01(pixels[p].r * tint.r);
                        pixels[p].g = Mathf.Clamp01(pixels[p].g * tint.g);
                        pixels[p].b = Mathf.Clamp01(pixels[p].b * tint.b);
                        pixels[p].a = Mathf.Clamp01(pixels[p].a * tint.a);
                    }
                    readable.SetPixels(pixels);
                    readable.Apply();
                }
                sources[i] = readable;
            }
            var atlas = new Texture2D(resolution, resolution, TextureFormat.RGBA32, mipChain: true);
            // Two pixels of padding separate neighbouring rects. The packed result is limited to
            // resolution on each side.
            var uvRects = atlas.PackTextures(sources, padding: 2, maximumSize: resolution);
            atlas.Apply();
            // Each source, solid swatch or readable copy, was created here, so all of them are
            // destroyed once their pixels are in the atlas.
            foreach (var s in sources) Object.DestroyImmediate(s);
            return (atlas, uvRects);
        }

        /// <summary>
        /// Mathf.Approximately tolerates float rounding, so a tint read back as 0.9999999 still
        /// counts as white.
        /// </summary>
        private static bool IsApproxWhite(Color c) =>
            Mathf.Approximately(c.r, 1f) && Mathf.Approximately(c.g, 1f) &&
            Mathf.Approximately(c.b, 1f) && Mathf.Approximately(c.a, 1f);

        /// <summary>
        /// Resizes by letting the GPU blit stretch src into a render texture of the target size.
        /// Unlike MakeReadable, no sRGB read/write mode is requested.
        /// </summary>
        private static Texture2D ScaleTexture(Texture2D src, int targetW, int targetH) {
            var rt = RenderTexture.GetTemporary(targetW, targetH, 0, RenderTextureFormat.ARGB32);
            Graphics.Blit(src, rt);
            var prev = RenderTexture.active;
            RenderTexture.active = rt;
            var dst = new Texture2D(targetW, targetH, TextureFormat.RGBA32, false);
            dst.ReadPixels(new Rect(0, 0, targetW, targetH), 0, 0);
            dst.Apply();
            RenderTexture.active = prev;
            RenderTexture.ReleaseTemporary(rt);
            return dst;
        }
        private static readonly string[] TintPropertyNames = new string[]
        {
            "_Color",
            "_BaseColor",
            "_MainColor",
            "_Tint",
            "_Fixer"
        };

        public static Texture2D BuildEmissionAtlasFromRects(List<Material> materials, Rect[] uvRects, int albedoResolution, int emissionResolution, float intensity) {
            var atlas = new Texture2D(emissionResolution, emissionResolution, TextureFormat.RGBA32, mipChain: false);
            // A fresh Color array is all (0,0,0,0), so every region without emission stays
            // transparent black.
            atlas.SetPixels(new Color[emissionResolution * emissionResolution]);
            for (int i = 0; i < materials.Count && i < uvRects.Length; i++) {
                var mat = materials[i]; if (!mat.IsKeywordEnabled("_EMISSION")) continue;
                Texture2D emissionTex = null;
                Color emissionColor = Color.black;
                if (mat.HasProperty("_EmissionColor")) emissionColor = mat.GetColor("_EmissionColor");
                if (mat.HasProperty("_EmissionMap")) emissionTex = mat.GetTexture("_EmissionMap") as Texture2D;
                // A material is skipped only if every colour channel is at most 0.01 and it has no
                // emission map.
                if (emissionColor.r <= 0.01f && emissionColor.g <= 0.01f && emissionColor.b <= 0.01f && emissionTex == null) continue;
                // Converts the normalised rect to pixels. For example, x = 0.5 and width = 0.25 at
                // resolution 1024 give texPX 512 and subW 256.
                int texPX = Mathf.RoundToInt(uvRects[i].x * emissionResolution);
                int texPY = Mathf.RoundToInt(uvRects[i].y * emissionResolution);
                int subW  = Mathf.Max(1, Mathf.RoundToInt(uvRects[i].width  * emissionResolution));
                int subH  = Mathf.Max(1, Mathf.RoundToInt(uvRects[i].height * emissionResolution));
                // Clamps the size so rounding cannot push the block past the right or top edge,
                // which SetPixels would reject.
                subW = Mathf.Min(subW, emissionResolution - texPX);
                subH = Mathf.Min(subH, emissionResolution - texPY);
                Color[] src;
                if (emissionTex != null) {
                    // The map is scaled to exactly subW x subH, so its pixel count matches the
                    // block written below.
                    var readable = MakeReadable(emissionTex); var scaled = ScaleTexture(readable, subW, subH);
                    src = scaled.GetPixels(); Object.DestroyImmediate(readable); Object.DestroyImmediate(scaled);
                }
                else {
                    var solid = new Color(emissionColor.r * intensity, emissionColor.g * intensity, emissionColor.b * intensity, 1f);
                    src = new Color[subW * subH]; for (int p = 0; p < src.Length; p++) src[p] = solid;
                }
                // Map pixels are multiplied by the emission colour and intensity, and alpha is
                // forced to 1, matching the solid-colour branch.
                if (emissionTex != null) {
                    for (int p = 0; p < src.Length; p++)
                        src[p] = new Color(src[p].r * emissionColor.r * intensity, src[p].g * emissionColor.g * intensity, src[p].b * emissionColor.b * intensity, 1f);
                }
                atlas.SetPixels(texPX, texPY, subW, subH, src);
            }
            atlas.Apply(); return atlas;
        }

        /// <summary>
        /// Adds emission on top of an existing atlas in place, such as the one from BuildAtlas.
        /// Pixel rects are derived from the atlas's own width and height.
        /// </summary>
        public static void PaintEmissionIntoAtlas(Texture2D atlas, List<Material> materials, Rect[] uvRects, int albedoResolution, float intensity) {
            for (int i = 0; i < materials.Count && i < uvRects.Length; i++) {
                var mat = materials[i]; if (!mat.IsKeywordEnabled("_EMISSION")) { continue; }
                Color emissionColor = Color.black;
                if (mat.HasProperty("_EmissionColor")) emissionColor = mat.GetColor("_EmissionColor");
                Texture2D emissionSrc = null;
                if (mat.HasProperty("_EmissionMap")) emissionSrc = mat.GetTexture("_EmissionMap") as Texture2D;
                if (emissionColor.r <= 0.01f && emissionColor.g <= 0.01f && emissionColor.b <= 0.01f && emissionSrc == null) continue;
                int texPX = Mathf.RoundToInt(uvRects[i].x * atlas.width);
                int texPY = Mathf.RoundToInt(uvRects[i].y * atlas.height);
                int subW = Mathf.Max(1, Mathf.RoundToInt(uvRects[i].width  * atlas.width));
                int subH = Mathf.Max(1, Mathf.RoundToInt(uvRects[i].height * atlas.height));
                subW = Mathf.Min(subW, atlas.width - texPX);
                subH = Mathf.Min(subH, atlas.height - texPY);
                // The current region is read back so emission is added to the existing colours.
                // Alpha is left untouched.
                var atlasPixels = atlas.GetPixels(texPX, texPY, subW, subH);
                if (emissionSrc != null) {
                    var emReadable = MakeReadable(emissionSrc); var emScaled = ScaleTexture(emReadable, subW, subH);
                    var emPixels = emScaled.GetPixels(); Object.DestroyImmediate(emReadable); Object.DestroyImmediate(emScaled);
                    for (int p = 0; p < atlasPixels.Length; p++) {
                        atlasPixels[p].r = Mathf.Clamp01(atlasPixels[p].r + emPixels[p].r * emissionColor.r * intensity);
                        atlasPixels[p].g = Mathf.Clamp01(atlasPixels[p].g + emPixels[p].g * emissionColor.g * intensity);
                        atlasPixels[p].b = Mathf.Clamp01(atlasPixels[p].b + emPixels[p].b * emissionColor.b * intensity);
                    }
                } else {
                    // For example, emission colour (1, 0.5, 0) at intensity 0.4 adds (0.4, 0.2,
                    // 0), so a red value of 0.8 clamps to 1.
                    float addR = emissionColor.r * intensity;
                    float addG = emissionColor.g * intensity;
                    float addB = emissionColor.b * intensity;
                    for (int p = 0; p < atlasPixels.Length; p++) {
                        atlasPixels[p].r = Mathf.Clamp01(atlasPixels[p].r + addR);
                        atlasPixels[p].g = Mathf.Clamp01(atlasPixels[p].g + addG);
                        atlasPixels[p].b = Mathf.Clamp01(atlasPixels[p].b + addB);
                    }
                }
                atlas.SetPixels(texPX, texPY, subW, subH, atlasPixels);
            }
            // A single Apply after the loop uploads all painted regions at once.
            atlas.Apply();
        }
    }
}
