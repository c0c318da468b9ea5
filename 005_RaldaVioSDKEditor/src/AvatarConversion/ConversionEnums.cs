/*
 * Serializable enums for conversion: how a mask texture stores data, how well a shader fits, and a
 * texture's role.
 */
using System;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    [Serializable]
    internal enum MaskTextureLayout
    {
        GreyRgb = 0,
        Alpha = 1,
    }

    [Serializable]
    internal enum ShaderSuitability
    {
        /// <summary>
        /// Values rise with fit, from Unsupported 0 to Exact 3, so comparing the numbers ranks
        /// targets.
        /// </summary>
        Unsupported = 0,
        Basic = 1,
        Good = 2,
        Exact = 3,
    }

    [Serializable]
    internal enum TextureRole
    {
        Mask = 0,
        NormalMap = 1,
        DetailColor = 2,
        MainColor = 3,
    }
}
