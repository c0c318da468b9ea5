namespace RaldaVio.SDK.Editor.UIToolkitWindows
{
    /// <summary>Where the SDK package is in the project.</summary>
    public static class Settings
    {
        public const string PackageRootFolder = "Packages/com.raldavio.sdk";
    }
}
