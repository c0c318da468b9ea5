// Stand-in for UnityEditor.AssetDatabase: maps "Assets/..." paths to files of the Unity project folder
// (Application.dataPath is <project>/Assets). Loading goes through an importer per file extension.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace UnityEditor
{
    public static partial class AssetDatabase
    {
        /// <summary>Loaders by file extension (".uxml", ".png", ...): full path and asked type in, asset out.</summary>
        public static readonly Dictionary<string, Func<string, Type, UnityEngine.Object>> Importers =
            new Dictionary<string, Func<string, Type, UnityEngine.Object>>(StringComparer.OrdinalIgnoreCase);

        static readonly Dictionary<string, UnityEngine.Object> loaded = new Dictionary<string, UnityEngine.Object>(StringComparer.Ordinal);

        /// <summary>The project folder (the one that holds Assets/).</summary>
        public static string ProjectFolder => Path.GetDirectoryName(Application.dataPath);

        /// <summary>Full file path of an asset path ("Assets/..." or "Packages/...").</summary>
        public static string ToFullPath(string assetPath) => Path.Combine(ProjectFolder, assetPath.Replace('\\', '/'));

        public static T LoadAssetAtPath<T>(string assetPath) where T : UnityEngine.Object => (T)LoadAssetAtPath(assetPath, typeof(T));

        public static UnityEngine.Object LoadAssetAtPath(string assetPath, Type type)
        {
            if (string.IsNullOrEmpty(assetPath)) return null;
            var full = ProjectOrSDKFile(assetPath);
            var key = full + "|" + type.FullName;
            if (loaded.TryGetValue(key, out var cached) && cached) return cached;
            if (!File.Exists(full) || !Importers.TryGetValue(Path.GetExtension(full), out var import)) return null;
            var asset = import(full, type);
            if (asset == null || !type.IsInstanceOfType(asset)) return null;
            if (string.IsNullOrEmpty(asset.name)) asset.name = Path.GetFileNameWithoutExtension(full);
            loaded[key] = asset;
            return asset;
        }
    }
}
