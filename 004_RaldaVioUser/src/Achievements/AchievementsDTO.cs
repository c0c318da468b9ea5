/*
 * Wraps a list of a user's achievements and looks them up by type or by list position, treating a
 * null list and an empty list the same way.
 */
using RaldaVio.Helpers;
using System;
using System.Collections.Generic;

namespace RaldaVio.User.Achievements
{
    [Serializable]
    public class AchievementsDTO
    {
        public List<AchievementDTO> UserAchievements;

        public AchievementDTO this[AchievementType achievement]
        {
            get
            {
                if (IsEmpty())
                    return null;

                return GetAchievement(achievement);
            }
        }
        /// <summary>
        /// Indexes by list position, not by AchievementType value; an out-of-range index throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public AchievementDTO this[int id]
        {
            get
            {
                if (IsEmpty())
                    return null;
                return UserAchievements[id];
            }
        }

        public bool IsEmpty()
            => UserAchievements == null || !(UserAchievements.Count > 0);

        public int GetCount()
        {
            if (IsEmpty())
                return 0;
            return UserAchievements.Count;
        }

        /// <summary>
        /// Creates the list when it is null or empty, then updates the first entry of that type or
        /// appends a new visible one; later duplicates stay untouched.
        /// </summary>
        public void SetAchivementValue(AchievementType key, int value)
        {
            if (IsEmpty()) {
                UserAchievements = new List<AchievementDTO>();
            }

            var achievment = GetAchievement(key);
            if (achievment == null) {
                UserAchievements.Add(new AchievementDTO(key, value));
            }
            else {
                achievment.Value = value;
            }
        }

        /// <summary>
        /// Find returns the first match, or null when there is none.
        /// </summary>
        public AchievementDTO GetAchievement(AchievementType achievement)
        {
            if (IsEmpty())
                return null;
            return UserAchievements?.Find(x => x.Achievement == achievement);
        }

        public override string ToString()
        {
            return SerializeHelper.SerializeObject(this);
        }
    }
}
