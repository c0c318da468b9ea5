/*
 * Turns a C# project file into one package for the scripting server. The project XML is loaded and
 * a manifest is filled from its elements. The listed source items are copied into a staging
 * folder, the manifest is written beside them as JSON, and the staging folder is zipped.
 * References are merged from two places: the project's own reference elements, filtered by name
 * and hint path, and a file named among the project's items that is read as
 * WorldScriptingHelper.AsmdefInfo. Every public entry point first wipes the scripting data folder,
 * so each run starts empty. Failures come back as a false result with the exception message
 * instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using RaldaVio.Helpers;

namespace RaldaVio.SDK.Helpers
{
    public static class WorldScriptingDataForServerHelper
    {
        private const string PACKAGE_CONTENT_FOLDER_NAME = "PackageContent";
        private const string MANIFEST_FILE_NAME = "manifest.json";
        private const string SCRIPT_ROOT_FOLDER_NAME = "src";

        /// <summary>
        /// CreateManifest fills every field except SourceFiles, which starts empty.
        /// CopySourceFilesToPackage fills and sorts SourceFiles, and SaveManifest then writes the
        /// whole object as JSON.
        /// </summary>
        [Serializable]
        private class ScriptingServerPackageManifest
        {
            public string AssemblyName;
            public string RootNamespace;
            public string UnityVersion;
            public string LangVersion;
            public string WorldName;
            public bool AllowUnsafeCode;
            public bool NoEngineReferences;
            /// <summary>
            /// Each name appears once, ignoring case, and the list is sorted with the default
            /// string comparer.
            /// </summary>
            public List<string> DefineConstants;
            public List<string> References;
            public List<string> SourceFiles;
        }

        /// <summary>
        /// Zips the whole staging folder into one archive. It runs last, after the manifest has
        /// been written into that folder.
        /// </summary>
        private static void CreateZip(string packageContentFolder, string zipPath)
        {
            // ZipFile.CreateFromDirectory throws when the destination file already exists, so a
            // zip left by an earlier run is removed first.
            if (File.Exists(zipPath))
            {
                File.Delete(zipPath);
            }

            // Passing false for includeBaseDirectory puts the folder's contents at the archive
            // root, so the manifest and the source prefix folder sit at the top of the zip.
            ZipFile.CreateFromDirectory(
                packageContentFolder,
                zipPath,
                CompressionLevel.Optimal,
                false
            );
        }

        /// <summary>
        /// Reads each setting from the first element anywhere in the document with the matching
        /// local name. Element conditions are not evaluated, so the first match in document order
        /// wins even if a later group would apply. Missing settings fall back, and the two flags
        /// are true only on a case-insensitive match with one fixed value.
        /// </summary>
        private static ScriptingServerPackageManifest CreateManifest(XDocument project, string projectPath, string worldName)
        {
            string assemblyName = GetFirstValue(project, ab.ý.ζ());
            string rootNamespace = GetFirstValue(project, ab.ý.平());
            string langVersion = GetFirstValue(project, ab.ý.Р());
            string unityVersion = GetFirstValue(project, ab.ý.Ü());
            string enableUnsafeCode = GetFirstValue(project, ab.ý.去());

            // A project at "C:/W/Game.csproj" with no assembly name element yields "Game".
            if (string.IsNullOrEmpty(assemblyName))
            {
                assemblyName = Path.GetFileNameWithoutExtension(projectPath);
            }

            // The root namespace is chosen after the assembly name has its fallback, so it is
            // never empty.
            if (string.IsNullOrEmpty(rootNamespace))
            {
                rootNamespace = assemblyName;
            }

            return new ScriptingServerPackageManifest
            {
                AssemblyName = assemblyName,
                RootNamespace = rootNamespace,
                UnityVersion = unityVersion,
                LangVersion = string.IsNullOrEmpty(langVersion) ? ab.ý.Í() : langVersion,
                WorldName = worldName,
                AllowUnsafeCode = string.Equals(enableUnsafeCode, ab.ý.化(), StringComparison.OrdinalIgnoreCase),
                NoEngineReferences = string.Equals(
                    GetFirstValue(project, ab.ý.B()),
                    ab.ý.化(),
                    StringComparison.OrdinalIgnoreCase
                ),
                DefineConstants = GetDefineConstants(project),
                References = GetReferences(project),
                SourceFiles = new List<string>()
            };
        }

        /// <summary>
        /// Builds a reference name from the node's attribute, falling back to its hint path. The
        /// result may still be empty when neither gives a name, and both callers reject empty
        /// names.
        /// </summary>
        private static string GetReferenceName(XElement referenceNode)
        {
            XAttribute attribute = referenceNode.Attribute(ab.ý.Μ());
            string referenceName = attribute != null ? attribute.Value : string.Empty;

            // When the test below holds, only the text before the first comma is kept, so "Foo,
            // Culture=neutral" becomes "Foo".
            if (referenceName.Contains(ab.ý.Ô()))
            {
                referenceName = referenceName.Split(',')[0];
            }

            referenceName = referenceName.Trim();

            // Without a usable attribute the name comes from the hint path's file name, so
            // "Library/X/Bar.dll" gives "Bar".
            if (string.IsNullOrEmpty(referenceName))
            {
                XElement hintPathNode = referenceNode
                    .Elements()
                    .FirstOrDefault(node => node.Name.LocalName == ab.ý.二());

                if (hintPathNode != null)
                {
                    referenceName = Path.GetFileNameWithoutExtension(hintPathNode.Value);
                }
            }

            // One trailing occurrence of the suffix is removed, ignoring case. This applies to
            // names from both the attribute and the hint path.
            if (referenceName.EndsWith(ab.ý.电(), StringComparison.OrdinalIgnoreCase))
            {
                referenceName = referenceName.Substring(0, referenceName.Length - ab.ý.电().Length);
            }

            return referenceName;
        }

        /// <summary>
        /// Decides which names from the file read by GetAsmdefReferenceNames are kept. Empty names
        /// and two exact names (case-sensitive) are rejected. Three prefixes, one suffix and one
        /// substring are rejected ignoring case, and everything else is kept. The last three tests
        /// are the same name tests as in IsEditorReference, but no hint path is checked here.
        /// </summary>
        private static bool ShouldIncludeExplicitAsmdefReference(string referenceName)
        {
            if (string.IsNullOrEmpty(referenceName))
            {
                return false;
            }

            if (referenceName == ab.ý.命())
            {
                return false;
            }

            if (referenceName == ab.ý.う())
            {
                return false;
            }

            if (referenceName.StartsWith(ab.ý.Ã(), StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (referenceName.StartsWith(ab.ý.当(), StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (referenceName.StartsWith(ab.ý.Ë(), StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (referenceName.EndsWith(ab.ý.と(), StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (referenceName.IndexOf(ab.ý.v(), StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies every item that has a non-empty attribute and records its package path in the
        /// manifest. Items whose file is missing are only logged, so a broken entry does not fail
        /// the package.
        /// </summary>
        private static void CopySourceFilesToPackage(
            XDocument project,
            string packageContentFolder,
            ScriptingServerPackageManifest manifest)
        {
            foreach (XElement node in GetNodes(project, ab.ý.就()))
            {
                XAttribute attribute = node.Attribute(ab.ý.Μ());

                if (attribute == null || string.IsNullOrEmpty(attribute.Value))
                {
                    continue;
                }

                // Both separator kinds become the platform separator so File.Exists and the
                // combines below work on either OS for paths written with backslashes.
                string includePath = NormalizeProjectRelativePath(attribute.Value);
                string sourcePath = ResolveProjectPath(includePath);

                if (!File.Exists(sourcePath))
                {
                    UnityEngine.Debug.LogWarning(ab.ý.Ø() + includePath);
                    continue;
                }

                // The manifest path always uses forward slashes. For example, "Scripts\\A.cs"
                // becomes the prefix, then "/Scripts/A.cs", on any OS.
                string relativeDestinationPath = ToPackagePath(
                    Path.Combine(ab.ý.想(), includePath)
                );

                // The forward-slash path is converted back to platform separators for the file on
                // disk.
                string destinationPath = Path.Combine(
                    packageContentFolder,
                    relativeDestinationPath.Replace('/', Path.DirectorySeparatorChar)
                );

                string destinationFolder = Path.GetDirectoryName(destinationPath);

                // Nested item folders are created on demand, because File.Copy does not create
                // directories.
                if (!Directory.Exists(destinationFolder))
                {
                    Directory.CreateDirectory(destinationFolder);
                }

                // Overwrite is on, so an item that resolves to the same destination as an earlier
                // one replaces it instead of throwing.
                File.Copy(sourcePath, destinationPath, true);

                manifest.SourceFiles.Add(relativeDestinationPath);
            }

            // Sorting makes the manifest independent of the order of items in the project.
            manifest.SourceFiles = manifest.SourceFiles
                .OrderBy(item => item)
                .ToList();
        }

        /// <summary>
        /// The order of tests matters. Editor and test exclusions run first, so the name-prefix
        /// acceptance below can never let such an assembly back in. After that, a name prefix
        /// accepts without a hint path. Otherwise a hint path is required, two hint prefixes accept
        /// outright, two more defer to IsRuntimePackagePath, and anything else is rejected.
        /// </summary>
        private static bool ShouldIncludeProjectReference(string referenceName, string hintPath)
        {
            if (string.IsNullOrEmpty(referenceName))
            {
                return false;
            }

            if (IsEditorReference(referenceName, hintPath))
            {
                return false;
            }

            if (IsTestReference(referenceName, hintPath))
            {
                return false;
            }

            if (referenceName.StartsWith(ab.ý.Ξ(), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // Names that fail the prefix test and have no hint path cannot be placed, so they are
            // dropped.
            if (string.IsNullOrEmpty(hintPath))
            {
                return false;
            }

            string normalizedHintPath = NormalizeReferencePath(hintPath);

            if (normalizedHintPath.StartsWith(ab.ý.Ο(), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (normalizedHintPath.StartsWith(ab.ý.À(), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (normalizedHintPath.StartsWith(ab.ý.一(), StringComparison.OrdinalIgnoreCase))
            {
                return IsRuntimePackagePath(normalizedHintPath);
            }

            if (normalizedHintPath.StartsWith(ab.ý.业(), StringComparison.OrdinalIgnoreCase))
            {
                return IsRuntimePackagePath(normalizedHintPath);
            }

            return false;
        }

        /// <summary>
        /// The steps must run in this order. The manifest has to exist before the copy fills
        /// SourceFiles, it is saved after the copy so it lists the files, and the zip is made last
        /// so it contains the manifest.
        /// </summary>
        public static (bool success, string message) CreatePackage(string projectPath, string worldName)
        {
            try
            {
                if (!File.Exists(projectPath))
                {
                    // This is caught below like any other failure, so a missing project returns
                    // false with this message.
                    throw new FileNotFoundException(ab.ý.他(), projectPath);
                }

                var worldFolderPath = WorldScriptingHelper.GetScriptingDataFolderPath;
                var packageContentFolder = Path.Combine(worldFolderPath, ab.ý.自());

                // Deleting the whole folder removes stale source files from earlier runs before
                // the new staging folder is made.
                RecreateDirectory(worldFolderPath);
                Directory.CreateDirectory(packageContentFolder);

                var project = XDocument.Load(projectPath);

                ScriptingServerPackageManifest manifest = CreateManifest(project, projectPath, worldName);

                CopySourceFilesToPackage(
                    project,
                    packageContentFolder,
                    manifest
                );

                SaveManifest(packageContentFolder, manifest);

                CreateZip(packageContentFolder, WorldScriptingHelper.GetScriptingDataZipFilePath);

                return (true, string.Empty);
            }
            catch (Exception error)
            {
                // Any exception, including XML parse errors and IO failures, is logged and turned
                // into (false, message). The message is empty on success.
                UnityEngine.Debug.LogError(ab.ý.ò() + error);
                return (false, error.Message);
            }
        }

        /// <summary>
        /// Returns true for paths containing one substring, or starting with the same prefix as the
        /// first deferred branch in ShouldIncludeProjectReference. Called from that branch, the
        /// prefix test always holds. Only paths from the other deferred prefix depend on the
        /// substring.
        /// </summary>
        private static bool IsRuntimePackagePath(string normalizedHintPath)
        {
            if (normalizedHintPath.IndexOf(ab.ý.x(), StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }

            return normalizedHintPath.StartsWith(ab.ý.一(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Runs the same load, manifest, copy, save and zip sequence as CreatePackage. Only the fixed messages
        /// and the staging folder name taken from ab.ý differ.
        /// </summary>
        public static (bool success, string message) BuildPackage(string projectPath, string worldName)
        {
            try
            {
                if (!File.Exists(projectPath))
                {
                    throw new FileNotFoundException(ab.ý.ね(), projectPath);
                }

                var worldFolderPath = WorldScriptingHelper.GetScriptingDataFolderPath;
                var packageContentFolder = Path.Combine(worldFolderPath, ab.ý.ト());

                // As in the other entry points, the previous package content is removed before
                // anything new is written.
                RecreateDirectory(worldFolderPath);
                Directory.CreateDirectory(packageContentFolder);

                var project = XDocument.Load(projectPath);

                ScriptingServerPackageManifest manifest = CreateManifest(project, projectPath, worldName);

                CopySourceFilesToPackage(
                    project,
                    packageContentFolder,
                    manifest
                );

                SaveManifest(packageContentFolder, manifest);

                CreateZip(packageContentFolder, WorldScriptingHelper.GetScriptingDataZipFilePath);

                return (true, string.Empty);
            }
            catch (Exception error)
            {
                UnityEngine.Debug.LogError(ab.ý.å() + error);
                return (false, error.Message);
            }
        }

        /// <summary>
        /// Project references come first, then names from GetAsmdefReferenceNames. Because the set
        /// ignores case, "Foo" and "foo" collapse into whichever was added first. The result is
        /// sorted.
        /// </summary>
        private static List<string> GetReferences(XDocument project)
        {
            var references = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (XElement referenceNode in GetNodes(project, ab.ý.Х()))
            {
                string referenceName = GetReferenceName(referenceNode);
                string referenceHintPath = GetReferenceHintPath(referenceNode);

                if (!ShouldIncludeProjectReference(referenceName, referenceHintPath))
                {
                    continue;
                }

                references.Add(referenceName);
            }

            // This enumeration drives the iterator, so the file read and its exceptions happen
            // here and surface at the entry point's catch.
            foreach (string assemblyReferenceName in GetAsmdefReferenceNames(project))
            {
                if (!ShouldIncludeExplicitAsmdefReference(assemblyReferenceName))
                {
                    continue;
                }

                references.Add(assemblyReferenceName);
            }

            return references
                .OrderBy(item => item)
                .ToList();
        }

        /// <summary>
        /// Gives archive-style paths with forward slashes, whatever the host OS.
        /// </summary>
        private static string ToPackagePath(string path)
        {
            return path.Replace('\\', '/');
        }

        /// <summary>
        /// Same sequence as CreatePackage: check the project exists, reset the folder, build the manifest,
        /// copy the sources, save, zip. It returns (true, "") or logs and returns (false, message).
        /// </summary>
        public static (bool success, string message) Start(string projectPath, string worldName)
        {
            try
            {
                if (!File.Exists(projectPath))
                {
                    throw new FileNotFoundException(ab.ý.而(), projectPath);
                }

                var worldFolderPath = WorldScriptingHelper.GetScriptingDataFolderPath;
                var packageContentFolder = Path.Combine(worldFolderPath, ab.ý.β());

                RecreateDirectory(worldFolderPath);
                Directory.CreateDirectory(packageContentFolder);

                var project = XDocument.Load(projectPath);

                ScriptingServerPackageManifest manifest = CreateManifest(project, projectPath, worldName);

                CopySourceFilesToPackage(
                    project,
                    packageContentFolder,
                    manifest
                );

                SaveManifest(packageContentFolder, manifest);

                CreateZip(packageContentFolder, WorldScriptingHelper.GetScriptingDataZipFilePath);

                return (true, string.Empty);
            }
            catch (Exception error)
            {
                UnityEngine.Debug.LogError(ab.ý.世() + error);
                return (false, error.Message);
            }
        }

        /// <summary>
        /// Matches on local name only, so elements are found whether or not the project uses the
        /// MSBuild XML namespace. The query is lazy and scans the whole document again on each
        /// enumeration.
        /// </summary>
        private static IEnumerable<XElement> GetNodes(XDocument project, string localName)
        {
            return project
                .Descendants()
                .Where(element => element.Name.LocalName == localName);
        }

        /// <summary>
        /// XElement.Value joins all descendant text. After trimming, a missing element and a blank
        /// one both give an empty string.
        /// </summary>
        private static string GetFirstValue(XDocument project, string localName)
        {
            var node = GetNodes(project, localName)
                .FirstOrDefault();

            return node != null
                ? node.Value.Trim()
                : string.Empty;
        }

        /// <summary>
        /// Name tests run first, then hint path tests on a path whose backslashes have become
        /// forward slashes. This way prefix tests match paths written in either style.
        /// </summary>
        private static bool IsEditorReference(string referenceName, string hintPath)
        {
            if (referenceName.StartsWith(ab.ý.Ë(), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (referenceName.EndsWith(ab.ý.と(), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (referenceName.IndexOf(ab.ý.v(), StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }

            string normalizedHintPath = NormalizeReferencePath(hintPath);

            if (normalizedHintPath.IndexOf(ab.ý.年(), StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }

            if (normalizedHintPath.StartsWith(ab.ý.ь(), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return normalizedHintPath.StartsWith(ab.ý.え(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Two substrings of the name and three of the hint path, all ignoring case. Any single hit
        /// marks the reference as a test reference.
        /// </summary>
        private static bool IsTestReference(string referenceName, string hintPath)
        {
            if (referenceName.IndexOf(ab.ý.に(), StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }

            if (referenceName.IndexOf(ab.ý.下(), StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }

            string normalizedHintPath = NormalizeReferencePath(hintPath);

            if (normalizedHintPath.IndexOf(ab.ý.手(), StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }

            if (normalizedHintPath.IndexOf(ab.ý.后(), StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }

            return normalizedHintPath.IndexOf(ab.ý.Ρ(), StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Null or empty becomes empty, so callers can use string methods without null checks.
        /// </summary>
        private static string NormalizeReferencePath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            return path
                .Replace('\\', '/')
                .Trim();
        }

        /// <summary>
        /// Only direct children are searched, using the same element name as the fallback in
        /// GetReferenceName. The result is trimmed, or empty when the child is absent.
        /// </summary>
        private static string GetReferenceHintPath(XElement referenceNode)
        {
            XElement hintNode = referenceNode
                .Elements()
                .FirstOrDefault(element => element.Name.LocalName == ab.ý.二());

            if (hintNode == null)
            {
                return string.Empty;
            }

            return hintNode.Value.Trim();
        }

        /// <summary>
        /// Another entry point with the same staged steps and error handling as CreatePackage, Start and BuildPackage.
        /// It differs only in its messages and staging folder name.
        /// </summary>
        public static (bool success, string message) PackageProject(string projectPath, string worldName)
        {
            try
            {
                if (!File.Exists(projectPath))
                {
                    throw new FileNotFoundException(ab.ý.チ(), projectPath);
                }

                var worldFolderPath = WorldScriptingHelper.GetScriptingDataFolderPath;
                var packageContentFolder = Path.Combine(worldFolderPath, ab.ý.ψ());

                // Recreating the scripting data folder makes each call independent of any earlier
                // package.
                RecreateDirectory(worldFolderPath);
                Directory.CreateDirectory(packageContentFolder);

                var project = XDocument.Load(projectPath);

                ScriptingServerPackageManifest manifest = CreateManifest(project, projectPath, worldName);

                CopySourceFilesToPackage(
                    project,
                    packageContentFolder,
                    manifest
                );

                SaveManifest(packageContentFolder, manifest);

                CreateZip(packageContentFolder, WorldScriptingHelper.GetScriptingDataZipFilePath);

                return (true, string.Empty);
            }
            catch (Exception error)
            {
                UnityEngine.Debug.LogError(ab.ý.好() + error);
                return (false, error.Message);
            }
        }

        /// <summary>
        /// Lazy iterator. It finds the first item whose attribute ends with a fixed suffix and
        /// whose resolved file exists. If there is none, or the file deserializes to null, it
        /// yields nothing.
        /// </summary>
        private static IEnumerable<string> GetAsmdefReferenceNames(XDocument project)
        {
            string assemblyInfoFilePath = GetNodes(project, ab.ý.部())
                .Select(node => node.Attribute(ab.ý.Μ()))
                .Where(attribute => attribute != null && attribute.Value.EndsWith(ab.ý.成(), StringComparison.OrdinalIgnoreCase))
                .Select(attribute => ResolveProjectPath(attribute.Value))
                .FirstOrDefault(File.Exists);

            if (string.IsNullOrEmpty(assemblyInfoFilePath))
            {
                yield break;
            }

            // Uses the same SerializeHelper option values that SaveManifest passes, plus the two
            // extra arguments shown.
            WorldScriptingHelper.AsmdefInfo assemblyInfo = SerializeHelper.DeserializeObject<WorldScriptingHelper.AsmdefInfo>(
                File.ReadAllText(assemblyInfoFilePath),
                7,
                true,
                ab.ý.ケ(),
                ab.ý.ケ()
            );

            if (assemblyInfo == null)
            {
                yield break;
            }

            // A null list is treated as empty. Names that
            // WorldScriptingHelper.ResolveAsmdefReferenceName resolves to empty are skipped.
            foreach (string reference in assemblyInfo.References ?? new List<string>())
            {
                string referenceName = WorldScriptingHelper.ResolveAsmdefReferenceName(reference);
                if (!string.IsNullOrEmpty(referenceName))
                {
                    yield return referenceName;
                }
            }

            foreach (string precompiledReference in assemblyInfo.PrecompiledReferences ?? new List<string>())
            {
                // A value ending in the suffix loses its directory and extension and keeps only
                // the file name stem. Other values pass unchanged, including any directory part.
                string referenceName = precompiledReference.EndsWith(ab.ý.电(), StringComparison.OrdinalIgnoreCase)
                    ? Path.GetFileNameWithoutExtension(precompiledReference)
                    : precompiledReference;

                if (!string.IsNullOrEmpty(referenceName))
                {
                    yield return referenceName;
                }
            }
        }

        /// <summary>
        /// Unlike GetFirstValue, this reads every matching element, so constants from all groups
        /// merge regardless of conditions. For example, "A; B;;a" gives A and B, after dropping
        /// blanks, duplicates that differ only by case, and three fixed names.
        /// </summary>
        private static List<string> GetDefineConstants(XDocument project)
        {
            var defineConstants = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (XElement node in GetNodes(project, ab.ý.都()))
            {
                foreach (string defineConstant in node.Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string normalized = defineConstant.Trim();

                    if (!string.IsNullOrEmpty(normalized) &&
                        normalized != ab.ý.Κ() &&
                        normalized != ab.ý.应() &&
                        normalized != ab.ý.ク())
                    {
                        defineConstants.Add(normalized);
                    }
                }
            }

            return defineConstants
                .OrderBy(item => item)
                .ToList();
        }

        /// <summary>
        /// The manifest is written inside the staging folder, so CreateZip puts it at the archive
        /// root.
        /// </summary>
        private static void SaveManifest(string packageContentFolder, ScriptingServerPackageManifest manifest)
        {
            string manifestPath = Path.Combine(
                packageContentFolder,
                ab.ý.Π()
            );

            string json = SerializeHelper.SerializeObject(
                manifest,
                true,
                ab.ý.ケ(),
                ab.ý.ケ()
            );

            File.WriteAllText(manifestPath, json);
        }

        /// <summary>
        /// Rooted paths are only normalized. Relative ones are joined to
        /// WorldScriptingHelper.GetProjectPath(), not to the project file's folder. GetFullPath
        /// collapses ".." segments in both cases.
        /// </summary>
        private static string ResolveProjectPath(string path)
        {
            if (Path.IsPathRooted(path))
            {
                return Path.GetFullPath(path);
            }

            return Path.GetFullPath(
                Path.Combine(
                    WorldScriptingHelper.GetProjectPath(),
                    path
                )
            );
        }

        private static string NormalizeProjectRelativePath(string path)
        {
            return path
                .Replace('\\', Path.DirectorySeparatorChar)
                .Replace('/', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Deletes recursively and then creates the folder again, so the caller always gets an
        /// empty folder whether or not one already existed.
        /// </summary>
        private static void RecreateDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }

            Directory.CreateDirectory(path);
        }
    }
}
