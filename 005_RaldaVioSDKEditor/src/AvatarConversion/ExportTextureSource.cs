/*
 * Reads the texture images referenced by an export package and turns them into DecodedTexture
 * pixel data. The constructor indexes the TextureData entries in the package's material texture
 * list by TextureId, so a TextureReference is resolved through that index. Decoding loads the
 * referenced file from the package path into a temporary Texture2D, takes its size and 32-bit
 * pixels, and destroys it. All of the decode methods follow those same steps. Each passes the
 * shared sRGB lookup table and the texture's color-space flag into the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RaldaVio.AvatarTransfer.Contract;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class ExportTextureSource
    {
        private readonly ExportPackage _package;
        private readonly SrgbLookupTable _srgbTable;
        /// <summary>
        /// Ordinal keys mean IDs match only when their characters are identical, with no case or
        /// culture rules.
        /// </summary>
        private readonly Dictionary<string, TextureData> _texturesById =
            new Dictionary<string, TextureData>(StringComparer.Ordinal);

        /// <summary>
        /// Fills the index eagerly. A duplicate TextureId is overwritten by the later entry in the
        /// list, so the last one wins.
        /// </summary>
        public ExportTextureSource(ExportPackage package, SrgbLookupTable srgbTable)
        {
            // The package is kept so each texture's File can be resolved to an absolute path at
            // decode time.
            _package = package;
            _srgbTable = srgbTable;
            package.Materials.Textures.ForEach(
                delegate (TextureData textureData) {_texturesById[textureData.TextureId] = textureData; }
            );
            
        }


        /// <summary>
        /// テクスチャ ID から元情報のテクスチャデータを引く。
        /// 参照が無いか、ID が見当たらなければ null を返す。
        /// </summary>
        /// <param name="reference">テクスチャ参照。</param>
        /// <returns>解決したテクスチャデータ。解決できなければ null。</returns>
        public TextureData Find(TextureReference reference)
        {
            // A null reference yields null instead of throwing, and so does an ID absent from the
            // index.
            if (reference == null)
                return null;

            return _texturesById.TryGetValue(reference.TextureId, out var found) ? found : null;
        }


        /// <summary>
        /// 元情報のテクスチャデータを読み、ピクセルを取り出す。
        /// </summary>
        /// <param name="textureData">元情報のテクスチャデータ。</param>
        /// <returns>読み込んだフルサイズのテクスチャ。</returns>
        public DecodedTexture Decode(TextureData textureData)
        {
            // Null in gives null out, and no file is read.
            if (textureData == null)
                return null;

            // The 2x2 size is only a placeholder, because LoadImage resizes the texture to the
            // image's own dimensions.
            var texture = new Texture2D(2, 2);
            try
            {
                // Passing false for markNonReadable keeps the pixel data readable on the CPU,
                // which GetPixels32 below needs. A file that LoadImage cannot decode becomes an
                // ImportException that includes the texture's Name. A missing file throws from
                // File.ReadAllBytes before that point.
                if (!ImageConversion.LoadImage(texture, File.ReadAllBytes(_package.GetAbsolutePath(textureData.File)), false))
                    throw new ImportException(aa.ý.生G() + textureData.Name + aa.ý.生け());

                // Only ColorSpaceType.Srgb gives true; any other color space gives false.
                return new DecodedTexture(
                    texture.width,
                    texture.height,
                    texture.GetPixels32(),
                    textureData.ColorSpace == ColorSpaceType.Srgb,
                    _srgbTable);
            }
            finally
            {
                // This runs on success and on either exception, so the temporary texture never
                // outlives the call. The result holds only the width, height and pixel array read
                // before this point.
                UnityEngine.Object.DestroyImmediate(texture);
            }
        }

        /// <summary>
        /// 元情報のテクスチャデータを読み、ピクセルを取り出す。
        /// </summary>
        /// <param name="textureData">元情報のテクスチャデータ。</param>
        /// <returns>読み込んだフルサイズのテクスチャ。</returns>
        public DecodedTexture DecodeFile(TextureData textureData)
        {
            // Same steps and results as Decode: null gives null, a decode failure throws
            // ImportException, and the temporary texture is always destroyed.
            if (textureData == null)
                return null;

            var texture = new Texture2D(2, 2);
            try
            {
                if (!ImageConversion.LoadImage(texture, File.ReadAllBytes(_package.GetAbsolutePath(textureData.File)), false))
                    throw new ImportException(aa.ý.生Æ() + textureData.Name + aa.ý.生す());

                return new DecodedTexture(
                    texture.width,
                    texture.height,
                    texture.GetPixels32(),
                    textureData.ColorSpace == ColorSpaceType.Srgb,
                    _srgbTable);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(texture);
            }
        }


        /// <summary>
        /// 元情報のテクスチャデータを読み、ピクセルを取り出す。
        /// </summary>
        /// <param name="textureData">元情報のテクスチャデータ。</param>
        /// <returns>読み込んだフルサイズのテクスチャ。</returns>
        public DecodedTexture DecodeImage(TextureData textureData)
        {
            // Same steps and results as Decode, including the null return, the ImportException on
            // an undecodable file, and the cleanup in finally.
            if (textureData == null)
                return null;

            var texture = new Texture2D(2, 2);
            try
            {
                if (!ImageConversion.LoadImage(texture, File.ReadAllBytes(_package.GetAbsolutePath(textureData.File)), false))
                    throw new ImportException(aa.ý.生x() + textureData.Name + aa.ý.生Ç());

                return new DecodedTexture(
                    texture.width,
                    texture.height,
                    texture.GetPixels32(),
                    textureData.ColorSpace == ColorSpaceType.Srgb,
                    _srgbTable);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(texture);
            }
        }


        /// <summary>
        /// 元情報のテクスチャデータを読み、ピクセルを取り出す。
        /// </summary>
        /// <param name="textureData">元情報のテクスチャデータ。</param>
        /// <returns>読み込んだフルサイズのテクスチャ。</returns>
        public DecodedTexture LoadTexture(TextureData textureData)
        {
            // Same steps and results as Decode, including the null return, the ImportException on
            // an undecodable file, and the cleanup in finally.
            if (textureData == null)
                return null;

            var texture = new Texture2D(2, 2);
            try
            {
                if (!ImageConversion.LoadImage(texture, File.ReadAllBytes(_package.GetAbsolutePath(textureData.File)), false))
                    throw new ImportException(aa.ý.生Η() + textureData.Name + aa.ý.生此());

                return new DecodedTexture(
                    texture.width,
                    texture.height,
                    texture.GetPixels32(),
                    textureData.ColorSpace == ColorSpaceType.Srgb,
                    _srgbTable);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(texture);
            }
        }


        /// <summary>
        /// 元情報のテクスチャデータを読み、ピクセルを取り出す。
        /// </summary>
        /// <param name="textureData">元情報のテクスチャデータ。</param>
        /// <returns>読み込んだフルサイズのテクスチャ。</returns>
        public DecodedTexture ReadTexture(TextureData textureData)
        {
            // Same steps and results as Decode, including the null return, the ImportException on
            // an undecodable file, and the cleanup in finally.
            if (textureData == null)
                return null;

            var texture = new Texture2D(2, 2);
            try
            {
                if (!ImageConversion.LoadImage(texture, File.ReadAllBytes(_package.GetAbsolutePath(textureData.File)), false))
                    throw new ImportException(aa.ý.生D() + textureData.Name + aa.ý.生Ι());

                return new DecodedTexture(
                    texture.width,
                    texture.height,
                    texture.GetPixels32(),
                    textureData.ColorSpace == ColorSpaceType.Srgb,
                    _srgbTable);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(texture);
            }
        }
    }
}
