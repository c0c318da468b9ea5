/*
 * Registers the shared BundleConfigEditor as the Inspector for WorldConfig, paired with
 * WorldSDKConfig, without adding any behavior.
 */
using RaldaVio.Bundles.Configs;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Windows;
using UnityEditor;
using UnityEngine.UIElements;

namespace RaldaVio.SDK.Editor.Helpers
{
    [CustomEditor(typeof(WorldConfig))]
    public class WorldConfigEditor : BundleConfigEditor<WorldConfig, WorldSDKConfig>
    {     
    }
}
