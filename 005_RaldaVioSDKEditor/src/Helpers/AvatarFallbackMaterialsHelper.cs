/*
 * Writes atlas textures as PNG assets and builds a fallback material from them for a skinned mesh
 * renderer. CreateAndSaveFallbackMaterial saves and imports the albedo atlas, and the emission
 * atlas in SeparateMap mode, then loads them back through the AssetDatabase. It then picks a URP
 * or built-in shader, sets the texture and emission properties that shader exposes, saves the
 * material as an asset and assigns it to the renderer. GetTexturesFromMaterials separately gathers
 * the distinct textures referenced by a set of materials.
 */
using System.Collections.Generic;
using System.IO;
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;

namespace RaldaVio.SDK.Editor.Helpers
{
    public static class AvatarFallbackMaterialsHelper
    {
        public enum EmissionMode
        {
            None,            // Don't export emission map
            /// <summary>
            /// No emission texture is written in this mode; the material gets the _EMISSION keyword
            /// with a black emission colour and no GI flags.
            /// </summary>
            BakedIntoAlbedo,
            SeparateMap      // Export separate _Emission.png (real emission map)
        }
        
        /// <summary>
        /// Each texture appears once, in order of first use across the materials; null materials
        /// and unset slots add nothing.
        /// </summary>
        public static List<Texture> GetTexturesFromMaterials(Material[] materials)
        {
            var textures = new List<Texture>();
            foreach (var material in materials)
            {
                foreach (Texture texture in GetTexturesFromMaterial(material))
                {
                    if (!textures.Contains(texture)) textures.Add(texture);
                }
            }
            return textures;
        }
        
        private static List<Texture> GetTexturesFromMaterial(Material material)
        {
            var textures = new List<Texture>();
            if (material == null) return textures;
            if (material.shader == null) return textures;

            Shader shader = material.shader;
            // Walks every shader property but keeps only texture-typed ones that have a texture
            // assigned on this material.
            for (int i = 0; i < shader.GetPropertyCount(); i++)
            {
                if (shader.GetPropertyType(i) != ShaderPropertyType.Texture) continue;
                var texture = material.GetTexture(shader.GetPropertyName(i));
                if (texture == null) continue;
                if (!textures.Contains(texture)) textures.Add(texture);
            }

            return textures;
        }
        
        private static Shader PickFallbackShader(FallbackShaderType fallbackMaterial)
        {
            if (fallbackMaterial == FallbackShaderType.Unlit)
            {
                // The URP shader is tried first and the built-in one only if it is not found; if
                // neither exists the result is null.
                return Shader.Find("Universal Render Pipeline/Unlit") ??
                       Shader.Find("Unlit/Texture");
            }

            return Shader.Find("Universal Render Pipeline/Lit") ??
                   Shader.Find("Standard");
        }

