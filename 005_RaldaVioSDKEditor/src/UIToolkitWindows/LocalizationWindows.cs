namespace RaldaVio.SDK.ResponseApi.Managers
{
    /// <summary>Messages of the uploaded-content requests; the request's error follows each.</summary>
    public static class LocalizationWindows
    {
        public const string ErrorWhenLoadingBundles = "Could not load your uploaded ";
        public const string DeleteError = "Could not remove the bundle: ";
        public const string DownloadError = "Could not download the preview picture: ";
        public const string SwitchPrivacy = "Could not switch the avatar between public and private: ";
    }

    /// <summary>Titles of the uploaded-content warnings.</summary>
    public static class WarningLocalization
    {
        public const string ErrorWhenLoading = "Loading failed";
    }
}
