/*
 * Adds the installed version and package state to the short package record.
 */
using System;

namespace RaldaVio.SDK.Tools.Packages
{
    [Serializable]
    public class RequiredPackageInfo : RequiredPackageShortInfo
    {
        public string InstalledVersion;

        public RequiredPackageStateType PackageState;
    }
}
