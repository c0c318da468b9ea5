/*
 * Serializable status values, from Pending 0 through Completed 3, with Failed 4.
 */
using System;

namespace RaldaVio.SDK.Editor
{
    [Serializable]
    public enum StatusType
    {
        Pending = 0,
        Uploaded = 1,
        Validated = 2,
        Completed = 3,
        Failed = 4,
    }
}
