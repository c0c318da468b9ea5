/*
 * Serializable version snapshot made of the kit version, the Unity version string, and package
 * entries that pair an integer type code with a version string.
 */
using System;
using System.Collections.Generic;

namespace RaldaVio.Common.SDK
{
    [Serializable]
    public class SDKPackageInfo  {
        public Int32 Type;
        public string Version;
        /// <summary>
        /// Serializers use this parameterless constructor to create an instance before they fill
        /// the fields.
        /// </summary>
        public SDKPackageInfo() { }
        public SDKPackageInfo(Int32 type, string version) { 
            Type = type;
            Version = version;
        }
    }
    [Serializable]
    public class VersionSDKFramework
    {
        public VersionObject SDKVersion;
        public string UnityVersion;
        public List<SDKPackageInfo> PakagesInfo;
    }
    
}
