/*
 * Identifies a bundle's creator by user id and display nickname.
 */
using System;

namespace RaldaVio.Bundles
{
    [Serializable]
    public class CreatorInfo
    {
        public string UserId;
        public string Nickname;
    }
}
