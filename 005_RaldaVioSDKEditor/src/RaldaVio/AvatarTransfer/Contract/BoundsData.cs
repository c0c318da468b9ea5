/*
 * Serializable box stored as a center point plus extents, each a Vector3Data.
 */
using System;

namespace RaldaVio.AvatarTransfer.Contract
{
    [Serializable]
    internal struct BoundsData
    {
        public Vector3Data Center;
        public Vector3Data Extents;
    }
}
