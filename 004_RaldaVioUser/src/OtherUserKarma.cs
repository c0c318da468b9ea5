/*
 * Adds Like and Dislike flags to the points and counts of UserKarma.
 */
using System;

namespace RaldaVio.User
{
    [Serializable]
    public class OtherUserKarma : UserKarma
    {
        public bool Like;
        public bool Dislike;
    }
}
