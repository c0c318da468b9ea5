/*
 * Decides whether a material's emission must be combined from several textures, returning the
 * emission map, mask and main texture, or null when no combination is needed.
 */
using RaldaVio.AvatarTransfer.Contract;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class CombinedEmissionRule
    {
        public CombinedEmissionSources Find(MaterialData materialData, IMaterialFactory factory,
            ExportTextureSource textureSource)
        {
            var common = materialData.Common;
            // Null when the factory does not use a combined map or the emission is black. A
            // strength of 0, or an emission color of (0,0,0), gives a max component of 0.
            if (!factory.UsesCombinedEmissionMap(materialData) ||
                (ContractConverter.ToColor(common.EmissionColor) * common.EmissionStrength)
                    .maxColorComponent <= 0.0)
                return null;

            var emissionMapData = textureSource.Find(common.EmissionMap);
            var emissionMaskData = textureSource.Find(common.EmissionMask);
            // The main texture matters only when it blends into the emission color.
            var mainTextureData = common.EmissionBaseColorBlend > 0.0
                ? textureSource.Find(common.MainTexture)
                : null;
            var usesEmissionMapAlpha = common.IsEmissionMapAlphaUsed && emissionMapData != null && emissionMapData.HasAlpha;
            // An emission map alone needs no combining. A mask, a main-texture blend or used map
            // alpha is required, and the map itself may still be null in the result.
            if (emissionMaskData == null && mainTextureData == null && !usesEmissionMapAlpha)
                return null;

            return new CombinedEmissionSources(emissionMapData, emissionMaskData, mainTextureData);
        }
    }
}
