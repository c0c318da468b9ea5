// Stand-in for UnityEditor.BuildPipeline.BuildAssetBundles and its types: each bundle is written as one file that
// lists its assets, each followed by its file as saved (the engine packs the saved asset, not the open scene; its
// bundle format is not rebuilt); a missing asset fails the build (null manifest).
// As the engine, it keeps the report of the last build in Library/LastBuild.buildreport (one packed entry per bundle).
// UnityEditor.Modules.ModuleManager answers that the Windows build support is installed.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace UnityEditor
{
    [Flags]
    public enum BuildAssetBundleOptions { None = 0, UncompressedAssetBundle = 1, ForceRebuildAssetBundle = 32, ChunkBasedCompression = 256, RecurseDependencies = 1 << 20 }

    public struct AssetBundleBuild
    {
        public string assetBundleName;
        public string assetBundleVariant;
        public string[] assetNames;
        public string[] addressableNames;
    }

    public class AssetBundleManifest : UnityEngine.Object
    {
        readonly string[] bundles;
        public AssetBundleManifest(string[] bundles) { this.bundles = bundles; }
        public string[] GetAllAssetBundles() => bundles;
    }

    public static class BuildPipeline
    {
        public static AssetBundleManifest BuildAssetBundles(string outputPath, AssetBundleBuild[] builds, BuildAssetBundleOptions options, BuildTarget target)
        {
            foreach (var missing in builds.SelectMany(b => b.assetNames ?? new string[0]).Where(a => !File.Exists(AssetDatabase.ToFullPath(a))))
            {
                Debug.LogError("Building AssetBundles: asset " + missing + " does not exist");
                return null;
            }
            Directory.CreateDirectory(outputPath);
            var report = new Build.Reporting.BuildReport();
            report.packedAssets = builds.Select(b =>
            {
                var file = Path.Combine(outputPath, b.assetBundleName);
                File.WriteAllLines(file, new[] { "AssetBundle " + b.assetBundleName + " for " + target }.Concat((b.assetNames ?? new string[0]).SelectMany(a => new[] { a, File.ReadAllText(AssetDatabase.ToFullPath(a)) })));
                return new Build.Reporting.PackedAssets { name = b.assetBundleName, overhead = (ulong)new FileInfo(file).Length };
            }).ToArray();
            Directory.CreateDirectory(AssetDatabase.ToFullPath("Library"));
            File.WriteAllText(AssetDatabase.ToFullPath("Library/LastBuild.buildreport"), AssetJson.WriteAsset(report, new UnityEngine.Object[0]).ToString());
            return new AssetBundleManifest(builds.Select(b => b.assetBundleName).ToArray());
        }
    }
}

namespace UnityEditor.Modules
{
    internal static class ModuleManager
    {
        static string GetBuildPlayerAppExtension(BuildTarget target) => target.ToString();
        static bool IsBuildPlayerExtensionInstalled(string module) => module == nameof(BuildTarget.StandaloneWindows64);
    }
}
