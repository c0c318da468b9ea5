/*
 * Contract for the factory a shader target returns: three yes-or-no checks on a material's needs,
 * and Create, which builds a Material from material data, named textures and preparation.
 */
using System.Collections.Generic;
using RaldaVio.AvatarTransfer.Contract;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal interface IMaterialFactory
    {
        bool UsesCombinedEmissionMap(MaterialData materialData);

        bool UsesBinaryAlphaCheck(MaterialData materialData);

        bool UsesToonMasks(MaterialData materialData);

        Material Create(MaterialData materialData, IReadOnlyDictionary<string, Texture2D> textures, MaterialPreparation preparation);
    }
}
