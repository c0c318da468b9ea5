/*
 * Gives AvatarConfig assets the shared bundle config inspector, typed with AvatarSDKConfig.
 */
using RaldaVio.Bundles.Configs;
using RaldaVio.SDK.Configs;
using UnityEditor;

namespace RaldaVio.SDK.Editor.Helpers
{
    [CustomEditor(typeof(AvatarConfig))]
    public class AvatarConfigEditor : BundleConfigEditor<AvatarConfig, AvatarSDKConfig> { }
}
