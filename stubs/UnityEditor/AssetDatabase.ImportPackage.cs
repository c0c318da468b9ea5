// Stand-in for UnityEditor.AssetDatabase.ImportPackage: a .unitypackage (a gzipped tar holding, per asset, a folder
// with its "pathname" and "asset" file) is unpacked into the project; a broken one raises importPackageFailed.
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
        public static event ImportPackageFailedCallback importPackageFailed;

        public static void ImportPackage(string packagePath, bool interactive)
        {
            var name = Path.GetFileNameWithoutExtension(packagePath);
            importPackageStarted?.Invoke(name);
            try
            {
                var entries = new Dictionary<string, byte[]>();
                using (var tar = new GZipStream(File.OpenRead(packagePath), CompressionMode.Decompress))
                {
                    var header = new byte[512];
                    while (tar.Read(header, 0, 512) == 512 && header[0] != 0)
                    {
                        var entry = Encoding.ASCII.GetString(header, 0, 100).TrimEnd('\0');
                        var size = Convert.ToInt64(Encoding.ASCII.GetString(header, 124, 12).Trim('\0', ' '), 8);
                        var data = new byte[size];
                        for (var read = 0; read < size;) read += tar.Read(data, read, (int)size - read);
                        tar.Read(new byte[(512 - size % 512) % 512], 0, (int)((512 - size % 512) % 512));
                        entries[entry.TrimStart('.', '/')] = data;
                    }
                }
                foreach (var e in entries)
                {
                    if (!e.Key.EndsWith("/pathname") || !entries.TryGetValue(e.Key.Replace("/pathname", "/asset"), out var asset)) continue;
                    var full = ToFullPath(Encoding.UTF8.GetString(e.Value).Split('\n')[0].Trim());
                    Directory.CreateDirectory(Path.GetDirectoryName(full));
                    File.WriteAllBytes(full, asset);
                }
                importPackageCompleted?.Invoke(name);
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is FormatException || e is UnauthorizedAccessException)
            {
                importPackageFailed?.Invoke(name, e.Message);
            }
        }
    }
}
