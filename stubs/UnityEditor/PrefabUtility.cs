// Stand-in for UnityEditor.PrefabUtility: prefab assets stored in the stand-in's JSON form; an instance
// remembers the prefab it came from.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace UnityEditor
{
    public enum InteractionMode { AutomatedAction, UserAction }
    public enum PrefabAssetType { NotAPrefab, Regular, Model, Variant, MissingAsset }

    public static partial class PrefabUtility
    {
        static readonly ConditionalWeakTable<GameObject, string> instances = new ConditionalWeakTable<GameObject, string>();

        public static GameObject SaveAsPrefabAsset(GameObject instanceRoot, string assetPath) => SaveAsPrefabAsset(instanceRoot, assetPath, out _);
        public static GameObject SaveAsPrefabAsset(GameObject instanceRoot, string assetPath, out bool success)
        {
            success = false;
            if (instanceRoot == null || !assetPath.EndsWith(".prefab")) return null;
            var asset = AssetDatabase.SavePrefab(instanceRoot, assetPath);
            success = asset != null;
            return asset;
        }

        public static GameObject SaveAsPrefabAssetAndConnect(GameObject instanceRoot, string assetPath, InteractionMode action) => SaveAsPrefabAssetAndConnect(instanceRoot, assetPath, action, out _);
        public static GameObject SaveAsPrefabAssetAndConnect(GameObject instanceRoot, string assetPath, InteractionMode action, out bool success)
        {
            var asset = SaveAsPrefabAsset(instanceRoot, assetPath, out success);
            if (success) { instances.Remove(instanceRoot); instances.Add(instanceRoot, assetPath); }
            return asset;
        }

        /// <summary>Saves a prefab asset (or the contents loaded for it) back to its file.</summary>
        public static GameObject SavePrefabAsset(GameObject asset) => SavePrefabAsset(asset, out _);
        public static GameObject SavePrefabAsset(GameObject asset, out bool savedSuccessfully)
        {
            var path = AssetDatabase.GetAssetPath(asset);
            if (string.IsNullOrEmpty(path)) instances.TryGetValue(asset, out path);
            return SaveAsPrefabAsset(asset, path ?? "", out savedSuccessfully);
        }

        /// <summary>An editable copy of a prefab's contents, in no scene.</summary>
        public static GameObject LoadPrefabContents(string assetPath)
        {
            var asset = AssetDatabase.LoadAssetAtPath<GameObject>(assetPath);
            if (asset == null) return null;
            var copy = Object.Instantiate(asset);
            copy.name = asset.name;
            AssetDatabase.Detach(copy);
            instances.Add(copy, assetPath);
            return copy;
        }
        public static void UnloadPrefabContents(GameObject contentsRoot) => Object.DestroyImmediate(contentsRoot);

        public static Object InstantiatePrefab(Object assetComponentOrGameObject) => InstantiatePrefab(assetComponentOrGameObject, null);
        public static Object InstantiatePrefab(Object assetComponentOrGameObject, Transform parent)
        {
            var go = assetComponentOrGameObject as GameObject ?? (assetComponentOrGameObject as Component)?.gameObject;
            if (go == null) return null;
            var copy = Object.Instantiate(go, parent);
            copy.name = go.name;
            instances.Add(copy, AssetDatabase.GetAssetPath(go));
            return assetComponentOrGameObject is Component c ? (Object)copy.GetComponent(c.GetType()) : copy;
        }

        /// <summary>
        /// Any object recorded in the table counts as a root, including the copy made by
        /// LoadPrefabContents. This is unlike Unity, where loaded prefab contents are not an
        /// instance root.
        /// </summary>
        public static bool IsAnyPrefabInstanceRoot(GameObject go) => go != null && instances.TryGetValue(go, out _);
        public static bool IsPartOfPrefabAsset(Object o) => AssetDatabase.Contains(o) && AssetDatabase.GetAssetPath(o).EndsWith(".prefab");
        public static bool IsPartOfAnyPrefab(Object o)
        {
            var go = o as GameObject ?? (o as Component)?.gameObject;
            for (var t = go?.transform; t != null; t = t.parent) if (instances.TryGetValue(t.gameObject, out _)) return true;
            return IsPartOfPrefabAsset(o);
        }
        public static string GetPrefabAssetPathOfNearestInstanceRoot(Object o)
        {
            var go = o as GameObject ?? (o as Component)?.gameObject;
            for (var t = go?.transform; t != null; t = t.parent) if (instances.TryGetValue(t.gameObject, out var p)) return p;
            return AssetDatabase.GetAssetPath(o);
        }

        /// <summary>Instances keep their values as they are here, so there is nothing to record.</summary>
        public static void RecordPrefabInstancePropertyModifications(Object targetObject) { }
    }
}
