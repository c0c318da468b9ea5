/*
 * Routes each material by its shader family. Lil-toon materials are rebuilt by copying their raw
 * property values, and every other family goes through the mapper, which is the only path that
 * receives the MaterialPreparation. The Uses checks tell the preparation step which texture
 * treatments each material needs.
 */
using System.Collections.Generic;
using UnityEngine;
using RaldaVio.AvatarTransfer.Contract;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Shader policy used by material import. Rules stay separated from destination-material authoring.
    /// </summary>
    internal class LilToonMaterialFactory : IMaterialFactory
    {
        private readonly LilToonMaterialCopier _copier = new LilToonMaterialCopier();
        private readonly LilToonMaterialMapper _mapper = new LilToonMaterialMapper();

        /// <summary>
        /// A combined emission map and toon masks are requested only for families other than
        /// lil-toon, whose materials are copied as stored.
        /// </summary>
        public bool UsesCombinedEmissionMap(MaterialData materialData)
        {
            return materialData.Family != ShaderFamily.LilToon;
        }

        /// <summary>
        /// Never requested, for any family.
        /// </summary>
        public bool UsesBinaryAlphaCheck(MaterialData materialData)
        {
            return false;
        }

        public bool UsesToonMasks(MaterialData materialData)
        {
            return materialData.Family != ShaderFamily.LilToon;
        }

        public Material Create(MaterialData materialData, IReadOnlyDictionary<string, Texture2D> textures, MaterialPreparation preparation)
        {
            Material result;
            if (materialData.Family == ShaderFamily.LilToon)
            {
                result = _copier.Create(materialData, textures);
            }
            else
            {
                result = _mapper.Create(materialData, textures, preparation);
            }
            return result;
        }
    }
}
