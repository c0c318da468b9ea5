/*
 * Gathers the details of a bundle upload and turns them into the DTO sent with it. The static
 * DataController.UploadBundleType decides which DTO type is fetched. A world DTO also gets its
 * size and blockchain, and every DTO then receives the framework version and the shared
 * descriptive fields. The five builder methods share one body, and so do the five category
 * getters. UploadBundleType must therefore be set before any of them is called.
 */
using System.Collections.Generic;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Blockchain;
using RaldaVio.Bundles.Worlds;
using RaldaVio.Common.SDK;
using RaldaVio.SDK.Controllers;
using UnityEngine;

namespace RaldaVio.SDK
{
    /// <summary>
    /// Because this is a struct, it is copied on assignment. Its arrays and lists are reference
    /// types, though, so every copy still points at the same arrays and lists.
    /// </summary>
    public struct UploadingInfoStructure
    {
        public string ModelName;
        public string ModelDescription;
        public byte[] PreviewPictureRelativeData;
        public byte[] Preview360RelativeData;
        public byte[] WorldScriptsData;
        /// <summary>
        /// Only the world case in the builders reads WorldBlockchainType and WorldSizeMB; the other
        /// categories ignore them.
        /// </summary>
        public BlockchainType WorldBlockchainType;
        public int WorldSizeMB;
        public VersionSDKFramework CurrentVersionOfSDKFramework;
        public CreatorInfo CreatorInfo;
        public bool IsPublic;
        public PerformanceRankType PerformanceRank;
        public List<ValidationRecordDTO> ValidationRecords;
        /// <summary>
        /// This is a long, so byte counts above int's limit of 2,147,483,647 still fit.
        /// </summary>
        public long FileSize;
        public List<BundleFileDTO> BundleFiles;

        /// <summary>
        /// Fetches the DTO for the current upload category, fills it in and returns it. It returns
        /// null when the category is none of the four handled here.
        /// </summary>
        public AssetBundleDTO BuildAssetBundleDTO()
        {
            AssetBundleDTO dataDTO = null;

            // The static category is read at call time, so changing it between two calls changes
            // which DTO type comes back.
            switch (DataController.UploadBundleType)
            {
                case CategoryType.Avatars:
                    dataDTO = DataController.GetUploadBundleDTO<Bundles.Avatars.AvatarDTO>();
                    break;
                case CategoryType.Wearables:
                    dataDTO = DataController.GetUploadBundleDTO<Bundles.Wearables.WearableDTO>();
                    break;
                // Worlds are the only category with extra fields: WorldSizeMB and
                // WorldBlockchainType are written onto the WorldDTO before the common fields are
                // set.
                case CategoryType.Worlds:
                    var world = DataController.GetUploadBundleDTO<WorldDTO>();
                    world.WorldSize = WorldSizeMB;
                    world.BlockchainType = WorldBlockchainType;
                    dataDTO = world;
                    break;
                case CategoryType.BuildingItems:
                    dataDTO = DataController.GetUploadBundleDTO<Bundles.BuildingItems.BuildingItemDTO>();
                    break;
            }

            // This block is skipped when no case matched, so an unhandled category yields null
            // rather than an exception.
            if (dataDTO != null)
            {
                dataDTO.Framework = CurrentVersionOfSDKFramework;
                // Passes all the common fields in one call after Framework is set. The
                // ValidationRecords and BundleFiles lists go in as references, not copies.
                dataDTO.SetCommonPlaymodeInfo(ModelName, ModelDescription, CreatorInfo, IsPublic, PerformanceRank, ValidationRecords, FileSize, BundleFiles);
            }

            return dataDTO;
        }
        /// <summary>
        /// Takes the same steps and gives the same result as BuildAssetBundleDTO.
        /// </summary>
        public AssetBundleDTO CreateAssetBundleDTO()
        {
            AssetBundleDTO dataDTO = null;

            switch (DataController.UploadBundleType)
            {
                case CategoryType.Avatars:
                    dataDTO = DataController.GetUploadBundleDTO<Bundles.Avatars.AvatarDTO>();
                    break;
                case CategoryType.Wearables:
                    dataDTO = DataController.GetUploadBundleDTO<Bundles.Wearables.WearableDTO>();
                    break;
                case CategoryType.Worlds:
                    var world = DataController.GetUploadBundleDTO<WorldDTO>();
                    world.WorldSize = WorldSizeMB;
                    world.BlockchainType = WorldBlockchainType;
                    dataDTO = world;
                    break;
                case CategoryType.BuildingItems:
                    dataDTO = DataController.GetUploadBundleDTO<Bundles.BuildingItems.BuildingItemDTO>();
                    break;
            }

            if (dataDTO != null)
            {
                dataDTO.Framework = CurrentVersionOfSDKFramework;
                dataDTO.SetCommonPlaymodeInfo(ModelName, ModelDescription, CreatorInfo, IsPublic, PerformanceRank, ValidationRecords, FileSize, BundleFiles);
            }

            return dataDTO;
        }

