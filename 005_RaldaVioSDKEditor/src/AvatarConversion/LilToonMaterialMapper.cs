/*
 * Create resolves the shader before anything else and throws ImportException while no Material
 * exists yet. One LilToonRenderSetup is used for both the shader name and the render settings,
 * with the same render mode and outline flag. Textures are looked up by TextureId in the given
 * dictionary, and a missing id leaves that slot at the shader's default. EmissionResolver decides
 * whether emission is applied at all, given the preparation's combined emission map.
 */
using System.Collections.Generic;
using RaldaVio.AvatarTransfer.Contract;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Builds a lilToon material from a material of another shader family: its render mode,
    /// main texture and color, normal map, emission and the baked rim light and matcap masks.
    /// </summary>
    internal class LilToonMaterialMapper
    {
        private readonly LilToonRenderSetup _renderSetup = new LilToonRenderSetup();
        private readonly EmissionResolver _emissionResolver = new EmissionResolver();

        public Material Create(MaterialData materialData, IReadOnlyDictionary<string, Texture2D> textures, MaterialPreparation preparation)
        {
            MaterialToonBlock toon = materialData.Toon;
            // Outline depends on the toon block, so a material with no toon block always gets the
            // shader chosen for no outline.
            bool hasOutline = toon != null && toon.Outline.Enabled;
            string shaderName = _renderSetup.GetShaderName(materialData.RenderMode, hasOutline);
            Shader shader = Shader.Find(shaderName);
            if (shader == null)
            {
                throw new ImportException("Material '" + materialData.Name + "' needs the shader '" + shaderName + "', which is not available in this project.");
            }

            Material material = new Material(shader) { name = materialData.Name };
            // Apply gets the same render mode and outline flag as GetShaderName, so its settings
            // correspond to the shader found above.
            _renderSetup.Apply(material, materialData.RenderMode, hasOutline);

            CommonMaterialData common = materialData.Common;
            SetTexture(material, "_MainTex", common.MainTexture, textures);
            material.SetColor("_Color", ContractConverter.ToColor(common.MainColor));
            material.SetFloat("_Cutoff", common.AlphaCutoff);
            // The cull enum is stored as its numeric value, because the shader property takes a
            // float.
            material.SetFloat("_Cull", (float)materialData.Cull);
            // _UseBumpMap and _BumpScale are set only when the normal texture was found. A null
            // reference or an unknown id leaves the normal map off.
            if (SetTexture(material, "_BumpMap", common.NormalMap, textures))
            {
                material.SetFloat("_UseBumpMap", 1f);
                material.SetFloat("_BumpScale", common.NormalScale);
            }

            ResolvedEmission emission = _emissionResolver.Resolve(common, textures, preparation.CombinedEmissionMap);
            if (emission != null)
            {
                material.SetFloat("_UseEmission", 1f);
                material.SetColor("_EmissionColor", emission.Color);
                // The emission color is set even when there is no map. Scale and offset are
                // applied only together with the map.
                if (emission.Map != null)
                {
                    material.SetTexture("_EmissionMap", emission.Map);
                    material.SetTextureScale("_EmissionMap", emission.Scale);
                    material.SetTextureOffset("_EmissionMap", emission.Offset);
                }
            }

            // The rim and matcap switches follow the toon block's flags, but their masks are
            // assigned whenever a toon block exists, even with the feature off.
            if (toon != null)
            {
                material.SetFloat("_UseRim", toon.RimLight.Enabled ? 1f : 0f);
                material.SetTexture("_RimColorTex", preparation.RimMask);
                material.SetFloat("_UseMatCap", toon.Matcap.Enabled ? 1f : 0f);
                material.SetTexture("_MatCapBlendMask", preparation.MatcapMask);
            }

            return material;
        }

        private bool SetTexture(Material material, string propertyName, TextureReference reference, IReadOnlyDictionary<string, Texture2D> textures)
        {
            // A null reference and an id missing from textures both return false without changing
            // the material.
            if (reference == null || !textures.TryGetValue(reference.TextureId, out Texture2D texture))
            {
                return false;
            }

            material.SetTexture(propertyName, texture);
            material.SetTextureScale(propertyName, ContractConverter.ToVector2(reference.Scale));
            material.SetTextureOffset(propertyName, ContractConverter.ToVector2(reference.Offset));
            return true;
        }
    }
}
