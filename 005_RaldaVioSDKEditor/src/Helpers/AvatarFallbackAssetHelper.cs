/*
 * Gives the avatar fallback generation an empty output folder, under the upload generated-assets
 * path or a local preview folder, removing any earlier output first.
 */
using System.IO;
using RaldaVio.SDK.Helpers;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Helpers
{
    public static class AvatarFallbackAssetHelper
    {
        private const string PREVIEW_FOLDER = "Assets/AvatarFallbackPreview";

        // Deletes and recreates the fallback output folder of the type; returns its "Assets/..." path.
        public static string RecreateOutputFolder(AvatarFallbackOutputType outputType, string outputName)
        {
            // Example: Preview with the name "Cube" gives "Assets/AvatarFallbackPreview/Cube"; the
            // parent of Application.dataPath joined with it is the absolute folder that gets
            // created.
            var folder = (outputType == AvatarFallbackOutputType.Upload ? BuildAndUploadHelper.GeneratedAssetsAssetPath : PREVIEW_FOLDER) + "/" + outputName;
            AssetDatabase.DeleteAsset(folder);
            Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(Application.dataPath), folder));
            AssetDatabase.Refresh();
            return folder;
        }
    }
}
