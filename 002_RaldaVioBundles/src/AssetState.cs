/*
 * Server-side state of a bundle; BlockedSpawn refuses access to it.
 */
namespace RaldaVio.Bundles
{
    public enum AssetState
    {
        None,
        BlockedSpawn
    }
}
