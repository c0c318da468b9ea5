/*
 * Holds a user's karma split into many float counters plus a total, and maps a smaller
 * KarmaPointsCategory set onto some of those counters to read a category's points or its share of
 * TotalKarma. Fields without a category, such as Likes or TimeVR, can only be read directly.
 */
using System;

namespace RaldaVio.User
{
    [Serializable]
    public class KarmaPointsBreakdownDTO
    {
        public float SDK_MintedItems;
        public float Wearables;
        public float Avatars;
        public float OwnedTokenItems;
        public float Parcel_S;
        public float Parcel_M;
        public float Parcel_XL;
        public float World_S;
        public float World_M;
        public float World_XL;
        public float TeleportationHubs;
        public float WorldExploration;
        public float TimeVR;
        public float Time2D;
        public float CubesEconomy;
        public float CubeOwner;
        public float CubeTransaction;
        public float TipJarCUBETransaction;
        public float TipJarUSDTransaction;
        public float DorranixCommunity;
        public float Likes;
        public float LikePoints;
        public float VerifiedSellerPoints;
        public float Uploads_Builds;
        public float PictureShared;
        public float DorranixGames;
        public float Dislike;
        public float Jail;
        public float Mute;
        public float Free;
        public float Ban;
        public float NegativeKarma;
        public float TotalKarma;

        /// <summary>
        /// Returns a fraction, not a percent: WorldExploration 25 with TotalKarma 200 gives 0.125.
        /// With TotalKarma 0 the float division yields infinity, or NaN when the category is also
        /// 0.
        /// </summary>
        public float GetPercentage(KarmaPointsCategory category)
        {
            var categoryPoints = GetCategoryValue(category);
            return categoryPoints / TotalKarma;
        }

        public float GetCategoryValue(KarmaPointsCategory category)
        {
            switch (category) {
                case KarmaPointsCategory.SDKMintedItems:
                    return SDK_MintedItems;
                case KarmaPointsCategory.OwnedTokenItems:
                    return OwnedTokenItems;
                // TimeInDorranix reads the WorldExploration counter, not TimeVR or Time2D.
                case KarmaPointsCategory.TimeInDorranix:
                    return WorldExploration;
                case KarmaPointsCategory.CubesEconomy:
                    return CubesEconomy;
                case KarmaPointsCategory.DorranixCommunity:
                    return DorranixCommunity;
                case KarmaPointsCategory.DorranixGames:
                    return DorranixGames;
                case KarmaPointsCategory.NegativeKarma:
                    return NegativeKarma;
                // Any value outside the seven listed categories reads as 0.
                default:
                    return 0;
            }
        }
    }

    /// <summary>
    /// Seven categories, each read by GetCategoryValue from one field of the breakdown.
    /// </summary>
    public enum KarmaPointsCategory
    {
        SDKMintedItems,
        OwnedTokenItems,
        TimeInDorranix,
        CubesEconomy,
        DorranixCommunity,
        DorranixGames,
        NegativeKarma,
    }
}
