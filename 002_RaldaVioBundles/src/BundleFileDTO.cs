/*
 * Identity and integrity data for one file of a bundle: asset guid, timestamp, file hash, byte
 * size and Unity hash.
 */
using System;

namespace RaldaVio.Bundles
{
    [Serializable]
    public class BundleFileDTO
    {
        // Asset guid (filename identifier)
        public string AssetGuid;
        public string TimeStamp;
        public string FileHash;
        public long FileSize;
        // Unity files has own hash property
        public string UnityHash;
    }
}
