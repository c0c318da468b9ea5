/*
 * Two values; Male is 0 and so is the default of an unset field.
 */
using System;

namespace RaldaVio.User
{
    [Serializable]
    public enum GenderType
    {
        Male,
        Female
    }
}
