/*
 * Converts between byte lengths, per-chain world size tiers and the chain-neutral BaseWorldType. A
 * tier's integer value is read as a count of mebibytes, and LengthToSize puts a byte length into
 * the first tier, in a fixed order, whose range holds it. The ConvertTo methods translate tiers
 * between a chain's own enum and BaseWorldType by matching member names, so the integer values can
 * differ between chains as long as the names line up.
 */
using RaldaVio.Bundles.Blockchain;
using RaldaVio.Bundles.Worlds;
using RaldaVio.Bundles.Worlds.Blockchain;
using System;
using UnityEngine;

namespace RaldaVio.Bundles
{
    public static class WorldSizeTypeHelper
    {
        public const int WORLD_BUNDLE_FREE_SIZE = 100;
        public const int WORLD_BUNDLE_VERIFIED_FREE_SIZE = 300;
        public const int WORLD_BUNDLE_MAX_SIZE = 1500;

        /// <summary>
        /// Reads the tier's integer value as mebibytes; for example, a value of 2 gives 2 * 1024 *
        /// 1024 = 2,097,152 bytes.
        /// </summary>
        public static long SizeToLength(this EthereumWorldType size)
        {
            return (int)size * 1024 * 1024;
        }

        /// <summary>
        /// Tests the tiers in a fixed order, each pair forming a range from the previous tier's
        /// byte length (exclusive) to its own (inclusive), and returns the first range that holds
        /// the length. Anything past XL_FE becomes MORE_MAX, and anything at or below NONE's length
        /// matches no range and returns NONE.
        /// </summary>
        public static EthereumWorldType LengthToSize(long length)
        {
            if (IsRangeContainsValue(EthereumWorldType.NONE, EthereumWorldType.S, length))
            {
                return EthereumWorldType.S;
            }
            else if (IsRangeContainsValue(EthereumWorldType.S, EthereumWorldType.S_FE, length))
            {
                return EthereumWorldType.S_FE;
            }
            else if (IsRangeContainsValue(EthereumWorldType.S_FE, EthereumWorldType.M, length))
            {
                return EthereumWorldType.M;
            }
            else if (IsRangeContainsValue(EthereumWorldType.M, EthereumWorldType.M_FE, length))
            {
                return EthereumWorldType.M_FE;
            }
            else if (IsRangeContainsValue(EthereumWorldType.M_FE, EthereumWorldType.XL, length))
            {
                return EthereumWorldType.XL;
            }
            else if (IsRangeContainsValue(EthereumWorldType.XL, EthereumWorldType.XL_FE, length))
            {
                return EthereumWorldType.XL_FE;
            }
            else if (length > SizeToLength(EthereumWorldType.XL_FE))
            {
                return EthereumWorldType.MORE_MAX;
            }
            else
            {
                return EthereumWorldType.NONE;
            }
        }

        /// <summary>
        /// A length exactly equal to min's byte count is excluded and one equal to max's byte count
        /// is included, so a boundary length always lands in the lower tier.
        /// </summary>
        public static bool IsRangeContainsValue(EthereumWorldType min, EthereumWorldType max, long value)
        {
            return value > SizeToLength(min) && value <= SizeToLength(max);
        }

        /// <summary>
        /// Casts the raw size to the chain's own enum, takes its member name and parses that name
        /// as a BaseWorldType. An unhandled chain leaves the name empty and yields NONE, as does a
        /// name that BaseWorldType lacks.
        /// </summary>
        public static BaseWorldType ConvertToBase(this BlockchainType blockchainType, int worldSize)
        {
            var type = string.Empty;
            var returnValue = BaseWorldType.NONE;

            switch (blockchainType)
            {
                case BlockchainType.Ethereum:
                    type = ((EthereumWorldType)worldSize).ToString();
                    break;
                case BlockchainType.Solana:
                    type = ((SolanaWorldType)worldSize).ToString();
                    break;
                case BlockchainType.FTX:
                    type = ((FTXWorldType)worldSize).ToString();
                    break;
            }

            if (string.IsNullOrEmpty(type))
            {
                return returnValue;
            }

            if (!Enum.TryParse(type, out returnValue) || !Enum.IsDefined(typeof(BaseWorldType), type))
            {
                return BaseWorldType.NONE;
            }

            return returnValue;
        }

        /// <summary>
        /// Accepts the size as decimal text; null, empty or non-numeric text gives NONE before any
        /// chain lookup.
        /// </summary>
        public static BaseWorldType ConvertToBase(this BlockchainType blockchainType, string size)
        {
            if (string.IsNullOrEmpty(size))
            {
                return BaseWorldType.NONE;
            }

            var sizeValue = 0;

            if (!Int32.TryParse(size, out sizeValue))
            {
                return BaseWorldType.NONE;
            }

            return blockchainType.ConvertToBase(sizeValue);
        }

        /// <summary>
        /// Inverse of ConvertToBase: parses the base tier's name in the chain's enum and returns
        /// that member's integer, or 0 when the chain is unhandled or the name is missing there.
        /// </summary>
        public static int ConvertToSize(this BlockchainType blockchainType, BaseWorldType worldType)
        {
            switch (blockchainType)
            {
                case BlockchainType.Ethereum:
                    if (Enum.TryParse(worldType.ToString(), out EthereumWorldType ethType))
                    {
                        return (int)ethType;
                    }
                    break;
                case BlockchainType.Solana:
                    if (Enum.TryParse(worldType.ToString(), out SolanaWorldType solType))
                    {
                        return (int)solType;
                    }
                    break;
                case BlockchainType.FTX:
                    if (Enum.TryParse(worldType.ToString(), out FTXWorldType ftxType))
                    {
                        return (int)ftxType;
                    }
                    break;
                default:
                    return 0;
            }

            return 0;
        }
    }
}
