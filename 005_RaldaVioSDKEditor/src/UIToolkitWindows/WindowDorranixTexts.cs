/*
 * Holds the main SDK window's fixed texts, grouped by page: login captions, main-page buttons and
 * menu entries, feedback topics, web addresses, and warning and info messages. The class is
 * partial, so other declarations of Texts may add members. Because element names equal their
 * captions, editing one of these strings also changes which view element it refers to.
 */
namespace RaldaVio.SDK.Editor
{
    /// <summary>
    /// Texts of the Dorranix window. A button, field or checkbox of the view is named by the text it shows, so the
    /// element names and captions below are the same strings; the rest are links and messages.
    /// </summary>
    public static partial class Texts
    {
        // Login page
        public const string LOGIN_BUTTON = "Log in";
        public const string SIGNUP_BUTTON = "Sign up";
        public const string FORGOT_PASS_BUTTON = "Forgot password?";
        public const string REMEMBER_ME = "Remember me";
        public const string USERNAME_PLACEHOLDER = "Username";
        public const string PASSWORD_PLACEHOLDER = "Password";
        /// <summary>
        /// Placeholder of the field for the second-factor code, shown after one of the three
        /// methods below is picked.
        /// </summary>
        public const string TWO_FA_LOGIN_CODE_PLACEHOLDER = "Code";
        public const string AUTHENTICATION_APP = "Authentication app";
        /// <summary>
        /// AUTHENTICATION_APP, SMS and BACKUP_CODE are the three method choices on the
        /// authentication method form.
        /// </summary>
        public const string SMS = "SMS";
        public const string BACKUP_CODE = "Backup code";
        public const string BACK = "Back";
        /// <summary>
        /// Submits the entered second-factor code; BACK returns to the previous form.
        /// </summary>
        public const string CONFIRM_LOGIN = "Confirm";

        // Main page
        public const string AVATARS = "AVATARS";
        public const string GUIDE = "Guide";
        public const string REGISTER_AVATAR_BUTTON = "Register avatar";
        public const string LOGOUT = "Log out";
        /// <summary>
        /// SWITCH_SERVERS_TO_TEST and SWITCH_SERVERS_TO_MAIN are two captions for the two
        /// directions of one switch.
        /// </summary>
        public const string SWITCH_SERVERS_TO_TEST = "Switch to test servers";
        public const string SWITCH_SERVERS_TO_MAIN = "Switch to main servers";
        public const string FEEDBACK = "Feedback";
        public const string MERCHANDISE = "Merchandise";
        public const string AVATAR_BUTTON = "Avatars";
        public const string WEARABLE_BUTTON = "Wearables";
        public const string BUILDING_ITEMS_BUTTON = "Building Items";
        public const string WORLD_BUTTON = "Worlds";
        public const string REMOVE = "Remove";
        /// <summary>
        /// REMOVE_SIMPLE confirms a removal and REMOVE_CANCEL declines it, a separate text from
        /// CANCEL.
        /// </summary>
        public const string REMOVE_SIMPLE = "Yes, remove";
        public const string REMOVE_CANCEL = "Keep";
        public const string CANCEL = "Cancel";
        /// <summary>
        /// MAKE_PRIVATE and MAKE_PUBLIC are the two captions for the visibility switch, chosen by
        /// the avatar's current state.
        /// </summary>
        public const string MAKE_PRIVATE = "Make private";
        public const string MAKE_PUBLIC = "Make public";
        public const string SHOW_AT_STARTUP = "Show at startup";
        public const string UPDATE_ADVISOR = "Update advisor";
        public const string PATCH_NOTES = "Patch notes";

        // Feedback page
        public const string MAIN_PAGE = "Main page";
        public const string SEND_BUTTON = "Send";
        public const string DISCORD_BUTTON = "Discord";
        public const string FEEDBACK_HOW_WORK = "How does the SDK work for you?";
        public const string CHOOSE_OFFER = "Choose a topic";
        /// <summary>
        /// The six topic options run OPTION_FIRST to OPTION_SIXTH; SEVERE_BUG takes the fifth
        /// place.
        /// </summary>
        public const string OPTION_FIRST = "Idea";
        public const string OPTION_SECOND = "Question";
        public const string OPTION_THIRD = "Bug";
        public const string OPTION_FOURTH = "Documentation";
        public const string SEVERE_BUG = "Severe bug";
        public const string OPTION_SIXTH = "Other";

        // Links
        public const string REGISTRATION_LINK = "https://raldavio.com/register";
        /// <summary>
        /// Full absolute addresses, not paths relative to a shared root.
        /// </summary>
        public const string FORGOT_PASS_LINK = "https://raldavio.com/forgot-password";
        public const string GUIDE_LINK = "https://docs.raldavio.com/dorranix-sdk";
        public const string REGISTER_AVATAR_LINK = "https://docs.raldavio.com/dorranix-sdk/avatars";
        public const string MERCHANDISE_LINK = "https://raldavio.com/merchandise";
        public const string DISCORD_LINK = "https://discord.gg/raldavio";

        // Messages
        public const string WARNING_TOKEN = "Session expired";
        /// <summary>
        /// Message paired with the WARNING_TOKEN title.
        /// </summary>
        public const string RELOG = "Your session has expired. Please log in again.";
        /// <summary>
        /// Same text as LOGIN_BUTTON, but a separate constant, so changing one leaves the other
        /// unchanged.
        /// </summary>
        public const string ENTER_USERNAME_PASSWORD_INPUT = "Log in";
        public const string EMPTY_INPUT_EMAIL_PASS = "Enter your username and password.";
        public const string BACKUP_CODE_INPUT_INFO_TEXT = "Enter one of your backup codes.";
        /// <summary>
        /// Ends in "to " so the code's destination is appended directly.
        /// </summary>
        public const string FIELD_TWOFA_LOGIN_PLACEHOLDER = "Enter the code sent to ";
        public const string GOOGLE_AUTHENTICATOR_INPUT_INFO_TEXT = "Enter the code from your authentication app.";
        public const string AVATAR_VISIBILITY_STATE_SWITCH_FAILED = "Could not switch the avatar between public and private.";
        public const string WINDOW_INFO_WARNING = "Warning";
        public const string WINDOW_INFO_BUTTON_OK = "OK";
        /// <summary>
        /// The wait message is built as this text, then the time formatted with
        /// HOURS_MINUTES_SECONDS, then WINDOW_INFO_DESCRIPTION_HHMMSS.
        /// </summary>
        public const string WINDOW_INFO_DESCRIPTION_SWITCH_PUBLIC = "An avatar can switch between public and private once a day. Try again in ";
        public const string WINDOW_INFO_DESCRIPTION_HHMMSS = " (hh:mm:ss).";
        /// <summary>
        /// "00" pads each part to at least two digits: 1 h, 2 min, 5 s gives "01:02:05". Hours
        /// above 99 print all their digits, so 125 hours shows as "125".
        /// </summary>
        public const string HOURS_MINUTES_SECONDS = "{0:00}:{1:00}:{2:00}";
    }
}
