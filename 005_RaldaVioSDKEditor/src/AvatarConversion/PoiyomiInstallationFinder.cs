/*
 * Searches the asset database for shader assets matching a Poiyomi filter and sorts the hits into
 * URP copies and one built-in shader path, returned together as a PoiyomiInstallation. Find visits
 * each GUID once. A file named like the URP shader is kept only if it loads with the expected
 * shader name, and its version is read from a label property. Other hits are checked against the
 * built-in file and shader name lists until the first match is recorded. LoadShader and
 * ReadVersion are per-hit helpers used by Find.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class PoiyomiInstallationFinder
    {
        private const string SHADER_SEARCH_FILTER = "Poiyomi t:Shader";

        private const string URP_SHADER_FILE_NAME = "Poiyomi Toon URP.shader";

        /// <summary>
        /// File names are matched case-insensitively, and a hit counts only if the file also loads
        /// as one of _builtInShaderNames.
        /// </summary>
        private static readonly string[] _builtInShaderFileNames = new[]
        {
            "VertexLit.shader",
            "Unlit.shader"
        };

        private static readonly string[] _builtInShaderNames =
        {
            "Universal Render Pipeline/Lit",
            "Universal Render Pipeline/Unlit"
        };

        /// <summary>
        /// The description text of this property is what ShaderVersionReader parses into a version.
        /// </summary>
        private const string VERSION_LABEL_PROPERTY = "shader_master_label";

        private readonly ShaderVersionReader _versionReader = new();

        public PoiyomiInstallation Find()
        {
            var copies = new List<ShaderCopy>();
            string? builtInShaderPath = null;

            string[] shaderGuids = AssetDatabase.FindAssets(SHADER_SEARCH_FILTER);

            foreach (string guid in shaderGuids)
            {
                string path = AssetDatabase.GUIDToAssetPath(guid);
                string shaderFileName = Path.GetFileName(path);

                // This test runs before the built-in short-circuit, so every URP copy is still
                // collected after a built-in path is found. A URP-named file with the wrong shader
                // name is skipped and never tried as built-in.
                if (string.Equals(shaderFileName, URP_SHADER_FILE_NAME, StringComparison.OrdinalIgnoreCase))
                {
                    Shader? urpShader = LoadShader(path, "Úberfall/Poiyomi Toon URP");

                    if (urpShader != null)
                    {
                        copies.Add(new ShaderCopy(path, ReadVersion(urpShader)));
                    }

                    continue;
                }

                // Only the first built-in match is kept, and later candidates are skipped.
                if (builtInShaderPath != null)
                {
                    continue;
                }

                if (_builtInShaderFileNames.Contains(shaderFileName, StringComparer.OrdinalIgnoreCase))
                {
                    // LoadShader reloads the asset once per candidate name, and Any stops at the
                    // first name that matches.
                    if (_builtInShaderNames.Any(shaderName => LoadShader(path, shaderName) != null))
                    {
                        builtInShaderPath = path;
                    }
                }
            }

            return new PoiyomiInstallation(copies, builtInShaderPath);
        }

        private Version? ReadVersion(Shader shader)
        {
            // FindPropertyIndex gives -1 when the property is absent, so such a copy is recorded
            // with a null version.
            int index = shader.FindPropertyIndex(VERSION_LABEL_PROPERTY);
            return index >= 0 ? _versionReader.Find(shader.GetPropertyDescription(index)) : null;
        }

        private Shader? LoadShader(string path, string shaderName)
        {
            Shader shader = AssetDatabase.LoadAssetAtPath<Shader>(path);
            // Null means either that the asset is not a Shader or that its name differs, and
            // callers cannot tell which.
            return shader != null && shader.name == shaderName ? shader : null;
        }
    }
}
