/*
 * One achievement entry: its type, an int value and a Hide flag; ToString prints them as
 * "[type|value|hide]".
 */
using System;

namespace RaldaVio.User.Achievements
{
    [Serializable]
    public class AchievementDTO
    {
        public AchievementType Achievement;
        public int Value;
        public bool Hide;
        public AchievementDTO() { }
        /// <summary>
        /// Hide defaults to false, so callers passing two arguments create visible entries.
        /// </summary>
        public AchievementDTO(AchievementType achievement, int value, bool hide = false)
        {
            Achievement = achievement;
            Value = value;
            Hide = hide;
        }

        public override string ToString()
        {
            return $"[{Achievement}|{Value}|{Hide}]";
        }
    }
}
