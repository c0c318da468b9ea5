using RaldaVio.SDK.Controllers;

namespace RaldaVio.SDK.Tools
{
    /// <summary>What the SDK windows show about the SDK itself.</summary>
    public class WindowSDKInfoData
    {
        public static WindowSDKInfoData Instance { get; } = new WindowSDKInfoData();

        public string SDKVersion => DataController.CurrentVersionSDK?.ToString();
    }
}
