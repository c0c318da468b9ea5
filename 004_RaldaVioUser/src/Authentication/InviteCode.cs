/*
 * An invite code string with its Activeted flag, and no logic.
 */
using System;

namespace RaldaVio.User.Authentication
{
    [Serializable]
    public class InviteCode
    {
        public string Code { get; set; }
        public bool Activeted { get; set; }
    }
}
