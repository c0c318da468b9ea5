/*
 * A plain serializable record of one required package's name, required version and description.
 */
using System;

namespace RaldaVio.SDK.Tools.Packages
{
    [Serializable]
    public class RequiredPackageShortInfo
    {
        public string Name;

        public string DisplayName;

        public string RequiredVersion;

        public string Description;
    }
}
