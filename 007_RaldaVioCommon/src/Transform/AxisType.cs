/*
 * Axis directions: 1 to 3 are X, Y and Z, and 4 to 6 are their inverses; 0 names none.
 */
using System;

namespace RaldaVio.Common.Transform
{
    [Serializable]
    public enum AxisType
    {
        X = 1,
        Y = 2,
        Z = 3,
        InverseX = 4,
        InverseY = 5,
        InverseZ = 6
    }
}
