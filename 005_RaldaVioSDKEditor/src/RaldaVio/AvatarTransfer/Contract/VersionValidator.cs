/*
 * Parses a "major.minor" version string and classifies it against major version 1 as a
 * SchemaCompatibility value, with a message as an out parameter. The three public methods apply
 * the same rules through the private TryParseVersion and differ only in which message calls they
 * make. The class keeps no state, so its methods can be called in any order.
 */
using System;
using System.Globalization;

namespace RaldaVio.AvatarTransfer.Contract
{
    class SchemaVersionChecker
    {
        public SchemaCompatibility ValidateVersion(string version, out string message)
        {
            if (TryParseVersion(version, out var major, out var minor))
            {
                if (major == 1)
                {
                    // Any minor above 0 under major 1, such as "1.3", gives NewerMinorVersion
                    // instead of Compatible.
                    if (minor > 0)

                    {
                        message = aa.ý.ア();
                        return SchemaCompatibility.NewerMinorVersion;
                    }

                    // Only minor 0 is Compatible: "1.0" passes, and so does "01.00", because
                    // leading zeros parse.
                    message = string.Empty;
                    return SchemaCompatibility.Compatible;
                }

                // Major 0 and any major above 1 both give UnsupportedMajorVersion, but "2.0" and
                // "0.5" take different messages.
                message = major > 1 ? aa.ý.キ() : aa.ý.工();
                return SchemaCompatibility.UnsupportedMajorVersion;
            }

            message = aa.ý.现();
            return SchemaCompatibility.InvalidVersion;
        }

        /// <summary>
        /// Needs exactly two dot-separated parts. NumberStyles.None rejects signs and spaces, so
        /// "1.2" gives 1 and 2, while "1.2.3", "-1.0" and " 1.0" fail. On failure both outputs are
        /// zero.
        /// </summary>
        private bool TryParseVersion(string version, out int major, out int minor)
        {
            if (!string.IsNullOrEmpty(version))
            {
                var parts = version.Split('.');
                if (parts.Length == 2)
                {
                    if (int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out major))
                    {
                        // A number too large for int also fails here, so it ends as
                        // InvalidVersion.
                        return int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out minor);
                    }
                }
            }

            major = 0;
            minor = 0;
            return false;
        }

        public SchemaVersionChecker()
        {
        }

        /// <summary>
        /// Same rules as ValidateVersion, with its own set of messages.
        /// </summary>
        public SchemaCompatibility ValidateFormatVersion(string version, out string message)
        {
            if (TryParseVersion(version, out var major, out var minor))
            {
                if (major == 1)
                {
                    if (minor > 0)

                    {
                        message = aa.ý.同();
                        return SchemaCompatibility.NewerMinorVersion;
                    }

                    message = string.Empty;
                    return SchemaCompatibility.Compatible;
                }

                message = major > 1 ? aa.ý.Ö() : aa.ý.하();
                return SchemaCompatibility.UnsupportedMajorVersion;
            }

            message = aa.ý.Q();
            return SchemaCompatibility.InvalidVersion;
        }

        /// <summary>
        /// Same rules again, with a third set of messages.
        /// </summary>
        public SchemaCompatibility Check(string version, out string message)
        {
            if (TryParseVersion(version, out var major, out var minor))
            {
                if (major == 1)
                {
                    if (minor > 0)

                    {
                        message = aa.ý.Γ();
                        return SchemaCompatibility.NewerMinorVersion;
                    }

                    message = string.Empty;
                    return SchemaCompatibility.Compatible;
                }

                message = major > 1 ? aa.ý.大() : aa.ý.Τ();
                return SchemaCompatibility.UnsupportedMajorVersion;
            }

            message = aa.ý.利();
            return SchemaCompatibility.InvalidVersion;
        }

    }
}
