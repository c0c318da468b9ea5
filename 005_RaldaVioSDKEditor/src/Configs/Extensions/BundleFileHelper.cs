/*
 * The SDK config component type that marks a bundle's root, by model type.
 */
using RaldaVio.SDK.Configs;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    public enum ModelType
    {
        World,
    }

    public static class BundleFileHelper
    {
        public static string GetSDKBundleType(ModelType modelType) => modelType == ModelType.World ? typeof(WorldSDKConfig).FullName : null;
    }
}
