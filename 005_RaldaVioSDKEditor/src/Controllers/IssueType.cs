/*
 * Serializable two-level issue severity; Error has the higher value, 1.
 */
using System;

namespace RaldaVio.SDK.Editor.Controllers
{
    [Serializable]
    public enum IssueType
    {
        Warning = 0,
        Error = 1,
    }
}
