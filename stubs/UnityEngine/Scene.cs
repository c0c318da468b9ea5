// Stand-in for UnityEngine.SceneManagement: scenes holding root objects (the host opens and saves them).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene : IEquatable<Scene>
    {
        internal SceneData data;
        internal Scene(SceneData data) { this.data = data; }

        public string name { get => data?.name ?? ""; set { if (data != null) data.name = value; } }
        public string path => data?.path ?? "";
        public bool IsValid() => data != null && !data.closed;
        public bool isLoaded => IsValid();
        public bool isDirty { get => data?.dirty ?? false; set { if (data != null) data.dirty = value; } }
        /// <summary>
        /// Position in the loaded list, whereas Unity's buildIndex is the scene's index in Build
        /// Settings and is -1 when the scene is not listed there.
        /// </summary>
        public int buildIndex => data == null ? -1 : SceneManager.loaded.IndexOf(data);
        public int rootCount => data?.roots.Count ?? 0;
        public GameObject[] GetRootGameObjects() => data?.roots.Where(r => r).ToArray() ?? new GameObject[0];
        public void GetRootGameObjects(List<GameObject> result) { result.Clear(); result.AddRange(GetRootGameObjects()); }

        internal void AddRoot(GameObject go) { if (data != null && !data.roots.Contains(go)) data.roots.Add(go); }
        internal void RemoveRoot(GameObject go) => data?.roots.Remove(go);
        internal int RootIndex(GameObject go) => data?.roots.IndexOf(go) ?? -1;

        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public bool Equals(Scene o) => data == o.data;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => data?.GetHashCode() ?? 0;
        public int handle => GetHashCode();
    }

    internal class SceneData
    {
        public string name = "Untitled", path = "";
        public bool dirty, closed;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        internal static readonly List<SceneData> loaded = new List<SceneData> { new SceneData() };
        static SceneData active = loaded[0];

        public static int sceneCount => loaded.Count;
        /// <summary>
        /// Counts the loaded scenes, whereas Unity counts the scenes listed in Build Settings.
        /// </summary>
        public static int sceneCountInBuildSettings => loaded.Count;
        public static Scene GetActiveScene() => new Scene(active);
        public static bool SetActiveScene(Scene scene) { if (!scene.IsValid()) return false; active = scene.data; return true; }
        public static Scene GetSceneAt(int index) => new Scene(loaded[index]);
        public static Scene GetSceneByName(string name) => new Scene(loaded.FirstOrDefault(s => s.name == name));
        public static Scene GetSceneByPath(string path) => new Scene(loaded.FirstOrDefault(s => s.path == path));
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            go.transform.SetParent(null);
            go.scene.RemoveRoot(go);
            go.sceneRef = scene;
            scene.AddRoot(go);
        }

        /// <summary>Makes a new scene; with Single mode it replaces the loaded ones (used by the editor's scene manager).</summary>
        public static Scene CreateScene(string name, string path = "", bool single = false)
        {
            var data = new SceneData { name = name, path = path ?? "" };
            if (single)
            {
                foreach (var s in loaded.ToArray()) CloseScene(s);
                loaded.Clear();
            }
            loaded.Add(data);
            if (single || active == null || active.closed) active = data;
            var scene = new Scene(data);
            sceneLoaded?.Invoke(scene, single ? LoadSceneMode.Single : LoadSceneMode.Additive);
            if (single) activeSceneChanged?.Invoke(scene, scene);
            return scene;
        }

        internal static void CloseScene(SceneData data)
        {
            foreach (var r in data.roots.ToArray()) Object.DestroyImmediate(r);
            data.closed = true;
            loaded.Remove(data);
            sceneUnloaded?.Invoke(new Scene(data));
            if (active == data) active = loaded.FirstOrDefault();
        }

        internal static IEnumerable<GameObject> AllRootObjects() => loaded.SelectMany(s => s.roots.ToArray()).Where(r => r);
    }
}
