/*
 * Lists four periods; CurrentSession comes first with value 0, the default.
 */
using System;

namespace RaldaVio.User
{
    [Serializable]
    public enum KarmaStatsPeriod
    {
        CurrentSession,
        Today,
        Week,
        Month
    }
}