        public static void CreateAndSaveFallbackMaterial(
            SkinnedMeshRenderer renderer,
            Texture2D atlasAlbedo,
            Texture2D atlasEmission,  // Can be null if using BakedIntoAlbedo
            string outputFolder,
            string outputName,
            FallbackShaderType fallbackMaterial,
            EmissionMode emissionMode = EmissionMode.BakedIntoAlbedo,
            float emissionIntensity = 1.0f)
        {
            // Without an albedo atlas nothing is written and the renderer keeps its material.
            if (atlasAlbedo == null) return;

            // 1) Save Albedo atlas PNG
            string albedoPath = outputFolder + "/" + outputName + "_MyAvatarFallback_Albedo.png";
            // outputFolder is taken as project-relative, e.g. "Assets/Out" with name "Bob" gives
            // "Assets/Out/Bob_MyAvatarFallback_Albedo.png".
            SaveTexture(atlasAlbedo, albedoPath);
            // The import has to happen before LoadAssetAtPath, which only finds files the
            // AssetDatabase has imported.
            ImportTextureNoAlpha(albedoPath);

            // 2) Load Albedo Texture2D
            var tex = AssetDatabase.LoadAssetAtPath<Texture2D>(albedoPath);

            // 3) Create fallback material
            Material fallbackMat = new Material(PickFallbackShader(fallbackMaterial));
            fallbackMat.name = outputName + "_MyAvatarFallback";

            // Assign Albedo
            if (fallbackMat.HasProperty("_BaseMap"))
                fallbackMat.SetTexture("_BaseMap", tex);
            // Both slots are set so the texture lands whether the URP (_BaseMap) or built-in
            // (_MainTex) shader was picked.
            if (fallbackMat.HasProperty("_MainTex"))
                fallbackMat.SetTexture("_MainTex", tex);

            // Standard URP controls
            if (fallbackMat.HasProperty("_Smoothness"))
                fallbackMat.SetFloat("_Smoothness", 0f);

            if (fallbackMat.HasProperty("_Metallic"))
                fallbackMat.SetFloat("_Metallic", 0f);

            // Emission handling
            if (emissionMode == EmissionMode.SeparateMap && atlasEmission != null)
            {
                // Save and assign separate emission map
                string emissionPath = outputFolder + "/" + outputName + "_MyAvatarFallback_Emission.png";
                // Runs only for SeparateMap with a non-null atlas; SeparateMap with a null atlas
                // matches neither branch and leaves emission settings as the shader defaults.
                SaveTexture(atlasEmission, emissionPath);
                ImportTextureNoAlpha(emissionPath);
            
                var emTex = AssetDatabase.LoadAssetAtPath<Texture2D>(emissionPath);
                if (fallbackMat.HasProperty("_EmissionMap"))
                    fallbackMat.SetTexture("_EmissionMap", emTex);

                // Enable emission keyword
                fallbackMat.EnableKeyword("_EMISSION");
            
                // Scales white by the intensity, so 2 gives (2,2,2,2), alpha included.
                if (fallbackMat.HasProperty("_EmissionColor"))
                    fallbackMat.SetColor("_EmissionColor", Color.white * emissionIntensity);
            
                // Let URP handle emission from the map
                fallbackMat.globalIlluminationFlags = MaterialGlobalIlluminationFlags.RealtimeEmissive;
            }
            else if (emissionMode == EmissionMode.BakedIntoAlbedo)
            {
                // With the keyword on but a black colour, the material emits nothing.
                fallbackMat.EnableKeyword("_EMISSION");
            
                if (fallbackMat.HasProperty("_EmissionColor"))
                    fallbackMat.SetColor("_EmissionColor", Color.black);
            
                fallbackMat.globalIlluminationFlags = MaterialGlobalIlluminationFlags.None;
            }

            // 5) Save material
            string matPath = outputFolder + "/" + outputName + "_MyAvatarFallback.mat";
            // The material is saved as an asset before assignment so the renderer refers to a
            // persisted asset rather than an in-memory one.
            AssetDatabase.CreateAsset(fallbackMat, matPath);

            renderer.sharedMaterial = fallbackMat;
        }

        private static void SaveTexture(Texture2D tex, string assetPath)
        {
            // Convert project-relative asset path to absolute path
            string fullPath = Path.Combine(Path.GetDirectoryName(Application.dataPath), assetPath);

            // EncodeToPNG needs a texture whose pixels are readable on the CPU.
            byte[] data = tex.EncodeToPNG();
            File.WriteAllBytes(fullPath, data);
        }

        private static void ImportTextureNoAlpha(string assetPath)
        {
            AssetDatabase.ImportAsset(assetPath);

            TextureImporter importer = AssetImporter.GetAtPath(assetPath) as TextureImporter;
            if (importer == null) return;

            // Ignoring the PNG's alpha channel makes the imported texture opaque; SaveAndReimport
            // applies the change.
            importer.alphaSource = TextureImporterAlphaSource.None;
            importer.SaveAndReimport();
        }
    }
}
