/*
 * Describes one shader a material can convert to: labels, feature and availability flags, install
 * info, a per-material suitability rating, and the factory that builds materials.
 */
using RaldaVio.AvatarTransfer.Contract;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal interface IShaderTarget
    {
        string DisplayName { get; }

        string Description { get; }

        bool SupportsToonEffects { get; }

        bool SupportsEmission { get; }

        bool IsAvailable { get; }

        ShaderInstallInfo InstallInfo { get; }

        ShaderSuitability GetSuitability(MaterialData materialData);

        IMaterialFactory CreateFactory();
    }
}
