/*
 * Same two fields as PublicUserDTO: a profile image URL and a nick name.
 */
using System;

namespace RaldaVio.User
{
    [Serializable]
    public class UserViewDTO
    {
        public string ProfileImageUrl;
        public string NickName;
    }
}
