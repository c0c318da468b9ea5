namespace RaldaVio.SDK.Editor.UIToolkitWindows.HelpPanels
{
    /// <summary>Texts of the world testing window; its button and checkbox are named by their text.</summary>
    public static class i18n
    {
        public const string WindowWorldTesting_Module_Name = "World Testing";
        public const string WindowWorldTesting_VisualTreeError = "[WindowWorldTesting] The window's view is missing: " + AssetPaths.Editor.UI.UIToolkit.WindowWorldTesting;
        public const string WindowWorldTestingDocumentation_Btn = "Documentation";
        public const string WindowWorldTesting_Autolaunch = "Autolaunch";
    }

    /// <summary>Where the help panels' views are.</summary>
    public static class AssetPaths
    {
        public static class Editor
        {
            public static class UI
            {
                public static class UIToolkit
                {
                    public const string WindowWorldTesting = "Assets/RaldaVio/Resources/UIToolkit/WindowWorldTesting.uxml";
                }
            }
        }
    }
}
