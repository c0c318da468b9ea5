/*
 * Steam sign-in payload: a ticket string and a nickname.
 */
using System;

namespace RaldaVio.User.Authentication.Steam
{
    [Serializable]
    public class SteamLoginModel
    {
        public string Ticket { get; set; }
        public string Nickname { get; set; }
    }
}