        /// <summary>
        /// Takes the same steps and gives the same result as BuildAssetBundleDTO.
        /// </summary>
        public AssetBundleDTO ComposeAssetBundleDTO()
        {
            AssetBundleDTO dataDTO = null;

            switch (DataController.UploadBundleType)
            {
                case CategoryType.Avatars:
                    dataDTO = DataController.GetUploadBundleDTO<Bundles.Avatars.AvatarDTO>();
                    break;
                case CategoryType.Wearables:
                    dataDTO = DataController.GetUploadBundleDTO<Bundles.Wearables.WearableDTO>();
                    break;
                case CategoryType.Worlds:
                    var world = DataController.GetUploadBundleDTO<WorldDTO>();
                    world.WorldSize = WorldSizeMB;
                    world.BlockchainType = WorldBlockchainType;
                    dataDTO = world;
                    break;
                case CategoryType.BuildingItems:
                    dataDTO = DataController.GetUploadBundleDTO<Bundles.BuildingItems.BuildingItemDTO>();
                    break;
            }

            if (dataDTO != null)
            {
                dataDTO.Framework = CurrentVersionOfSDKFramework;
                dataDTO.SetCommonPlaymodeInfo(ModelName, ModelDescription, CreatorInfo, IsPublic, PerformanceRank, ValidationRecords, FileSize, BundleFiles);
            }

            return dataDTO;
        }

        /// <summary>
        /// Takes the same steps and gives the same result as BuildAssetBundleDTO.
        /// </summary>
        public AssetBundleDTO GetAssetBundleDTO()
        {
            AssetBundleDTO dataDTO = null;

            switch (DataController.UploadBundleType)
            {
                case CategoryType.Avatars:
                    dataDTO = DataController.GetUploadBundleDTO<Bundles.Avatars.AvatarDTO>();
                    break;
                case CategoryType.Wearables:
                    dataDTO = DataController.GetUploadBundleDTO<Bundles.Wearables.WearableDTO>();
                    break;
                case CategoryType.Worlds:
                    var world = DataController.GetUploadBundleDTO<WorldDTO>();
                    world.WorldSize = WorldSizeMB;
                    world.BlockchainType = WorldBlockchainType;
                    dataDTO = world;
                    break;
                case CategoryType.BuildingItems:
                    dataDTO = DataController.GetUploadBundleDTO<Bundles.BuildingItems.BuildingItemDTO>();
                    break;
            }

            if (dataDTO != null)
            {
                dataDTO.Framework = CurrentVersionOfSDKFramework;
                dataDTO.SetCommonPlaymodeInfo(ModelName, ModelDescription, CreatorInfo, IsPublic, PerformanceRank, ValidationRecords, FileSize, BundleFiles);
            }

            return dataDTO;
        }

        /// <summary>
        /// Takes the same steps and gives the same result as BuildAssetBundleDTO.
        /// </summary>
        public AssetBundleDTO MakeAssetBundleDTO()
        {
            AssetBundleDTO dataDTO = null;

            switch (DataController.UploadBundleType)
            {
                case CategoryType.Avatars:
                    dataDTO = DataController.GetUploadBundleDTO<Bundles.Avatars.AvatarDTO>();
                    break;
                case CategoryType.Wearables:
                    dataDTO = DataController.GetUploadBundleDTO<Bundles.Wearables.WearableDTO>();
                    break;
                case CategoryType.Worlds:
                    var world = DataController.GetUploadBundleDTO<WorldDTO>();
                    world.WorldSize = WorldSizeMB;
                    world.BlockchainType = WorldBlockchainType;
                    dataDTO = world;
                    break;
                case CategoryType.BuildingItems:
                    dataDTO = DataController.GetUploadBundleDTO<Bundles.BuildingItems.BuildingItemDTO>();
                    break;
            }

            if (dataDTO != null)
            {
                dataDTO.Framework = CurrentVersionOfSDKFramework;
                dataDTO.SetCommonPlaymodeInfo(ModelName, ModelDescription, CreatorInfo, IsPublic, PerformanceRank, ValidationRecords, FileSize, BundleFiles);
            }

            return dataDTO;
        }

        /// <summary>
        /// Reports the category the builders switch on. Each getter below returns the same
        /// DataController.UploadBundleType.
        /// </summary>
        public CategoryType GetCategoryType()
        {
            return DataController.UploadBundleType;
        }

        public CategoryType GetUploadBundleType()
        {
            return DataController.UploadBundleType;
        }

        public CategoryType GetBundleCategory()
        {

            return DataController.UploadBundleType;
        }

        public CategoryType GetUploadType()
        {
            return DataController.UploadBundleType;
        }

        public CategoryType GetUploadCategory()
        {
            return DataController.UploadBundleType;
        }
    }
}
