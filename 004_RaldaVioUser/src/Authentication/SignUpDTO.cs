/*
 * Sign-up payload; InviteCode here is a plain string, not the InviteCode class of this namespace.
 */
using System;

namespace RaldaVio.User.Authentication
{
    [Serializable]
    public class SignUpDTO
    {
        public string UserName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string NickName { get; set; }
        public string InviteCode { get; set; }
    }
}
