/*
 * Holds a Steam profile's fields as plain auto-properties; nothing here reads, converts or checks
 * them.
 */
using System;

namespace RaldaVio.User
{
    [Serializable]
    public class SteamUser
    {
        /// <summary>
        /// SteamId is kept as a string, not a number.
        /// </summary>
        public string SteamId { get; set; }
        public int CommunityVisibilityState { get; set; }
        public int ProfileState { get; set; }
        public string PersonaName { get; set; }
        /// <summary>
        /// LastLogOff and TimeCreated are plain ints, not DateTime, so any conversion to a date
        /// happens in the caller.
        /// </summary>
        public int LastLogOff { get; set; }
        public int CommentPermission { get; set; }
        public string ProfileUrl { get; set; }
        public string Avatar { get; set; }
        public string AvatarMedium { get; set; }
        public string AvatarFull { get; set; }
        public int PersonaState { get; set; }
        public string RealName { get; set; }
        public string PrimaryClanid { get; set; }
        public int TimeCreated { get; set; }
        public int PersonaStateFlags { get; set; }
        public string GameExtraInfo { get; set; }
        public string GameId { get; set; }
        /// <summary>
        /// Location comes as two string codes and a numeric city id.
        /// </summary>
        public string LocCountryCode { get; set; }
        public string LocStateCode { get; set; }
        public int LocCityId { get; set; }
    }
}
