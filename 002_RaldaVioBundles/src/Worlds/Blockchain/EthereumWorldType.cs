/*
 * World size tiers per chain. A tier's value is its size in mebibytes and the tiers ascend;
 * WorldSizeTypeHelper matches them with BaseWorldType by member name.
 */
namespace RaldaVio.Bundles.Worlds.Blockchain
{
    public enum EthereumWorldType
    {
        NONE = 0,
        POL = 50,
        S = 100,
        S_FE = 200,
        M = 300,
        M_FE = 500,
        XL = 1000,
        XL_FE = 1500,
        MORE_MAX = 2000
    }

    public enum SolanaWorldType
    {
    }

    public enum FTXWorldType
    {
    }
}
