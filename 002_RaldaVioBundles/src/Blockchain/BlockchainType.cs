/*
 * Chain a world is minted on; Free is a world without a chain. The member name is the key of the
 * per-chain limits the server sends.
 */
namespace RaldaVio.Bundles.Blockchain
{
    public enum BlockchainType
    {
        None,
        Free,
        Ethereum,
        Solana,
        FTX,
        Polygon,
        CACHET_ADA
    }
}
