using RaldaVio.SDK.Editor.UIToolkitWindows;

namespace RaldaVio.SDK.Tools
{
    /// <summary>Names of the Dorranix window's pages (and of the user name label on the main page).</summary>
    public static class MainPages
    {
        public const string Login = "login_page";
        public const string Main = "main_page";
        public const string Feedback = "feedback_page";
        public const string PatchNote = "patch_note_page";
        public const string Username = "username";
    }

    /// <summary>Names of the login page's forms and labels.</summary>
    public static class LoginViews
    {
        public const string LoginForm = "login_form";
        public const string AuthenticationMethodForm = "authentication_method_form";
        public const string AuthenticationEnterForm = "authentication_enter_form";
        public const string StageServerInfo = "stage_server_info";
        public const string AuthenticationInfo = "authentication_info";
    }

    /// <summary>Where the editor's UI Toolkit views are.</summary>
    public static class Path
    {
        /// <summary>The folder of the views (ends in "/"), which also holds the preview icons.</summary>
        public static string GetRelativeTextEditorUXML() => "Assets/RaldaVio/Resources/UIToolkit/";
    }

    /// <summary>Statics of the SDK windows under hidden names; a text that can't be read off the code is its own name.</summary>
    public static class SDKStatics
    {
        /// <summary>The Dorranix window's view.</summary>
        public static string AdgAsdfafArf0 => WindowDorranixMain.UXMLMainWindow;
        public static string Asdfdsa => "Asdfdsa";
    }
}
