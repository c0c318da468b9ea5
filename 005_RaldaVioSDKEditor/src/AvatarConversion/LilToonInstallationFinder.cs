/*
 * Finds lil-toon installs by searching the asset database for shader assets that match a name
 * filter. It keeps only files named lts.shader whose loaded shader is named lilToon, and turns
 * each one into a ShaderCopy. CreateCopy looks two folders above the shader for a package.json.
 * When that file names the lil-toon package, the copy is recorded at the package folder with a
 * version read from the file; otherwise it is recorded at the shader path with no version. Find
 * collects every copy into a LilToonInstallation, whose flags depend only on how many copies were
 * found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Known lil-toon shader copies in this Unity project.
    /// </summary>
    internal class LilToonInstallation
    {
        public LilToonInstallation(IReadOnlyList<ShaderCopy> copies)
        {
            Copies = copies;
        }

        public IReadOnlyList<ShaderCopy> Copies { get; }

        public bool IsInstalled
        {
            get
            {
                return Copies.Count > 0;
            }
        }

        /// <summary>
        /// True when two or more copies were found.
        /// </summary>
        public bool HasDuplicates
        {
            get
            {
                return Copies.Count > 1;
            }
        }
    }

    /// <summary>
    /// Finds local lil-toon shader copies without changing Unity's asset database.
    /// </summary>
    internal class LilToonInstallationFinder
    {
        private const string MAIN_SHADER_NAME = "lilToon";
        private const string MAIN_SHADER_FILE_NAME = "lts.shader";
        private const string SHADER_SEARCH_FILTER = "lts t:Shader";
        private const string PACKAGE_FILE_NAME = "package.json";
        private const string NAME_KEY = "\"name\"";
        private const string PACKAGE_NAME = "\"jp.lilxyzw.liltoon\"";
        private const string VERSION_KEY = "\"version\"";

        private readonly ShaderVersionReader _versionReader = new ShaderVersionReader();

        public LilToonInstallationFinder()
        {
        }

        private ShaderCopy CreateCopy(string shaderPath)
        {
            ShaderCopy result;
            // Keep the shader location and the lil-toon version together because duplicate copies can look identical.
            string packagePath = null;
            // This is the index of the slash before the shader's parent folder. For
            // Packages/jp.lilxyzw.liltoon/Shader/lts.shader the parent path is
            // Packages/jp.lilxyzw.liltoon/Shader and length is 27, so package.json is looked for
            // at Packages/jp.lilxyzw.liltoon/package.json.
            int length = shaderPath.Substring(0, shaderPath.LastIndexOf('/')).LastIndexOf('/');
            if (length > 0)
            {
                packagePath = FileUtil.GetPhysicalPath((shaderPath.Substring(0, length) + "/" + PACKAGE_FILE_NAME));
            }

            if (string.IsNullOrEmpty(packagePath) || !File.Exists(packagePath))
            {
                result = new ShaderCopy(shaderPath, null);
            }
            else
            {
                string[] lines = File.ReadAllLines(packagePath);
                // The file counts only if some line, after leading whitespace, starts with the
                // quoted name key and contains the quoted lil-toon package name; otherwise the
                // shader path is kept with no version.
                if (!Array.Exists(lines, delegate (string line)
                {
                    if (line.TrimStart().StartsWith(NAME_KEY, StringComparison.Ordinal))
                    {
                        return line.Contains(PACKAGE_NAME);
                    }
                    return false;
                }))
                {
                    return new ShaderCopy(shaderPath, null);
                }

                // A matched copy is located by its package folder, and its version comes from the
                // first line that starts with the quoted version key; Array.Find yields null when
                // there is no such line.
                result = new ShaderCopy(shaderPath.Substring(0, length), _versionReader.Find(Array.Find(lines, delegate (string line)
                {
                    return line.TrimStart().StartsWith(VERSION_KEY, StringComparison.Ordinal);
                })));
            }

            return result;
        }

        public LilToonInstallation Find()
        {
            List<ShaderCopy> result = new List<ShaderCopy>();
            string[] guids = AssetDatabase.FindAssets(SHADER_SEARCH_FILTER);
            int i = 0;
            while (i < guids.Length)
            {
                string assetPath = AssetDatabase.GUIDToAssetPath(guids[i]);
                // The search filter can also match other shaders with lts in the name, so the file
                // name is compared exactly, ignoring case, and the loaded shader's name must be
                // lilToon.
                if (string.Equals(Path.GetFileName(assetPath), MAIN_SHADER_FILE_NAME, StringComparison.OrdinalIgnoreCase))
                {
                    Shader shader = AssetDatabase.LoadAssetAtPath<Shader>(assetPath);
                    if (shader != null && shader.name == MAIN_SHADER_NAME)
                    {
                        result.Add(CreateCopy(assetPath));
                    }
                }
                i++;
            }
            return new LilToonInstallation(result);
        }
    }
}
