/*
 * Adds the entered code and its TwoFactorType to the inherited TemporaryToken.
 */
using System;

namespace RaldaVio.User.Authentication
{
    [Serializable]
    public class TwoFactorLoginModel : TwoFactorTokenModel
    {
        public string Code;
        public TwoFactorType Type;
    }
}
