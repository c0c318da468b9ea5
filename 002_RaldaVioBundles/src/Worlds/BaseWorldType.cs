/*
 * Chain-neutral world size tier, listed from the smallest. The tier members carry the same names
 * as the chains' own size enums, which WorldSizeTypeHelper matches by name.
 */
namespace RaldaVio.Bundles.Worlds
{
    public enum BaseWorldType
    {
        NONE,
        Free,
        Token1,
        POL,
        S,
        S_FE,
        M,
        M_FE,
        XL,
        XL_FE,
        MORE_MAX,
        EightKm,
        Beta,
        Beta_ADA
    }
}
