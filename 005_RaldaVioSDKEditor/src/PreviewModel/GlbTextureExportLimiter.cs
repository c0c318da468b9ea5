/*
 * Caps texture sizes and alpha handling during a UnityGLTF export and builds a report of each
 * distinct texture export. Configure clears earlier results, sets the JPEG quality and subscribes
 * two handlers to the export context. The material handler caches three facts about the material
 * just seen: whether it is opaque, its base color texture and whether its color is black. The
 * texture handler reads that cached state to pick a size cap, may turn alpha off, and then appends
 * a record.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityGLTF;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    internal class GlbTextureExportLimiter : IExportContextConfigurator
    {
        private const int MAX_BASE_COLOR_TEXTURE_SIZE = 2048;
        private const int MAX_OTHER_TEXTURE_SIZE = 1024;
        private const int JPEG_QUALITY = 85;
        private const string REASON_SAME_AS_BASE_COLOR = "same texture as the base color, so both slots share one image";
        private const string REASON_EMISSION_IS_VISIBLE_COLOR = "the base color is black, so the emission is the visible color";
        /// <summary>
        /// The first name the material has wins, so the array order sets the priority.
        /// </summary>
        private readonly string[] _baseColorTexturePropertyNames = {aa.ý.对_(), aa.ý.对五(), aa.ý.对마(), aa.ý.对и()};
        private readonly string[] _baseColorPropertyNames = {aa.ý.对ô(), aa.ý.对Z()};
        private readonly GlbMaterialAnalyzer _materialAnalyzer = new GlbMaterialAnalyzer();
        /// <summary>
        /// Keys join instance ID, slot and alpha flag, so one texture gets one record per slot and
        /// alpha state.
        /// </summary>
        private readonly HashSet<string> _recordedTextureKeys = new HashSet<string>();
        private bool _isCurrentMaterialOpaque;
        private Texture _currentBaseColorTexture;
        private bool _isCurrentBaseColorBlack;

        public List<GlbTextureExport> TextureExports { get; } = new List<GlbTextureExport>();

        public void Configure(GLTFSettings settings, ExportContext context)
        {
            // Clearing both collections keeps results from an earlier export out of this one.
            TextureExports.Clear();
            _recordedTextureKeys.Clear();
            settings.DefaultJpegQuality = JPEG_QUALITY;
            context.BeforeMaterialExport += OnBeforeMaterialExport;
            context.BeforeTextureExport += OnBeforeTextureExport;
        }

        private bool OnBeforeMaterialExport(
            GLTFSceneExporter exporter, GLTF.Schema.GLTFRoot gltfRoot,
            Material material, GLTF.Schema.GLTFMaterial materialNode)
        {
            _isCurrentMaterialOpaque = _materialAnalyzer.AnalyzeMaterial(material).AlphaMode == GlbAlphaMode.Opaque;
            var baseColorProperty = _baseColorTexturePropertyNames.FirstOrDefault(material.HasProperty);
            _currentBaseColorTexture = baseColorProperty != null ? material.GetTexture(baseColorProperty) : null;
            var colorProperty = _baseColorPropertyNames.FirstOrDefault(material.HasProperty);
            // maxColorComponent looks only at r, g and b, so a color with all three at zero counts
            // as black. A material with none of these properties counts as not black.
            _isCurrentBaseColorBlack = colorProperty != null && material.GetColor(colorProperty).maxColorComponent <= 0f;
            // The handler only reads the material and changes nothing on it.
            return false;
        }

        private void OnBeforeTextureExport(
            GLTFSceneExporter exporter,
            ref GLTFSceneExporter.UniqueTexture texture,
            string textureSlot)
        {
            if (texture.Texture == null)
            {
                return;
            }

            var limitReason = GetBaseColorLimitReason(texture.Texture, textureSlot);
            // The larger cap of 2048 applies to the aa.ý.对마() slot and to any texture that has a
            // limit reason. Every other texture is capped at 1024, so a 4096 texture there is
            // exported at 1024.
            var maxSize = textureSlot == aa.ý.对마() || limitReason != null ? MAX_BASE_COLOR_TEXTURE_SIZE : MAX_OTHER_TEXTURE_SIZE;
            // The cap only lowers MaxSize, so a texture already limited to 512 stays at 512.
            if (texture.MaxSize > maxSize)
            {
                texture.MaxSize = maxSize;
            }

            var alphaRemoved = false;
            // Only the Heuristic mode is overridden, so an alpha mode that was set explicitly is
            // kept.
            if (textureSlot == aa.ý.对마() && _isCurrentMaterialOpaque &&
                texture.ExportSettings.alphaMode == GLTFSceneExporter.TextureExportSettings.AlphaMode.Heuristic)
            {
                // The settings are changed in a local and then assigned back, so the change lands
                // on the ref texture.
                var exportSettings = texture.ExportSettings;
                exportSettings.alphaMode = GLTFSceneExporter.TextureExportSettings.AlphaMode.Never;
                texture.ExportSettings = exportSettings;
                alphaRemoved = true;
            }

            RecordTextureExport(texture, textureSlot, alphaRemoved, limitReason);
        }

        private string GetBaseColorLimitReason(Texture texture, string textureSlot)
        {
            // Only the aa.ý.对б() slot can get a limit reason.
            if (textureSlot != aa.ý.对б())
            {
                return null;
            }

            // This is a reference comparison with the texture cached by the latest material
            // handler call.
            if (texture == _currentBaseColorTexture)
            {
                return REASON_SAME_AS_BASE_COLOR;
            }

            if (_isCurrentBaseColorBlack)
            {
                return REASON_EMISSION_IS_VISIBLE_COLOR;
            }

            return null;
        }

        private void RecordTextureExport(
            GLTFSceneExporter.UniqueTexture texture,
            string textureSlot,
            bool isAlphaRemoved,
            string limitReason)
        {
            var recordKey = string.Format(aa.ý.Ûç(), texture.Texture.GetInstanceID(), textureSlot, isAlphaRemoved);
            // Add returns false for a key that is already present, so a repeat export is not
            // recorded again.
            if (!_recordedTextureKeys.Add(recordKey))
            {
                return;
            }

            TextureExports.Add(new GlbTextureExport
            {
                TextureName = texture.Texture.name,
                Slot = textureSlot,
                SourceWidth = texture.Texture.width,
                SourceHeight = texture.Texture.height,
                ExportedWidth = texture.GetWidth(),
                ExportedHeight = texture.GetHeight(),
                IsAlphaRemoved = isAlphaRemoved,
                BaseColorLimitReason = limitReason
            });
        }
    }
}
