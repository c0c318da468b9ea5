// Stand-in for UnityEditor.AssetDatabase's file work: creating, saving, importing, moving, copying, deleting and
// finding assets in the project folder; GUIDs kept in .meta files beside the assets (JSON, with the import
// settings); scenes, prefabs and other assets stored in the stand-in's JSON form (AssetJson); images read
// through Texture2D.LoadImage, scaled down to the importer's max size (a cube-shaped import also gives its Cubemap); models read from .glb/.gltf (GltfModelReader).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Keeps assets, their GUIDs and import settings in files under the project folder, loading
    /// each file into memory once and then reusing it until the file changes, moves or is deleted.
    /// Unlike Unity, which writes YAML, this stub writes scenes, prefabs and other assets in its
    /// own JSON form, and writes .meta files as JSON too. From a .meta file that Unity wrote, only
    /// the "guid:" line is read. Postprocessors run after each import, move or delete.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace UnityEditor
{
    [Flags]
    public enum ImportAssetOptions { Default = 0, ForceUpdate = 1, ForceSynchronousImport = 8, ImportRecursive = 256, DontDownloadFromCacheServer = 8192, ForceUncompressedImport = 16384 }

    /// <summary>Stand-in for a scene file's asset object.</summary>
    public class SceneAsset : Object { }

    public static partial class AssetDatabase
    {
        class Entry { public Object main; public readonly List<Object> subs = new List<Object>(); public DateTime stamp; }

        class SameObject : IEqualityComparer<Object>
        {
            public bool Equals(Object a, Object b) => ReferenceEquals(a, b);
            public int GetHashCode(Object o) => RuntimeHelpers.GetHashCode(o);
        }

        static readonly string[] JsonExtensions = { ".prefab", ".asset", ".mat", ".controller", ".anim", ".overrideController", ".mask", ".physicMaterial", ".lighting", ".buildreport" };
        static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".tga" };
        static readonly string[] ModelExtensions = { ".glb", ".gltf" };
        static readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>(StringComparer.Ordinal);
        static readonly Dictionary<Object, string> pathOf = new Dictionary<Object, string>(new SameObject());
        static readonly Dictionary<string, DateTime> scanned = new Dictionary<string, DateTime>(StringComparer.Ordinal);

        [ModuleInitializer]
        internal static void RegisterFileImporters()
        {
            foreach (var ext in JsonExtensions.Concat(ImageExtensions).Concat(ModelExtensions).Concat(new[] { ".unity" }))
                Importers[ext] = (full, type) => LoadEntry(full, type);
            ProjectSettingsFiles.Hook();
        }

        static string Ext(string path) => Path.GetExtension(path).ToLowerInvariant();
        static bool IsJson(string path) => JsonExtensions.Contains(Path.GetExtension(path));

        /// <summary>"Assets/..." path of a full file path inside the project folder.</summary>
        public static string ToAssetPath(string fullPath)
        {
            var root = Path.GetFullPath(ProjectFolder).TrimEnd('/', '\\') + "/";
            var full = Path.GetFullPath(fullPath).Replace('\\', '/');
            return full.StartsWith(root, StringComparison.Ordinal) ? full.Substring(root.Length) : full;
        }

        static Entry ReadEntry(string full)
        {
            var path = ToAssetPath(full);
            var e = new Entry { stamp = File.GetLastWriteTimeUtc(full) };
            var ext = Ext(full);
            if (ext == ".prefab")
            {
                e.main = AssetJson.ReadTree(JObject.Parse(File.ReadAllText(full))).FirstOrDefault();
                if (e.main is GameObject go) Detach(go);
            }
            else if (ext == ".unity") e.main = new SceneAsset();
            else if (IsJson(full))
            {
                var objects = AssetJson.ReadAsset(JObject.Parse(File.ReadAllText(full)), path);
                if (objects.Count == 0) return null;
                e.main = objects[0];
                e.subs.AddRange(objects.Skip(1));
            }
            else if (ImageExtensions.Contains(ext))
            {
                var importer = AssetImporter.GetAtPath(path) as TextureImporter;
                var tex = new Texture2D(2, 2, TextureFormat.RGBA32, importer?.mipmapEnabled ?? true, !(importer?.sRGBTexture ?? true));
                if (!tex.LoadImage(File.ReadAllBytes(full))) return null;
                // As the engine imports it: scaled down (aspect kept) until its longer side is within the max size.
                int w0 = tex.width, h0 = tex.height, max = importer?.maxTextureSize ?? 2048;
                if (w0 > max || h0 > max)
                {
                    var source = tex.GetPixels();
                    int w = Math.Max(1, w0 * max / Math.Max(w0, h0)), h = Math.Max(1, h0 * max / Math.Max(w0, h0));
                    tex.Reinitialize(w, h);
                    tex.SetPixels(Enumerable.Range(0, w * h).Select(i => source[i / w * h0 / h * w0 + i % w * w0 / w]).ToArray());
                }
                tex.isReadable = importer?.isReadable ?? false;
                tex.alphaIsTransparency = importer?.alphaIsTransparency ?? false;
                e.main = tex;
                if (importer?.textureShape == TextureImporterShape.TextureCube) e.subs.Add(Cubemap.FromStrip(tex));
            }
            else if (ModelExtensions.Contains(ext))
            {
                var model = GltfModelReader.Read(full, AssetImporter.GetAtPath(path) as ModelImporter);
                Detach(model.root);
                e.main = model.root;
                e.subs.AddRange(model.assets);
            }
            if (e.main == null) return null;
            e.main.name = Path.GetFileNameWithoutExtension(full);
            return e;
        }

        /// <summary>Takes an asset's GameObject out of the open scenes (prefab and model assets live in no scene).</summary>
        internal static void Detach(GameObject go)
        {
            go.transform.SetParent(null, false);
            go.scene.RemoveRoot(go);
            go.sceneRef = default;
        }

        static Object LoadEntry(string full, Type type)
        {
            if (!entries.TryGetValue(full, out var e) || !e.main)
            {
                e = ReadEntry(full);
                if (e == null) return null;
                Remember(full, e);
            }
            return type.IsInstanceOfType(e.main) ? e.main : e.subs.FirstOrDefault(type.IsInstanceOfType);
        }

        static void Remember(string full, Entry e)
        {
            entries[full] = e;
            var path = ToAssetPath(full);
            foreach (var o in new[] { e.main }.Concat(e.subs)) pathOf[o] = path;
        }

        static void Forget(string full)
        {
            entries.Remove(full);
            foreach (var key in loaded.Keys.Where(k => k.StartsWith(full + "|", StringComparison.Ordinal)).ToList()) loaded.Remove(key);
            AssetImporter.Forget(ToAssetPath(full));
        }

        static void WriteEntry(string full, Entry e)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            if (e.main is GameObject go) File.WriteAllText(full, AssetJson.WriteTree(new[] { go }).ToString());
            else File.WriteAllText(full, AssetJson.WriteAsset(e.main, e.subs).ToString());
            e.stamp = File.GetLastWriteTimeUtc(full);
            AssetPathToGUID(ToAssetPath(full));
        }

        /// <summary>Stores a prefab asset from a GameObject tree and returns the asset's root.</summary>
        internal static GameObject SavePrefab(GameObject root, string path)
        {
            var full = ToFullPath(path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllText(full, AssetJson.WriteTree(new[] { root }).ToString());
            Forget(full);
            var asset = LoadAssetAtPath<GameObject>(path);
            AssetPathToGUID(path);
            Postprocess(new[] { path }, new string[0], new string[0], new string[0]);
            return asset;
        }

        public static void CreateAsset(Object asset, string path)
        {
            var full = ToFullPath(path);
            Forget(full);
            asset.name = Path.GetFileNameWithoutExtension(path);
            var e = new Entry { main = asset };
            if (asset is Texture2D tex && !IsJson(path))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(full));
                File.WriteAllBytes(full, Ext(path) == ".png" ? tex.EncodeToPNG() : tex.EncodeToJPG());
                AssetPathToGUID(path);
            }
            else WriteEntry(full, e);
            Remember(full, e);
            Postprocess(new[] { path }, new string[0], new string[0], new string[0]);
        }

        public static void AddObjectToAsset(Object objectToAdd, string path)
        {
            var full = ToFullPath(path);
            if (!entries.TryGetValue(full, out var e)) { LoadAssetAtPath<Object>(path); entries.TryGetValue(full, out e); }
            if (e == null) return;
            e.subs.Add(objectToAdd);
            pathOf[objectToAdd] = path;
            if (IsJson(path)) WriteEntry(full, e);
        }
        public static void AddObjectToAsset(Object objectToAdd, Object assetObject) => AddObjectToAsset(objectToAdd, GetAssetPath(assetObject));

        public static void RemoveObjectFromAsset(Object objectToRemove)
        {
            var path = GetAssetPath(objectToRemove);
            if (string.IsNullOrEmpty(path) || !entries.TryGetValue(ToFullPath(path), out var e)) return;
            e.subs.Remove(objectToRemove);
            pathOf.Remove(objectToRemove);
            if (IsJson(path)) WriteEntry(ToFullPath(path), e);
        }

        public static string GetAssetPath(Object asset)
        {
            if (ReferenceEquals(asset, null)) return "";
            if (pathOf.TryGetValue(asset, out var path)) return path;
            var go = asset as GameObject ?? (asset as Component)?.gameObject;
            return go != null && !ReferenceEquals(go.transform.root.gameObject, go) ? GetAssetPath(go.transform.root.gameObject) : "";
        }
        public static string GetAssetPath(int instanceID) => pathOf.FirstOrDefault(p => p.Key.GetInstanceID() == instanceID).Value ?? "";
        public static bool Contains(Object obj) => GetAssetPath(obj) != "";
        public static bool IsMainAsset(Object obj) => Contains(obj) && entries.Values.Any(e => ReferenceEquals(e.main, obj));
        public static bool IsSubAsset(Object obj) => Contains(obj) && !IsMainAsset(obj);
        public static bool IsOpenForEdit(string assetOrMetaFilePath) => true;
        public static bool IsOpenForEdit(Object asset) => true;

        public static Object LoadMainAssetAtPath(string path) => LoadAssetAtPath<Object>(path);

        /// <summary>The main asset, its sub-assets and, for prefabs and models, every object and component in them.</summary>
        public static Object[] LoadAllAssetsAtPath(string path)
        {
            ProjectSettingsFiles.Ensure(path);
            var main = LoadAssetAtPath<Object>(path);
            if (main == null || !entries.TryGetValue(ToFullPath(path), out var e)) return main == null ? new Object[0] : new[] { main };
            var all = new List<Object>();
            if (e.main is GameObject go)
                foreach (var t in go.GetComponentsInChildren<Transform>(true)) { all.Add(t.gameObject); all.AddRange(t.gameObject.GetComponents<Component>()); }
            else all.Add(e.main);
            all.AddRange(e.subs);
            return all.ToArray();
        }

        public static Type GetMainAssetTypeAtPath(string path)
        {
            var ext = Ext(path);
            if (ext == ".prefab" || ModelExtensions.Contains(ext)) return typeof(GameObject);
            if (ext == ".unity") return typeof(SceneAsset);
            if (ImageExtensions.Contains(ext)) return typeof(Texture2D);
            return LoadAssetAtPath<Object>(path)?.GetType();
        }

        public static void SaveAssets()
        {
            // Unlike Unity, which saves only assets marked dirty, this writes every loaded JSON
            // asset that still has its file, dirty or not; prefab entries are skipped.
            foreach (var pair in entries.ToList())
                if (IsJson(pair.Key) && !(pair.Value.main is GameObject) && pair.Value.main && File.Exists(pair.Key)) WriteEntry(pair.Key, pair.Value);
        }
        /// <summary>Writes the JSON asset file that holds the object.</summary>
        public static void SaveAssetIfDirty(Object asset)
        {
            // Unlike Unity, the file is written whether or not the object was marked dirty.
            var path = GetAssetPath(asset);
            if (path != "" && IsJson(path) && entries.TryGetValue(ToFullPath(path), out var e) && !(e.main is GameObject)) WriteEntry(ToFullPath(path), e);
        }

        public static void ImportAsset(string path) => ImportAsset(path, ImportAssetOptions.Default);
        /// <summary>Reads the file again (a JSON asset held in memory stays as it is) and runs the postprocessors.</summary>
        public static void ImportAsset(string path, ImportAssetOptions options)
        {
            // The options are ignored in this stub, unlike Unity, where flags such as ForceUpdate
            // or ImportRecursive change how the import runs.
            var full = ToFullPath(path);
            if (!IsJson(path)) Forget(full);
            AssetPathToGUID(path);
            if (ImageExtensions.Contains(Ext(path))) PreprocessTexture(path);
            if (File.Exists(full)) scanned[full] = File.GetLastWriteTimeUtc(full);
            Postprocess(new[] { path }, new string[0], new string[0], new string[0]);
        }

        public static void Refresh() => Refresh(ImportAssetOptions.Default);
        /// <summary>Imports files that are new or changed since the last look, forgets deleted ones, and runs the postprocessors.</summary>
        public static void Refresh(ImportAssetOptions options)
        {
            // The options are ignored in this stub. A file counts as changed only when its
            // last-write time differs from the one seen before.
            var imported = new List<string>();
            var deleted = new List<string>();
            var root = Application.dataPath;
            var files = Directory.Exists(root) ? Directory.GetFiles(root, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta")).ToList() : new List<string>();
            foreach (var f in files)
            {
                var stamp = File.GetLastWriteTimeUtc(f);
                if (scanned.TryGetValue(f, out var seen) && seen == stamp) continue;
                scanned[f] = stamp;
                if (entries.TryGetValue(f, out var e) && e.stamp != stamp) Forget(f);
                AssetPathToGUID(ToAssetPath(f));
                if (ImageExtensions.Contains(Ext(f))) PreprocessTexture(ToAssetPath(f));
                imported.Add(ToAssetPath(f));
            }
            foreach (var f in scanned.Keys.Where(f => f.StartsWith(root, StringComparison.Ordinal) && !File.Exists(f)).ToList())
            {
                scanned.Remove(f);
                Forget(f);
                deleted.Add(ToAssetPath(f));
            }
            if (imported.Count + deleted.Count > 0) Postprocess(imported.ToArray(), deleted.ToArray(), new string[0], new string[0]);
        }

        /// <summary>Calls OnPostprocessAllAssets of every AssetPostprocessor subclass.</summary>
        static MethodInfo[] postprocessors;
        static int postprocessorAssemblies;

        static void Postprocess(string[] imported, string[] deleted, string[] moved, string[] movedFrom)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (postprocessors == null || postprocessorAssemblies != assemblies.Length)
            {
                postprocessorAssemblies = assemblies.Length;
                postprocessors = assemblies.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                    .Where(t => t.IsSubclassOf(typeof(AssetPostprocessor)))
                    .Select(t => t.GetMethod("OnPostprocessAllAssets", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    .Where(m => m != null).ToArray();
            }
            foreach (var m in postprocessors)
            {
                var args = m.GetParameters().Length == 5 ? new object[] { imported, deleted, moved, movedFrom, false } : new object[] { imported, deleted, moved, movedFrom };
                try { m.Invoke(null, args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        public static bool DeleteAsset(string path)
        {
            var full = ToFullPath(path);
            if (!File.Exists(full) && !Directory.Exists(full)) return false;
            foreach (var key in entries.Keys.Where(k => k == full || k.StartsWith(full + "/", StringComparison.Ordinal)).ToList())
            {
                var e = entries[key];
                foreach (var o in new[] { e.main }.Concat(e.subs)) { pathOf.Remove(o); Object.DestroyImmediate(o, true); }
                Forget(key);
            }
            if (Directory.Exists(full)) Directory.Delete(full, true);
            else File.Delete(full);
            if (File.Exists(full + ".meta")) File.Delete(full + ".meta");
            scanned.Remove(full);
            Postprocess(new string[0], new[] { path }, new string[0], new string[0]);
            return true;
        }

        /// <summary>Moves an asset and its .meta file; returns "" on success, else the error.</summary>
        public static string MoveAsset(string oldPath, string newPath)
        {
            string from = ToFullPath(oldPath), to = ToFullPath(newPath);
            if (!File.Exists(from) && !Directory.Exists(from)) return "Source asset does not exist: " + oldPath;
            if (File.Exists(to) || Directory.Exists(to)) return "Destination path name does already exist: " + newPath;
            if (!Directory.Exists(Path.GetDirectoryName(to))) return "Parent directory is not in asset database: " + newPath;
            AssetPathToGUID(oldPath);
            if (Directory.Exists(from)) Directory.Move(from, to); else File.Move(from, to);
            if (File.Exists(from + ".meta")) File.Move(from + ".meta", to + ".meta");
            foreach (var key in entries.Keys.Where(k => k == from || k.StartsWith(from + "/", StringComparison.Ordinal)).ToList())
            {
                var e = entries[key];
                var moved = to + key.Substring(from.Length);
                Forget(key);
                Remember(moved, e);
            }
            Postprocess(new string[0], new string[0], new[] { newPath }, new[] { oldPath });
            return "";
        }

        public static bool CopyAsset(string path, string newPath)
        {
            string from = ToFullPath(path), to = ToFullPath(newPath);
            if (!File.Exists(from)) return false;
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(from, to, true);
            if (File.Exists(from + ".meta"))
            {
                var meta = ReadMeta(from);
                meta["guid"] = Guid.NewGuid().ToString("N");
                File.WriteAllText(to + ".meta", meta.ToString());
            }
            ImportAsset(newPath);
            return true;
        }

        public static bool IsValidFolder(string path) =>
            !string.IsNullOrEmpty(path) && (path == "Assets" || path.StartsWith("Assets/") || path == "Packages" || path.StartsWith("Packages/")) && Directory.Exists(ToFullPath(path.TrimEnd('/')));

        /// <summary>Makes a folder (a numbered name when it exists) and returns its GUID.</summary>
        public static string CreateFolder(string parentFolder, string newFolderName)
        {
            if (!IsValidFolder(parentFolder)) return "";
            var path = parentFolder.TrimEnd('/') + "/" + newFolderName;
            for (var i = 1; Directory.Exists(ToFullPath(path)); i++) path = parentFolder.TrimEnd('/') + "/" + newFolderName + " " + i;
            Directory.CreateDirectory(ToFullPath(path));
            return AssetPathToGUID(path);
        }

        /// <summary>The .meta file as JSON; a Unity-written one ("guid: ..." lines) gives its GUID.</summary>
        static JObject ReadMeta(string full)
        {
            if (!File.Exists(full + ".meta")) return null;
            var text = File.ReadAllText(full + ".meta");
            if (text.TrimStart().StartsWith("{")) return JObject.Parse(text);
            var guid = text.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith("guid:"));
            return new JObject { ["guid"] = guid?.Substring(5).Trim() ?? "" };
        }

        /// <summary>The GUID in the asset's .meta file (one is written for an existing asset that has none).</summary>
        public static string AssetPathToGUID(string path)
        {
            if (string.IsNullOrEmpty(path) || !(path.StartsWith("Assets") || path.StartsWith("Packages"))) return "";
            var full = ToFullPath(path.TrimEnd('/'));
            if (!File.Exists(full) && !Directory.Exists(full)) return "";
            var meta = ReadMeta(full);
            if (meta != null) return (string)meta["guid"];
            var guid = Guid.NewGuid().ToString("N");
            File.WriteAllText(full + ".meta", new JObject { ["guid"] = guid }.ToString());
            return guid;
        }

        public static string GUIDToAssetPath(string guid)
        {
            if (string.IsNullOrEmpty(guid)) return "";
            foreach (var root in new[] { "Assets", "Packages" }.Select(ToFullPath).Where(Directory.Exists))
                foreach (var meta in Directory.GetFiles(root, "*.meta", SearchOption.AllDirectories))
                    if (File.ReadAllText(meta).Contains(guid) && (string)ReadMeta(meta.Substring(0, meta.Length - 5))["guid"] == guid)
                        return ToAssetPath(meta.Substring(0, meta.Length - 5));
            return "";
        }

        public static bool TryGetGUIDAndLocalFileIdentifier(Object obj, out string guid, out long localId)
        {
            var path = GetAssetPath(obj);
            guid = AssetPathToGUID(path);
            localId = 0;
            if (guid == "") return false;
            // Unlike Unity's file IDs, the local ID here is 1 for the main asset and the
            // sub-asset's list index plus 2 for a sub-asset, so the first sub-asset gets 2.
            if (entries.TryGetValue(ToFullPath(path), out var e)) localId = ReferenceEquals(e.main, obj) ? 1 : e.subs.IndexOf(obj) + 2;
            return true;
        }

        /// <summary>GUIDs of the assets under the folders (default Assets) whose name has each plain word of the
        /// filter and whose type matches its "t:Type" words.</summary>
        public static string[] FindAssets(string filter) => FindAssets(filter, null);
        public static string[] FindAssets(string filter, string[] searchInFolders)
        {
            var words = (filter ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Only "t:" words and plain words filter the results: other prefixed words, such as
            // Unity's "l:" label filters, are dropped here and match everything.
            var types = words.Where(w => w.StartsWith("t:")).Select(w => w.Substring(2)).ToList();
            var names = words.Where(w => !w.Contains(":")).ToList();
            var result = new List<string>();
            foreach (var folder in (searchInFolders ?? new[] { "Assets" }).Where(IsValidFolder))
            {
                var root = ToFullPath(folder.TrimEnd('/'));
                foreach (var entry in Directory.GetFileSystemEntries(root, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal))
                {
                    var path = ToAssetPath(entry);
                    var isFolder = Directory.Exists(entry);
                    if (!names.All(n => Path.GetFileNameWithoutExtension(entry).IndexOf(n, StringComparison.OrdinalIgnoreCase) >= 0)) continue;
                    if (types.Count > 0 && !types.Any(t => TypeMatches(t, path, isFolder))) continue;
                    if (types.Count == 0 && names.Count == 0 && isFolder) continue;
                    result.Add(AssetPathToGUID(path));
                }
            }
            return result.Distinct().ToArray();
        }

        static bool TypeMatches(string typeName, string path, bool isFolder)
        {
            if (isFolder) return typeName.Equals("Folder", StringComparison.OrdinalIgnoreCase) || typeName == "DefaultAsset";
            if (typeName.Equals("Prefab", StringComparison.OrdinalIgnoreCase)) return Ext(path) == ".prefab";
            if (typeName.Equals("Model", StringComparison.OrdinalIgnoreCase)) return ModelExtensions.Contains(Ext(path));
            if (typeName.Equals("Scene", StringComparison.OrdinalIgnoreCase)) return Ext(path) == ".unity";
            if (typeName.Equals("asmdef", StringComparison.OrdinalIgnoreCase)) return Ext(path) == ".asmdef";
            Type type;
            try { type = GetMainAssetTypeAtPath(path); }
            catch (Exception) { return false; }
            for (var t = type; t != null; t = t.BaseType)
                if (t.Name.Equals(typeName, StringComparison.OrdinalIgnoreCase) || t.FullName == typeName) return true;
            return false;
        }

        internal static void ReadImporterSettings(AssetImporter importer)
        {
            var settings = ReadMeta(ToFullPath(importer.assetPath))?["importer"] as JObject;
            if (settings != null) AssetJson.ReadFields(importer, settings);
        }

        internal static void WriteImporterSettings(AssetImporter importer)
        {
            var full = ToFullPath(importer.assetPath);
            AssetPathToGUID(importer.assetPath);
            var meta = ReadMeta(full);
            meta["importer"] = AssetJson.WriteFields(importer);
            File.WriteAllText(full + ".meta", meta.ToString());
        }

        /// <summary>
        /// Empty in this stub: Unity batches imports between these two calls, but here each call
        /// imports at once.
        /// </summary>
        public static void StartAssetEditing() { }
        public static void StopAssetEditing() { }
        /// <summary>
        /// Empty in this stub: refreshes happen only when Refresh is called, so there is no
        /// automatic refresh to turn on or off.
        /// </summary>
        public static void AllowAutoRefresh() { }
        public static void DisallowAutoRefresh() { }
        public static void ForceReserializeAssets() => SaveAssets();
        /// <summary>
        /// The paths are ignored in this stub: every loaded JSON asset is written, unlike Unity,
        /// which reserializes only the given paths.
        /// </summary>
        public static void ForceReserializeAssets(IEnumerable<string> paths) => SaveAssets();
    }

    public static partial class EditorUtility
    {
        /// <summary>As the engine: out of play mode, a changed object of an open scene marks that scene dirty.</summary>
        public static void SetDirty(Object target)
        {
            // Unlike Unity, which also marks an asset object as needing to be saved, this only
            // marks an open scene dirty. An asset object here is written by SaveAssets whether or
            // not this was called.
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null && !Application.isPlaying && go.scene.IsValid()) SceneManagement.EditorSceneManager.MarkSceneDirty(go.scene);
        }
        public static bool IsPersistent(Object target) => AssetDatabase.Contains(target);
    }
}
