/*
 * Attaches an AvatarSDKConfig to the imported root, links it to the AvatarConfig already on that
 * root and takes the asset name from the manifest. When the package has avatar data and a non-zero
 * view position, that position is rounded and stored as the camera view offset. The stored value
 * is echoed to the import report and then passed to the config extension's camera validation,
 * whose failure only adds a warning.
 */
using System;
using RaldaVio.AvatarTransfer.Contract;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Adds the avatar SDK config component to the imported root and writes
    /// the camera view offset from the package's avatar data.
    /// </summary>
    internal class DorranixAvatarConfigStep : IImportStep
    {
        /// <summary>
        /// Decimal places kept per axis when the offset is rounded, e.g. 1.6789 becomes 1.679.
        /// </summary>
        private const int CAMERA_OFFSET_DECIMALS = 3;

        public string ProgressText => "Creating Dorranix avatar config.";

        public void Execute(ImportContext context)
        {
            AvatarSDKConfig sdkConfig = context.Root.AddComponent<AvatarSDKConfig>();
            // Reuses the AvatarConfig found on the root instead of creating one; the offset write
            // below goes through this reference.
            sdkConfig.Config = context.Root.GetComponent<Bundles.Configs.AvatarConfig>();
            sdkConfig.AssetName = context.Package.Manifest.AvatarName ?? string.Empty;
            Vector3 cameraViewOffset = ContractConverter.ToVector3(context.Package.Avatar.ViewPosition);

            if (context.Package.HasAvatarData)
            {
                // A zero offset counts as unset, so nothing is written or reported and the
                // validation is skipped.
                if (cameraViewOffset != Vector3.zero)
                {
                    WriteCameraViewOffset(sdkConfig, cameraViewOffset);
                    // Reports the rounded value read back from the config, not the raw package
                    // value.
                    context.Report.AddLine($"Camera view offset: <b>{sdkConfig.Config.CameraViewOffset}</b>");
                    ReportCameraFarFromHead(sdkConfig, context.Report);
                }
            }
            else
            {
                context.Report.AddLine("No avatar data, camera view offset was not written.");
            }
        }

        private Vector3 Round(Vector3 value)
        {
            return new Vector3(
                (float)Math.Round(value.x, CAMERA_OFFSET_DECIMALS),
                (float)Math.Round(value.y, CAMERA_OFFSET_DECIMALS),
                (float)Math.Round(value.z, CAMERA_OFFSET_DECIMALS)
            );
        }

        private void WriteCameraViewOffset(AvatarSDKConfig sdkConfig, Vector3 cameraViewOffset)
        {
            sdkConfig.Config.CameraViewOffset = Round(cameraViewOffset);
        }

        private void ReportCameraFarFromHead(AvatarSDKConfig sdkConfig, ImportReport report)
        {
            (bool cameraDistanceValid, string cameraWarning) = new AvatarSDKConfigExtension(sdkConfig).ValidateCameraViewPosition();
            if (!cameraDistanceValid)
            {
                // Invalid distance is a warning only; the written offset is kept.
                report.AddWarning("Camera view offset " + cameraWarning + ".");
            }
        }
    }
}
