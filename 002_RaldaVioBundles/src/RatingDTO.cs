/*
 * Average rating value together with the number of voters behind it.
 */
using System;

namespace RaldaVio.Bundles
{
    [Serializable]
    public class RatingDTO
    {
        public float Value;
        public int VotersCount;
    }
}
