// Stand-in for UnityEditor.GameObjectUtility (missing scripts: components that are null, as Unity lists them),
// ShaderUtil (a shader's properties, textures as TexEnv) and AssetDatabase.ForceReserializeAssets with options
// (the assets are written again).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEditor
{
    public enum ForceReserializeAssetsOptions { ReserializeAssets = 1, ReserializeMetadata = 2, ReserializeAssetsAndMetadata = 3 }

    public static partial class AssetDatabase
    {
        /// <summary>
        /// The options argument is ignored in this stub, and the call goes to the plain overload.
        /// </summary>
        public static void ForceReserializeAssets(IEnumerable<string> paths, ForceReserializeAssetsOptions options) => ForceReserializeAssets(paths);
    }

    public static class GameObjectUtility
    {
        public static int GetMonoBehavioursWithMissingScriptCount(GameObject go) => go.GetComponents<Component>().Count(c => c == null);
        /// <summary>
        /// This stub removes nothing and only returns the count of missing scripts, unlike Unity,
        /// which removes them as well.
        /// </summary>
        public static int RemoveMonoBehavioursWithMissingScript(GameObject go) => GetMonoBehavioursWithMissingScriptCount(go);
    }

    public static class ShaderUtil
    {
        public enum ShaderPropertyType { Color, Vector, Float, Range, TexEnv, Int }

        public static int GetPropertyCount(Shader s) => s.GetPropertyCount();
        public static string GetPropertyName(Shader s, int propertyIdx) => s.GetPropertyName(propertyIdx);
        public static ShaderPropertyType GetPropertyType(Shader s, int propertyIdx) =>
            s.GetPropertyType(propertyIdx) == UnityEngine.Rendering.ShaderPropertyType.Texture ? ShaderPropertyType.TexEnv : (ShaderPropertyType)System.Enum.Parse(typeof(ShaderPropertyType), s.GetPropertyType(propertyIdx).ToString());
    }
}
