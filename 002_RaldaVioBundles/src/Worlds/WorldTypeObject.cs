/*
 * Pairs a chain with a chain-neutral tier; GetWorldSize maps it back to the chain's own integer by
 * member name, giving 0 when that chain lacks the tier.
 */
using RaldaVio.Bundles.Blockchain;
using System;

namespace RaldaVio.Bundles.Worlds
{
    [Serializable]
    public struct WorldTypeObject
    {
        public BlockchainType BlockchainType;
        public BaseWorldType WorldType;
        
        public WorldTypeObject(BlockchainType blockchainType, BaseWorldType worldType)
        {
            BlockchainType = blockchainType;
            WorldType = worldType;
        }

        public int GetWorldSize()
        {
            return WorldSizeTypeHelper.ConvertToSize(BlockchainType, WorldType);
        }
    }
}
