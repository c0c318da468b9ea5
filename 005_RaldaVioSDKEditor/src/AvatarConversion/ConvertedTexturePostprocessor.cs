/*
 * Shrinks textures whose paths were registered as first imports to at most 32 pixels, uncompressed
 * and without mipmaps. Paths match case-insensitively and stay in the shared static set until
 * ClearFirstImports runs, so callers register a path before its import is triggered.
 */
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
namespace RaldaVio.SDK.Editor.AvatarConversion;
class ConvertedTexturePostprocessor : AssetPostprocessor
{
private const int FIRST_IMPORT_SIZE = 32;
private static readonly HashSet<string> _firstImportPaths = new(System.StringComparer.OrdinalIgnoreCase);
public static void RegisterFirstImport(string assetPath)
{
_firstImportPaths.Add(assetPath);
}
public static void ClearFirstImports()
{
_firstImportPaths.Clear();
}
void OnPreprocessTexture()
{
if (!_firstImportPaths.Contains(assetPath))
{
return;
}
var textureImporter = (TextureImporter)assetImporter;
textureImporter.maxTextureSize = FIRST_IMPORT_SIZE;
textureImporter.textureCompression = TextureImporterCompression.Uncompressed;
textureImporter.mipmapEnabled = false;
}
}
