/*
 * Adds an Init call to the config extension contract, taking a wrapper typed to a
 * BundleObjectConfig subclass.
 */
using RaldaVio.Bundles.Configs;
using RaldaVio.SDK.Configs;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    public interface ISDKConfigExtension<BundleConfigType> : IConfigExtension
        where BundleConfigType : BundleObjectConfig
    {
        void Init(SDKConfigWrapper<BundleConfigType> sdkConfig);
    }
}
