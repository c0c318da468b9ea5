/*
 * Groups a user's cube balance, karma and achievements; GetKarma wraps only KarmaPoints, leaving
 * the like and dislike counts at zero.
 */
using RaldaVio.User.Achievements;
using System;

namespace RaldaVio.User
{
    [Serializable]
    public class ExtraAccountDetails
    {
        public decimal CubeBalance;
        public float KarmaPoints;
        public AchievementsDTO Achievements;

        public UserKarma GetKarma()
        {
            return new UserKarma() { Points = KarmaPoints };
        }
    }
}
