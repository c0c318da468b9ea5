/*
 * Turns on Preload Audio Data for imported audio clips. After each import, OnPostprocessAllAssets
 * passes the imported paths to CheckAudioAssetsSettings, which enables preloadAudioData wherever
 * it is off and reimports that asset.
 */
using System;
using UnityEditor;

using UnityEngine;

namespace RaldaVio.SDK.Editor.Helpers
{
    public class AssetsImportPostprocessor : AssetPostprocessor
    {
        public static void OnPostprocessAllAssets(string[] importedAssets, string[] deletedAssets, string[] movedAssets, string[] movedFromAssetPaths)
        {
            try
            {
                CheckAudioAssetsSettings(importedAssets);
            }
            catch (Exception e)
            {
                Debug.LogWarning("User Library validation error! " + e.Message);
            }
        }


        private static void CheckAudioAssetsSettings(string[] assets)
        {
            for (int i = 0; i < assets.Length; ++i)
            {
                var audioImporter = AssetImporter.GetAtPath(assets[i]) as AudioImporter;
                if (audioImporter == null)
                    continue;

                var sampleSettings = audioImporter.defaultSampleSettings;

                // Each reimport comes back through this postprocessor, so skipping clips that are
                // already set ends the loop.
                if (sampleSettings.preloadAudioData == true)
                    continue;

                sampleSettings.preloadAudioData = true;
                // defaultSampleSettings is a struct copy and must be assigned back.
                audioImporter.defaultSampleSettings = sampleSettings;
                audioImporter.SaveAndReimport();
            }
        }
    }
}
