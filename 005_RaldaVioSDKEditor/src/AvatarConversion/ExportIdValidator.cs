/*
 * Checks the mesh, texture, material and audio clip ids of an export package, and where a kind has
 * files, their bundle paths, throwing ImportException at the first problem found. Validate walks
 * each collection in turn and gives every kind its own case-insensitive set, so an id may repeat
 * across kinds but not within one. Mesh and texture files must sit exactly at folder/id plus the
 * fixed extension. Audio clips first pick a supported extension by suffix, then get the same path
 * check, while materials are checked for their id only.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using RaldaVio.AvatarTransfer.Contract;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class ExportIdValidator
    {
        /// <summary>
        /// Whole-id pattern of one or more ASCII letters, digits, underscores or hyphens; the
        /// length limit is enforced separately in ValidateId.
        /// </summary>
        private static readonly Regex _allowedIdPattern = new Regex(@"^[A-Za-z0-9_-]+$");

        public void Validate(ExportPackage package)
        {
            // OrdinalIgnoreCase makes "Body" and "body" count as a duplicate mesh id.
            var meshIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var mesh in package.Renderers.Meshes)
            {
                ValidateId(mesh.MeshId, "mesh", meshIds);
                RequireFile(mesh.File, ContractDocument.MeshesFolderName, mesh.MeshId, ContractDocument.MeshFileExtension, "mesh");
            }

            var textureIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var texture in package.Materials.Textures)
            {
                ValidateId(texture.TextureId, "texture", textureIds);
                RequireFile(texture.File, ContractDocument.TexturesFolderName, texture.TextureId, ContractDocument.TextureFileExtension, "texture");
            }

            var materialIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var material in package.Materials.Materials)
            {
                ValidateId(material.MaterialId, "material", materialIds);
            }

            var audioClipIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var clip in package.Effects.AudioClips)
            {
                ValidateId(clip.ClipId, "audio clip", audioClipIds);
                RequireAudioFile(clip);
            }
        }

        private void RequireFile(string file, string folder, string id, string extension, string kind)
        {
            // Built with the id exactly as given and compared ordinally, so a file path that
            // differs only in letter case or uses backslashes is rejected.
            var expected = $"{folder}/{id}{extension}";
            if (!string.Equals(file, expected, StringComparison.Ordinal))
            {
                throw new ImportException(
                    $"{kind} '{id}' bundle path '{file}' does not match expected path '{expected}'. Binary files must be stored at workspace/{folder}/<id>{extension}.");
            }
        }

        private void RequireAudioFile(AudioClipData clip)
        {
            // Returns the first entry of SupportedAudioExtensions, in array order, that the path
            // ends with; a null path matches nothing and so reports an unsupported extension.
            var actualExtension = Array.Find(ContractDocument.SupportedAudioExtensions, candidate =>
                clip.File != null && clip.File.EndsWith(candidate, StringComparison.Ordinal));
            if (actualExtension == null)
            {
                throw new ImportException($"Audio clip '{clip.ClipId}' bundle path '{clip.File}' has unsupported extension. Supported extensions: {string.Join(", ", ContractDocument.SupportedAudioExtensions)}.");
            }

            // The matched extension is reused here, so beyond the suffix the path must still be
            // exactly the audio folder, a slash and the clip id.
            RequireFile(clip.File, ContractDocument.AudioClipsFolderName, clip.ClipId, actualExtension, "audio clip");
        }

        private void ValidateId(string id, string kind, HashSet<string> seenIds)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ImportException($"{kind} id '{id}' is invalid. Use 1 to 64 ASCII letters, numbers, '_' or '-'.");
            }

            // Checked before the pattern runs, so an over-long id is rejected without matching; 65
            // characters fails, 64 passes.
            if (id.Length > 64)
            {
                throw new ImportException($"{kind} id '{id}' is invalid. Use 1 to 64 ASCII letters, numbers, '_' or '-'.");
            }

            if (!_allowedIdPattern.IsMatch(id))
            {
                throw new ImportException($"{kind} id '{id}' is invalid. Use 1 to 64 ASCII letters, numbers, '_' or '-'.");
            }

            // Add returns false when the set already holds the id; only ids that passed the format
            // checks ever reach the set.
            if (!seenIds.Add(id))
            {
                throw new ImportException($"{kind} id '{id}' appears more than once.");
            }
        }
    }
}
