/*
 * Members the bundle-extension pieces call and no piece defines: the skinned-mesh test, the audio and
 * mipmap fixes, and the two small closure classes the renderer filter and the nested-config fix use.
 */
using System.Collections.Generic;
using System.Linq;
using RaldaVio.Bundles.Configs;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Controllers;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    public partial class BundleSDKConfigExtension<SDKConfigType, BundleConfigType>
    {
        /// <summary>
        /// True only when this object itself has a SkinnedMeshRenderer, a Rigidbody and a Collider.
        /// GetComponent looks at that one object, not at its children.
        /// </summary>
        private bool IsDynamicAndColliderSkinnedMeshRenderer(GameObject go)
        {
            return go.GetComponent<SkinnedMeshRenderer>() != null && go.GetComponent<Rigidbody>() != null && go.GetComponent<Collider>() != null;
        }

        private void FixAudioSource(AudioSource audioSource)
        {
            // DestroyImmediate removes the component at once, as edit-mode code needs, instead of
            // at the end of the frame.
            Object.DestroyImmediate(audioSource);
        }

        private void EnableMipMapsForAllTextures()
        {
            // Collects textures from every renderer under the config, inactive ones included, and
            // turns mip maps on for all of them.
            SetMipMapSettingsForTextures(GetTexturesFromRenderers(BundleConfig.GetComponentsInChildren<Renderer>(true)).ToArray(), true);
        }

        private sealed class RendererFilter
        {
            public List<string> allowedComponents;

            /// <summary>
            /// Holds the allowed list so this filter can be passed on as a method group.
            /// </summary>
            public bool IsIncludedInBuild(Renderer renderer) => AssetValidation.IsComponentIncludedInBuild(renderer, allowedComponents);
        }

        private sealed class NestedConfigFix
        {
            public BundleObjectConfig[] bundleObjectConfig;
            public List<RaldaVio.SDK.Configs.SDKConfig> relatedComponents;

            // Keeps the root's config and removes the nested ones
            public void RemoveNestedConfigs()
            {
                // Starts at index 1, so the first entry of relatedComponents is kept and every
                // later one is destroyed.
                for (int i = 1; i < relatedComponents.Count; i++)
                    Object.DestroyImmediate(relatedComponents[i]);
            }
        }
    }

    public static class BuildPipe
    {
        public static IEnumerable<T> GetBuildablePrefabComponents<T>() where T : Component
        {
            // FindObjectsOfTypeAll also returns loaded assets such as prefabs, not only scene
            // objects, and the child search includes inactive children.
            return Resources.FindObjectsOfTypeAll<BundleObjectConfig>().SelectMany(config => config.GetComponentsInChildren<T>(true));
        }
    }

    public static class EnumerableExtension
    {
        /// <summary>
        /// Runs the action on each item right away, in enumeration order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> items, System.Action<T> action)
        {
            foreach (var item in items)
                action(item);
        }
    }
}
