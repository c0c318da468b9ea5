/*
 * Builds URP Poiyomi materials from imported MaterialData and then finishes the batch once all of
 * them exist. Create finds the shader by name and copies raw properties and textures onto a new
 * material. It then switches the optimizer property off, sets the RenderType tag from the copied
 * rendering preset and applies the source render queue. Finish runs the alpha-mask workaround
 * before locking, so the locker sees the adjusted materials. Each Uses... query answers false.
 */
using System.Collections.Generic;
using RaldaVio.AvatarTransfer.Contract;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class PoiyomiMaterialFactory : IMaterialFactory, IMaterialFinisher
    {
        private const string OPTIMIZER_PROPERTY = "_ShaderOptimizerEnabled";

        private const string RENDERING_PRESET_PROPERTY = "_Mode";

        private const string RENDER_TYPE_TAG = "RenderType";

        /// <summary>
        /// These are values of the _Mode property, which GetRenderType maps to a RenderType tag.
        /// </summary>
        private const int OPAQUE_PRESET = 0;
        private const int CUTOUT_PRESET = 1;
        private const int TRANS_CLIPPING_PRESET = 9;

        private string GetRenderType(int renderingPreset)
        {
            // For example, preset 0 gives Opaque, 1 or 9 gives TransparentCutout, and any other
            // value, including unknown ones, gives Transparent.
            return renderingPreset switch
            {
                OPAQUE_PRESET => "Opaque",
                CUTOUT_PRESET or TRANS_CLIPPING_PRESET => "TransparentCutout",
                _ => "Transparent"
            };
        }

        public bool UsesToonMasks(MaterialData materialData)
        {
            return false;
        }

        public bool UsesBinaryAlphaCheck(MaterialData materialData)
        {
            return false;
        }

        public bool UsesCombinedEmissionMap(MaterialData materialData)
        {
            return false;
        }

        public Material Create(MaterialData materialData, IReadOnlyDictionary<string, Texture2D> textures, MaterialPreparation preparation)
        {
            Shader? shader = Shader.Find("Úberfall/Poiyomi Toon URP");

            if (shader == null)
            {
                // Throws before any material exists, with the material's name in the message.
                throw new ImportException(
                    Poiyomi.ShaderIsMissing + materialData.Name + ". " + Poiyomi.ShaderIsMissingInstructions
                );
            }

            var material = new Material(shader)
            {
                name = materialData.Name
            };

            // Copying must come first so the _Mode read below reflects the source material.
            _propertyCopier.Copy(materialData, material, textures);
            // Forced to 0 after the copy, so any optimizer value carried over from the source is
            // overwritten.
            material.SetFloat(OPTIMIZER_PROPERTY, 0);

            material.SetOverrideTag(RENDER_TYPE_TAG,
                GetRenderType(Mathf.RoundToInt(material.GetFloat(RENDERING_PRESET_PROPERTY)))
            );

            // The queue is taken from the source data and is not derived from the preset.
            material.renderQueue = materialData.RenderQueue;

            return material;
        }

        private readonly RawPropertyCopier _propertyCopier = new();

        private readonly PoiyomiAlphaMaskWorkaround _alphaMaskWorkaround = new();

        private readonly PoiyomiMaterialLocker _locker = new();

        public void Finish(IReadOnlyList<Material> materials, ImportReport report)
        {
            // The workaround runs before locking, so locking sees the adjusted materials.
            _alphaMaskWorkaround.Apply(materials, report);
            _locker.Lock(materials, report);
        }
    }
}
