// Stand-in for UnityEditor.AssetDatabase.ImportPackage: a .unitypackage is a gzipped tar with one folder per
// asset ("pathname" names its project path, "asset" holds its bytes, "asset.meta" its meta file); each asset is
// written into the project and imported. An unreadable package raises importPackageFailed.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEditor
{
    public static partial class AssetDatabase
    {
        public delegate void ImportPackageCallback(string packageName);
        public delegate void ImportPackageFailedCallback(string packageName, string errorMessage);

        public static event ImportPackageCallback importPackageStarted;
        public static event ImportPackageCallback importPackageCompleted;
        /// <summary>
        /// Never raised in this stub; Unity raises it when the user cancels its import window.
        /// </summary>
        public static event ImportPackageCallback importPackageCancelled;
        public static event ImportPackageFailedCallback importPackageFailed;

        /// <summary>
        /// The interactive argument is ignored: every readable asset is written and imported
        /// without a dialog, whereas Unity, with interactive true, opens its import window so the
        /// user can pick the assets.
        /// </summary>
        public static void ImportPackage(string packagePath, bool interactive)
        {
            var name = Path.GetFileNameWithoutExtension(packagePath);
            importPackageStarted?.Invoke(name);
            var entries = new Dictionary<string, Dictionary<string, byte[]>>();
            try
            {
                using (var gz = new GZipStream(File.OpenRead(packagePath), CompressionMode.Decompress))
                {
                    var header = new byte[512];
                    while (gz.Read(header, 0, 512) == 512 && header[0] != 0)
                    {
                        var entry = Encoding.ASCII.GetString(header, 0, 100).TrimEnd('\0');
                        var size = Convert.ToInt64(Encoding.ASCII.GetString(header, 124, 12).Trim('\0', ' '), 8);
                        var data = new byte[size];
                        for (var read = 0; read < size;) { var n = gz.Read(data, read, (int)size - read); if (n <= 0) throw new EndOfStreamException(); read += n; }
                        var pad = (512 - size % 512) % 512;
                        for (var skipped = 0; skipped < pad;) { var n = gz.Read(new byte[pad - skipped], 0, (int)pad - skipped); if (n <= 0) break; skipped += n; }
                        var parts = entry.TrimStart('.', '/').Split('/');
                        if (parts.Length != 2 || parts[1] == "") continue;
                        if (!entries.TryGetValue(parts[0], out var files)) entries[parts[0]] = files = new Dictionary<string, byte[]>();
                        files[parts[1]] = data;
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is FormatException || e is UnauthorizedAccessException)
            {
                importPackageFailed?.Invoke(name, e.Message);
                return;
            }
            foreach (var files in entries.Values)
            {
                if (!files.TryGetValue("pathname", out var pathname) || !files.TryGetValue("asset", out var asset)) continue;
                var path = Encoding.UTF8.GetString(pathname).Split('\n')[0].Trim();
                var full = ToFullPath(path);
                Directory.CreateDirectory(Path.GetDirectoryName(full));
                File.WriteAllBytes(full, asset);
                if (files.TryGetValue("asset.meta", out var meta)) File.WriteAllBytes(full + ".meta", meta);
                ImportAsset(path);
            }
            importPackageCompleted?.Invoke(name);
        }
    }
}
