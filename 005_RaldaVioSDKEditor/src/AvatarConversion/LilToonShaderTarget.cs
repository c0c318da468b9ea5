/*
 * Decides whether lilToon can serve as a conversion target, rates how well each source material
 * maps onto it, and reports install status for the UI. The installation search runs lazily on
 * first use and is cached in _foundInstallation. IsAvailable, InstallInfo and the duplicates
 * message all read that same cached result for the life of this instance. IsAvailable and
 * InstallInfo apply the same checks in the same order: not installed, then duplicates, then the
 * first copy. Material suitability depends on the source family and, for converted families, on
 * whether the render setup supports the material's render mode.
 */
using System;
using System.Linq;
using RaldaVio.AvatarTransfer.Contract;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    // The lilToon target. It is only available when exactly one lilToon copy
    // of at least the minimum version is found in the project.
    internal class LilToonShaderTarget : IShaderTarget
    {
        private const string MINIMUM_VERSION_TEXT = "2.3.2";
        private const string DOWNLOAD_PAGE_URL = "https://github.com/lilxyzw/lilToon/releases/latest";

        private const string INSTALL_STEPS =
            "1. Press Open download page and download jp.lilxyzw.liltoon-<version>.zip from Assets.\n" +
            "2. In this project's folder, create Packages/jp.lilxyzw.liltoon and extract the zip into it.\n" +
            "3. Switch back to Unity; it installs lilToon, and this window updates by itself.\n" +
            "A lilToon .unitypackage of version 2.3.2 or newer works too. The lilToon that comes with an avatar package is usually older, so don't use that one.";

        /// <summary>
        /// Parsed once per instance, so every copy is compared against the same Version value.
        /// </summary>
        private readonly Version _minimumVersion = Version.Parse(MINIMUM_VERSION_TEXT);
        private readonly LilToonRenderSetup _renderSetup = new LilToonRenderSetup();
        private LilToonInstallation _foundInstallation;

        /// <summary>
        /// Only the first access runs the finder. If lilToon is added or removed later, this
        /// instance keeps reporting the first result.
        /// </summary>
        private LilToonInstallation Installation =>
            _foundInstallation ?? (_foundInstallation = new LilToonInstallationFinder().Find());

        public IMaterialFactory CreateFactory()
        {
            return new LilToonMaterialFactory();
        }

        public ShaderSuitability GetSuitability(MaterialData materialData)
        {
            switch (materialData.Family)
            {
                case ShaderFamily.LilToon:
                    // Same family: exact when the original shader is present.
                    if (Shader.Find(materialData.ShaderName) != null) return ShaderSuitability.Exact;
                    // A lilToon material whose exact shader is missing is rejected outright.
                    // Unlike the other families, it is never rated on its render mode.
                    return ShaderSuitability.Unsupported;

                case ShaderFamily.Standard:
                    // Standard and VRChatMobile materials both rate Basic when their render mode
                    // is supported. Poiyomi rates Good under the same condition.
                    if (!_renderSetup.Supports(materialData.RenderMode)) return ShaderSuitability.Unsupported;
                    return ShaderSuitability.Basic;

                case ShaderFamily.Poiyomi:
                    return _renderSetup.Supports(materialData.RenderMode) ? ShaderSuitability.Good : ShaderSuitability.Unsupported;

                case ShaderFamily.VRChatMobile:
                    if (!_renderSetup.Supports(materialData.RenderMode)) return ShaderSuitability.Unsupported;
                    return ShaderSuitability.Basic;

                default:
                    return ShaderSuitability.Unsupported;
            }
        }

        public bool IsAvailable
        {
            get
            {
                var installation = Installation;
                // Copies[0] is read only after both checks pass, so the version test applies to
                // the one copy left.
                if (!installation.IsInstalled || installation.HasDuplicates) return false;
                return installation.Copies[0].IsAtLeast(_minimumVersion);
            }
        }

        public string DisplayName => "lilToon";
        public string Description => "Lilly ToonShader: toon shading with outline, matcap, and rim light";
        public bool SupportsEmission => true;
        public bool SupportsToonEffects => true;

        public ShaderInstallInfo InstallInfo
        {
            get
            {
                var installation = Installation;

                // Unlike IsAvailable, this path has no version check. A single copy below the
                // minimum still shows "Installed", with its description.
                if (!installation.IsInstalled) return CreateInstallInfo("Not installed", INSTALL_STEPS);
                if (installation.HasDuplicates) return CreateInstallInfo("Ambiguous install", GetDuplicatesMessage());

                var copy = installation.Copies[0];
                return CreateInstallInfo("Installed", "Found " + copy.Description + ".");
            }
        }

        private ShaderInstallInfo CreateInstallInfo(string statusText, string message)
        {
            return new ShaderInstallInfo(statusText, message, DOWNLOAD_PAGE_URL);
        }

        private bool HasUsableVersion(ShaderCopy copy)
        {
            return copy.IsAtLeast(_minimumVersion);
        }

        private string GetDuplicatesMessage()
        {
            // Lists every copy found, usable or not, so the user sees all locations.
            var copyText = string.Join(", ", Installation.Copies.Select(copy => copy.Description));

            // Example: with three copies where only one meets the minimum, the message tells the
            // user to keep that copy's Location. With zero or two usable copies, it falls back to
            // the generic instruction.
            var usableCopies = Installation.Copies.Where(HasUsableVersion).ToList();
            var reasonText = usableCopies.Count == 1
                ? "Remove the others and leave " + usableCopies[0].Location + " only."
                : "Remove all but one of them.";

            // Example result: "Need exactly one lilToon. Found 2: A, B. Remove all but one of
            // them."
            return string.Format(
                "Need exactly one lilToon. Found {0}: {1}. {2}",
                Installation.Copies.Count,
                copyText,
                reasonText
            );
        }
    }
}
