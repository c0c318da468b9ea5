/*
 * Per-session karma summary: game mode, likes and dislikes received, time played, friends, tips,
 * and the total karma and its change as doubles.
 */
using RaldaVio.Common;
using System;

namespace RaldaVio.User
{
    [Serializable]
    public class KarmaSessionDTO
    {
        public GameMode GameMode { get; set; }
        public int LikeReceived { get; set; }
        public int DislikeReceived { get; set; }
        public TimeSpan TimePlayed { get; set; }
        public int FriendsMade { get; set; }
        public int TipsReceived { get; set; }
        public int TipsGiven { get; set; }
        public double TotalKarma { get; set; }
        public double KarmaChange { get; set; }
    }
}
