/*
 * Carries only a guest's user name, which SignedUserInfo reads for guest sign-ins.
 */
using System;

namespace RaldaVio.User
{
    [Serializable]
    public class GuestUserDTO
    {
        public string UserName { get; set; }
    }
}
