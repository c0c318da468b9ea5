// Stand-in for UnityEditor.AssetImporter, TextureImporter, ModelImporter and AudioImporter: import settings kept
// in the asset's .meta file (the stand-in's JSON form) and applied when the asset is loaded again.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace UnityEditor
{
    public enum TextureImporterType { Default = 0, NormalMap = 1, GUI = 2, Cookie = 4, Lightmap = 6, Cursor = 7, Sprite = 8, SingleChannel = 10 }
    public enum TextureImporterAlphaSource { None, FromInput, FromGrayScale }
    public enum TextureImporterCompression { Uncompressed, Compressed, CompressedHQ, CompressedLQ }
    public enum TextureImporterShape { Texture2D = 1, TextureCube = 2, Texture2DArray = 4, Texture3D = 8 }
    public enum ModelImporterAnimationType { None, Legacy, Generic, Human }
    public enum ModelImporterMaterialImportMode { None, ImportStandard, ImportViaMaterialDescription }
    public enum AudioClipLoadType { DecompressOnLoad, CompressedInMemory, Streaming }

    public partial class AssetImporter : UnityEngine.Object
    {
        static readonly Dictionary<string, AssetImporter> byPath = new Dictionary<string, AssetImporter>(StringComparer.Ordinal);

        public string assetPath { get; internal set; }
        public string userData { get; set; } = "";

        /// <summary>The importer of an asset file, by its extension, with the settings from its .meta file.</summary>
        public static AssetImporter GetAtPath(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(AssetDatabase.ToFullPath(path))) return null;
            if (byPath.TryGetValue(path, out var known) && known) return known;
            AssetImporter importer;
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                // Only these six extensions get a TextureImporter here. Unity also imports formats
                // such as .bmp, .gif, .tif and .hdr as textures, and those fall through to the
                // plain importer below.
                case ".png": case ".jpg": case ".jpeg": case ".tga": case ".psd": case ".exr": importer = new TextureImporter(); break;
                case ".glb": case ".gltf": case ".fbx": case ".obj": importer = new ModelImporter(); break;
                // Unity also gives an AudioImporter to .aif, .aiff and tracker files such as .mod
                // and .xm, which get the plain importer here.
                case ".wav": case ".mp3": case ".ogg": importer = new AudioImporter(); break;
                // Any other file gets a plain AssetImporter here, where Unity returns a
                // type-specific importer, such as MonoImporter for .cs scripts or PluginImporter
                // for .dll files.
                default: importer = new AssetImporter(); break;
            }
            importer.assetPath = path;
            importer.name = Path.GetFileNameWithoutExtension(path);
            AssetDatabase.ReadImporterSettings(importer);
            return byPath[path] = importer;
        }

        internal static void Forget(string path) => byPath.Remove(path);

        public void SaveAndReimport()
        {
            AssetDatabase.WriteImporterSettings(this);
            AssetDatabase.ImportAsset(assetPath, ImportAssetOptions.ForceUpdate);
        }
    }

    [Serializable]
    public struct TextureImporterPlatformSettings
    {
        public string name;
        public bool overridden;
        public int maxTextureSize;
        public TextureImporterFormat format;
        public TextureImporterCompression textureCompression;
        public bool crunchedCompression;
    }

    public enum TextureImporterFormat { Automatic = -1, RGBA32 = 4, DXT1 = 10, DXT5 = 12, BC7 = 25 }

    public partial class TextureImporter : AssetImporter
    {
        public TextureImporterType textureType { get; set; }
        public TextureImporterShape textureShape { get; set; } = TextureImporterShape.Texture2D;
        public TextureImporterAlphaSource alphaSource { get; set; } = TextureImporterAlphaSource.FromInput;
        public TextureImporterCompression textureCompression { get; set; } = TextureImporterCompression.Compressed;
        public bool isReadable { get; set; }
        public bool sRGBTexture { get; set; } = true;
        public bool mipmapEnabled { get; set; } = true;
        public bool streamingMipmaps { get; set; }
        public int streamingMipmapsPriority { get; set; }
        public bool ignoreMipmapLimit { get; set; }
        public bool alphaIsTransparency { get; set; }
        public int maxTextureSize { get; set; } = 2048;
        public int anisoLevel { get; set; } = 1;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapModeU { get; set; }
        public TextureWrapMode wrapModeV { get; set; }
        TextureImporterPlatformSettings[] platformSettings = new TextureImporterPlatformSettings[0];

        public TextureImporterPlatformSettings GetDefaultPlatformTextureSettings() =>
            new TextureImporterPlatformSettings { name = "DefaultTexturePlatform", maxTextureSize = maxTextureSize, textureCompression = textureCompression, format = TextureImporterFormat.Automatic };
        public void SetPlatformTextureSettings(TextureImporterPlatformSettings settings)
        {
            var list = new List<TextureImporterPlatformSettings>(platformSettings);
            list.RemoveAll(s => s.name == settings.name);
            list.Add(settings);
            platformSettings = list.ToArray();
        }

        /// <summary>True when some pixel of the source image is not fully opaque.</summary>
        public bool DoesSourceTextureHaveAlpha()
        {
            var tex = new Texture2D(2, 2);
            if (!tex.LoadImage(File.ReadAllBytes(AssetDatabase.ToFullPath(assetPath)))) return false;
            foreach (var c in tex.GetPixels32()) if (c.a < 255) return true;
            return false;
        }
    }

    public partial class ModelImporter : AssetImporter
    {
        public bool isReadable { get; set; }
        public bool generateMeshLods { get; set; }
        public bool importAnimation { get; set; } = true;
        public bool importBlendShapes { get; set; } = true;
        public ModelImporterAnimationType animationType { get; set; } = ModelImporterAnimationType.Generic;
        public ModelImporterMaterialImportMode materialImportMode { get; set; } = ModelImporterMaterialImportMode.ImportViaMaterialDescription;
        public float globalScale { get; set; } = 1f;
    }

    [Serializable]
    public struct AudioImporterSampleSettings
    {
        public AudioClipLoadType loadType;
        public bool preloadAudioData;
        public float quality;
    }

    public partial class AudioImporter : AssetImporter
    {
        public AudioImporterSampleSettings defaultSampleSettings { get; set; } = new AudioImporterSampleSettings { preloadAudioData = true, quality = 1f };
        public bool forceToMono { get; set; }
        public bool loadInBackground { get; set; }
    }

    /// <summary>Project code derives from this; the asset database calls each subclass's static
    /// OnPostprocessAllAssets after assets are imported, deleted or moved.</summary>
    public partial class AssetPostprocessor
    {
        public string assetPath { get; internal set; }
        public AssetImporter assetImporter => AssetImporter.GetAtPath(assetPath);
    }
}
