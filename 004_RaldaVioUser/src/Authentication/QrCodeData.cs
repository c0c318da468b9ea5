/*
 * Two strings, Item1 and Item2, with no logic of their own.
 */
using System;

namespace RaldaVio.User.Authentication
{
    [Serializable]
    public class QrCodeData
    {
        public string Item1 { get; set; }
        public string Item2 { get; set; }
    }
}
