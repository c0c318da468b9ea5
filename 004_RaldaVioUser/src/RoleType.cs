/*
 * Flags with one bit per role, so combined roles OR together; for example, Admin | Dev is 5.
 */
using System;

namespace RaldaVio.User
{
    [Serializable]
    [Flags]
    public enum RoleType
    {
        None = 0,
        Admin = 1 << 0,
        User = 1 << 1,
        Dev = 1 << 2,
        Maintenance = 1 << 3,
        Moderator = 1 << 4,
        Watcher = 1 << 5,
    }
}
