/*
 * Defines plain serializable result and limit types for validation and for world-size quotas.
 * PaidLimitationsDTO keeps per-blockchain world-size lists in a dictionary and copies them into
 * PaidLimitations as a list of entries. GetWorldSizeInfo then looks up a size by blockchain and
 * position, falling back to WorldSizeInfo.Default when none is found.
 */
using UnityEngine;

namespace RaldaVio.SDK.Validation
{
    /// <summary>
    /// Pairs a pass or fail flag with a message for a single check.
    /// </summary>
    [System.Serializable]
    public struct ConfigValidationResult
    {
        public bool Result;
        public string Message;

        public ConfigValidationResult(bool result, string message)
        {
            Result = result;
            Message = message;
        }
    }

    [System.Serializable]
    public struct CreditsResult
    {
        public int RulesCount;
        public int TotalUsedCreditsWithMultiplier;

        public CreditsResult(int rulesCount, int totalUsedCreditsWithMultiplier)
        {
            this.RulesCount = rulesCount;
            this.TotalUsedCreditsWithMultiplier = totalUsedCreditsWithMultiplier;
        }
    }

    [System.Serializable]
    public class ValidationDataItem
    {
        public int InfoType;
        public string Value;

        /// <summary>
        /// The empty constructor lets an item be created first and filled in field by field
        /// afterwards, as deserializers do.
        /// </summary>
        public ValidationDataItem() { }
        public ValidationDataItem(int infoType, string value)
        {
            this.InfoType = infoType;
            this.Value = value;
        }
    }

    [System.Serializable]
    public class FreeLimitations
    {
        public int Count;
        public int MaxCount;
        public long AvailableSize;
    }

    [System.Serializable]
    public class PaidLimitationsDTO
    {
        /// <summary>
        /// Starts out empty, so converting a fresh DTO gives a PaidLimitations with no entries.
        /// </summary>
        public System.Collections.Generic.Dictionary<RaldaVio.Bundles.Blockchain.BlockchainType, System.Collections.Generic.List<WorldSizeInfo>> WorldSizeBlockchainType = new System.Collections.Generic.Dictionary<RaldaVio.Bundles.Blockchain.BlockchainType, System.Collections.Generic.List<WorldSizeInfo>>();

        /// <summary>
        /// Copies each dictionary pair into an entry that gets a new Sizes list, so later changes
        /// to either list's membership do not affect the other. Entry order follows the
        /// dictionary's enumeration order. A null list value makes the List constructor throw
        /// ArgumentNullException.
        /// </summary>
        public PaidLimitations ConvertToPaidLimitations()
        {
            var result = new PaidLimitations();
            foreach (var kv in WorldSizeBlockchainType)
            {
                result.Entries.Add(new BlockchainWorldSizeEntry
                {
                    Type = kv.Key,
                    Sizes = new System.Collections.Generic.List<WorldSizeInfo>(kv.Value)
                });
            }
            return result;
        }

        /// <summary>
        /// Performs the same conversion as ConvertToPaidLimitations.
        /// </summary>
        public PaidLimitations ToPaidLimitations()
        {
            var result = new PaidLimitations();
            foreach (var kv in WorldSizeBlockchainType)
            {
                result.Entries.Add(new BlockchainWorldSizeEntry
                {
                    Type = kv.Key,
                    Sizes = new System.Collections.Generic.List<WorldSizeInfo>(kv.Value)
                });
            }
            return result;
        }

        /// <summary>
        /// Performs the same conversion as ConvertToPaidLimitations.
        /// </summary>
        public PaidLimitations CreatePaidLimitations()
        {
            var result = new PaidLimitations();
            foreach (var kv in WorldSizeBlockchainType)
            {
                result.Entries.Add(new BlockchainWorldSizeEntry
                {
                    Type = kv.Key,
                    Sizes = new System.Collections.Generic.List<WorldSizeInfo>(kv.Value)
                });
            }
            return result;
        }

        /// <summary>
        /// Performs the same conversion as ConvertToPaidLimitations.
        /// </summary>
        public PaidLimitations BuildPaidLimitations()
        {
            var result = new PaidLimitations();
            foreach (var kv in WorldSizeBlockchainType)
            {
                result.Entries.Add(new BlockchainWorldSizeEntry
                {
                    Type = kv.Key,
                    Sizes = new System.Collections.Generic.List<WorldSizeInfo>(kv.Value)
                });
            }
            return result;
        }
    }

    [System.Serializable]
    public class PaidLimitations
    {
        /// <summary>
        /// Unity's serializer does not handle Dictionary, so the per-blockchain sizes are kept here
        /// as a list of type-and-sizes entries.
        /// </summary>
        [SerializeField]
        public System.Collections.Generic.List<BlockchainWorldSizeEntry> Entries = new System.Collections.Generic.List<BlockchainWorldSizeEntry>();

        /// <summary>
        /// Returns WorldSizeInfo by blockchain type and order, or Default if not found.
        /// </summary>
        public WorldSizeInfo GetWorldSizeInfo(RaldaVio.Bundles.Blockchain.BlockchainType type, int order)
        {
            // A linear scan; only the first entry whose type matches is looked at.
            foreach (var entry in Entries)
            {
                if (entry.Type == type)
                {
                    // For example, with three sizes, order 2 returns the third one, while order 3
                    // falls through to Default. A null Sizes list also gives Default. A negative
                    // order passes this check, and the indexer then throws
                    // ArgumentOutOfRangeException.
                    if (entry.Sizes != null && order < entry.Sizes.Count)
                        return entry.Sizes[order];
                    // Stops at the first match even when its list is too short, so a later entry
                    // with the same type is never tried.
                    break;
                }
            }
            return WorldSizeInfo.Default;
        }
    }

    [System.Serializable]
    public class BlockchainWorldSizeEntry
    {
        public RaldaVio.Bundles.Blockchain.BlockchainType Type;
        public System.Collections.Generic.List<WorldSizeInfo> Sizes;
    }
}
