using System.Collections.Generic;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// The Poiyomi Pro installation as discovered by <see cref="PoiyomiInstallationFinder"/>. The converter
    /// assumes a single installation ("copy 0"); this model makes duplicates visible so the UI and
    /// status messages can surface them.
    /// </summary>
    internal class PoiyomiInstallation
    {
        public PoiyomiInstallation(IReadOnlyList<ShaderCopy> copies, string builtInShaderPath)
        {
            Copies = copies;
            BuiltInShaderPath = builtInShaderPath;
        }

        public IReadOnlyList<ShaderCopy> Copies { get; }
        public string BuiltInShaderPath { get; }
        public bool IsInstalled => Copies.Count > 0;
        public bool HasDuplicates => Copies.Count > 1;
        public bool HasOnlyBuiltIn => !IsInstalled && BuiltInShaderPath != null;
    }
}
