/*
 * Answers quota questions about a creator's world-creation limits: which blockchain types have a
 * positive max count, whether only the free quota is available, and the current count and max for
 * a chosen type and size. The free quota is one FreeLimitations object. Paid quotas come from
 * Paid's entries, each pairing a chain type with a list of WorldSizeInfo. Several public methods
 * apply the same rules under different names. GetOwnedTokens flattens the paid entries into
 * WorldTypeObject tokens and brings a caller's list in line with them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Blockchain;
using RaldaVio.Bundles.Worlds;

namespace RaldaVio.SDK.Validation
{
    /// <summary>
    /// Holds one free quota and per-chain paid quotas split by world size. Either part may be null,
    /// and every method except GetOwnedTokens treats a null part as having no quota.
    /// </summary>
    [Serializable]
    public class WorldLimitations
    {
        public FreeLimitations Free;
        public PaidLimitations Paid;

        /// <summary>
        /// Builds the list fresh on each call. Free comes first, then paid types in entry order.
        /// For example, Free.MaxCount 2 and one entry of type T with sizes whose MaxCount values
        /// are 0 and 5 give [Free, T].
        /// </summary>
        public List<BlockchainType> GetUsedBlockchainTypes()
        {
            var usedTypes = new List<BlockchainType>();

            // Only MaxCount decides inclusion. A quota that is fully used up, where Count equals
            // MaxCount, still counts as in use.
            if (this.Free != null && this.Free.MaxCount > 0)
            {
                usedTypes.Add(BlockchainType.Free);
            }

            if (this.Paid != null && this.Paid.Entries != null)
            {
                foreach (var paidEntry in this.Paid.Entries)
                {
                    // Null entries and entries without a size list are skipped rather than
                    // throwing.
                    if (paidEntry?.Sizes == null)
                    {
                        continue;
                    }

                    // One size with a positive MaxCount is enough. A type is added once per
                    // qualifying entry, so two entries with the same type put it in the list
                    // twice.
                    if (paidEntry.Sizes.Any((WorldSizeInfo s) => s.MaxCount > 0))
                    {
                        usedTypes.Add(paidEntry.Type);
                    }
                }
            }

            return usedTypes;
        }

        /// <summary>
        /// Returns true only when Free has a positive MaxCount and no paid size anywhere has one.
        /// For example, Free.MaxCount 3 with all paid MaxCount values at 0 gives true. A null Free
        /// gives false, even if there are no paid entries.
        /// </summary>
        public bool HasOnlyFreeUsage()
        {
            if (this.Free == null || this.Free.MaxCount <= 0)
            {
                return false;
            }

            if (this.Paid != null && this.Paid.Entries != null)
            {
                foreach (var paidEntry in this.Paid.Entries)
                {
                    if (paidEntry?.Sizes == null)
                    {
                        continue;
                    }

                    // A single positive paid size is enough to rule out free-only usage, so the
                    // loop stops early.
                    if (paidEntry.Sizes.Any((WorldSizeInfo s) => s.MaxCount > 0))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the current count and the max for one type. Free reads Free directly and ignores
        /// selectedIndexForSize. Every other type asks Paid for the size selected by the index.
        /// </summary>
        public (int WorldCount, int MaxCount) GetWorldUsage(BlockchainType blockchainType, int selectedIndexForSize)
        {
            switch (blockchainType)
            {
                case BlockchainType.Free:
                {
                    if (Free != null)
                    {
                        var limitations = Free;
                        return (limitations.Count, limitations.MaxCount);
                    }

                    break;
                }
                default:
                {
                    if (Paid != null)
                    {
                        // How the index maps to a size, and what comes back for an unknown type,
                        // is decided by Paid.GetWorldSizeInfo.
                        var paidSizes = Paid.GetWorldSizeInfo(blockchainType, selectedIndexForSize);
                        return (paidSizes.Count, paidSizes.MaxCount);
                    }

                    break;
                }
            }

            // This is reached only when the part the type needs is null, so a missing quota reads
            // as zero of zero.
            return (0, 0);
        }

        /// <summary>
        /// Builds one token per paid entry size, in entry order and then size order. It returns
        /// true when the caller's list already matches. Otherwise it points ownedTokens at the new
        /// list and returns false. The caller's list must not be null, because SequenceEqual is
        /// called on it.
        /// </summary>
        public bool GetOwnedTokens(ref List<WorldTypeObject> ownedTokens)
        {

            List<BlockchainWorldSizeEntry> paidEntries = Paid?.Entries;
            List<WorldTypeObject> allOwnedToken = new List<WorldTypeObject>();
            if (paidEntries != null)
            {

                foreach (BlockchainWorldSizeEntry paidEntry in paidEntries)
                {
                    BlockchainType type = paidEntry.Type;
                    // Every size becomes a token whatever its MaxCount, unlike the type listings,
                    // which skip sizes with no quota.
                    foreach (WorldSizeInfo size in paidEntry.Sizes)
                    {
                        allOwnedToken.Add(new WorldTypeObject(type, WorldSizeTypeHelper.ConvertToBase(type, size.SizeInt)));
                    }
                }
            }

            // The comparison goes element by element in order, using WorldTypeObject's equality.
            // The same tokens in a different order count as a change.
            bool tokenEquals = ownedTokens.SequenceEqual(allOwnedToken);
            if (!tokenEquals)
            {
                // Only the reference is swapped. The caller's old list object is left unmodified.
                ownedTokens = allOwnedToken;
            }

            return tokenEquals;
        }

        /// <summary>
        /// Gives the same result as GetWorldUsage, but as an unnamed tuple of count and max.
        /// </summary>
        public (int, int) GetWorldCounts(BlockchainType blockchainType, int selectedIndexForSize)
        {
            switch (blockchainType)
            {
                case BlockchainType.Free:
                {
                    if (Free != null)
                    {
                        return (Free.Count, Free.MaxCount);
                    }

                    break;
                }
                default:
                {
                    if (Paid != null)
                    {
                        WorldSizeInfo paidSizes = Paid.GetWorldSizeInfo(blockchainType, selectedIndexForSize);
                        return (paidSizes.Count, paidSizes.MaxCount);
                    }

                    break;
                }
            }

            return (0, 0);
        }

        /// <summary>
        /// Uses the same inclusion rule and order as GetUsedBlockchainTypes: Free if its MaxCount
        /// is positive, then each entry with any positive size MaxCount.
        /// </summary>
        public List<BlockchainType> GetActiveBlockchainTypes()
        {
            List<BlockchainType> list = new List<BlockchainType>();
            if (Free != null && Free.MaxCount > 0)
            {
                list.Add(BlockchainType.Free);
            }

            if (Paid != null && Paid.Entries != null)
            {
                foreach (BlockchainWorldSizeEntry entry in Paid.Entries)
                {
                    if (entry?.Sizes != null && entry.Sizes.Any((WorldSizeInfo s) => s.MaxCount > 0))
                    {
                        list.Add(entry.Type);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Gives the same count-and-max lookup as GetWorldUsage, and (0, 0) when the needed part is
        /// null.
        /// </summary>
        public (int, int) GetUsageForType(BlockchainType blockchainType, int selectedIndexForSize)
        {
            switch (blockchainType)
            {
                case BlockchainType.Free:
                {
                    if (Free != null)
                    {
                        return (Free.Count, Free.MaxCount);
                    }

                    break;
                }
                default:
                {
                    if (Paid != null)
                    {
                        WorldSizeInfo paidSizes = Paid.GetWorldSizeInfo(blockchainType, selectedIndexForSize);
                        return (paidSizes.Count, paidSizes.MaxCount);
                    }

                    break;
                }
            }

            return (0, 0);
        }

        /// <summary>
        /// Gives the same count-and-max lookup as GetWorldUsage, with Free ignoring
        /// selectedIndexForSize.
        /// </summary>
        public (int, int) GetWorldUsageCounts(BlockchainType blockchainType, int selectedIndexForSize)
        {
            switch (blockchainType)
            {
                case BlockchainType.Free:
                {
                    if (Free != null)
                    {
                        return (Free.Count, Free.MaxCount);
                    }

                    break;
                }
                default:
                {
                    if (Paid != null)
                    {
                        WorldSizeInfo paidSizes = Paid.GetWorldSizeInfo(blockchainType, selectedIndexForSize);
                        return (paidSizes.Count, paidSizes.MaxCount);
                    }

                    break;
                }
            }

            return (0, 0);
        }

        /// <summary>
        /// Uses the same rule as GetUsedBlockchainTypes, and a repeated type across entries appears
        /// again.
        /// </summary>
        public List<BlockchainType> GetBlockchainTypesInUse()
        {
            List<BlockchainType> list = new List<BlockchainType>();
            if (Free != null && Free.MaxCount > 0)
            {
                list.Add(BlockchainType.Free);
            }

            if (Paid != null && Paid.Entries != null)
            {
                foreach (BlockchainWorldSizeEntry entry in Paid.Entries)
                {
                    if (entry?.Sizes != null && entry.Sizes.Any((WorldSizeInfo s) => s.MaxCount > 0))
                    {
                        list.Add(entry.Type);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Uses the same rule and order as GetUsedBlockchainTypes.
        /// </summary>
        public List<BlockchainType> CollectUsedBlockchainTypes()
        {
            List<BlockchainType> list = new List<BlockchainType>();
            if (Free != null && Free.MaxCount > 0)
            {
                list.Add(BlockchainType.Free);
            }

            if (Paid != null && Paid.Entries != null)
            {
                foreach (BlockchainWorldSizeEntry entry in Paid.Entries)
                {
                    if (entry?.Sizes != null && entry.Sizes.Any((WorldSizeInfo s) => s.MaxCount > 0))
                    {
                        list.Add(entry.Type);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Uses the same rule and order as GetUsedBlockchainTypes.
        /// </summary>
        public List<BlockchainType> ListUsedBlockchainTypes()
        {
            List<BlockchainType> list = new List<BlockchainType>();
            if (Free != null && Free.MaxCount > 0)
            {
                list.Add(BlockchainType.Free);
            }

            if (Paid != null && Paid.Entries != null)
            {
                foreach (BlockchainWorldSizeEntry entry in Paid.Entries)
                {
                    if (entry?.Sizes != null && entry.Sizes.Any((WorldSizeInfo s) => s.MaxCount > 0))
                    {
                        list.Add(entry.Type);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Gives the same lookup as GetWorldUsage, with named tuple elements.
        /// </summary>
        public (int WorldCount, int MaxCount) GetSizeUsage(BlockchainType blockchainType, int selectedIndexForSize)
        {
            switch (blockchainType)
            {
                case BlockchainType.Free:
                {
                    if (Free != null)
                    {
                        var limitations = Free;
                        return (limitations.Count, limitations.MaxCount);
                    }

                    break;
                }
                default:
                {
                    if (Paid != null)
                    {
                        var paidSizes = Paid.GetWorldSizeInfo(blockchainType, selectedIndexForSize);
                        return (paidSizes.Count, paidSizes.MaxCount);
                    }

                    break;
                }
            }

            return (0, 0);
        }
    }
}
