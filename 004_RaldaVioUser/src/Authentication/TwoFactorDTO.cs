/*
 * Two-factor settings: SMS and authenticator flags, the phone number used, and a token.
 */
using System;

namespace RaldaVio.User.Authentication
{
    [Serializable]
    public class TwoFactorDTO
    {
        public bool IsSMSEnabled;
        public bool IsAuthenticatorConnected;
        public string PhoneNumberForTwoFactor;
        public string Token;
    }
}
