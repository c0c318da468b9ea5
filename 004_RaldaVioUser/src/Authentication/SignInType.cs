/*
 * NONE is 0, so a new SignedUserInfo starts signed out and empty.
 */
using System;

namespace RaldaVio.User.Authentication
{
    [Serializable]
    public enum SignInType
    {
        NONE,
        DORRANIX_USER,
        DORRANIX_GUEST,
        STEAM_USER
    }
}
