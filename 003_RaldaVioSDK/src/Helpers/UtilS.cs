/*
 * Messages and the build type BridgeHelper uses when clearing, installing and versioning the
 * Bridge plug-in.
 */
using RaldaVio.Common;

namespace RaldaVio.SDK.Helpers
{
    public static class UtilS
    {
        public const string bridgeClearError = "Unable to remove the installed Bridge files.";
        public const string bridgeInstallationError = "Bridge installation failed:";
        public const VersionObject.BuildType currentSDKVersion = VersionObject.BuildType.SDK;
    }
}
