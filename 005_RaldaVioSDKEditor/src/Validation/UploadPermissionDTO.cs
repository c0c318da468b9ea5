/*
 * Serializable data pairing a maintenance flag with bundle limitation data.
 */
using System;

namespace RaldaVio.SDK.Editor.Validation
{
    [Serializable]
    public class UploadPermissionDTO
    {
        public bool Maintenance;
        public BundlesLimitationDTO BundlesLimitation;
    }
}
