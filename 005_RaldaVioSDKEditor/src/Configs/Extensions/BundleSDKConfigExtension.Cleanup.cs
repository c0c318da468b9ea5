/*
 * Strips or adjusts components on the prefab ahead of a bundle build. The Clean methods share one
 * body: they keep the first entry of each list, destroy the rest with DestroyImmediate, and log
 * one warning naming each removed BundleObjectConfig. Other methods turn off playOnAwake or loop
 * on buildable audio sources that fail AssetValidation.IsComponentIncludedInBuild against the
 * allowed list. The rest apply mip map settings to loaded textures on the next editor tick, remove
 * surplus mesh colliders and light companions, and sum packed sizes from build report data.
 */
using RaldaVio.Bundles;
using RaldaVio.Bundles.Configs;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Validation;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEditor.Build.Reporting;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
	public partial class BundleSDKConfigExtension<SDKConfigType, BundleConfigType> : ISDKConfigExtension<BundleConfigType>
		where SDKConfigType : SDKConfigWrapper<BundleConfigType>
		where BundleConfigType : BundleObjectConfig
	{
		/// <summary>
		/// Index 0 of both lists survives, so with three configs indices 1 and 2 are destroyed.
		/// With lists of length 0 or 1 nothing is destroyed, but the warning is still logged.
		/// </summary>
		public void CleanComponentReferences(List<SDKConfig> relatedComponents, BundleObjectConfig[] bundleObjectConfig)
		{
			string text = Bytecode.忡怠.Ḿ(431382);
			for (int i = 1; i < relatedComponents.Count; i++)
			{
				Object.DestroyImmediate(relatedComponents[i]);
			}
			for (int j = 1; j < bundleObjectConfig.Length; j++)
			{
				// The GameObject name and type are read into the message before DestroyImmediate,
				// since the component is gone afterwards.
				text = text + Bytecode.忡怠.ḵ(431805) + bundleObjectConfig[j].gameObject.name + Bytecode.忡怠.ḵ(431830) + bundleObjectConfig[j].GetType().Name + Bytecode.忡怠.Ḿ(431823);
				Object.DestroyImmediate(bundleObjectConfig[j]);
			}
			Debug.LogWarning(text);
		}

		/// <summary>
		/// Footprint of one packed asset group: the packed sizes of its contents plus its overhead,
		/// summed as long.
		/// </summary>
		private long GetComponentFootprint(PackedAssets f)
		{
			return f.contents.Sum((PackedAssetInfo a) => (long)a.packedSize) + (long)f.overhead;
		}

		/// <summary>
		/// Same keep-first, destroy-rest and log steps as CleanComponentReferences.
		/// </summary>
		public void CleanCustomEvents(List<SDKConfig> relatedComponents, BundleObjectConfig[] bundleObjectConfig)
		{
			string text = Bytecode.忡怠.Ḿ(431783);
			for (int i = 1; i < relatedComponents.Count; i++)
			{
				Object.DestroyImmediate(relatedComponents[i]);
			}
			for (int j = 1; j < bundleObjectConfig.Length; j++)
			{
				text = text + Bytecode.忡怠.ḵ(431954) + bundleObjectConfig[j].gameObject.name + Bytecode.忡怠.Ḿ(431987) + bundleObjectConfig[j].GetType().Name + Bytecode.忡怠.ḵ(431997);
				Object.DestroyImmediate(bundleObjectConfig[j]);
			}
			Debug.LogWarning(text);
		}

		/// <summary>
		/// Same keep-first, destroy-rest and log steps as CleanComponentReferences.
		/// </summary>
		public void CleanAnimations(List<SDKConfig> relatedComponents, BundleObjectConfig[] bundleObjectConfig)
		{
			string text = Bytecode.忡怠.ḵ(432029);
			for (int i = 1; i < relatedComponents.Count; i++)
			{
				Object.DestroyImmediate(relatedComponents[i]);
			}
			for (int j = 1; j < bundleObjectConfig.Length; j++)
			{
				text = text + Bytecode.忡怠.Ḿ(432124) + bundleObjectConfig[j].gameObject.name + Bytecode.忡怠.ḵ(432089) + bundleObjectConfig[j].GetType().Name + Bytecode.忡怠.ḵ(432078);
				Object.DestroyImmediate(bundleObjectConfig[j]);
			}
			Debug.LogWarning(text);
		}

		/// <summary>
		/// Same keep-first, destroy-rest and log steps as CleanComponentReferences.
		/// </summary>
		public void CleanComponents(List<SDKConfig> relatedComponents, BundleObjectConfig[] bundleObjectConfig)
		{
			string text = Bytecode.忡怠.Ḿ(432150);
			for (int i = 1; i < relatedComponents.Count; i++)
			{
				Object.DestroyImmediate(relatedComponents[i]);
			}
			for (int j = 1; j < bundleObjectConfig.Length; j++)
			{
				text = text + Bytecode.忡怠.ḵ(432223) + bundleObjectConfig[j].gameObject.name + Bytecode.忡怠.ḵ(432232) + bundleObjectConfig[j].GetType().Name + Bytecode.忡怠.Ḿ(432222);
				Object.DestroyImmediate(bundleObjectConfig[j]);
			}
			Debug.LogWarning(text);
		}

		/// <summary>
		/// Snapshots every loaded texture now, assets and hidden objects included. The work is
		/// applied on EditorApplication.delayCall, which runs once after the current editor update,
		/// with forceForAll set to true.
		/// </summary>
		public void SetMipMapSettingsForTextures()
		{
			Texture[] textures = Resources.FindObjectsOfTypeAll<Texture>().ToArray();
			EditorApplication.delayCall += delegate
			{
				SetMipMapSettingsForTextures(textures.ToArray(), forceForAll: true);
			};
		}

		/// <summary>
		/// Same keep-first, destroy-rest and log steps as CleanComponentReferences.
		/// </summary>
		public void CleanMaterials(List<SDKConfig> relatedComponents, BundleObjectConfig[] bundleObjectConfig)
		{
			string text = Bytecode.忡怠.ḵ(432183);
			for (int i = 1; i < relatedComponents.Count; i++)
			{
				Object.DestroyImmediate(relatedComponents[i]);
			}
			for (int j = 1; j < bundleObjectConfig.Length; j++)
			{
				text = text + Bytecode.忡怠.ḵ(431895) + bundleObjectConfig[j].gameObject.name + Bytecode.忡怠.Ḿ(431868) + bundleObjectConfig[j].GetType().Name + Bytecode.忡怠.ḵ(431857);
				Object.DestroyImmediate(bundleObjectConfig[j]);
			}
			Debug.LogWarning(text);
		}

		/// <summary>
		/// Turns off playOnAwake on every buildable prefab AudioSource that
		/// IsComponentIncludedInBuild rejects for the allowed list.
		/// </summary>
		public void SetAudiosPlayOnAwake(List<string> allowedComponents, BundleObjectConfig[] _)
		{
			(from c in BuildPipe.GetBuildablePrefabComponents<AudioSource>()
				where !AssetValidation.IsComponentIncludedInBuild(c, allowedComponents) && c != null
				select c).ForEach(delegate(AudioSource c)
			{
				c.playOnAwake = false;
			});
		}

		/// <summary>
		/// Same keep-first, destroy-rest and log steps as CleanComponentReferences.
		/// </summary>
		public void CleanCameras(List<SDKConfig> relatedComponents, BundleObjectConfig[] bundleObjectConfig)
		{
			string text = Bytecode.忡怠.Ḿ(432253);
			for (int i = 1; i < relatedComponents.Count; i++)
			{
				Object.DestroyImmediate(relatedComponents[i]);
			}
			for (int j = 1; j < bundleObjectConfig.Length; j++)
			{
				text = text + Bytecode.忡怠.Ḿ(432360) + bundleObjectConfig[j].gameObject.name + Bytecode.忡怠.ḵ(432337) + bundleObjectConfig[j].GetType().Name + Bytecode.忡怠.Ḿ(432398);
				Object.DestroyImmediate(bundleObjectConfig[j]);
			}
			Debug.LogWarning(text);
		}

		/// <summary>
		/// Same filter as SetAudiosPlayOnAwake, checking null first, and clears loop instead.
		/// </summary>
		public void SetAudiosLooping(List<string> allowComponents, BundleObjectConfig[] _)
		{
			(from c in BuildPipe.GetBuildablePrefabComponents<AudioSource>()
				where c != null && !AssetValidation.IsComponentIncludedInBuild(c, allowComponents)
				select c).ForEach(delegate(AudioSource c)
			{
				c.loop = false;
			});
		}

		/// <summary>
		/// Same keep-first, destroy-rest and log steps as CleanComponentReferences.
		/// </summary>
		public void CleanRigitbodies(List<SDKConfig> relatedComponents, BundleObjectConfig[] bundleObjectConfig)
		{
			string text = Bytecode.忡怠.Ḿ(432477);
			for (int i = 1; i < relatedComponents.Count; i++)
			{
				Object.DestroyImmediate(relatedComponents[i]);
			}
			for (int j = 1; j < bundleObjectConfig.Length; j++)
			{
				text = text + Bytecode.忡怠.Ḿ(432463) + bundleObjectConfig[j].gameObject.name + Bytecode.忡怠.Ḿ(432448) + bundleObjectConfig[j].GetType().Name + Bytecode.忡怠.ḵ(432454);
				Object.DestroyImmediate(bundleObjectConfig[j]);
			}
			Debug.LogWarning(text);
		}

		/// <summary>
		/// Sums the per-group footprint over many groups; an empty sequence gives 0.
		/// </summary>
		private long GetComponentFootprint(IEnumerable<PackedAssets> rendererAsset)
		{
			return rendererAsset.Sum((PackedAssets f) => f.contents.Sum((PackedAssetInfo a) => (long)a.packedSize) + (long)f.overhead);
		}

		/// <summary>
		/// Destroys the component found on the light's GameObject by a type name string, if
		/// present, and then the light itself.
		/// </summary>
		public void DestroyRelatedLightComponents(Light light)
		{
			Component related = light.GetComponent(Bytecode.忡怠.Ḿ(432500));
			if (related != null)
			{
				Object.DestroyImmediate(related);
			}
			Object.DestroyImmediate(light);
		}

		/// <summary>
		/// Keeps the first MeshCollider on the object and destroys the rest. A null object or one
		/// with a single collider is left unchanged.
		/// </summary>
		public void RemoveExtraMeshColliders(GameObject gameObject)
		{
			if (!(gameObject == null))
			{
				MeshCollider[] components = gameObject.GetComponents<MeshCollider>();
				if (components.Length > 1)
				{
					for (int i = 1; i < components.Length; i++)
					{
						Object.DestroyImmediate(components[i]);
					}
				}
			}
		}

		/// <summary>
		/// Runs AssetValidation.FixMissingScript on every loaded Component, including those outside
		/// the open scene.
		/// </summary>
		public void FixMissingScriptsObjects()
		{
			Resources.FindObjectsOfTypeAll<Component>().ForEach(delegate(Component c)
			{
				AssetValidation.FixMissingScript(c);
			});
		}
	}
}
