/*
 * Decides whether a given user is refused a bundle.
 */
using System;

namespace RaldaVio.Bundles
{
    [Serializable]
    public class BundleAccessibility
    {
        public bool IsPublic;
        public CreatorInfo Creator;
        public bool IsOwned;

        public AssetState State;

        /// <summary>
        /// A private, unowned bundle refuses everyone but its creator, and a null Creator refuses
        /// any non-null userId. Otherwise only the BlockedSpawn state refuses access.
        /// </summary>
        public bool IsAccessDeny(string userId)
        {
            if (IsPublic == false && IsOwned == false && Creator?.UserId != userId)
            {
                return true;
            }

            return State == AssetState.BlockedSpawn;
        }
    }
}
