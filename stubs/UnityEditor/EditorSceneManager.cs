// Stand-in for UnityEditor.SceneManagement.EditorSceneManager: scenes opened from and saved to .unity files in
// the stand-in's JSON form.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityEditor.SceneManagement
{
    public enum OpenSceneMode { Single, Additive, AdditiveWithoutLoading }
    public enum NewSceneSetup { EmptyScene, DefaultGameObjects }
    public enum NewSceneMode { Single, Additive }

    public static partial class EditorSceneManager
    {
        public delegate void SceneSavingCallback(Scene scene, string path);
        public delegate void SceneSavedCallback(Scene scene);
        public delegate void SceneOpenedCallback(Scene scene, OpenSceneMode mode);
        public delegate void NewSceneCreatedCallback(Scene scene, NewSceneSetup setup, NewSceneMode mode);

        public static event SceneSavingCallback sceneSaving;
        public static event SceneSavedCallback sceneSaved;
        public static event SceneOpenedCallback sceneOpened;
        public static event NewSceneCreatedCallback newSceneCreated;

        public static Scene OpenScene(string scenePath) => OpenScene(scenePath, OpenSceneMode.Single);
        public static Scene OpenScene(string scenePath, OpenSceneMode mode)
        {
            var full = AssetDatabase.ToFullPath(scenePath);
            if (!File.Exists(full)) throw new ArgumentException("Scene file not found: '" + scenePath + "'.");
            var previous = SceneManager.GetActiveScene();
            var scene = SceneManager.CreateScene(Path.GetFileNameWithoutExtension(scenePath), scenePath, mode == OpenSceneMode.Single);
            SceneManager.SetActiveScene(scene);
            AssetJson.ReadTree(JObject.Parse(File.ReadAllText(full)));
            if (mode != OpenSceneMode.Single && previous.IsValid()) SceneManager.SetActiveScene(previous);
            scene.isDirty = false;
            sceneOpened?.Invoke(scene, mode);
            return scene;
        }

        public static Scene NewScene(NewSceneSetup setup) => NewScene(setup, NewSceneMode.Single);
        public static Scene NewScene(NewSceneSetup setup, NewSceneMode mode)
        {
            var scene = SceneManager.CreateScene("Untitled", "", mode == NewSceneMode.Single);
            SceneManager.SetActiveScene(scene);
            if (setup == NewSceneSetup.DefaultGameObjects)
            {
                // The default objects here are only a Camera on "Main Camera" and an empty
                // "Directional Light"; in Unity the camera also has an AudioListener and the light
                // has a Light component.
                new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
                new GameObject("Directional Light");
            }
            newSceneCreated?.Invoke(scene, setup, mode);
            return scene;
        }

        public static bool SaveScene(Scene scene) => SaveScene(scene, "", false);
        public static bool SaveScene(Scene scene, string dstScenePath) => SaveScene(scene, dstScenePath, false);
        public static bool SaveScene(Scene scene, string dstScenePath, bool saveAsCopy)
        {
            var path = string.IsNullOrEmpty(dstScenePath) ? scene.path : dstScenePath;
            if (!scene.IsValid() || string.IsNullOrEmpty(path)) return false;
            sceneSaving?.Invoke(scene, path);
            var full = AssetDatabase.ToFullPath(path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllText(full, AssetJson.WriteTree(scene.GetRootGameObjects()).ToString());
            AssetDatabase.ImportAsset(path);
            if (!saveAsCopy)
            {
                scene.data.path = path;
                scene.name = Path.GetFileNameWithoutExtension(path);
                scene.isDirty = false;
            }
            sceneSaved?.Invoke(scene);
            return true;
        }

        public static bool SaveOpenScenes()
        {
            var ok = true;
            for (var i = 0; i < SceneManager.sceneCount; i++)
            {
                var s = SceneManager.GetSceneAt(i);
                if (!string.IsNullOrEmpty(s.path)) ok &= SaveScene(s);
            }
            return ok;
        }

        public static bool MarkSceneDirty(Scene scene) { scene.isDirty = true; return scene.IsValid(); }
        public static void MarkAllScenesDirty() { for (var i = 0; i < SceneManager.sceneCount; i++) MarkSceneDirty(SceneManager.GetSceneAt(i)); }
        /// <summary>
        /// This stub always returns true without asking or saving anything, unlike Unity, which
        /// prompts the user to save modified scenes and returns false if they cancel.
        /// </summary>
        public static bool SaveCurrentModifiedScenesIfUserWantsTo() => true;
        public static Scene GetActiveScene() => SceneManager.GetActiveScene();
    }
}
