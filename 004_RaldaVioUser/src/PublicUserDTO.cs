/*
 * Two public strings, a profile image URL and a nick name, with no logic.
 */
using System;

namespace RaldaVio.User
{
    [Serializable]
    public class PublicUserDTO
    {
        public string ProfileImageUrl;
        public string NickName;
    }
}
