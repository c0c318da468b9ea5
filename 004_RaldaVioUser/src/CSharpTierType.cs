/*
 * Blocked is 0 and is also what TokenHelper.GetCSharpTier falls back to for unreadable tokens.
 */
using System;

namespace RaldaVio.User
{
    [Serializable]
    public enum CSharpTierType
    {
        Blocked,
        Restricted,
        Unrestricted,
        FullyUnlocked,
    }
}
