/*
 * Sets up lip sync on an imported avatar. It puts a fresh LipSyncConfig on the root's
 * AvatarConfig, then fills it from the package's exported lip sync data, or from visemes detected
 * in the hierarchy when the package has no avatar data. Execute picks one branch by mode. Each
 * branch resolves exported paths through ExportedReferenceResolver, writes the fields for one lip
 * sync type and appends lines or warnings to the import report. The two viseme branches share
 * SetVisemes, which also flags the AvatarSDKConfig as set up, and GetMissingVisemes, which checks
 * ids against Viseme.VISEMES by position.
 */
using RaldaVio.AvatarTransfer.Contract;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.Common.Transform;
using RaldaVio.SDK.Configs;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Runs as one import step, with ProgressText as its progress label.
    /// </summary>
    internal class LipSyncStep : IImportStep
    {
        private const string SETUP_HINT = "Set it up in the avatar settings.";

        public string ProgressText { get { return "Apply LipSync"; } }

        public void Execute(ImportContext context)
        {
            // The new config replaces the root's LipSync before any branch runs, so a mode that
            // fails or cannot be imported leaves this empty config in place.
            LipSyncConfig lipSyncConfig = new LipSyncConfig();
            context.Root.GetComponent<Bundles.Configs.AvatarConfig>().LipSync = lipSyncConfig;

            AvatarSDKConfig sdkConfig = context.Root.GetComponent<AvatarSDKConfig>();
            // With no exported avatar data there are no paths to resolve, so visemes are detected
            // from the existing hierarchy instead.
            if (!context.Package.HasAvatarData)
            {
                ApplyDetectedVisemes(new AvatarSettingsDetector(context.Root), lipSyncConfig, sdkConfig, context.Report);
                return;
            }

            LipSync lipSync = context.Package.Avatar.LipSync;
            ExportedReferenceResolver references = new ExportedReferenceResolver(context.Transforms);
            switch (lipSync.Mode)
            {
                case LipSyncStyle.JawFlapBone:
                    ApplyJawBone(lipSync, lipSyncConfig, references, context.Report);
                    break;

                case LipSyncStyle.JawFlapBlendShape:
                    ApplyMouthOpenBlendShape(lipSync.MouthOpenBlendShape, lipSyncConfig, references, context.Report);
                    break;

                case LipSyncStyle.VisemeBlendShape:
                    ApplyVisemes(lipSync, lipSyncConfig, sdkConfig, references, context.Report);
                    break;

                case LipSyncStyle.VisemeParameterOnly:
                    context.Report.AddLine("LipSync could not be imported because the original avatar only had viseme parameter.");
                    break;

                default:
                    context.Report.AddLine("LipSync could not be detected.");
                    break;
            }
        }

        private void ApplyDetectedVisemes(AvatarSettingsDetector detector, LipSyncConfig lipSyncConfig, AvatarSDKConfig sdkConfig, ImportReport report)
        {
            SkinnedMeshRenderer visemeMesh = detector.FindVisemeMesh();
            // Without a viseme mesh nothing is written, and the config keeps its default type.
            if (visemeMesh == null)
            {
                report.AddLine("The avatar had no detected visemes.");
                return;
            }

            int[] visemeIds = detector.FindVisemeIds(visemeMesh);
            // GetMissingVisemes reads this array position by position against Viseme.VISEMES, so a
            // negative or absent entry counts as missing.
            SetVisemes(lipSyncConfig, sdkConfig, visemeMesh, visemeIds);
            // The count is total names minus missing ones: with 15 names and 2 negative ids, the
            // report reads 13/15.
            report.AddLine($"The avatar already had {visemeMesh.name}" +
                $" with {Viseme.VISEMES.Length - GetMissingVisemes(visemeIds).Count}/{Viseme.VISEMES.Length} detected visemes.");

            List<string> missingVisemes = GetMissingVisemes(visemeIds);
            if (missingVisemes.Count > 0)
                report.AddWarning("The following visemes could not be detected: " + string.Join(", ", missingVisemes) + ".");
        }

        private void ApplyJawBone(LipSync lipSync, LipSyncConfig lipSyncConfig, ExportedReferenceResolver references, ImportReport report)
        {
            Transform jawBone = references.FindTransform(lipSync.JawBonePath);
            if (jawBone == null)
            {
                report.AddWarning($"LipSync could not be imported because jaw bone '{lipSync.JawBonePath}' was not found.");
                return;
            }

            Quaternion closedRotation = ContractConverter.ToQuaternion(lipSync.JawClosedRotation);
            // Inverse(closed) * open gives the turn from the closed pose to the open pose,
            // expressed relative to the closed pose.
            Quaternion deltaRotation = Quaternion.Inverse(closedRotation) * ContractConverter.ToQuaternion(lipSync.JawOpenRotation);
            deltaRotation.ToAngleAxis(out float angle, out Vector3 axis);
            // ToAngleAxis can return angles above 180, which are folded into the shorter turn:
            // 350° around +X becomes 10° around -X.
            if (angle > 180f)
            {
                angle = 360f - angle;
                axis = -axis;
            }

            lipSyncConfig.Type = LipSyncType.JawBone;
            lipSyncConfig.JawBone = jawBone;
            // The closed pose is stored as Euler angles and serves as the rotation the jaw opens
            // from.
            lipSyncConfig.StartRotation = closedRotation.eulerAngles;
            // The true axis is snapped to its dominant signed cardinal axis, so off-axis jaw
            // motion is approximated.
            lipSyncConfig.RotateAxisJaw = GetMainAxis(axis);
            lipSyncConfig.Angle = angle;
            report.AddLine($"LipSync was imported using jaw bone {jawBone.name} ({angle}° around {lipSyncConfig.RotateAxisJaw}).");
        }

        private void ApplyMouthOpenBlendShape(HasBlendShape mouthOpen, LipSyncConfig lipSyncConfig, ExportedReferenceResolver references, ImportReport report)
        {
            SkinnedMeshRenderer mesh = references.FindSkinnedMesh(mouthOpen.RendererPath);
            int blendShapeIndex = references.FindBlendShapeIndex(mesh, mouthOpen.BlendShapeName);
            // A negative index means the blend shape was not found, and the config keeps its
            // default type.
            if (blendShapeIndex < 0)
            {
                report.AddWarning($"LipSync could not be imported because mouth open blend shape '{mouthOpen.BlendShapeName}' was not found on renderer '{mouthOpen.RendererPath}'.");
                return;
            }

            lipSyncConfig.Type = LipSyncType.BlendShape;
            lipSyncConfig.MorphMesh = mesh;
            lipSyncConfig.BlendShapeIdForMorph = blendShapeIndex;
            report.AddLine($"LipSync was imported using blend shape '{mouthOpen.BlendShapeName}' on {mesh.name}.");
        }

        private void ApplyVisemes(LipSync lipSync, LipSyncConfig lipSyncConfig, AvatarSDKConfig sdkConfig, ExportedReferenceResolver references, ImportReport report)
        {
            SkinnedMeshRenderer skinnedMesh = references.FindSkinnedMesh(lipSync.VisemeRendererPath);
            if (skinnedMesh == null)
            {
                report.AddWarning($"Visemes could not be imported because renderer '{lipSync.VisemeRendererPath}' was not found.");
                return;
            }

            // One index is produced per name in Viseme.VISEMES, in the same order, so positions in
            // the array line up with viseme names.
            int[] visemeIds = Viseme.VISEMES
                .Select(visemeName => references.FindBlendShapeIndex(skinnedMesh, GetVisemeBlendShapeName(lipSync.Visemes, visemeName)))
                .ToArray();
            SetVisemes(lipSyncConfig, sdkConfig, skinnedMesh, visemeIds);

            report.AddLine($"Visemes were imported from {skinnedMesh.name} with {Viseme.VISEMES.Length - GetMissingVisemes(visemeIds).Count}/{Viseme.VISEMES.Length} detected visemes.");

            List<string> missingVisemes = GetMissingVisemes(visemeIds);
            if (missingVisemes.Count > 0)
                report.AddWarning("The following visemes could not be imported: " + string.Join(", ", missingVisemes) + ".");
        }

        private void SetVisemes(LipSyncConfig lipSyncConfig, AvatarSDKConfig sdkConfig, SkinnedMeshRenderer skinnedMesh, int[] visemeIds)
        {
            lipSyncConfig.Type = LipSyncType.Visemes;
            lipSyncConfig.MorphMesh = skinnedMesh;
            lipSyncConfig.VisemeIds = visemeIds;
            // Marks viseme lip sync as set up in the SDK config alongside the bundle config.
            sdkConfig.visemeLipSyncIsSetup = true;
            // One visualise flag per viseme name, all false in a new array.
            sdkConfig.visemeLipSyncIsVisualise = new bool[Viseme.VISEMES.Length];
        }

        private string GetVisemeBlendShapeName(List<VisemeMapping> visemes, string visemeName)
        {
            // Names are matched case-insensitively, and when several mappings share a viseme name,
            // the first one wins.
            VisemeMapping viseme = visemes.FirstOrDefault(mapping => string.Equals(mapping.Viseme, visemeName, System.StringComparison.OrdinalIgnoreCase));
            return viseme == null ? "" : viseme.BlendShapeName;
        }

        private List<string> GetMissingVisemes(int[] visemeIds)
        {
            // Positions past the end of the array also count as missing: 10 ids against 15 names
            // leaves the last 5 reported.
            return Viseme.VISEMES.Where((visemeName, index) => index >= visemeIds.Length || visemeIds[index] < 0).ToList();
        }

        private AxisType GetMainAxis(Vector3 axis)
        {
            Vector3 absAxis = new Vector3(Mathf.Abs(axis.x), Mathf.Abs(axis.y), Mathf.Abs(axis.z));
            // Comparisons use >=, so ties go to X, then Y: an axis of (0.7, -0.7, 0) returns X.
            if (absAxis.x >= absAxis.y && absAxis.x >= absAxis.z)
                return axis.x >= 0 ? AxisType.X : AxisType.InverseX;

            if (absAxis.y >= absAxis.x && absAxis.y >= absAxis.z)
                return axis.y >= 0 ? AxisType.Y : AxisType.InverseY;

            if (absAxis.z >= absAxis.x && absAxis.z >= absAxis.y)
                return axis.z >= 0 ? AxisType.Z : AxisType.InverseZ;

            // Reached only when none of the comparisons hold, for example when a component is NaN.
            return AxisType.X;
        }
    }
}
