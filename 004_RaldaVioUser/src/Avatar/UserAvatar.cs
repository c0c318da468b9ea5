/*
 * Identifies a selected avatar by its type, avatar id and outfit id, and prints them in a
 * pipe-separated form or a multi-line form.
 */
using Newtonsoft.Json;
using System;

namespace RaldaVio.User.Avatar
{
    [Serializable]
    public class UserAvatar
    {
        public UserAvatarType Type;
        public string AvatarId;
        public string OutfitId;

        /// <summary>
        /// Null or empty ids print as "none", so the default avatar reads "DORRANIX|4|none".
        /// </summary>
        public override string ToString()
        {
            var avatarId = "none";
            if (!string.IsNullOrEmpty(AvatarId))
                avatarId = AvatarId;
            var outfitId = "none";
            if (!string.IsNullOrEmpty(OutfitId))
                outfitId = OutfitId;
            return $"{Type}|{avatarId}|{outfitId}";
        }
        public string ToDetailString()
        {
            var avatarId = "none";
            if (!string.IsNullOrEmpty(AvatarId))
                avatarId = AvatarId;
            var outfitId = "none";
            if (!string.IsNullOrEmpty(OutfitId))
                outfitId = OutfitId;
            return $"Type of avatar: {Type}" +
                $"\nId: {avatarId}" +
                $"\nOutfit: {outfitId}";
        }

        /// <summary>
        /// One shared, settable instance: changing its fields changes what every later reader of
        /// Default sees.
        /// </summary>
        [JsonIgnore]
        public static UserAvatar Default { get; set; } = new UserAvatar() { Type = UserAvatarType.DORRANIX, AvatarId = "4" };
    }
}
