/*
 * The one-click fixes the older bundle checks offer: enable mipmaps, turn a directional light into a
 * spot light, stop an audio source playing on awake, remove an audio source.
 */
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs.Extensions.SDKConfigExtensions
{
    public static class SDKConfigFixExtensions
    {
        public static void TryFixMipMapOfTextures(this IConfigExtension extension, Texture[] textures)
        {
            foreach (var texture in textures)
            {
                if (AssetImporter.GetAtPath(AssetDatabase.GetAssetPath(texture)) is TextureImporter importer && !importer.mipmapEnabled)
                {
                    importer.mipmapEnabled = true;
                    importer.SaveAndReimport();
                }
            }
        }

        public static void TryToConvertToSpotLight(this Light light) => light.type = LightType.Spot;

        public static void TryToDisplePlayOnAwake(this AudioSource audioSource) => audioSource.playOnAwake = false;

        public static void TryToDestroyAudioSource(this AudioSource audioSource) => Object.DestroyImmediate(audioSource);
    }
}
