/*
 * Carries only the temporary token; TwoFactorLoginModel extends it with the code.
 */
using System;

namespace RaldaVio.User.Authentication
{
    [Serializable]
    public class TwoFactorTokenModel
    {
        public string TemporaryToken;
    }
}
