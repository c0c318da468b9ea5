using RaldaVio.SDK.Managers;

namespace RaldaVio.SDK.Editor.Helpers
{
    class UrlHelper
    {
        public static string BaseIdentityAddress => !SwitchServersManager.TestServersUsed ? "https://identity.raldavio.com/api/login" : "https://test-identity.raldavio.com/api/login";
        public static string BaseImportAddress => !SwitchServersManager.TestServersUsed ? "https://import.raldavio.com" : "https://test-import.raldavio.com";
        public static string BaseAssetSecurity => !SwitchServersManager.TestServersUsed ? "https://apps.raldavio.com/Worlds/api/assetsecurity/isvalid" : "https://test-apps.raldavio.com/worlds/api/assetsecurity/isvalid"; 
        public static string GetInfoRecords => "https://apps.raldavio.com/worlds/api/infoBase/GetAllSpecific";
        public static string ActualVersionSDK => "https://apps.raldavio.com/sdk/api/ActualVersion";
        public static string Login => "/api/login";
        public static string LoginTwoFA => "/api/Login/SignInWithTwoFactor";
        public static string SendMessageTwoFA => "/api/Login/SendMessageTwoFactor";
        public static string LoginByToken => "/api/login/signin-by-token";
        public static string GetBundleInfoListByContentType => BaseImportAddress + "/api/bundles/Authors/Specific";
        public static string GetFullBundleInfoListByContentType => BaseImportAddress + "/api/bundles/Authors";
        public static string RemoveBundleById => BaseImportAddress + "/api/bundles"; 
        public static string RemoveBundleByRange => BaseImportAddress + "/api/bundles/Range"; 
        public static string UpdatePrivacyAvatar => BaseImportAddress + "/api/bundles/IsPrivate";
        public static string CheckUploadPermission => BaseImportAddress + "/api/bundles/CheckUploadPermission";
        public static string GetAvailableWorldTokens => BaseImportAddress + "/api/bundles/GetAvailableWorldTokens";
        public static string GetWorldLimitations => BaseImportAddress + "/api/bundles/GetWorldLimitations";
        public static string GetRules => BaseImportAddress + "/api/bundles/GetRules";
        public static string BundlesPreviewLink => !SwitchServersManager.TestServersUsed ? "https://apps.raldavio.com/worlds/worlds/preview" :"https://test-apps.raldavio.com/Worlds/Worlds/Preview";
        public static string SDKUpdateLink => "https://github.com/RaldaVio/RaldaVioSdkForUnity/releases/";
        public static string TipJarValidation => "https://apps.raldavio.com/SDK/api/TempJarId/IsValid";
        public static string TipJarUsage => "https://apps.raldavio.com/Worlds/api/tokenUsages/saveTipJarTokenUsage";
    }
}
