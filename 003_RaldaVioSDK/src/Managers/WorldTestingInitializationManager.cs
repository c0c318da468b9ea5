/*
 * When play mode starts and the autolaunch preference is on, this finds the single WorldSDKConfig
 * in the active scene. It then instantiates the testing prefab from a fixed asset path and hands
 * that config to the prefab's WorldTestingManager. Any failure along the way logs an error and
 * leaves play mode running without a testing player.
 */
using System.Linq;
using RaldaVio.SDK.Configs;
using UnityEditor;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace RaldaVio.SDK.Managers
{
    public class WorldTestingInitializationManager
    {
        private static readonly string _worldTestingPrefabPath = "Assets/DorranixSDK/Object/WorldTestingManager.prefab";

        private static readonly string AUTOLAUNCH_WORLD_TESTING = "SDK_AUTOLAUNCH_WORLD_TESTING_KEY";


        public static bool Autolaunch
        {
            // Stored as an int in PlayerPrefs and defaulting to 1, so autolaunch is on until it is
            // explicitly turned off.
            get => PlayerPrefs.GetInt(AUTOLAUNCH_WORLD_TESTING, 1) == 1;
            set => PlayerPrefs.SetInt(AUTOLAUNCH_WORLD_TESTING, value ? 1 : 0);
        }

        /// <summary>
        /// Runs after the first scene has loaded, so the active scene's root objects are available
        /// to search.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void OnAfterSceneLoad()
        {
            if (Autolaunch == false)
                return;

            var config = FindWorldSDKConfig();

            if (config != null)
            {
                InitWorldTestingManager(config);
            }
        }

        private static WorldSDKConfig FindWorldSDKConfig()
        {
            var scene = SceneManager.GetActiveScene();

            // Searches each root object's full hierarchy, so a config nested anywhere in the scene
            // is counted.
            WorldSDKConfig[] allConfigs = scene.GetRootGameObjects()
                .SelectMany(go => go.GetComponentsInChildren<WorldSDKConfig>())
                .ToArray();
            // Two or more configs are ambiguous, so nothing is launched.
            if (allConfigs.Length > 1)
            {
                Debug.LogError("More than 1 WorldConfig in scene!");
                return null;
            }

            if (allConfigs.Length == 0)
                return null;

            return allConfigs[0];
        }

        private static void InitWorldTestingManager(WorldSDKConfig config)
        {
            // AssetDatabase comes from UnityEditor, so this lookup works only when playing inside
            // the editor.
            var managerPrefab = AssetDatabase.LoadAssetAtPath<GameObject>(_worldTestingPrefabPath);
            if (managerPrefab == null)
            {
                Debug.LogError($"WorldTestingManager not found by path {_worldTestingPrefabPath}");
                return;
            }

            GameObject managerInst = Object.Instantiate(managerPrefab);
            if (managerInst.TryGetComponent<WorldTestingManager>(out var manager) == false)
            {
                Debug.LogError("Target object does not have WorldTestingManager!");
                return;
            }

            manager.Init(config);
        }
    }
}
