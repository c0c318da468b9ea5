/*
 * Turns the transfer form of the quotas into WorldLimitations. Free is passed through as the same
 * object, and the paid part is converted by PaidLimitationsDTO, with null staying null. Convert
 * and ToWorldLimitations build identical results. WorldSizeInfo holds one world size's label,
 * numeric size, current count and max count.
 */
using System;
using RaldaVio.Bundles.Blockchain;

namespace RaldaVio.SDK.Validation
{
    [Serializable]
    public class WorldLimitationsDTO
    {
        public FreeLimitations FreeLimitations;
        public PaidLimitationsDTO PaidLimitations;
        public WorldLimitations Convert()
        {
            return new WorldLimitations
            {
                Free = FreeLimitations,
                Paid = PaidLimitations?.ConvertToPaidLimitations(),
            };
        }

        public WorldLimitations ToWorldLimitations()
        {
            return new WorldLimitations
            {
                Free = FreeLimitations,
                Paid = PaidLimitations?.ConvertToPaidLimitations(),
            };
        }
    }

    [Serializable]
    public class WorldSizeInfo
    {
        public WorldSizeInfo(int sizeInt, string size, int count, int maxCount)
        {
            SizeInt = sizeInt;
            Size = size;
            Count = count;
            MaxCount = maxCount;
        }

        /// <summary>
        /// Each read creates a new zeroed instance with an empty label, so changing one never
        /// affects later reads.
        /// </summary>
        public static WorldSizeInfo Default { get => new WorldSizeInfo(0,"",0,0); }

        public int SizeInt;
        public string Size;
        public int Count;
        public int MaxCount;
    }
}
