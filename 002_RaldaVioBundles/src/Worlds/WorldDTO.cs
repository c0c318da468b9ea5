/*
 * World-specific bundle record that adds chain, size tier and byte length, with helpers that
 * derive the base tier, the effective size and the tags.
 */
using RaldaVio.Bundles.Blockchain;
using RaldaVio.Common.SizeConvert;
using System;

namespace RaldaVio.Bundles.Worlds
{
    [Serializable]
    public class WorldDTO : AssetBundleDTO
    {
        // Common
        public WorldsSubcategoryType Subcategory;
        public int WorldSize;
        public long Length;
        public BlockchainType BlockchainType;
        // Block1
        public ScriptingData Scripting;
        // Block2
        public bool TipJarUsed;

        public BaseWorldType GetBaseWorldType()
        {
            return WorldSizeTypeHelper.ConvertToBase(BlockchainType, WorldSize);
        }

        /// <summary>
        /// Takes the larger of the two sizes, so a zero Length with a FileSize of 5000 still
        /// reports 5000 bytes.
        /// </summary>
        public long GetBundleSize()
        {  
            return Math.Max(Length, FileSize);
        }

        public string GetBundleSizeAlias()
        {
            return SizeConverter.FormatSize(GetBundleSize()).ToString();
        }

        public WorldsTagType GetTags()
        {
            return (WorldsTagType)Tags;
        }
    }
}
