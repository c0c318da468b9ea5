/*
 * Holds the user's conversion choices and passes them to the importer, which reads
 * MaterialTargets.Fallback to check shader availability before starting. Every value is set in the
 * constructor and exposed only through getters.
 */
using System;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Options chosen by the user for an avatar conversion.
    /// </summary>
    [Serializable]
    internal class AvatarImportOptions
    {
        public AvatarImportOptions(MaterialTargetSelection materialTargets, TextureSizeLimits textureSizes,
                                   int textureMemoryLimitMegabytes)
        {
            MaterialTargets = materialTargets;
            TextureSizes = textureSizes;
            TextureMemoryLimitMegabytes = textureMemoryLimitMegabytes;
        }

        public MaterialTargetSelection MaterialTargets { get; }

        public TextureSizeLimits TextureSizes { get; }

        /// <summary>
        /// The constructor stores the value as given, without any range check.
        /// </summary>
        public int TextureMemoryLimitMegabytes { get; }
    }
}
