/*
 * Prepares textures for avatar conversion in the Unity editor and shares results through
 * ImportContext. TextureImportStep copies each package texture into the project, imports all
 * copies in batches, applies importer settings from the texture data and its size limit, then
 * stores the loaded Texture2D assets in context.Textures by texture id. TextureMemoryReportStep
 * adds up memory for the distinct textures used by renderers that go into the build, and warns
 * when the total is over the configured limit. ToonMaskBakeStep bakes matcap and rim masks for
 * each material and attaches them to that material's preparation. SrgbLookupTable converts between
 * sRGB bytes and linear floats by table lookup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RaldaVio.AvatarTransfer.Contract;
using RaldaVio.Bundles;
using RaldaVio.SDK.Editor;
using RaldaVio.SDK.Editor.Controllers;
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;
using Component = UnityEngine.Component;
using ColorSpace = RaldaVio.AvatarTransfer.Contract.ColorSpaceType;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Both tables are filled once in the constructor, so each conversion afterwards is one array
    /// read.
    /// </summary>
    internal class SrgbLookupTable
    {
        /// <summary>
        /// Linear [0,1] is split into 4096 steps; the table holds 4097 entries so that both 0 and 1
        /// have an exact slot.
        /// </summary>
        private const int LINEAR_STEPS = 4096;

        private readonly float[] _linearByByte = new float[256];
        private readonly byte[] _byteByLinearStep = new byte[LINEAR_STEPS + 1];

        public SrgbLookupTable()
        {
            for (var i = 0; i < _linearByByte.Length; i++)
            {
                _linearByByte[i] = Mathf.GammaToLinearSpace(i / 255f);
            }

            for (var i = 0; i <= LINEAR_STEPS; i++)
            {
                _byteByLinearStep[i] = (byte)Mathf.RoundToInt(
                    Mathf.LinearToGammaSpace(i / (float)LINEAR_STEPS) * 255f);
            }
        }

        public byte ToSrgb(float linearValue)
        {
            // Clamp01 keeps the step in 0..4096. Example: linear 0.5 gives step 2048, stored as
            // round(LinearToGammaSpace(0.5) * 255) = round(187.5...) = 188.
            var step = Mathf.RoundToInt(Mathf.Clamp01(linearValue) * LINEAR_STEPS);
            return _byteByLinearStep[step];
        }

        /// <summary>
        /// A byte is always 0..255, which matches the 256-entry table, so no range check is needed.
        /// </summary>
        public float ToLinear(byte srgbValue) => _linearByByte[srgbValue];
    }

    /// <summary>
    /// Add every path before calling ImportAll. ImportAll runs a plain first import, then a pass
    /// that applies settings, then loads the Texture2D assets keyed by asset path.
    /// </summary>
    internal class TextureBatchImporter
    {
        private readonly Dictionary<string, TextureData> _settingsByAssetPath = new Dictionary<string, TextureData>(StringComparer.Ordinal);
        private readonly TextureImportSettings _importSettings = new TextureImportSettings();
        private readonly Dictionary<string, int> _maxTextureSizesByAssetPath = new Dictionary<string, int>(StringComparer.Ordinal);

        public void Add(string assetPath, TextureData settings, int maxTextureSize)
        {
            // Dictionary.Add throws on a duplicate path before the second dictionary changes, so
            // both dictionaries keep the same keys.
            _settingsByAssetPath.Add(assetPath, settings);
            _maxTextureSizesByAssetPath.Add(assetPath, maxTextureSize);
        }

        private void ImportInOneBatch(Action<string> import)
        {
            // Imports are deferred until StopAssetEditing. The finally block resumes the
            // AssetDatabase even when a callback throws; without it the AssetDatabase would stay
            // paused.
            AssetDatabase.StartAssetEditing();

            try
            {
                foreach (var assetPath in _settingsByAssetPath.Keys)
                {
                    import(assetPath);
                }
            }
            finally
            {
                AssetDatabase.StopAssetEditing();
            }
        }

        private Dictionary<string, Texture2D> LoadTextures()
        {
            var result = new Dictionary<string, Texture2D>(StringComparer.Ordinal);

            foreach (var assetPath in _settingsByAssetPath.Keys)
            {
                var texture = AssetDatabase.LoadAssetAtPath<Texture2D>(assetPath);

                // A path that did not turn into a loadable Texture2D stops the import with an
                // ImportException naming that path.
                if (texture == null)
                {
                    throw new ImportException("鏆傚瓨璐村浘鏈敓鎴愬彲璇诲彇璧勬簮: " + assetPath + "銆?");
                }

                result.Add(assetPath, texture);
            }

            return result;
        }

        private void ImportWithSettings()
        {
            ImportInOneBatch((assetPath) =>
            {
                var importer = AssetImporter.GetAtPath(assetPath) as TextureImporter;

                // The importer exists only if the first import pass produced the asset.
                if (importer == null)
                {
                    throw new ImportException("鏆傚瓨璐村浘鏈敓鎴愬彲璇诲彇璧勬簮: " + assetPath + "銆?");
                }

                _importSettings.Apply(importer, _settingsByAssetPath[assetPath], _maxTextureSizesByAssetPath[assetPath]);
                // The importer is marked dirty before SaveAndReimport so the changed settings are
                // written and the texture is rebuilt with them.
                EditorUtility.SetDirty(importer);
                importer.SaveAndReimport();
            });
        }

        private void ImportFirstTime()
        {
            try
            {
                foreach (var assetPath in _settingsByAssetPath.Keys)
                {
                    // Paths are registered with the postprocessor before their first import. The
                    // finally block clears them even if the import fails.
                    ConvertedTexturePostprocessor.RegisterFirstImport(assetPath);
                }

                ImportInOneBatch((assetPath) =>
                {
                    AssetDatabase.ImportAsset(assetPath);
                });
            }
            finally
            {
                ConvertedTexturePostprocessor.ClearFirstImports();
            }
        }

        public Dictionary<string, Texture2D> ImportAll()
        {
            // The order matters: ImportWithSettings throws when no TextureImporter exists yet, so
            // the first import must come first.
            ImportFirstTime();
            ImportWithSettings();

            return LoadTextures();
        }
    }

    internal class TextureImportSettings
    {
        private const int MIN_TEXTURE_SIZE = 32;
        private const int MAX_TEXTURE_SIZE = 16384;

        public void Apply(TextureImporter importer, TextureData textureData, int maxTextureSize)
        {
            // The largest side is rounded up to a power of two and clamped to 32..16384. Example:
            // 1000x600 gives 1024, and 20x20 gives 32.
            var size = Mathf.Clamp(
                Mathf.NextPowerOfTwo(Math.Max(textureData.Width, textureData.Height)),
                MIN_TEXTURE_SIZE, MAX_TEXTURE_SIZE);

            importer.textureType = textureData.IsNormalMap
                ? TextureImporterType.NormalMap
                : TextureImporterType.Default;
            // Only the Srgb color space imports as sRGB; every other value imports as linear.
            importer.sRGBTexture = textureData.ColorSpace == ColorSpace.Srgb;
            importer.alphaIsTransparency = textureData.AlphaIsTransparency;
            importer.mipmapEnabled = textureData.MipmapsEnabled;
            // Streaming mipmaps are turned on and off together with mipmaps.
            importer.streamingMipmaps = textureData.MipmapsEnabled;
            importer.streamingMipmapsPriority = 0;
            importer.ignoreMipmapLimit = false;
            // These casts map by numeric enum value.
            importer.wrapModeU = (UnityEngine.TextureWrapMode)textureData.WrapModeU;
            importer.wrapModeV = (UnityEngine.TextureWrapMode)textureData.WrapModeV;
            importer.filterMode = (FilterMode)textureData.FilterMode;
            importer.anisoLevel = textureData.AnisoLevel;
            // A limit of zero or less means no limit. Example: computed size 1024 with limit 512
            // gives 512; with limit 0 it stays 1024.
            importer.maxTextureSize = maxTextureSize > 0 ? Math.Min(size, maxTextureSize) : size;
            importer.textureCompression = TextureImporterCompression.Uncompressed;
        }
    }

    internal class TextureImportStep : IImportStep
    {
        public string ProgressText => "鐞嗘兂璐村浘瑙勬牸鍖?";

        public void Execute(ImportContext context)
        {
            // The project root is the parent of the Assets folder, so Path.Combine with a
            // project-relative asset path gives the absolute destination.
            var projectRoot = Path.GetDirectoryName(Application.dataPath);
            var textureIdsByAssetPath = new Dictionary<string, string>(StringComparer.Ordinal);
            var textureLimits = context.Options.TextureSizes;
            var batchImporter = new TextureBatchImporter();
            var limitedCount = 0;

            foreach (var textureData in context.Package.Materials.Textures)
            {
                var assetPath = context.GetAssetPath("Textures", textureData.TextureId + ".png");
                var maxTextureSize = textureLimits.GetLimit(textureData);
                // File.Copy without overwrite throws if the destination file already exists.
                File.Copy(
                    context.Package.GetAbsolutePath(textureData.File),
                    Path.Combine(projectRoot, assetPath));
                batchImporter.Add(assetPath, textureData, maxTextureSize);
                // ImportAll returns results keyed by asset path, so this map converts them back to
                // texture ids.
                textureIdsByAssetPath.Add(assetPath, textureData.TextureId);

                // This counts textures whose largest side is over a positive limit; the count is
                // used only in the report text. Example: 4096x2048 with limit 2048 is counted.
                if (maxTextureSize > 0 && Math.Max(textureData.Width, textureData.Height) > maxTextureSize)
                {
                    limitedCount++;
                }
            }

            foreach (var texture in batchImporter.ImportAll())
            {
                context.Textures.Add(textureIdsByAssetPath[texture.Key], texture.Value);
            }

            context.Report.AddLine($"宸叉竻鐞?{context.Textures.Count} 寮犺创鍥?{GetLimitedText(limitedCount, textureLimits)}銆?");
        }

        private string GetLimitedText(int limitedCount, TextureSizeLimits limits)
        {
            if (limitedCount == 0)
            {
                return string.Empty;
            }

            // A uniform limit uses text that names the single UniformLimit; otherwise the text
            // refers to limits by category.
            return limits.IsUniform
                ? $"锛屽拰璁捐€呯害瀹歒{limitedCount} 寮犺创鍥鹃檺鍒剁粺涓€涓婚檺 {limits.UniformLimit}"
                : $"锛屽拰璁捐€呯害瀹歒{limitedCount} 寮犺创鍥惧偍瀛樼┖闂存寜鍒嗙被涓婚檺鍒跺帇缂?";
        }
    }

    internal class TextureMemoryReportStep : IImportStep
    {
        public string ProgressText => "璐村浘鍗犵敤缁熻 ...";

        public void Execute(ImportContext context)
        {
            var allowedComponentTypes = AssetValidation.GetAllowedComponentListByCategoryType(CategoryType.Avatars);
            var textures = new List<Texture>();

            // Passing true includes renderers on inactive objects.
            foreach (var renderer in context.Root.GetComponentsInChildren<Renderer>(true))
            {
                // Renderers not included in an Avatars build are left out of the memory total.
                if (!AssetValidation.IsComponentIncludedInBuild(renderer, allowedComponentTypes))
                {
                    continue;
                }

                foreach (var material in renderer.sharedMaterials)
                {
                    // Empty material slots are null and are skipped.
                    if (material == null)
                    {
                        continue;
                    }

                    AddTextures(material, textures);
                }
            }

            var memoryUsedMb = RaldaVio.Helpers.TexturesHelper.CalculateTexturesMemoryUsageMB(textures);
            var memoryLimitMb = context.Options.TextureMemoryLimitMegabytes;
            context.Report.AddLine($"鏈川璐村浘鍗犵敤鏄惧瓨: {memoryUsedMb} MB 锛屽噺闈㈣创鍥惧崰鐢ㄩ檺鍒? {memoryLimitMb} MB銆?");

            // A warning is added only when usage is strictly above the limit.
            if (memoryUsedMb > memoryLimitMb)
            {
                context.Report.AddWarning($"璐村浘鍗犵敤杩囬珮: {memoryUsedMb} MB銆傝鍑忎粯瀵瑰簲璐村浘灏哄锛屾垨鑰呮椂渚ｅ垱浣滆€呰仈绯诲崌绾с€傝創鍥鹃檺鍒?{memoryLimitMb} MB銆?");
            }
        }

        private void AddTextures(Material material, List<Texture> textures)
        {
            var shader = material.shader;

            // Only texture-type shader properties are read. Contains prevents a texture shared by
            // several materials or properties from being counted twice.
            for (var i = 0; i < shader.GetPropertyCount(); i++)
            {
                if (shader.GetPropertyType(i) != ShaderPropertyType.Texture) continue;
                var texture = material.GetTexture(shader.GetPropertyNameId(i));
                if (texture == null || textures.Contains(texture)) continue;
                textures.Add(texture);
            }
        }
    }

    internal class ToonMaskBakeStep : IImportStep
    {
        private readonly ToonMaskRule _rule = new ToonMaskRule();

        public string ProgressText => "Baking toon masks ...";

        public void Execute(ImportContext context)
        {
            var batch = new ToonMaskBatch(context);
            var matcapPathsByMaterial = new Dictionary<string, string>(StringComparer.Ordinal);
            var rimPathsByMaterial = new Dictionary<string, string>(StringComparer.Ordinal);

            // Each material gets its mask requests from its target factory. A null request means
            // that mask is not needed.
            foreach (var material in context.Package.Materials.Materials)
            {
                var factory = context.Options.MaterialTargets.GetFactory(material);
                var matcapRequest = _rule.GetMatcapMask(material, factory);
                var rimRequest = _rule.GetRimMask(material, factory);

                if (matcapRequest != null) AddMask(batch.GetOrBake(matcapRequest), material.MaterialId, matcapPathsByMaterial);
                if (rimRequest != null) AddMask(batch.GetOrBake(rimRequest), material.MaterialId, rimPathsByMaterial);
            }

            // When nothing was baked, the step skips the import and adds no report line.
            if (batch.Count == 0)
            {
                return;
            }

            // The returned textures are keyed by asset path, the same values stored in the two
            // maps above.
            var textures = batch.ImportAll();

            foreach (var path in matcapPathsByMaterial)
            {
                context.GetMaterialPreparation(path.Key).MatcapMask = textures[path.Value];
            }

            foreach (var path in rimPathsByMaterial)
            {
                context.GetMaterialPreparation(path.Key).RimMask = textures[path.Value];
            }

            context.Report.AddLine($"宸叉縺娲?{batch.Count} 寮犲崱閫?Toon 鐪煎厜鍜?Matcap 閬僵绾圭悊锛屽苟鍐欏叆瀵瑰簲璐寸焊背");
        }

        private void AddMask(string assetPath, string materialId, Dictionary<string, string> maskPathsByMaterial)
        {
            // A null path leaves the material without that mask. The indexer lets a later path for
            // the same material replace an earlier one.
            if (assetPath != null) maskPathsByMaterial[materialId] = assetPath;
        }
    }
}
