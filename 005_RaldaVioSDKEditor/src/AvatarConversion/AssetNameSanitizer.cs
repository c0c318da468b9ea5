using System;
using System.IO;
using System.Linq;
using System.Text;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Produces file system names that are safe to use for the assets and the prefab
    /// of an imported avatar. The avatar name comes from the package manifest and can
    /// contain characters that are invalid in file names or paths.
    /// </summary>
    internal class AssetNameSanitizer
    {
        private const int MAX_NAME_LENGTH = 60;
        private const string FALLBACK_NAME = "Avatar";
        private const char REPLACEMENT_CHARACTER = '_';
        private static readonly char[] _invalidCharacters =
            Path.GetInvalidFileNameChars()
                .Concat(new[] {'/', '\\', ':', '*', '?', '"', '<', '>', '|', '#', '%'}).ToArray();

        /// <summary>
        /// Converts a name into a safe name for a file, a folder and a prefab.
        /// It never returns a null or empty string.
        /// </summary>
        public string ToSafeName(string name)
        {
            StringBuilder builder = new StringBuilder();
            string source = name ?? string.Empty;
            for (int i = 0; i < source.Length && builder.Length < MAX_NAME_LENGTH; i++)
            {
                char character = source[i];
                bool isInvalid = char.IsControl(character) || _invalidCharacters.Contains(character);
                builder.Append(isInvalid ? REPLACEMENT_CHARACTER : character);
            }

            string result = builder.ToString().Trim(' ', '.', '_');

            if (result.Length == 0)
            {
                return FALLBACK_NAME;
            }

            return result;
        }
    }
}
