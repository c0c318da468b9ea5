using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using RaldaVio.Bundles;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Worlds;
using RaldaVio.Common.Response;
using RaldaVio.Helpers;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Managers;
using Unity.EditorCoroutines.Editor;
using UnityEditor;
using UnityEditor.Compilation;
using UnityEditor.SceneManagement;
using Object = UnityEngine.Object;


namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    public partial class WorldSDKConfigExtension : BundleSDKConfigExtension<WorldSDKConfig, WorldConfig>
    {
        /// <summary>
        /// Validate that the world has enough space below the spawn point.
        /// </summary>
        private void ValidateRespawnHeight()
        {
            //Ignore if the respawning behavior isn't enabled.
            if (BundleConfig.RespawningBehavior == RespawningBehaviorType.DisableRespawnHeightChecking)
                return;

            //Validate that we have valid data.
            if (BundleConfig.SpawnPointPos.y <= BundleConfig.RespawnHeightY)
            {
                IssuesCollector.AddIssue(new IssueInfo(Language.Strings.World.Validation.RespawnHeightZeroTitle, Language.Strings.World.Validation.RespawnHeightZeroDescription, IssueType.Error, SDKBundleConfig.gameObject));
            }

            //Validate that we have enough space under the spawn.
            GameObject[] allGameObjects = Object.FindObjectsByType<GameObject>(FindObjectsSortMode.None);

            for (int i = 0; i < allGameObjects.Length; i++)
            {
                GameObject gameObject = allGameObjects[i];

                //Let's skip invalid objects.
                if (!gameObject.activeInHierarchy)
                    continue;

                //Get the colliders and renderers attached to the object.
                Collider[] colliders = gameObject.GetComponents<Collider>();
                Renderer[] renderers = gameObject.GetComponents<Renderer>();

                if (colliders.Length == 0 || renderers.Length == 0)
                    continue;

                float objectMinHeight = GetLowestHeight(gameObject, colliders, renderers);

                //Check if the object is too tall for the respawn height.
                if (objectMinHeight <= BundleConfig.RespawnHeightY)
                {
                    IssuesCollector.AddIssue(new IssueInfo(Language.Strings.World.Validation.RespawnHeightOverlapTitle,
                                                           string.Format(Language.Strings.World.Validation.RespawnHeightOverlapDesc, gameObject.name, objectMinHeight, BundleConfig.RespawnHeightY),
                                                           IssueType.Warning, gameObject));
                }
            }

        }

        /// <summary>
        /// Checks the spawn point against the respawn height and the objects reaching below it.
        /// </summary>
        private void CheckRespawnHeight()
        {
            //Ignore if the respawning behavior isn't enabled.
            if (BundleConfig.RespawningBehavior == RespawningBehaviorType.DisableRespawnHeightChecking)
                return;

            //The spawn point has to be above the respawn height.
            if (BundleConfig.SpawnPointPos.y <= BundleConfig.RespawnHeightY)
            {
                IssuesCollector.AddIssue(new IssueInfo(Language.Strings.World.Validation.RespawnHeightZeroTitle, Language.Strings.World.Validation.RespawnHeightZeroDescription, IssueType.Error, SDKBundleConfig.gameObject));
            }

            GameObject[] sceneObjects = Object.FindObjectsByType<GameObject>(FindObjectsSortMode.None);

            for (int i = 0; i < sceneObjects.Length; i++)
            {
                GameObject sceneObject = sceneObjects[i];

                if (!sceneObject.activeInHierarchy)
                    continue;

                Collider[] colliders = sceneObject.GetComponents<Collider>();
                Renderer[] renderers = sceneObject.GetComponents<Renderer>();

                if (colliders.Length == 0 || renderers.Length == 0)
                    continue;

                float lowestHeight = GetLowestHeight(sceneObject, colliders, renderers);

                if (lowestHeight <= BundleConfig.RespawnHeightY)
                {
                    IssuesCollector.AddIssue(new IssueInfo(Language.Strings.World.Validation.RespawnHeightOverlapTitle,
                                                           string.Format(Language.Strings.World.Validation.RespawnHeightOverlapDesc, sceneObject.name, lowestHeight, BundleConfig.RespawnHeightY),
                                                           IssueType.Warning, sceneObject));
                }
            }
        }

        /// <summary>
        /// Checks whether there is ground between the spawn point and the respawn height.
        /// </summary>
        /// <returns>True if the respawning behavior is ignored or the ground was hit.</returns>
        private bool HasGroundBelowSpawn()
        {
            //Ignore if the respawning behavior isn't enabled.
            if (BundleConfig.RespawningBehavior == RespawningBehaviorType.DisableRespawnHeightChecking)
                return true;

            LayerMask groundMask = LayerMask.GetMask(new string[] { "", "", "" });
            float distance = Mathf.Abs(BundleConfig.SpawnPointPos.y - BundleConfig.RespawnHeightY);

            return Physics.Raycast(BundleConfig.SpawnPointPos, Vector3.down, distance, groundMask);
        }

        /// <summary>
        /// Checks whether the spawn point stands above ground before reaching the respawn height.
        /// </summary>
        /// <returns>True if the respawning behavior is ignored or the ground was hit.</returns>
        private bool IsSpawnAboveGround()
        {
            //Ignore if the respawning behavior isn't enabled.
            if (BundleConfig.RespawningBehavior == RespawningBehaviorType.DisableRespawnHeightChecking)
                return true;

            LayerMask groundMask = LayerMask.GetMask(new string[] { "", "", "" });
            float distance = Mathf.Abs(BundleConfig.SpawnPointPos.y - BundleConfig.RespawnHeightY);

            return Physics.Raycast(BundleConfig.SpawnPointPos, Vector3.down, distance, groundMask);
        }

        /// <summary>
        /// Starts the validating the tip jar.
        /// </summary>
        private void ValidateTipJar()
        {
            if (SDKBundleConfig.TipJarUsed == false)
                return;

            if (string.IsNullOrEmpty(SDKBundleConfig.TIpJarServerError) == false || SDKBundleConfig.TipJarUsageInfo == null)
            {
                IssuesCollector.AddIssue(new IssueInfo(Language.Strings.World.Validation.TipJarTitle, SDKBundleConfig.TIpJarServerError, IssueType.Error));
                return;
            }
            
            var tipJarError = ValidateTipJarUsage(SDKBundleConfig.TipJarUsageInfo, SDKBundleConfig);
            if(tipJarError != null)
                IssuesCollector.AddIssue(tipJarError);
        }

        /// <summary>
        /// Checks the tip jar usage and reports the server error or the usage issue.
        /// </summary>
        private void CheckTipJar()
        {
            if (SDKBundleConfig.TipJarUsed == false)
                return;

            if (string.IsNullOrEmpty(SDKBundleConfig.TIpJarServerError) == false || SDKBundleConfig.TipJarUsageInfo == null)
            {
                IssuesCollector.AddIssue(new IssueInfo(Language.Strings.World.Validation.TipJarTitle, SDKBundleConfig.TIpJarServerError, IssueType.Error));
                return;
            }

            var usageIssue = ValidateTipJarUsage(SDKBundleConfig.TipJarUsageInfo, SDKBundleConfig);
            if (usageIssue != null)
                IssuesCollector.AddIssue(usageIssue);
        }
        
        /// <summary>
        /// Starts getting the tip jar usage for validation later.
        /// </summary>
        public void StartTipJarUsageValidation()
        {
            //Without a token the usage can't be requested.
            if (String.IsNullOrEmpty(DataController.Token))
            {
                SDKBundleConfig.TipJarUsageInfo = new TipJarUsage();
                SDKBundleConfig.TIpJarServerError = Language.Strings.ServerErrors.Failed;
                return;
            }
            
            GetTipJarValidation(OnTipJarValidationReceived);
        }

        /// <summary>
        /// Get the all textures of the scene, including materials, skybox, terrains, lightmaps, reflection probes and render settings.
        /// </summary>
        /// <param name="scene">The scene to check over.</param>
        /// <returns>The list of textures.</returns>
        public List<Texture> GetAllSceneTextures(Scene scene)
        {
            HashSet<Texture> sceneTextures = new HashSet<Texture>();

            // If the scene is not valid, we will return an empty list
            if (!scene.IsValid()) 
                return sceneTextures.ToList();

            // Using LINQ, we can easily(and cleanly) collect the root game objects and find th renders too
            GameObject[] rootGameObjects = scene.GetRootGameObjects();
            
            Renderer[] renderers = rootGameObjects
                .SelectMany(go => go.GetComponentsInChildren<Renderer>(true))
                .ToArray();
            
            sceneTextures.UnionWith(GetTexturesFromRenderers(renderers));

            // Collect the textures of the terrain layers
            foreach (Terrain terrain in rootGameObjects.SelectMany(go => go.GetComponentsInChildren<Terrain>(true)))
            {
                TerrainData terrainData = terrain.terrainData;

                if (terrainData == null)
                    continue;

                int layerCount = terrainData.terrainLayers.Length;
                
                for (int i = 0; i < layerCount; i++)
                {
                    TerrainLayer layer = terrainData.terrainLayers[i];
                    if (layer == null)
                        continue;
                    
                    if (layer.diffuseTexture)
                        sceneTextures.Add(layer.diffuseTexture);

                    if (layer.normalMapTexture)
                        sceneTextures.Add(layer.normalMapTexture);

                    if (layer.maskMapTexture)
                        sceneTextures.Add(layer.maskMapTexture);
                }
            }
            
            // Validate skybox
            Material skyboxMaterial = RenderSettings.skybox;

            if (skyboxMaterial != null)
            {
                foreach (Texture shaderTexture in GetAllTexturesFromMaterialUsingShaderUtil(skyboxMaterial))
                    sceneTextures.Add(shaderTexture);
            }

            if (RenderSettings.customReflectionTexture)
                sceneTextures.Add(RenderSettings.customReflectionTexture);

            // Collect the lightmap textures
            LightmapData[] lightmaps = LightmapSettings.lightmaps;
            int lightmapCount = lightmaps.Length;
            for (int i = 0; i < lightmapCount; i++)
            {
                if (lightmaps[i].lightmapColor) 
                    sceneTextures.Add(lightmaps[i].lightmapColor);
                if (lightmaps[i].lightmapDir)
                    sceneTextures.Add(lightmaps[i].lightmapDir);
                if (lightmaps[i].shadowMask)
                    sceneTextures.Add(lightmaps[i].shadowMask);
            }

            // Collect the baked textures of the reflection probes
            foreach (ReflectionProbe probe in rootGameObjects.SelectMany(g => g.GetComponentsInChildren<ReflectionProbe>(true)))
            {
                if (probe.customBakedTexture)
                    sceneTextures.Add(probe.customBakedTexture);
            }

            return sceneTextures.ToList();
        }

        /// <summary>
        /// Is the configuration file valid to be exported?
        /// </summary>
        public static (bool, IssueInfo) IsValidSceneConfigFile()
        {

            int worldConfigCount = 0;

            // Get the active scene
            Scene scene = SceneManager.GetActiveScene();

            // Using LINQ, we can easily(and cleanly) collect the root game objects
            var rootGameObjects = scene.GetRootGameObjects();
            var components = rootGameObjects.SelectMany(g => g.GetComponentsInChildren<Component>());
            var allComponents = components.ToArray();
            
            // Loop through each component and count the world configurations
            foreach (Component component in allComponents)
            {
                // If a component is null, then it has lost reference of its script(maybe it was deleted)
                if (component == null)
                    continue;

                //Test World Config
                if (string.Equals(component.GetType().FullName, BundleFileHelper.GetSDKBundleType(ModelType.World)))
                    worldConfigCount++;
                
            }      
            
            if (worldConfigCount == 0)
                return (false, null);

            if (worldConfigCount == 1)
                return (true, null);

            // More than one world configuration was found
            return (true, new IssueInfo(Language.Strings.World.Validation.NoWorldTitle, Language.Strings.World.Validation.NoWorld, IssueType.Error));
        }

        /// <summary>
        /// Is the configuration file valid to be exported?
        /// </summary>
        public (bool, string) IsValidAssemblyReferenceAndScripts()
        {
            if (SDKBundleConfig.CheckedScriptingAssembly != SDKBundleConfig.ScriptingAssembly)
                return (false, Language.Strings.World.Validation.AssemblyNotChecked);

            if (SDKBundleConfig.AssemblyAvailabilityCorrect == false)
                return (false, Language.Strings.World.Validation.AssemblyNotAvailable);

            return (true, Language.Strings.World.Validation.Success);
        }

        /// <summary>
        /// Makes sure the scripting assembly and the assembly reference are valid.
        /// </summary>
        private void ValidateWorldScriptingNamespaces()
        {
            //Let's validate that we actually have the requirements.
            if (SDKBundleConfig.EnableScripting == false || SDKBundleConfig.AsmdefReference == null)
                return;

            //First, we need to find out if the assembly exists. If it isn't it means we can't even find the .asmdef file.
            System.Reflection.Assembly systemAssembly = AssemblyHelper.FindSystemAssemblyByName(SDKBundleConfig.ScriptingAssembly);

            if (systemAssembly == null)
            {
                IssuesCollector.AddIssue(new IssueInfo(Language.Strings.World.Validation.AssemblyMissingTitle + SDKBundleConfig.ScriptingAssembly,
                                                       Language.Strings.World.Validation.AssemblyMissingDescription, IssueType.Error));
                return;
            }
            
            //Let's make sure this assembly wasn't created from a UPM.
            var referencedAssemblies = systemAssembly.GetReferencedAssemblies();
            foreach (AssemblyName referenceName in referencedAssemblies)
            {
                if(referenceName.Name == "UnityEditor")
                {
                    IssuesCollector.AddIssue(new IssueInfo(Language.Strings.World.Validation.AssemblyUPMTitle,
                                                           Language.Strings.World.Validation.AssemblyUPMDesc, IssueType.Warning));
                    break;
                }
            }
            
            //We have to store all scripts(their namespace and script name) to be validated.
            List<ScriptNamespaceInfo> scriptInfos = new List<ScriptNamespaceInfo>();   
            
            //Let's go over all scripts in the assembly.
            Type[] types = systemAssembly.GetTypes();
            foreach (Type type in types)
            {
                //We are going to ignore non-public scripts.
                if (type.IsPublic == false)
                    continue;

                scriptInfos.Add(new ScriptNamespaceInfo(type.Name, type.Namespace));
            }

            //Let's find the Unity assembly of this assembly.
            UnityEditor.Compilation.Assembly unityAssembly = FindUnityAssemblyByName(SDKBundleConfig.ScriptingAssembly);
            if (unityAssembly == null)
            {
                IssuesCollector.AddIssue(new IssueInfo(Language.Strings.World.Validation.AssemblyNoMissingTitle + SDKBundleConfig.ScriptingAssembly,
                                                       Language.Strings.World.Validation.AssemblyMissingDescription, IssueType.Error));
                return;
            }

            //Validate the characters of the assembly name and root namespace.
            var nameCheck = ValidateAssemblyString(unityAssembly.name, false);
            if (nameCheck.Item1 == false)
            {
                IssuesCollector.AddIssue(new IssueInfo(Language.Strings.World.Validation.AssemblyNameTitle,
                                                       nameCheck.Item2 + Language.Strings.World.Validation.AssemblyNameDesc, IssueType.Error));
            }

            var rootCheck = ValidateAssemblyString(unityAssembly.rootNamespace, true);
            if (rootCheck.Item1 == false)
            {
                IssuesCollector.AddIssue(new IssueInfo(Language.Strings.World.Validation.AssemblyRootTitle,
                                                       rootCheck.Item2 + Language.Strings.World.Validation.AssemblyNameDesc, IssueType.Error));
            }

            //Let's go over all scripts and validate them.
            foreach (ScriptNamespaceInfo scriptInfo in scriptInfos)
            {
                //Namespace can't be null or empty.
                if (string.IsNullOrEmpty(scriptInfo.ScriptNamespace))
                {
                    IssuesCollector.AddIssue(new IssueInfo(Language.Strings.World.Validation.NamespaceEmptyTitle,
                                                           Language.Strings.World.Validation.NamespaceEmptyDesc.Replace("{0}", scriptInfo.ScriptName),
                                                           IssueType.Error));
                    continue;
                }

                //Namespace has to be placed under the assembly root namespace.
                if (scriptInfo.ScriptNamespace != unityAssembly.rootNamespace)
                {
                    string validationCheck = @"^" + Regex.Escape(unityAssembly.rootNamespace) + @"(?:\.[a-zA-Z0-9_]+)*$";
                    var match = Regex.Match(scriptInfo.ScriptNamespace, validationCheck, RegexOptions.Multiline);
                    if (match.Success == false)
                    {
                        IssuesCollector.AddIssue(new IssueInfo(Language.Strings.World.Validation.NamespaceInvalidTitle,
                                                               Language.Strings.World.Validation.NamespaceInvalidDesc.Replace("{0}", scriptInfo.ScriptNamespace).Replace("{1}", scriptInfo.ScriptName).Replace("{2}", unityAssembly.rootNamespace),
                                                               IssueType.Error));
                    }
                }
            }
        }
        
        /// <summary>
        /// Validates if the cameras contain a forbidden camera.
        /// </summary>
        /// <param name="cameras">The cameras to check over.</param>
        private void ValidateFutureForbiddenCamera(List<Camera> cameras)
        {
            if(cameras == null || cameras.Count <= 0)
                return;

            Camera forbiddenCamera = null;
            
            foreach (Camera camera in cameras)
            {
                if (camera == null)
                    continue;

                if (camera.CompareTag(SDKSettings.Instance.CameraForbiddenName))
                {
                    forbiddenCamera = camera;
                    break;
                }
            }

            if (forbiddenCamera != null)
            {
                IssuesCollector.AddIssue(new IssueInfo(Language.Strings.World.Validation.CameraTitle,
                                                       Language.Strings.World.Validation.CameraDescription,
                                                       IssueType.Error, forbiddenCamera.gameObject,
                                                       () => forbiddenCamera.tag = SDKSettings.UntaggedTag));
            }
        }
        
        /// <summary>
        /// Prepares to render the 360 preview.
        /// </summary>
        public void StartPreview360Rendering()
        {
            //Let's skip in this case.
            if (SDKBundleConfig.Preview360Texture == null)
            {
                Debug.LogError(Language.Strings.BundleValidation.Preview360Error);
                return;
            }

            //Let's start the cross rendering.
            var preview360CRT = RequestCubemapConversion(SDKBundleConfig.Preview360Texture);

            //We need to delay the rendering.
            EditorCoroutineUtility.StartCoroutineOwnerless(CRTWaitForUpdate(preview360CRT, () => RequestCubemapConversion(SDKBundleConfig.Preview360Texture)));
        }

        /// <summary>
        /// Gets the tip jar usage settings for the user.
        /// </summary>
        /// <param name="tipJarResponse">The callback when we get the data.</param>
        public static void GetTipJarUsage(Action<ResponseObject> tipJarResponse)
        {
            NetworkManager.CreateGetRequest(UrlHelper.TipJarUsage, OnGetTipJarUsage, DataController.Token);
            
            //Get the tip jar usage for the artist/user
            void OnGetTipJarUsage(ResponseObject response) => tipJarResponse?.Invoke(response);
        }

        /// <summary>
        /// Requests the tip jar usage settings for the user.
        /// </summary>
        /// <param name="tipJarResponse">The callback when we get the data.</param>
        public static void RequestTipJarUsage(Action<ResponseObject> tipJarResponse)
        {
            NetworkManager.CreateGetRequest(UrlHelper.TipJarUsage, OnTipJarUsageReceived, DataController.Token);

            void OnTipJarUsageReceived(ResponseObject response) => tipJarResponse?.Invoke(response);
        }
    }
}
