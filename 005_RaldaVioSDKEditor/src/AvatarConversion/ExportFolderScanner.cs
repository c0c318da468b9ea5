/*
 * Lists the converter exports found directly under a root folder, newest first. Each folder is
 * paired with its parsed manifest or with the error message that stopped parsing. Scan filters the
 * subfolders, and ReadEntry hands each one to ExportFolderReader, turning expected read failures
 * into entries. ExportListEntry carries the result to the UI, with a display name that falls back
 * to the folder name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RaldaVio.AvatarTransfer.Contract;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Finds every export folder in the converter export root and reads its manifest.
    /// The newest export appears first.
    /// </summary>
    internal class ExportFolderScanner
    {
        private readonly ExportFolderReader _reader;

        public ExportFolderScanner(ExportFolderReader reader)
        {
            _reader = reader;
        }

        public List<ExportListEntry> Scan(string folder)
        {
            var exports = new List<ExportListEntry>();

            // A null, empty or missing root yields an empty list instead of an exception.
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return exports;

            foreach (var directory in Directory.GetDirectories(folder))
            {
                // Subfolders ending in the Unity suffix are skipped, as are any without the import
                // manifest file. Only the top level is scanned, not nested folders.
                if (directory.EndsWith(Strings.UnityFolderSuffix, StringComparison.OrdinalIgnoreCase))
                    continue;

                if (!File.Exists(Path.Combine(directory, Strings.ImportManifestFile)))
                    continue;

                exports.Add(ReadEntry(directory));
            }

            // Sorts by each folder's last write time in UTC, descending; the time is read from
            // disk while sorting.
            return exports.OrderByDescending(entry => Directory.GetLastWriteTimeUtc(entry.Folder)).ToList();
        }

        private ExportListEntry ReadEntry(string exportFolder)
        {
            // Only ImportException, IOException and UnauthorizedAccessException become an entry
            // with a null Manifest and the message as Problem. Any other exception propagates out
            // of Scan.
            try
            {
                return new ExportListEntry(exportFolder, _reader.ReadManifest(exportFolder), null);
            }
            catch (Exception exception) when (exception is ImportException || exception is IOException || exception is UnauthorizedAccessException)
            {
                return new ExportListEntry(exportFolder, null, exception.Message);
            }
        }
    }

    [Serializable]
    internal class ExportListEntry
    {
        public ExportListEntry(string folder, ExportManifest manifest, string problem)
        {
            Folder = folder;
            Manifest = manifest;
            Problem = problem;
        }

        public string Folder { get; }
        public ExportManifest Manifest { get; }
        public string Problem { get; }

        public string DisplayName
        {
            get
            {
                // Uses the manifest's avatar name when there is one and it is not blank; otherwise
                // it uses the folder's last path segment, so Exports/BlueFox gives BlueFox.
                return Manifest != null && !string.IsNullOrWhiteSpace(Manifest.AvatarName)
                    ? Manifest.AvatarName
                    : Path.GetFileName(Folder);
            }
        }
    }
}
