using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RaldaVio.AvatarTransfer.Contract;
using Newtonsoft.Json;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Reads a previously completed export package folder and verifies it against its manifest.
    /// </summary>
    internal class ExportFolderReader
    {
        private const long MaxAudioFileMegabytes = 50;
        private const long MaxAudioFileBytes = MaxAudioFileMegabytes * 1024 * 1024;

        private static readonly HashSet<string> _ignoredSystemFiles;

        private readonly ContractJsonSerializer _serializer = new ContractJsonSerializer();
        private readonly SchemaVersionChecker _schemaVersionChecker = new SchemaVersionChecker();
        private readonly ExportIdValidator _idValidator = new ExportIdValidator();
        private readonly PngFileValidator _pngValidator = new PngFileValidator();

        static ExportFolderReader()
        {
            HashSet<string> ignoredFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            ignoredFiles.Add(aa.ý.зÍ());
            ignoredFiles.Add(aa.ý.з化());
            ignoredFiles.Add(aa.ý.з平());
            _ignoredSystemFiles = ignoredFiles;
        }

        /// <summary>Reads and strictly verifies a package.</summary>
        public ExportPackage Read(string folder)
        {
            string fullFolder = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar); // Remove a trailing slash to prevent prefix confusion
            if (fullFolder.EndsWith(".post.zip", StringComparison.OrdinalIgnoreCase)) throw new ImportException(aa.ý.зґ()); // The UI must select the extracted folder, not the archive itself
            string manifestPath = System.IO.Path.Combine(fullFolder, "Manifest.json"); // All folder entries are found relative to Manifest.json
            if (!File.Exists(manifestPath)) throw new ImportException(aa.ý.可得() + fullFolder + aa.ý.з成()); // A folder without the manifest is not a complete export package

            ExportPackage package = new ExportPackage { Folder = fullFolder };
            SchemaVersionInfo schemaInfo = Deserialize<SchemaVersionInfo>(manifestPath); // Version information is read independently so a newer manifest schema cannot make deserialization fail first
            CheckSchemaVersion(package, schemaInfo.SchemaVersion);

            package.Manifest = Deserialize<ExportManifest>(manifestPath); // Package contents are discoverable only after the manifest per-file index is loaded
            CheckAttestation(package.Manifest); // Package ownership confirmation is evaluated immediately after reading the manifest
            Dictionary<string, ExportFileEntry> entriesByPath = VerifyFiles(package); // Package files are first checked against the manifest index's Path, size, and SHA-256
            package.Rig = ReadRequired<ExportRigPackage>(package, entriesByPath, "Rig.json"); // Rig.json is a fixed common section required by all import flows
            package.Renderers = ReadRequired<ExportRendererPackage>(package, entriesByPath, "Renderers.json"); // Renderers.json is likewise required
            package.Materials = ReadRequired<ExportMaterialPackage>(package, entriesByPath, "Materials.json"); // Materials.json holds the material and texture entries
            package.HasAvatarData = entriesByPath.ContainsKey("Avatar.json"); // Avatar data is optional
            package.HasPhysicsData = entriesByPath.ContainsKey("Physics.json"); // Physics data is optional
            package.Avatar = package.HasAvatarData ? ReadRequired<ExportAvatarPackage>(package, entriesByPath, "Avatar.json") : new ExportAvatarPackage(); // A missing avatar section is read as an empty one
            package.Physics = package.HasPhysicsData ? ReadRequired<ExportPhysicsPackage>(package, entriesByPath, "Physics.json") : new ExportPhysicsPackage(); // A missing physics section is read as an empty one
            package.Effects = entriesByPath.ContainsKey("Effects.json") ? ReadRequired<ExportEffectsPackage>(package, entriesByPath, "Effects.json") : new ExportEffectsPackage(); // Effects are optional
            CheckRequiredContent(package); // Missing or null entries in the required sections are a hard validation failure
            _idValidator.Validate(package); // Identity fields are checked once all sections are loaded

            foreach (MeshEntry entry in package.Renderers.Meshes) RequireListed(entriesByPath, entry.File, aa.ý.з时() + entry.Name + aa.ý.可得()); // Every mesh file must be listed in the manifest
            foreach (TextureData entry in package.Materials.Textures)
            {
                RequireListed(entriesByPath, entry.File, aa.ý.зÏ() + entry.Name + aa.ý.可得()); // Every texture file must be listed in the manifest
                _pngValidator.Validate(package.GetAbsolutePath(entry.File), entry.Name); // Each texture must be a valid PNG
            }
            foreach (AudioClipData entry in package.Effects.AudioClips)
            {
                RequireListed(entriesByPath, entry.File, aa.ý.з这() + entry.Name + aa.ý.可得()); // Every audio clip file must be listed in the manifest
                CheckAudioFileSize(package, entry); // Audio files above the size limit are rejected
            }
            return package;
        }

        /// <summary>Reads only Manifest.json, without deserializing package data or checking files.</summary>
        public ExportManifest ReadManifest(string folder)
        {
            return Deserialize<ExportManifest>(System.IO.Path.Combine(folder, "Manifest.json")); // File, hash and schema checks are skipped here
        }

        private bool HasNullEntry(ExportEffectsPackage effects)
        {
            return effects.TrailRenderers == null || effects.TrailRenderers.Contains(null)
                || effects.LineRenderers == null || effects.LineRenderers.Contains(null)
                || effects.AudioSources == null || effects.AudioSources.Contains(null)
                || effects.AudioClips == null || effects.AudioClips.Contains(null)
                || effects.TrailRenderers.Any(renderer => renderer.MaterialIds == null)
                || effects.LineRenderers.Any(renderer => renderer.MaterialIds == null || renderer.Positions == null);
        }

        /// <summary>Checks every manifest entry against the file on disk and rejects files the manifest does not list.</summary>
        private Dictionary<string, ExportFileEntry> VerifyFiles(ExportPackage package)
        {
            Dictionary<string, ExportFileEntry> entriesByPath = new Dictionary<string, ExportFileEntry>(StringComparer.OrdinalIgnoreCase);
            if (package.Manifest.Files == null || package.Manifest.Files.Contains(null)) throw new ImportException(aa.ý.зS());
            foreach (ExportFileEntry entry in package.Manifest.Files)
            {
                string fullPath = GetSafeAbsolutePath(package, entry.Path);
                if (!entriesByPath.ContainsKey(entry.Path)) entriesByPath.Add(entry.Path, entry);
                if (!File.Exists(fullPath)) throw new ImportException(aa.ý.зツ() + entry.Path + aa.ý.зA());
                FileInfo info = new FileInfo(fullPath);
                if (info.Length != entry.SizeBytes || !string.Equals(ComputeSha256(fullPath), entry.Sha256, StringComparison.OrdinalIgnoreCase)) throw new ImportException(aa.ý.з代() + entry.Path + aa.ý.з机());
            }
            foreach (string file in Directory.GetFiles(package.Folder, aa.ý.з也(), SearchOption.AllDirectories))
            {
                string relativePath = file.Substring(package.Folder.Length + 1).Replace(System.IO.Path.DirectorySeparatorChar, '/');
                if (relativePath != "Manifest.json" && !entriesByPath.ContainsKey(relativePath) && !_ignoredSystemFiles.Contains(System.IO.Path.GetFileName(file))) throw new ImportException(aa.ý.з点() + relativePath + aa.ý.з不());
            }
            return entriesByPath;
        }

        private void CheckAudioFileSize(ExportPackage package, AudioClipData clip)
        {
            if (new FileInfo(package.GetAbsolutePath(clip.File)).Length > MaxAudioFileBytes) throw new ImportException(string.Format(aa.ý.зδ(), clip.Name, MaxAudioFileMegabytes));
        }

        private T ReadRequired<T>(ExportPackage package, Dictionary<string, ExportFileEntry> entriesByPath, string fileName)
        {
            RequireListed(entriesByPath, fileName, fileName);
            return Deserialize<T>(GetSafeAbsolutePath(package, fileName));
        }

        /// <summary>Deserializes a JSON file, converting parsing errors into ImportException.</summary>
        private T Deserialize<T>(string path)
        {
            try
            {
                T value = _serializer.Deserialize<T>(File.ReadAllText(path, System.Text.Encoding.UTF8));
                if (value == null) throw new ImportException(aa.ý.可得() + System.IO.Path.GetFileName(path) + aa.ý.з电()); // A JSON file may contain only null
                return value;
            }
            catch (JsonException exception)
            {
                throw new ImportException(aa.ý.可得() + System.IO.Path.GetFileName(path) + aa.ý.з之() + exception.Message + aa.ý.зφ()); // Turn a parsing error into a user readable message
            }
        }

        /// <summary>Resolves a package-relative path and ensures it stays inside the package folder.</summary>
        private string GetSafeAbsolutePath(ExportPackage package, string relativePath)
        {
            string fullPath;
            try
            {
                if (string.IsNullOrEmpty(relativePath) || System.IO.Path.IsPathRooted(relativePath) || relativePath.Contains("..")) throw new ImportException(aa.ý.з其() + relativePath + aa.ý.зФ());
                fullPath = System.IO.Path.GetFullPath(package.GetAbsolutePath(relativePath)); // Normalize the path
            }
            catch (Exception exception) when (exception is ArgumentException || exception is NotSupportedException) { throw new ImportException(aa.ý.з其() + relativePath + aa.ý.зФ()); } // Internal .NET exception converted to user facing message
            if (!fullPath.StartsWith(package.Folder + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)) throw new ImportException(aa.ý.зn() + relativePath + aa.ý.зФ()); // The separator suffix keeps sibling folders that share the name prefix from matching
            return fullPath;
        }

        /// <summary>Computes the lowercase hex SHA-256 of a file for comparison with the manifest.</summary>
        private string ComputeSha256(string path)
        {
            using (System.Security.Cryptography.SHA256 sha = System.Security.Cryptography.SHA256.Create())
            using (FileStream stream = File.OpenRead(path))
            {
                byte[] hash = sha.ComputeHash(stream); // Hash the file stream without loading it as text
                System.Text.StringBuilder builder = new System.Text.StringBuilder(hash.Length * 2); // hash → hex conversion memory usage is fixed
                foreach (byte value in hash) builder.Append(value.ToString("x2")); // Lowercase hex
                return builder.ToString();
            }
        }

        private void CheckSchemaVersion(ExportPackage package, string schemaVersion)
        {
            string message;
            SchemaCompatibility result = _schemaVersionChecker.Check(schemaVersion, out message);
            if (result == SchemaCompatibility.Compatible) return;
            if (result != SchemaCompatibility.NewerMinorVersion) throw new ImportException(message);
            package.Warnings.Add(message); // A newer minor version is accepted with a warning
        }

        private void CheckAttestation(ExportManifest manifest)
        {
            if (manifest.Attestation == null || !manifest.Attestation.OwnsOrIsLicensed) throw new ImportException(aa.ý.зá());
        }

        private void CheckRequiredContent(ExportPackage package)
        {
            bool hasMissingEntries = package.Rig.Transforms == null || package.Rig.Transforms.Contains(null)
                || package.Rig.Humanoid == null
                || package.Rig.Humanoid.Bones == null || package.Rig.Humanoid.Bones.Contains(null)
                || package.Rig.Humanoid.Skeleton == null || package.Rig.Humanoid.Skeleton.Contains(null)
                || package.Renderers.Meshes == null || package.Renderers.Meshes.Contains(null)
                || package.Renderers.Renderers == null || package.Renderers.Renderers.Contains(null)
                || package.Materials.Textures == null || package.Materials.Textures.Contains(null)
                || package.Materials.Materials == null || package.Materials.Materials.Contains(null)
                || package.Manifest.PreValidationMessages == null || package.Manifest.PreValidationMessages.Contains(null)
                || HasNullEntry(package.Effects);
            if (hasMissingEntries) throw new ImportException(aa.ý.зx());
            if (package.Rig.Transforms.Count == 0) throw new ImportException(aa.ý.зÇ());
        }

        private void RequireListed(Dictionary<string, ExportFileEntry> entriesByPath, string relativePath, string description)
        {
            if (string.IsNullOrEmpty(relativePath) || !entriesByPath.ContainsKey(relativePath)) throw new ImportException(aa.ý.зΗ() + description + aa.ý.з此());
        }
    }
}
