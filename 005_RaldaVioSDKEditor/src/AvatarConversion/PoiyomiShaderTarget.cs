/*
 * Describes the Poiyomi URP shader as a conversion target: whether it can be used, what to tell
 * the user about its installation, which source materials it accepts and which factory builds
 * them. The installation is scanned lazily on first access and cached for the instance's lifetime.
 * IsAvailable and InstallInfo share that one scan, so a new instance is needed to see later
 * changes. GetSuitability accepts only Poiyomi source materials from major version 8 up.
 */
using System;
using System.Globalization;
using System.Linq;
using RaldaVio.AvatarTransfer.Contract;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class PoiyomiShaderTarget : IShaderTarget
    {
        public const string SHADER_NAME = ".poiyomi/Poiyomi Toon URP";

        /// <summary>
        /// Parsed once into _minimumVersion and compared against the first installed copy.
        /// </summary>
        private const string MINIMUM_VERSION_TEXT = "10.0.21";

        /// <summary>
        /// Applies to the source material's family version, not to the installed shader.
        /// </summary>
        private const int MINIMUM_SOURCE_MAJOR_VERSION = 8;

        private const string DOWNLOAD_PAGE_URL = "https://github.com/poiyomi/PoiyomiToonShader/releases/latest";

        private const string INSTALL_STEPS =
            "1. Press Open download page and download Poi.Toon.URP.<version>.unitypackage " +
            "from Assets (not Poi.Toon, which is for the Built-in render pipeline).\n" +
            "2. Open the downloaded file and import everything into this project.\n" +
            "3. Come back to this window; it updates by itself.";

        private readonly Version _minimumVersion = Version.Parse(MINIMUM_VERSION_TEXT);

        private PoiyomiInstallation? _foundInstallation;

        private PoiyomiInstallation Installation
        {
            // The finder runs only while _foundInstallation is null, and its result is reused
            // afterwards.
            get { return _foundInstallation ??= new PoiyomiInstallationFinder().Find(); }
        }

        public string DisplayName
        {
            get { return Poiyomi.Name; }
        }

        public string Description
        {
            get { return Poiyomi.Description + ' ' + Poiyomi.UrpOnly; }
        }

        public bool IsAvailable
        {
            get
            {
                // Short-circuiting means Copies[0] is only read once the installation exists and
                // has no duplicates.
                return Installation.IsInstalled &&
                       !Installation.HasDuplicates &&
                       Installation.Copies[0].IsAtLeast(_minimumVersion);
            }
        }

        public ShaderInstallInfo InstallInfo
        {
            get
            {
                // Checked before the not-installed case so its more specific message takes
                // precedence when it applies.
                if (Installation.HasOnlyBuiltIn)
                {
                    return CreateInstallInfo(
                        Poiyomi.URPPackageNotInstalled,
                        Poiyomi.OnlyBuiltInShaderPresent + Installation.BuiltInShaderPath + ". " + Poiyomi.NeedsUrpPackage + INSTALL_STEPS
                    );
                }

                if (!Installation.IsInstalled)
                {
                    return CreateInstallInfo(Poiyomi.NotInstalled, Poiyomi.NotFound + INSTALL_STEPS);
                }

                if (Installation.HasDuplicates)
                {
                    string locations = string.Join(
                        ", ",
                        Installation.Copies.Select(copy => copy.Description)
                    );

                    // The format string receives the copy count as its first argument and the
                    // comma-joined locations as its second.
                    return CreateInstallInfo(
                        Poiyomi.DuplicatesFound,
                        string.Format(Poiyomi.DuplicatesDetected, Installation.Copies.Count, locations)
                    );
                }

                // The minimum version is not checked here, so this reports Installed even for an
                // old copy; only IsAvailable applies the version limit.
                return CreateInstallInfo(Poiyomi.Installed, Poiyomi.FoundAt + Installation.Copies[0].Description + ".");
            }
        }

        private ShaderInstallInfo CreateInstallInfo(string statusText, string message)
        {
            return new ShaderInstallInfo(statusText, message, DOWNLOAD_PAGE_URL);
        }

        public bool SupportsToonEffects
        {
            get { return true; }
        }

        public bool SupportsEmission
        {
            get { return true; }
        }

        public ShaderSuitability GetSuitability(MaterialData materialData)
        {
            // Any other shader family is rejected before its version is examined.
            if (materialData.Family != ShaderFamily.Poiyomi)
            {
                return ShaderSuitability.Unsupported;
            }

            if (GetMajorVersion(materialData.FamilyVersion) < MINIMUM_SOURCE_MAJOR_VERSION)
            {
                return ShaderSuitability.Unsupported;
            }

            return ShaderSuitability.Exact;
        }

        public IMaterialFactory CreateFactory()
        {
            return new PoiyomiMaterialFactory();
        }

        private int GetMajorVersion(string? version)
        {
            // For example, "8.1.30" gives "8" and so 8, which is Exact. Null or "" gives "", which
            // fails to parse and becomes 0, which is Unsupported. "v8" also becomes 0.
            string firstComponent = (version ?? string.Empty).Split('.')[0];

            return int.TryParse(firstComponent, NumberStyles.Integer, CultureInfo.InvariantCulture, out int major)
                ? major
                : 0;
        }
    }
}
