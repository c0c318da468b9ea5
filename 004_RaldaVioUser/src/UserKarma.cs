/*
 * Holds karma points and like counts, and derives a level from every 100 points.
 */
using System;

namespace RaldaVio.User
{
    [Serializable]
    public class UserKarma
    {
        public float Points;
        public int LikeCount;
        public int DislikeCount;

        /// <summary>
        /// Truncates toward zero: 250 points give level 2, and -50 gives level 0.
        /// </summary>
        public int GetLvl()
            => (int)(Points / 100);
        /// <summary>
        /// Returns the remainder within the level, so 250 gives 50 and -50 gives -50.
        /// </summary>
        public float GetPercentOfLevel()
            => Points - (GetLvl() * 100);

        public override string ToString()
        {
            return $"{Points}|{GetLvl()}|{GetPercentOfLevel()}";
        }
        public string ToDetailString()
        {
            return $"Points: {Points}" +
                $"\nLvl: {GetLvl()}" +
                $"\nPercent of lvl: {GetPercentOfLevel()}";
        }
    }
}
