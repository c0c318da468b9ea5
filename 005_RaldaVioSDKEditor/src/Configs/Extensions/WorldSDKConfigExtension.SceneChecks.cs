/*
 * Runs editor-side checks on the active scene and the world config, and reports problems through
 * the shared IssuesCollector. ValidateScene is the entry point: it stops early if the scene has no
 * usable root objects, then passes component lists taken from the scene to the per-topic checks.
 * Several checks also read or write the tip jar fields on SDKBundleConfig and the respawn fields
 * on BundleConfig. Many issues carry a fix action that the collector can run later against the
 * captured object. The counting helpers are static and search by full type name, so they need no
 * instance.
 */
using Newtonsoft.Json;
using RaldaVio.Bundles.Worlds;
using RaldaVio.Common.Response;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Editor.Controllers;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.SceneManagement;
using UnityEditor.SceneManagement;
using Unity.EditorCoroutines.Editor;
using Object = UnityEngine.Object;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
   public partial class WorldSDKConfigExtension : BundleSDKConfigExtension<WorldSDKConfig, Bundles.Configs.WorldConfig>
   {
      /// <summary>
      /// If there is no token, the usage cannot be requested, so an empty TipJarUsage and an error
      /// text are stored instead. ValidateTipJar reports that text as an error because it is
      /// non-empty. With a token, the overload that takes a callback runs, with
      /// OnTipJarValidationReceived as that callback.
      /// </summary>
      public void GetTipJarValidation()
      {
          if (string.IsNullOrEmpty(DataController.Token))
          {
            SDKBundleConfig.TipJarUsageInfo = new TipJarUsage();
            SDKBundleConfig.TIpJarServerError = "No internet connection or unable to connect to the server!";
            return;
          }

        GetTipJarValidation(OnTipJarValidationReceived);
      }

        /// <summary>
        /// Unlike StartPreview360Rendering, the coroutine here gets an empty callback, so nothing
        /// is requested again after CRTWaitForUpdate finishes. The coroutine is ownerless, so it is
        /// not tied to any object's lifetime.
        /// </summary>
        public void UpdatePreview360Cubemap()
        {
            if (SDKBundleConfig.Preview360Texture == null)
            {
                Debug.LogError("Preview cube map is not filled! Please use the buttons above to fill it out!");
                return;
            }

      
            var preview360CRT =  RequestCubemapConversion(SDKBundleConfig.Preview360Texture);
            EditorCoroutineUtility.StartCoroutineOwnerless(CRTWaitForUpdate(preview360CRT, ()=>{ }));
        }

        /// <summary>
        /// TipJarUsed becomes true only when exactly one tip jar component exists. With zero
        /// components, enabled is false. With two or more, an issue is returned, so the flag is
        /// false and that issue is reported. ValidateTipJar returns early while the flag is false.
        /// </summary>
        private void ValidateTipJarUsage()
        {
            var (enabled, inf) = ValidateTipJarComponentsUsage();
            SDKBundleConfig.TipJarUsed = enabled && inf == null;

            if (inf != null)
            {
                IssuesCollector.AddIssue(inf);
            }
        }

        /// <summary>
        /// Casts a ray straight down from the spawn point, against the prohibited, terrain and
        /// walkable layers only. Its length is the gap to the respawn height. For example, a spawn
        /// at y=10 with a respawn height of -5 gives a 15-unit ray. A hit means some surface lies
        /// above the respawn plane.
        /// </summary>
        private bool CheckForWalkableSurface()
        {

            if (BundleConfig.RespawningBehavior == RespawningBehaviorType.DisableRespawnHeightChecking)    
            {
                return true;
            }

            LayerMask mask = LayerMask.GetMask(SDKSettings.Instance.NejonProhibitedLayerName, SDKSettings.Instance.NejonTerrainLayerName, SDKSettings.Instance.NejonWalkableLayerName);
            float length = Mathf.Abs(BundleConfig.SpawnPointPos.y - BundleConfig.RespawnHeightY);

            return Physics.Raycast(BundleConfig.SpawnPointPos, Vector3.down, length, mask);
        }


        /// <summary>
        /// An empty list returns early. Each object with one or more missing-script components gets
        /// a single error that holds the count.
        /// </summary>
        private void ValidateMissingScripts(List<Transform> transforms)
        {
            if (transforms?.Count <= 0)
            {
                return;
            }

            foreach (var transform in transforms)
            {
                // Unity's overloaded equality also treats destroyed objects as null here, so stale
                // entries are skipped.
                if (transform == null || transform.gameObject == null)
                {
                    continue;
                }

                var go = transform.gameObject;
                var count = GameObjectUtility.GetMonoBehavioursWithMissingScriptCount(go);

                if (count == 0)
                {
                    continue;
                }

                // go is declared inside the loop body, so each fix action captures its own object.
                IssuesCollector.AddIssue(new IssueInfo("Missing Script", $"{go.name} contains {count} broken component", IssueType.Error, go, () => { GameObjectUtility.RemoveMonoBehavioursWithMissingScript(go);}));
            }

        }

        /// <summary>
        /// Sends a new usage request; GetTipJarUsage forwards the response to
        /// OnTipJarUsageReceived.
        /// </summary>
        private void RefreshTipJarUsage()
        {
            GetTipJarUsage(OnTipJarUsageReceived);
        }
        /// <summary>
        /// Does the same per-object missing-script check and reports the same issue as
        /// ValidateMissingScripts.
        /// </summary>
        private void ValidateMissingScriptComponents(List<Transform> transforms)
        {
            if (transforms?.Count <= 0)
            {
                return;
            }

            foreach (var transform in transforms)
            {
                if (transform == null || transform.gameObject == null)
                {
                    continue;
                }

                var go = transform.gameObject;
                var count = GameObjectUtility.GetMonoBehavioursWithMissingScriptCount(go);

                if (count == 0)
                {
                    continue;
                }

                IssuesCollector.AddIssue(new IssueInfo("Missing Script", $"{go.name} contains {count} broken component", IssueType.Error, go, () => { GameObjectUtility.RemoveMonoBehavioursWithMissingScript(go); }));
            }
        }

        /// <summary>
        /// Starts from the pivot height, so the result is never above the transform. It then lowers
        /// that value to the smallest world-space bounds minimum. For example, a pivot at 2, a
        /// collider bottom at 0.5 and a renderer bottom at -1 give -1.
        /// </summary>
        float GetLowestHeight(GameObject obj, Collider[] colliders, Renderer[] renderers)
        {
            float minY = obj.transform.position.y;

            foreach (var c in colliders)
                minY = Mathf.Min(minY, c.bounds.min.y);

            foreach (var r in renderers)
                minY = Mathf.Min(minY, r.bounds.min.y);

            return minY;
        }

        /// <summary>
        /// A check made against another assembly than the one now selected counts as stale and
        /// fails first. Only after that does the availability flag decide. The second item is the
        /// message to show.
        /// </summary>
        public (bool, string) ValidateScriptingAssembly()
        {
            if (SDKBundleConfig.CheckedScriptingAssembly != SDKBundleConfig.ScriptingAssembly)
            {
                return (false, "The selected assembly does not match the configuration assembly, please retry validation!");
            }

            if (SDKBundleConfig.AssemblyAvailabilityCorrect)
            {
                return (true, "SDKAssemblyDescription");
            }

            return (false, "Cannot export world without an assembly.");
        }

        /// <summary>
        /// Resources.FindObjectsOfTypeAll also returns assets. EditorUtility.IsPersistent drops
        /// those stored on disk, so only scene colliders whose own activeSelf flag is set are
        /// examined.
        /// </summary>
        private void ValidateSurfarces()
        {
           
            Collider[] allColliders = Resources.FindObjectsOfTypeAll<Collider>();
            // NameToLayer returns -1 for an undefined layer name, and then no collider matches
            // that layer.
            int terrainLayer = LayerMask.NameToLayer(SDKSettings.Instance.NejonTerrainLayerName);
            int prohibitedLayer = LayerMask.NameToLayer(SDKSettings.Instance.NejonProhibitedLayerName);
            int walkableLayer = LayerMask.NameToLayer(SDKSettings.Instance.NejonWalkableLayerName);

        
            bool walkableFoundAndValid = false;
            bool terrainFoundAndValid = false;

            foreach (Collider collider in allColliders)
            {
                if (collider.gameObject.activeSelf && !EditorUtility.IsPersistent(collider))
                {
                    // A terrain collider counts as walkable whatever its layer. If its layer is
                    // wrong, it also gets an error whose fix sets the terrain layer on it and its
                    // children.
                    if (collider is TerrainCollider)
                    {
                        walkableFoundAndValid = true;

                        if (collider.gameObject.layer != terrainLayer)
                        {
                            IssuesCollector.AddIssue(new IssueInfo("Wrong layer", $"{collider.gameObject} should have layer {SDKSettings.Instance.NejonTerrainLayerName}", IssueType.Error, collider.gameObject, () =>
                            {
                                _ = collider.gameObject.SetLayerRecursively(terrainLayer);
                            }));
                        }

                        // CheckTeleportationArea is called only until it first returns true.
                        if (!terrainFoundAndValid)
                        {
                            terrainFoundAndValid = CheckTeleportationArea(collider.gameObject);
                        }
                    }
                    else if (!collider.isTrigger && (collider.gameObject.layer == terrainLayer || collider.gameObject.layer == walkableLayer || collider.gameObject.layer == prohibitedLayer))
                    {
                        walkableFoundAndValid = true;

                        if (!terrainFoundAndValid)
                        {
                            terrainFoundAndValid = CheckTeleportationArea(collider.gameObject);
                        }
                    }
                }
            }

            // The downward raycast runs only when a walkable surface exists, so a scene without
            // one gets only the error and no additional warning.
            if (!walkableFoundAndValid)
            {
                IssuesCollector.AddIssue(new IssueInfo("No walkable surfaces", $"Scene does not have any valid default surfaces", IssueType.Error));
            }
            else if (CheckForWalkableSurface() == false)
            {
                IssuesCollector.AddIssue(new IssueInfo("Respawn plane not found", $"The respawn platform was not found in the given range of {SDKSettings.Instance.NejonProhibitedLayerName}", IssueType.Warning));
            }

            if (terrainFoundAndValid == false)
            {
                IssuesCollector.AddIssue(new IssueInfo("Terrain not found", $"Default terrain not found, please create default terrain", IssueType.Warning));
            }
        }

        /// <summary>
        /// Applies the same rule as ValidateTipJarUsage: the flag is set only for exactly one
        /// component, and any counting issue is reported.
        /// </summary>
        private void UpdateTipJarUsage()
        {
            var (enabled, inf) = ValidateTipJarComponentsUsage();
            SDKBundleConfig.TipJarUsed = enabled && inf == null;

            if (inf != null)
            {
                IssuesCollector.AddIssue(inf);
            }
        }

        /// <summary>
        /// Exactly one directional light passes. Zero lights or several lights each give a warning,
        /// and the warning for several includes the count.
        /// </summary>
        private void CheckDirectionalLights(List<Light> lights)
        {
            var count = lights.Count(x => x.type == LightType.Directional);
            IssueInfo inf = null;

            if (count == 0)
            {
                inf = new IssueInfo("No Light found", $"Default directional light not found, please create one and setup your light as desired, otherwise, everything will be dark.", IssueType.Warning);
            }
            else if (count > 1)
            {
                inf = new IssueInfo("More than one directional light found", $"{count} lights of type directional found in scene", IssueType.Warning);
            }

            if (inf == null)
            {
                return;
            }

            IssuesCollector.AddIssue(inf);
        }

        /// <summary>
        /// Applies the same directional light count rule as CheckDirectionalLights.
        /// </summary>
        private void CheckDirectionalLightCount(List<Light> lights)
        {
            var count = lights.Count(x => x.type == LightType.Directional);
            IssueInfo inf = null;

            if (count == 0)
            {
                inf = new IssueInfo("No Light found", $"Default directional light not found, please create one and setup your light as desired, otherwise, everything will be dark.", IssueType.Warning);
            }
            else if (count > 1)
            {
                inf = new IssueInfo("More than one directional light found", $"{count} lights of type directional found in scene", IssueType.Warning);
            }

            if (inf == null)
            {
                return;
            }

            IssuesCollector.AddIssue(inf);
        }

        /// <summary>
        /// Applies the same directional light count rule as CheckDirectionalLights.
        /// </summary>
        private void ValidateDirectionalLightCount(List<Light> lights)
        {
            var count = lights.Count(x => x.type == LightType.Directional);
            IssueInfo inf = null;

            if (count == 0)
            {
                inf = new IssueInfo("No Light found", $"Default directional light not found, please create one and setup your light as desired, otherwise, everything will be dark.", IssueType.Warning);
            }
            else if (count > 1)
            {
                inf = new IssueInfo("More than one directional light found", $"{count} lights of type directional found in scene", IssueType.Warning);
            }

            if (inf == null)
            {
                return;
            }

            IssuesCollector.AddIssue(inf);
        }

        /// <summary>
        /// Stops with an error before any other check if the active scene is invalid or has no root
        /// objects. This means every later check gets a loaded scene to read from.
        /// </summary>
        private void ValidateScene()
        {
            var scene = SceneManager.GetActiveScene();

            if (scene.IsValid() == false)
            {
                IssuesCollector.AddIssue(new IssueInfo("Invalid scene", $"No active scene detected", IssueType.Error));
                return;
            }

            var rootObjects = scene.GetRootGameObjects();

            if (rootObjects == null || rootObjects.Length == 0)
            {
                IssuesCollector.AddIssue(new IssueInfo("Invalid scene", $"No active scene root objects were detected", IssueType.Error));
                return;
            }

            ValidateDirectionalLights(this.GetComponentsFromScene<Light>(scene));
            ValidateCamera(this.GetComponentsFromScene<Camera>(scene));
            ValidateWorldConfigs(this.GetComponentsFromScene<WorldSDKConfig>(scene));
            ValidateVisualScripting(this.GetComponentsFromScene<Component>(scene));
            ValidateMissingScripts(this.GetComponentsFromScene<Transform>(scene));
            // GetAllSceneTextures gathers textures from renderers, terrain layers, the skybox,
            // lightmaps and reflection probes into a set, so each texture is checked for mipmaps
            // once.
            var textures = GetAllSceneTextures(scene);
            CheckTexturesForMipMap(textures.ToArray());
        }

        /// <summary>
        /// Scans every component under the active scene's roots, inactive ones included. Null
        /// entries are components whose script is missing. Matching the full type name against
        /// TIP_JAR_COMPONENT_NAME needs no compile-time reference to that type. The result is
        /// (false, null) for none, (true, null) for one, and (true, error) for more, for example
        /// "There are 3 ...".
        /// </summary>
        public static (bool, IssueInfo) ValidateTipJarComponentsUsage()
        {
            var scene = SceneManager.GetActiveScene();
            var rootObjects = scene.GetRootGameObjects();
            var comps = rootObjects.SelectMany(x => x.GetComponentsInChildren<Component>(true)).ToArray();
            int urlCompCount = 0;

            foreach (var comp in comps)
            {
                if (comp == null)
                {
                    continue;
                }

                if (comp.GetType().FullName != TIP_JAR_COMPONENT_NAME)
                {
                    continue;
                }

                urlCompCount++;
            }

            if (urlCompCount == 0)
            {
                return (false, null);
            }

            if (urlCompCount == 1)
            {
                return (true, null);
            }

            return (true, new IssueInfo("World Links Input Wrong", $"There are {urlCompCount} tip-jar world inputs, there should only be one!", IssueType.Error));
        }
        /// <summary>
        /// Only the first camera carrying the forbidden tag is reported. Its fix action resets that
        /// camera's tag to untagged, and any further tagged cameras show up on the next run.
        /// </summary>
        private void ValidateCameraTags(List<Camera> cameras)
        {
            if (cameras?.Count <= 0)
            {
                return;
            }
            Camera forbiddenCamera = null;

            foreach (var cam in cameras)
            {
                if (cam == null || !cam.CompareTag(SDKSettings.Instance.CameraForbiddenName))
                {
                    continue;
                }

                forbiddenCamera = cam;
                break;
            }

            if (forbiddenCamera != null)
            {
                IssuesCollector.AddIssue(new IssueInfo("Wrong tag in scene", $"Scene has camera with tag {SDKSettings.Instance.CameraForbiddenName}. Remove Tag!", IssueType.Error, forbiddenCamera.gameObject, () =>
                {
                    forbiddenCamera.transform.tag = SDKSettings.UntaggedTag;
                }));
            }
        }

        /// <summary>
        /// A null list is ignored. Otherwise exactly one config passes, and zero or several configs
        /// produce an error.
        /// </summary>
        private void CheckWorldConfigs(List<WorldSDKConfig> configs)
        {
            if (configs == null)
            {
                return;
            }

            if (configs.Count > 1)
            {
                IssuesCollector.AddIssue(new IssueInfo("Multiple SDK configs detected", $"Multiple SDK configs found in active scene", IssueType.Error));
            }

            if (configs.Count == 0)
            {
                IssuesCollector.AddIssue(new IssueInfo("No configs detected", $"Configuration not found in active scene", IssueType.Error));
            }
        }

        /// <summary>
        /// Counts components whose full type name equals that of System.Action. It gives the same
        /// 0, 1 or many result as ValidateTipJarComponentsUsage.
        /// </summary>
        public static (bool, IssueInfo) ValidateTeleportPickupUsage()
        {
            var scene = SceneManager.GetActiveScene();
            var rootObjects = scene.GetRootGameObjects();
            var comps = rootObjects.SelectMany(x => x.GetComponentsInChildren<Component>(true)).ToArray();
            int urlCompCount = 0;

            foreach (var comp in comps)
            {
                if (comp == null)
                {
                    continue;
                }

                if (comp.GetType().FullName != typeof(Action).FullName)
                {
                    continue;
                }

                urlCompCount++;
            }

            if (urlCompCount == 0)
            {
                return (false, null);
            }

            if (urlCompCount == 1)
            {
                return (true, null);
            }

            return (true, new IssueInfo("World Pickup missused", $"There are {urlCompCount} teleport (Action class) World Pickups!", IssueType.Error));
        }
    }
}
