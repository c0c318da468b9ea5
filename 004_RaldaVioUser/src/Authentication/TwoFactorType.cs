/*
 * Three second-factor methods; BackupCode is 0 and so is the default.
 */
using System;

namespace RaldaVio.User.Authentication
{
    [Serializable]
    public enum TwoFactorType
    {
        BackupCode,
        SMS,
        Authenticator
    }
}
