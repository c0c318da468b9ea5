/*
 * Combinable bit flags: None is zero, the other three distinct single bits.
 */
using System;

namespace RaldaVio.Helpers
{
    [Serializable]
    [Flags]
    public enum ComponenetsPlace
    {
        None = 0,
        Self = 1,
        Parents = 2,
        Childrens = 4
    }
}
