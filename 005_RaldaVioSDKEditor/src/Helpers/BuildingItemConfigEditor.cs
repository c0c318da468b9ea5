/*
 * Gives BuildingItemConfig assets the shared bundle config inspector, typed with
 * BuildingItemSDKConfig.
 */
using RaldaVio.Bundles.Configs;
using RaldaVio.SDK.Configs;
using UnityEditor;

namespace RaldaVio.SDK.Editor.Helpers
{
    [CustomEditor(typeof(BuildingItemConfig))]
    public class BuildingItemConfigEditor : BundleConfigEditor<BuildingItemConfig, BuildingItemSDKConfig> { }
}
