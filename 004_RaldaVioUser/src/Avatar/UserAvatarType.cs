/*
 * DORRANIX is 0, CUSTOM is 1 and SOLANA is 3; value 2 has no name.
 */
using Newtonsoft.Json;
using System;

namespace RaldaVio.User.Avatar
{
    [Serializable]
    public enum UserAvatarType
    {
        DORRANIX, CUSTOM, SOLANA = 3
    }
}
