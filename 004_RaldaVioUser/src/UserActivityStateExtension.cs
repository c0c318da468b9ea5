/*
 * Maps each UserActivityState to a display alias, with D_N_D becoming "DnD"; a value outside the
 * four, such as a cast integer, returns an empty string.
 */
namespace RaldaVio.User
{
    public static class UserActivityStateExtension
    {
        public static string ToAlias(this UserActivityState activityState)
        {
            switch (activityState) {
                case UserActivityState.INACTIVE: return "Inactive";
                case UserActivityState.ACTIVE: return "Active";
                case UserActivityState.AWAY: return "Away";
                case UserActivityState.D_N_D: return "DnD";
                default: return string.Empty;
            }
        }
    }
}
