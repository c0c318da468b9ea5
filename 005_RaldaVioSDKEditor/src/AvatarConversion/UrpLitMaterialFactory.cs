/*
 * Fills the surface settings of a URP Lit material from the contract's common material data, as
 * this factory's override of the base surface step. Materials that don't use a physical surface
 * get zero for the first float property and a fixed matte smoothness. Physical ones copy metallic
 * and smoothness, then bind the gloss and occlusion maps where present, turning on each matching
 * keyword.
 */
using System.Collections.Generic;
using UnityEngine;
using Contract = RaldaVio.AvatarTransfer.Contract;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    // URP Lit material factory.
    internal class UrpLitMaterialFactory : UrpMaterialFactoryBase
    {
        // Smoothness value used for matte surfaces.
        private const float MATTE_SMOOTHNESS = 0.2f;

        public UrpLitMaterialFactory(Shader litShader) : base(litShader)
        {
        }

        // @see IMaterialFactory
        protected override void ApplySurface(Material material, Contract.MaterialData materialData, IReadOnlyDictionary<string, Texture2D> textures)
        {
            // The early return means non-physical materials never read Common and never bind a
            // texture.
            if (!UsesPhysicalSurface(materialData))
            {
                material.SetFloat(aa.ý.对な(), 0.0f);
                material.SetFloat(aa.ý.对с(), MATTE_SMOOTHNESS);
                return;
            }
            var common = materialData.Common;
            material.SetFloat(aa.ý.对な(), common.Metallic);
            material.SetFloat(aa.ý.对с(), common.Smoothness);

            // Texture properties

            if (SetTexture(material, aa.ý.对ä(), common.MetallicGlossMap, textures))
            {
                // The keyword is enabled only when SetTexture reports the map was bound, so a
                // missing map leaves it off.
                material.EnableKeyword(aa.ý._カ());
            }

            if (SetTexture(material, aa.ý.对ノ(), common.OcclusionMap, textures))
            {
                // Occlusion strength is written only alongside a bound occlusion map.
                material.SetFloat(aa.ý._щ(), common.OcclusionStrength);
                material.EnableKeyword(aa.ý._ÿ());
            }
        }
    }
}
