/*
 * Lays out and manages the on-disk folders used when building, encrypting and uploading bundles.
 * Absolute paths are composed from Application.dataPath and segments returned by ab.ý members. The
 * workspace holds generated assets, bundle output and encrypted output, while preview models go
 * under the project root. PrepareWorkspace wipes the workspace and recreates each folder, so it
 * has to run before anything writes into them, and the Ensure methods recreate single folders on
 * demand. The path helpers map a source file name to its encrypted counterpart in the encrypted
 * output folder.
 */
using System.IO;
using UnityEngine;

namespace RaldaVio.SDK.Helpers
{
    public static class BuildAndUploadHelper
    {
        /// <summary>
        /// Project-relative form of the workspace location, as Unity asset paths use it.
        /// </summary>
        public const string WorkspaceAssetPath = "Assets/Resources/AssetBundles";
        public const string GeneratedAssetsAssetPath = WorkspaceAssetPath + "/Generated";
        public const string CreatedAssetPathPrefix = GeneratedAssetsAssetPath + "/CreatedAsset";

        public static string WorkspaceAbsolutePath =>
            Path.Combine(Application.dataPath, ab.ý.в(), ab.ý.w());
        public static string BundleOutputAbsolutePath =>
            Path.Combine(WorkspaceAbsolutePath, ab.ý.я());
        /// <summary>
        /// Sits beside the Assets folder rather than inside the workspace, so CleanupWorkspace does
        /// not remove it and it has its own reset.
        /// </summary>
        public static string PreviewModelOutputAbsolutePath =>
            Path.Combine(Directory.GetParent(Application.dataPath).FullName, ab.ý.く(), ab.ý.Ζ(), ab.ý.п());
        private static string GeneratedAssetsAbsolutePath =>
            Path.Combine(WorkspaceAbsolutePath, ab.ý.Ж());
        private static string EncryptedOutputAbsolutePath =>
            Path.Combine(WorkspaceAbsolutePath, ab.ý.き());
        private const string META_EXTENSION = ".meta";

        public static void PrepareWorkspace()
        {
            // Deleting first means files from an earlier build never survive into the new one.
            CleanupWorkspace();

            Directory.CreateDirectory(GeneratedAssetsAbsolutePath);
            Directory.CreateDirectory(BundleOutputAbsolutePath);
            Directory.CreateDirectory(EncryptedOutputAbsolutePath);
            ResetPreviewModelOutput();
        }

        public static void CleanupWorkspace()
        {
            if (!Directory.Exists(WorkspaceAbsolutePath))
            {
                return;
            }

            Directory.Delete(WorkspaceAbsolutePath, true);
            // Removes the sibling .meta file Unity keeps for the deleted folder; this runs only
            // when the folder existed.
            DeleteMetafile(WorkspaceAbsolutePath);
        }

        public static void EnsureBundleOutputFolder()
        {
            Directory.CreateDirectory(BundleOutputAbsolutePath);
        }

        public static void EnsureEncryptedOutputFolder()
        {
            Directory.CreateDirectory(EncryptedOutputAbsolutePath);
        }

        public static void CleanupPreviewModelOutput()
        {
            if (!Directory.Exists(PreviewModelOutputAbsolutePath))
            {
                return;
            }

            Directory.Delete(PreviewModelOutputAbsolutePath, true);
        }

        private static void ResetPreviewModelOutput()
        {
            CleanupPreviewModelOutput();
            Directory.CreateDirectory(PreviewModelOutputAbsolutePath);
        }

        public static bool IsExistBundleFile(string bundlePath)
        {
            var info = GetBundleFileInfo(bundlePath);
            // FileInfo.Exists is false both for a missing path and for a directory.
            return info.Exists;
        }

        public static FileInfo GetBundleFileInfo(string bundlePath)
        {
            return new FileInfo(bundlePath);
        }

        public static string GetEncryptedBundlePath(string sourceBundleFileName)
        {
            // Only the bare file name is kept: directory parts and the last extension are dropped
            // before the suffix is appended, so "dir/chair.bundle" becomes "chair" plus that
            // suffix.
            var encryptedBundleFileName = Path.GetFileNameWithoutExtension(sourceBundleFileName) + ab.ý.Λ();
            return Path.Combine(EncryptedOutputAbsolutePath, encryptedBundleFileName);
        }

        public static string GetEncryptedPreviewModelPath(string previewModelFileName)
        {
            var encryptedPreviewFileName = Path.GetFileNameWithoutExtension(previewModelFileName) + ab.ý.ウ();
            return Path.Combine(EncryptedOutputAbsolutePath, encryptedPreviewFileName);
        }
        private static void DeleteMetafile(string originalFilePath)
        {
            File.Delete(originalFilePath + META_EXTENSION);
        }
    }

}
