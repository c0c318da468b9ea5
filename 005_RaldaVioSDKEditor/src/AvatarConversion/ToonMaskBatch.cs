/*
 * Bakes mask textures from package textures into PNG files under a GeneratedMasks folder and
 * queues each one for import. GetOrBake writes the file and queues it, and ImportAll then runs the
 * batch importer over the queue, so it belongs after the bake calls. Masks are keyed by the name
 * from ToonMaskRequest.GetMaskName, so equal requests share one file, and Count is the number of
 * distinct masks baked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RaldaVio.AvatarTransfer.Contract;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class ToonMaskBatch
    {
        private readonly ImportContext _context;
        private readonly ExportTextureSource _textureSource;
        private readonly MaskTextureBaker _baker = new MaskTextureBaker();
        private readonly TextureBatchImporter _batchImporter;
        private readonly Dictionary<string, string> _assetPathsByMaskName = new Dictionary<string, string>(StringComparer.Ordinal);
        /// <summary>
        /// Parent of the Assets folder, so project-relative asset paths can be joined into
        /// file-system paths for writing.
        /// </summary>
        private readonly string _projectRoot = Path.GetDirectoryName(Application.dataPath);

        public ToonMaskBatch(ImportContext context)
        {
            _context = context;
            _textureSource = new ExportTextureSource(context.Package, new SrgbLookupTable());
            _batchImporter = new TextureBatchImporter();
        }

        public int Count => _assetPathsByMaskName.Count;

        public Dictionary<string, Texture2D> ImportAll()
        {
            return _batchImporter.ImportAll();
        }

        private string GetFolder()
        {
            const string name = "GeneratedMasks";
            if (!AssetDatabase.IsValidFolder(_context.AssetFolder + "/" + name))
            {
                AssetDatabase.CreateFolder(_context.AssetFolder, name);
            }

            // Only the folder name is returned, not a full path.
            return name;
        }

        public string GetOrBake(ToonMaskRequest request)
        {
            var mask = _textureSource.Find(request.Mask);
            // A mask the package can't resolve yields null and is not cached.
            if (mask == null) return null;

            var maskName = request.GetMaskName(mask);
            if (_assetPathsByMaskName.TryGetValue(maskName, out var existingPath))
            {
                return existingPath;
            }

            var path = _context.GetAssetPath(GetFolder(), maskName + ".png");
            var texture = _baker.Bake(
                _textureSource.Decode(mask), request.Channel, request.IsInverted, request.Layout);

            // The baked texture is destroyed even if writing or queuing fails; in that case the
            // name is never recorded, so a later request bakes it again.
            try
            {
                File.WriteAllBytes(Path.Combine(_projectRoot, path), texture.EncodeToPNG());
                _batchImporter.Add(
                    path,
                    CreateImportSettings(maskName, texture, mask),
                    _context.Options.TextureSizes.GetLimit(TextureRole.Mask));
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(texture);
            }

            _assetPathsByMaskName.Add(maskName, path);
            return path;
        }

        private TextureData CreateImportSettings(string maskName, Texture2D mask, TextureData source)
        {
            // Masks import in linear color space; the size comes from the baked texture and the
            // sampling settings from the source texture.
            return new TextureData
            {
                TextureId = maskName,
                Width = mask.width,
                Height = mask.height,
                ColorSpace = ColorSpaceType.Linear,
                WrapModeU = source.WrapModeU,
                WrapModeV = source.WrapModeV,
                FilterMode = source.FilterMode,
                AnisoLevel = source.AnisoLevel
            };
        }
    }
}
