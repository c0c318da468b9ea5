/*
 * Accumulates minutes played in XR and non-XR mode as two int counters and formats them as text.
 * AddTime routes minutes by GameMode, defaulting to XR. SpentTimeToString and AllTime use the
 * compact unpadded format, while ConvertTime uses the zero-padded one, and ToString joins XR,
 * non-XR and total with pipes.
 */
using RaldaVio.Common;
using System;

namespace RaldaVio.User
{
    [Serializable]
    public class SpendTimeInGame
    {
        public int InXR;
        public int InNonXR;

        /// <summary>
        /// Game modes other than XR and NonXR are ignored and add nothing.
        /// </summary>
        public void AddTime(int minutes, GameMode gameMode = GameMode.XR)
        {
            switch (gameMode) {
                case GameMode.XR: InXR += minutes; break;
                case GameMode.NON_XR: InNonXR += minutes; break;
            }
        }
        /// <summary>
        /// Only whole minutes count: a 90-second span adds 1.
        /// </summary>
        public void AddTime(TimeSpan minutes, GameMode gameMode = GameMode.XR)
        {
            switch (gameMode) {
                case GameMode.XR: InXR += (int)minutes.TotalMinutes; break;
                case GameMode.NON_XR: InNonXR += (int)minutes.TotalMinutes; break;
            }
        }

        /// <summary>
        /// Returns "none" for any mode other than XR or NonXR.
        /// </summary>
        public string SpentTimeToString(GameMode gameMode)
        {
            switch (gameMode) {
                case GameMode.XR: return ConvertMinutes(InXR);
                case GameMode.NON_XR: return ConvertMinutes(InNonXR);
            }
            return "none";
        }
        public string AllTime()
            => ConvertMinutes(InXR + InNonXR);

        /// <summary>
        /// For modes other than XR or NonXR, returns the fixed text "00h:00m".
        /// </summary>
        public string ConvertTime(GameMode gameMode)
        {
            switch (gameMode) {
                case GameMode.XR: return Convert(InXR);
                case GameMode.NON_XR: return Convert(InNonXR);
            }
            return "00h:00m";
        }
        /// <summary>
        /// Splits minutes into days of 1440, then hours and minutes, dropping zero days or hours:
        /// 1500 gives "1d:1h:0m", and 1445 gives "1d:5m" with the hour part left out.
        /// </summary>
        private string ConvertMinutes(int minutes)
        {
            int totalDays = minutes / 1440;
            int remainingMinutes = minutes % 1440;
            int totalHours = remainingMinutes / 60;
            int remainingMinute = remainingMinutes % 60;

            string formattedTime = "";

            if (totalDays > 0) {
                formattedTime += $"{totalDays}d:";
            }

            if (totalHours > 0) {
                formattedTime += $"{totalHours}h:";
            }

            formattedTime += $"{remainingMinute}m";

            return formattedTime;
        }
        /// <summary>
        /// Pads each part to two digits and keeps hours whenever days are shown: 1445 gives
        /// "01d:00h:05m", and 5 gives "05m".
        /// </summary>
        private string Convert(int time)
        {
            TimeSpan timeSpan = TimeSpan.FromMinutes(time);

            int totalDays = (int)timeSpan.TotalDays;
            int hours = timeSpan.Hours;
            int minutes = timeSpan.Minutes;

            string formattedTime = "";

            if (totalDays > 0) {
                formattedTime += $"{totalDays:D2}d:";
            }

            if (hours > 0 || totalDays > 0) {
                formattedTime += $"{hours:D2}h:";
            }

            formattedTime += $"{minutes:D2}m";

            return formattedTime;
        }

        public override string ToString()
        {
            return $"{SpentTimeToString(GameMode.XR)}|{SpentTimeToString(GameMode.NON_XR)}|{AllTime()}";
        }
        public string ToDetailString()
        {
            return $"Spent time in XR: {SpentTimeToString(GameMode.XR)}" +
                $"\nSpent time in NonXR: {SpentTimeToString(GameMode.NON_XR)}" +
                $"\nTotal time spent in the game: {AllTime()}";
        }
    }
}
