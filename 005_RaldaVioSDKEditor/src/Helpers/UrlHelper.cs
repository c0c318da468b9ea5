/*
 * Builds the service addresses the SDK editor calls. Most base addresses choose a production or
 * test host from SwitchServersManager.TestServersUsed and then go through Local. Because each
 * property is recomputed on every read, a change to the server switch or the environment variable
 * takes effect on the next access. Import endpoints are composed from BaseImportAddress, and the
 * login paths carry no host at all.
 */
using RaldaVio.SDK.Managers;

namespace RaldaVio.SDK.Editor.Helpers
{
    class UrlHelper
    {
        // When the RALDAVIO_SERVER variable is set (e.g. http://127.0.0.1:8085), it replaces the scheme and host of
        // every address below; unset, the addresses stay as written.
        static string Local(string url) => System.Environment.GetEnvironmentVariable("RALDAVIO_SERVER") is string server ? System.Text.RegularExpressions.Regex.Replace(url, "^https?://[^/]+", server.TrimEnd('/')) : url;
        public static string BaseIdentityAddress => Local(!SwitchServersManager.TestServersUsed ? "https://identity.raldavio.com/api/login" : "https://test-identity.raldavio.com/api/login");
        public static string BaseImportAddress => Local(!SwitchServersManager.TestServersUsed ? "https://import.raldavio.com" : "https://test-import.raldavio.com");
        public static string BaseAssetSecurity => Local(!SwitchServersManager.TestServersUsed ? "https://apps.raldavio.com/Worlds/api/assetsecurity/isvalid" : "https://test-apps.raldavio.com/worlds/api/assetsecurity/isvalid");
        /// <summary>
        /// This address and ActualVersionSDK use a fixed production host whatever TestServersUsed
        /// says; only Local can redirect them.
        /// </summary>
        public static string GetInfoRecords => Local("https://apps.raldavio.com/worlds/api/infoBase/GetAllSpecific");
        public static string ActualVersionSDK => Local("https://apps.raldavio.com/sdk/api/ActualVersion");
        /// <summary>
        /// These login paths have no host, so neither the test switch nor Local changes them.
        /// </summary>
        public static string Login => "/api/login";
        public static string LoginTwoFA => "/api/Login/SignInWithTwoFactor";
        public static string SendMessageTwoFA => "/api/Login/SendMessageTwoFactor";
        public static string LoginByToken => "/api/login/signin-by-token";
        /// <summary>
        /// Composed from BaseImportAddress, so the test switch and the Local override carry through
        /// to every import endpoint.
        /// </summary>
        public static string GetBundleInfoListByContentType => BaseImportAddress + "/api/bundles/Authors/Specific";
        public static string GetFullBundleInfoListByContentType => BaseImportAddress + "/api/bundles/Authors";
        public static string RemoveBundleById => BaseImportAddress + "/api/bundles"; 
        public static string RemoveBundleByRange => BaseImportAddress + "/api/bundles/Range"; 
        /// <summary>
        /// A format template: for example, string.Format with 5 and true gives
        /// ".../api/bundles/IsPrivate?id=5&amp;isPublic=True".
        /// </summary>
        public static string UpdatePrivacyAvatar => BaseImportAddress + "/api/bundles/IsPrivate?id={0}&isPublic={1}";
        public static string CheckUploadPermission => BaseImportAddress + "/api/bundles/CheckUploadPermission";
        public static string GetAvailableWorldTokens => BaseImportAddress + "/api/bundles/GetAvailableWorldTokens";
        public static string GetWorldLimitations => BaseImportAddress + "/api/bundles/GetWorldLimitations";
        public static string GetRules => BaseImportAddress + "/api/bundles/GetRules";
        /// <summary>
        /// {0} takes the bundle id; the production and test paths differ in letter case.
        /// </summary>
        public static string BundlesPreviewLink => Local(!SwitchServersManager.TestServersUsed ? "https://apps.raldavio.com/worlds/worlds/preview?id={0}" :"https://test-apps.raldavio.com/Worlds/Worlds/Preview?id={0}");
        /// <summary>
        /// Local also rewrites this host when RALDAVIO_SERVER is set.
        /// </summary>
        public static string SDKUpdateLink => Local("https://github.com/RaldaVio/RaldaVioSdkForUnity/releases/");
        public static string TipJarValidation => Local("https://apps.raldavio.com/SDK/api/TempJarId/IsValid");
        public static string TipJarUsage => Local("https://apps.raldavio.com/Worlds/api/tokenUsages/saveTipJarTokenUsage");
    }
}
