/*
 * Values start at 1, so 0, the default of an unset field, matches no name.
 */
using System;

namespace RaldaVio.User.Achievements
{
    [Serializable]
    public enum AchievementType
    {
        CUSTOM_AVATAR = 1,
        PARCELS = 2,
        /// <summary>
        /// Counts on from PARCELS: WORLDS is 3, and JAIL_TIME ends the list at 18.
        /// </summary>
        WORLDS,
        ADMIN,
        CAR,
        KAYAK,
        TIME_IN_DORRANIX,
        RACE_PLACE,
        ANNIHILATOR_PLACE,
        SDK,
        CUBE,
        S_WORLD,
        M_WORLD,
        XL_WORLD,
        VERIFIED,
        VERIFIED_PLUS,
        VERIFIED_SELLER,
        JAIL_TIME
    }
}
