/*
 * World subcategory, tag bits (read from AssetBundleDTO.Tags) and what happens when the player
 * falls below the respawn height.
 */
using System;

namespace RaldaVio.Bundles.Worlds
{
    public enum WorldsSubcategoryType
    {
        Normal
    }

    [Flags]
    public enum WorldsTagType : ulong
    {
    }

    public enum RespawningBehaviorType
    {
        RespawnAtSpawnPoint,
        DisableRespawnHeightChecking
    }
}
