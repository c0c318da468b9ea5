/*
 * Plain user record with id, token, nick name, verification and developer flags, and karma.
 */
using System;

namespace RaldaVio.User
{
    [Serializable]
    public class SDKUserDTO
    {
        public string Id;
        public string Token;
        public string NickName;
        public bool Verified;
        public bool Developer;
        public UserKarma Karma;
    }
}
