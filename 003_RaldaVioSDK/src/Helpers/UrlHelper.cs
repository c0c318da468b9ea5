/*
 * Supplies the server base addresses and relative endpoint paths used for the SDK's web requests.
 */
using RaldaVio.SDK.Managers;

namespace RaldaVio.SDK.Helpers
{
    internal class UrlHelper
    {
        /// <summary>
        /// When the RALDAVIO_SERVER variable is set (e.g. http://127.0.0.1:8085), it replaces the scheme and host of
        /// every address below; unset, the addresses stay as written.
        /// </summary>
        static string Local(string url) => System.Environment.GetEnvironmentVariable("RALDAVIO_SERVER") is string server ? System.Text.RegularExpressions.Regex.Replace(url, "^https?://[^/]+", server.TrimEnd('/')) : url;

        /// <summary>
        /// Each base address reads SwitchServersManager.TestServersUsed again on every access, so a
        /// change to the switch shows up on the next read.
        /// </summary>
        public static string BaseIdentityAddress
        {
            get => Local(SwitchServersManager.TestServersUsed ? "https://api.stage.metaverse.example/" : "https://api.metaverse.example/");
        }
        public static string BaseImportAddress
        {
            get => Local(SwitchServersManager.TestServersUsed ? "https://import.stage.metaverse.example/" : "https://import.degen.metaverse.example/");
        }
        public static string BaseAssetSecurity
        {
            get => Local(SwitchServersManager.TestServersUsed ? "https://asset-security.stage.metaverse.example/" : "https://asset-security.metaverse.example/");
        }


        /// <summary>
        /// Endpoint paths have no leading slash and every base ends in one, so joining a base and a
        /// path gives a single separator.
        /// </summary>
        public static string UploadBundleData { get => "api/import/v2/uploaddata"; }
        public static string ConfirmUploadCDN { get => "api/import/v2/uploadconfirm"; }
        public static string ConfirmUploadGlbCDN { get => "api/import/v2/glb/upload/confirmUpload"; }
        public static string LinkForGlbCDN { get => "api/import/v2/glb/upload"; }
        public static string BlockchainImportAddress { get => "api/import"; }
        public static string UploadBundle { get => "api/import/v1"; }


        public static string GetPatchNotes { get => "api/identity/v2/ss-sdk/patch-notes"; }
        public static string GetKarma { get => "api/asset-security/gameKarma"; }

        /// <summary>
        /// These two are full addresses that do not depend on the test-server switch.
        /// </summary>
        public static string ScriptingReferencesUrl => Local("https://docs.metaverse.example/en/scripting/script-ref.md");
        public static string BridgeArchiveUrl => Local("https://media.metaverse.example/unity/bridge/3.x/bridge2.zip");
    }
}
