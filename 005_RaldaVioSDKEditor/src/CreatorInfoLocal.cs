/*
 * Holds serializable records for package and version data; VersionDTO keeps one versionName string
 * and wraps it into a VersionObject tagged with whichever build type the calling getter asks for,
 * while its hash is exposed through two getters.
 */
using System;
using RaldaVio.Common;
using Newtonsoft.Json;
using UnityEngine;

namespace RaldaVio.SDK.Editor
{
    [Serializable]
    public class PackageShortInfo
    {
        public String Name;
        public String Version;
    }

    [Serializable]
    public class VersionDTO
    {
        public Int32 id;

        public String versionName;

        public DateTime updatedAt;

        public String hash;

        public Boolean maintenance;

        public VersionObject GetSDKVersion()
        {
            return new VersionObject(versionName, VersionObject.BuildType.SDK);
        }

        /// <summary>
        /// Returns the same hash field as GetHash.
        /// </summary>
        public String GetTemplateHash() => hash;

        public VersionObject GetServerVersion()
        {
            return new VersionObject(versionName, VersionObject.BuildType.Client);
        }

        public VersionObject GetRepositoryVersion()
        {
            return new VersionObject(versionName, VersionObject.BuildType.Repository);
        }


        public VersionObject GetTemplateVersion()
        {
            return new VersionObject(versionName, VersionObject.BuildType.Template);
        }

        /// <summary>
        /// Builds the same Repository-typed object as GetRepositoryVersion; both read versionName.
        /// </summary>
        public VersionObject GetVersion()
        {
            return new VersionObject(versionName, VersionObject.BuildType.Repository);
        }

        public String GetHash() => hash;
    }
}
