#if UNITY_EDITOR

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEditor.Compilation;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using RaldaVio.Bundles.Blockchain;
using RaldaVio.Bundles.Worlds;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.Common.Response;
using RaldaVio.Bundles.Configs;
using Status = RaldaVio.Common.Strings.Status;
using RaldaVio.Helpers;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.Helpers.Other;
using RaldaVio.SDK.Managers;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
	public partial class WorldSDKConfigExtension : BundleSDKConfigExtension<WorldSDKConfig, WorldConfig>
	{
		private void ValidateWorldConfigCount(List<WorldSDKConfig> configs)
		{
			if (configs == null)
			{
				return;
			}

			if (configs.Count > 1)
			{
				IssuesCollector.AddIssue(new IssueInfo(Strings.ThereMustBeOnlyOneWorldSdkConfig, Strings.ThereCanBeOnlyOne, IssueType.Error));
			}

			if (configs.Count == 0)
			{
				IssuesCollector.AddIssue(new IssueInfo(Strings.WorldSdkConfigMissing, Strings.WorldConfigCantBeFound, IssueType.Error));
			}
		}
		private List<T> GetComponentsFromScene<T>(Scene scene) where T : Component
		{
			if (!scene.IsValid())
			{
				return null;
			}

			if (scene.rootCount <=0)
			{
				return null;
			}

			var components = scene.GetRootGameObjects();
			if (components == null)
			{
				return null;
			}

			return components.SelectMany(go => go.GetComponentsInChildren<T> (true)).ToList();
		}
		private void ValidateWorldLimitations()
		{
			var bc = SDKBundleConfig.blockchainType;
			if (bc != BlockchainType.Free && SDKBundleConfig.WorldSizeType == BaseWorldType.EightKm)
			{
				IssuesCollector.AddIssue(new IssueInfo(Strings.BlockchainNotAvailable, Strings.YouCanUse3x3KmOr5X5X8KmWorldsOnlyInNftMode, IssueType.Error, SDKBundleConfig.gameObject,
					() =>
					{
						if (SDKBundleConfig != null)
						{
							SDKBundleConfig.blockchainType = BlockchainType.Free;
						}
					}));
				return;
			}
			if (SDKBundleConfig.DoReplaceExistingWorld && SDKBundleConfig.WorldIdForUpload == 0)
			{
				IssuesCollector.AddIssue(new IssueInfo(Strings.InvalidWorldIdInBundleConfig, Strings.WorldIdForUploadIsIncorrect, IssueType.Error, SDKBundleConfig.gameObject));
			}
			if (SDKBundleConfig.IsLimitExceeded())
			{
				IssuesCollector.AddIssue(new IssueInfo(Strings.WorldLimitExceeded, Strings.WorldLimitExceededDescription, IssueType.Error, SDKBundleConfig.gameObject));
			}
		}
		private void ValidateRespawnSettings()
		{
			if (BundleConfig.RespawningBehavior == RespawningBehaviorType.DisableRespawnHeightChecking)
			{
				return;
			}

			if (BundleConfig.SpawnPointPos.y <= BundleConfig.RespawnHeightY)
			{
				IssuesCollector.AddIssue(new IssueInfo(Strings.SpawnPointTooLow, Strings.SpawnPointIsLowerThanRespawn, IssueType.Error, SDKBundleConfig.gameObject));
			}

			var gameObjects = UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsSortMode.None);
			for (int i = 0; i < gameObjects.Length; i++)
			{
				var go = gameObjects[i];

				if (!go.activeInHierarchy)
				{
					continue;
				}

				var colliders = go.GetComponents<Collider>();
				var renderers = go.GetComponents<Renderer>();
				if (colliders.Length == 0 && renderers.Length == 0)
				{
					continue;
				}

				var height = GetLowestHeight(go, colliders, renderers);
				if (height <= BundleConfig.RespawnHeightY)
				{
					IssuesCollector.AddIssue(new IssueInfo(Strings.FallingSpotFound, string.Format(Strings.ObjectCouldCauseRespawn, go.name, height, BundleConfig.RespawnHeightY), IssueType.Warning, go));
				}
			}
		}
		public (bool isValid, string message) ValidateInputString(string inputString, bool validateRoot = false)
		{
			if (string.IsNullOrEmpty(inputString))
			{
				return (false, Strings.InputStringCantBeEmptyOrNull);
			}

			int maxLength = validateRoot ? 78 + AssemblyCreator.GetRootNamaspacePatternLength : 12;
			if (inputString.Length > maxLength)
			{
				return (false, Strings.MaximumAllowableNameLength12);
			}

			if (!char.IsLetter(inputString[0]))
			{
				return (false, Strings.NameShouldStartsWithALetter);
			}

			if (inputString[inputString.Length -1] == '_')
			{
				return (false, Strings.NameCantEndWithUnderscore);
			}

			string pattern = Strings.NotAllowableNameChars; 
			Match match = Regex.Match(inputString, pattern);

			if (!match.Success)
			{
				return (true, string.Empty);
			}

			return (false, Strings.AllowableNameChars);
		}
		private byte[] GetRenderTextureJpgBytes(CustomRenderTexture crt)
		{
			if ( crt == null)
			{
				return null;
			}

			var texture = new Texture2D(crt.width, crt.height, TextureFormat.RGB24, false);
			RenderTexture.active = crt;
			texture.ReadPixels(new Rect(0, 0, crt.width, crt.height), 0, 0);
			texture.Apply();
			RenderTexture.active = null;
			return texture.EncodeToJPG(100);
		}
		private byte[] GetRenderTextureJpgBytesArray(CustomRenderTexture crt)
		{
			if (crt == null)
			{
				return null;
			}

			var texture = new Texture2D(crt.width, crt.height, TextureFormat.RGB24, false);
			RenderTexture.active = crt;
			texture.ReadPixels(new Rect(0, 0, crt.width, crt.height), 0, 0);
			texture.Apply();
			RenderTexture.active = null;
			return texture.EncodeToJPG(30);
		}
		public (bool isValid, string message) AssemblyAvailabilityValidation()
		{
			if (SDKBundleConfig.CheckedScriptingAssembly != SDKBundleConfig.ScriptingAssembly)
			{
				return (false, Strings.CheckRequired);
			}

			if (SDKBundleConfig.AssemblyAvailabilityCorrect)
			{
				return (true, Strings.Correct);
			}

			return (false, Strings.WarningScriptingAssemblyName12);
		}
		private void ValidateSpawnPointPlacement()
		{
			bool valid = false;
			bool teleportationAreaFound = false;
			Collider[] colliders = Resources.FindObjectsOfTypeAll<Collider>();
			int terrainLayer = LayerMask.NameToLayer(Strings.TerrainLayer);
			int portalLayerIndex = LayerMask.NameToLayer(Strings.PortalLayer);
			int doNotTeleportLayerIndex = LayerMask.NameToLayer(Strings.DoNotTeleportLayer);
			foreach (var collider in colliders)
			{
				if (!collider.gameObject.activeSelf)
				{
					continue;
				}

				if (collider is TerrainCollider)
				{
					valid = true;

					if (collider.gameObject.layer != terrainLayer)
					{
						IssuesCollector.AddIssue(new IssueInfo(Strings.SpawnLayer,
							Strings.MakeSureThatTheObjectHasTheTerrainLayerToOtherwiseTheSpawnPointWillBeConsideredIncorrect,
							IssueType.Error, collider.gameObject, () =>
							{
								collider.gameObject.layer = terrainLayer;
							}));
					}

					if (!teleportationAreaFound)
					{
						teleportationAreaFound = CheckTeleportationArea(collider.gameObject);
					}

					continue;
				}

				if (collider.isTrigger)
				{
					continue;
				}

				var layer = collider.gameObject.layer;
				if (layer != terrainLayer && layer != portalLayerIndex && layer != doNotTeleportLayerIndex)
				{
					continue;
				}

				valid = true;

				if (!teleportationAreaFound)
				{
					teleportationAreaFound = CheckTeleportationArea(collider.gameObject);
				}
			}

			if (!valid)
			{
				IssuesCollector.AddIssue(new IssueInfo(Strings.SpawnPointMissing, Strings.YouNeedToPlaceTheSpawnpointOnTheTerrainInOrderToSetTheFlagLeaveTheSpawnpointSlightlyAboveGround, IssueType.Error));
			}
			else if (!CheckForWalkableSurface())
			{
				IssuesCollector.AddIssue(new IssueInfo(Strings.NoWalkableSurface, Strings.NoWalkableSurfaceDescription, IssueType.Warning));
			}

			if (!teleportationAreaFound)
			{
				IssuesCollector.AddIssue(new IssueInfo(Strings.WrongPositionSpawnpoint, Strings.RemoveTheDonotteleportComponentOrComeupWithAnotherSpawnpoint, IssueType.Warning));
			}
		}
		public static Assembly FindUnityAssemblyByName(string assemblyName)
		{
			var assemblies = CompilationPipeline.GetAssemblies();
			for (int i = 0; i < assemblies.Length; i++)
			{
				var assembly = assemblies[i];
				if (assembly.name == assemblyName)
				{ 
					return assembly;
				}
			}
			Debug.LogError(Status.assemblyWarning + assemblyName);
			return null;
		}
		private void ValidateActiveScene()
		{
			var scene = SceneManager.GetActiveScene();
			if (!scene.IsValid())
			{
				IssuesCollector.AddIssue(new IssueInfo(Strings.SceneInvalidTitle, Strings.SceneInvalidDescription, IssueType.Error));
				return;
			}

			var gos = scene.GetRootGameObjects();
			if (gos == null)
			{
				IssuesCollector.AddIssue(new IssueInfo(Strings.EmptySceneTitle, Strings.EmptySceneDescription, IssueType.Error));
				return;
			}

			if (gos.Length == 0)
			{
				return;
			}

			ValidateDirectionalLights(GetComponentsFromScene<Light>(scene));
			ValidateCamera(GetComponentsFromScene<Camera>(scene));
			ValidateWorldConfigs(GetComponentsFromScene<WorldSDKConfig>(scene));
			ValidateVisualScripting(GetComponentsFromScene<Component>(scene));
			ValidateMissingScripts(GetComponentsFromScene<Transform>(scene));
			var textures = GetAllSceneTextures(scene);
			CheckTexturesForMipMap(textures.ToArray());
		}
		private bool InheritsVisualScriptingType(Type type)
		{
			if (type == null)
			{
				return false;
			}
			var tn = type.FullName;
			foreach (var name in VisualScriptingTypeNames)
			{
				if (tn == name)
				{
					return true;
				}
			}

			return type.BaseType != null && type.BaseType != typeof(object) && IsVisualScriptingComponent(type.BaseType);
		}
		public (bool isValid, string message) ValidateAllCriticalParameters()
		{
			if (SDKBundleConfig.CheckedScriptingAssembly != SDKBundleConfig.ScriptingAssembly)
			{
				return (false, Strings.CheckRulesForAssemblies);
			}

			if (SDKBundleConfig.AssemblyAvailabilityCorrect)
			{
				return (true, Strings.BundleIsUploading);
			}

			return (false, Strings.AssembliesError);
		}
		public (bool isValid, string message) CheckObjectLimit(int count, int maxCount)
		{
			if (count == 0)
			{
				return (false, string.Empty);
			}

			if (count == maxCount)
			{
				return (true, Strings.ObjectLimitReached0Pcs);
			}

			if (count > maxCount)
			{
				return (false, Strings.Pcssettings);
			}

			return (true, string.Empty);
		}
		private void OnTipJarUsageReceived(ResponseObject response)
		{
			var status = response.Status;
			switch (status)
			{
				case ResponseStatus.SUCCESS:
					GetTipJarUsage();
					break;
				case ResponseStatus.ERROR:
					SDKBundleConfig.TipJarUsageInfo = new TipJarUsage();
					SDKBundleConfig.TIpJarServerError = response.Error.Title;
					break;
			}
		}
	}
}
#endif
