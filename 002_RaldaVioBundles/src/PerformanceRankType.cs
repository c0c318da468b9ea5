/*
 * Performance rank of a bundle or of one validation rule, from the lightest to the heaviest.
 */
namespace RaldaVio.Bundles
{
    public enum PerformanceRankType
    {
        Efficient,
        Balanced,
        Unoptimized,
        Heavy
    }
}
