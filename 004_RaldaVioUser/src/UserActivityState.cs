/*
 * Four states; INACTIVE is 0, the default for an unset field.
 */
using System;

namespace RaldaVio.User
{
    [Serializable]
    public enum UserActivityState
    {
        INACTIVE,
        ACTIVE,
        AWAY,
        D_N_D
    }
}
