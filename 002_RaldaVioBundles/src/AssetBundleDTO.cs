/*
 * Serializable record of one asset bundle, shared by all categories; WorldDTO and WearableDTO
 * extend it with their own fields and read Tags as their own tag enum.
 */
using RaldaVio.Common.SDK;
using RaldaVio.Bundles.Validation;
using System;
using System.Collections.Generic;

namespace RaldaVio.Bundles
{
    [Serializable]
    public class AssetBundleDTO
    {
        public int Id;
        public string Name;
        public string Description;
        public CreatorInfo Creator;
        public bool IsPublic;
        public int Version;
        public VersionSDKFramework Framework;

        public CategoryType Category;
        public int RestrictionCount;
        public List<AttributeDTO> Attributes;
        public RatingDTO Rating;

        // Info for Playmode
        public PerformanceRankType? PerformanceRank;        
        public List<ValidationRecordDTO> ValidationRecords;
        public DateTime LastSwitchDate;
        public long FileSize;
        /// <summary>
        /// Raw bit storage for tags; each subclass casts it to its category's tag enum in GetTags.
        /// </summary>
        public ulong Tags;

        // Data for upload
        public List<BundleFileDTO> BundleFiles;
        public AssetState State;

        /// <summary>
        /// Fills only the play-mode and upload fields and leaves Id, Version, Category, Attributes,
        /// Rating, Tags and State as they were. Passing a rank here always gives the nullable
        /// PerformanceRank a value.
        /// </summary>
        public void SetCommonPlaymodeInfo(string name, string description, CreatorInfo creator, bool isPublic, 
            PerformanceRankType performanceRank, List<ValidationRecordDTO> validationRecords, long fileSize, List<BundleFileDTO> bundleFiles)
        {
            Name = name;
            Description = description;
            Creator = creator;
            IsPublic = isPublic;
            PerformanceRank = performanceRank;
            ValidationRecords = validationRecords;
            FileSize = fileSize;
            BundleFiles = bundleFiles;
        }
    }
}
