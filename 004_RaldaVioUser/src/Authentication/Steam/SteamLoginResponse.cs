/*
 * Holds only the token returned for a Steam sign-in.
 */
using System;

namespace RaldaVio.User.Authentication.Steam
{
    [Serializable]
    public class SteamLoginResponse
    {
        public string Token { get; set; }
    }
}
