/*
 * Builds the eye movement settings for an imported avatar and stores them on the root's
 * AvatarConfig, writing every outcome to the import report. Without exported avatar data, an
 * AvatarSettingsDetector searches the avatar hierarchy for eye bones and blink blend shapes.
 * Otherwise the exported EyeLook settings are resolved against the imported transforms through an
 * ExportedReferenceResolver. Gaze limits come from the rotation differences between the straight
 * pose and the left, right, up and down poses.
 */
using AvatarTransferContract = RaldaVio.AvatarTransfer.Contract;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class EyeMovementStep : IImportStep
    {
        private const string SETUP_HINT = "Set it up in the avatar settings.";

        public string ProgressText => aa.ý.生Я();

        public void Execute(ImportContext context)
        {
            // The fresh config is attached before any lookup, so it replaces an earlier one even
            // when nothing is found. GetComponent returns null if the root has no AvatarConfig, so
            // the root must carry one.
            var eyeMovementConfig = new EyeMovementConfig();
            context.Root.GetComponent<AvatarConfig>().EyeMovement = eyeMovementConfig;
            if (!context.Package.HasAvatarData)
            {
                var avatarSettingsDetector = new AvatarSettingsDetector(context.Root);
                ApplyDetectedEyeBones(avatarSettingsDetector, eyeMovementConfig, context.Report);
                ApplyDetectedBlink(avatarSettingsDetector, eyeMovementConfig, context.Report);
            }
            else
            {
                var eyeLook = context.Package.Avatar.EyeLook;
                // When eye look is disabled, the config keeps its defaults and the report only
                // gets a line.
                if (eyeLook.Enabled)
                {
                    // The resolver maps exported paths onto context.Transforms, so it is built
                    // only in this branch.
                    var references = new ExportedReferenceResolver(context.Transforms);
                    ApplyEyeBones(eyeLook, eyeMovementConfig, references, context.Report);
                    ApplyBlink(eyeLook, eyeMovementConfig, references, context.Report);
                }
                else
                {
                    context.Report.AddLine(aa.ý.生着());
                }
            }
        }

        /// <summary>
        /// A null or empty path gets a fixed placeholder text; any other path is wrapped in the
        /// same text on both sides.
        /// </summary>
        private string FormatEyePath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return aa.ý.可ñ();
            return aa.ý.可得() + path + aa.ý.可得();
        }

        private void ApplyEyeBones(
            AvatarTransferContract.EyeLook eyeLook,
            EyeMovementConfig eyeMovementConfig,
            ExportedReferenceResolver references,
            ImportReport report)
        {
            var leftEye = references.FindTransform(eyeLook.LeftEyePath);
            var rightEye = references.FindTransform(eyeLook.RightEyePath);
            // Both eyes must resolve. If either is missing, nothing is assigned and the warning
            // below names both paths.
            if (leftEye != null && rightEye != null)
            {
                // Each axis sums the deviation in both directions from straight. For example, 20
                // left plus 25 right gives 45, which is kept as is; 30 plus 30 gives 60, which
                // becomes 45.
                var horizontalAngle = GetAngle(eyeLook.EyesLookingStraight, eyeLook.EyesLookingLeft)
                           + GetAngle(eyeLook.EyesLookingStraight, eyeLook.EyesLookingRight);
                var verticalAngle = GetAngle(eyeLook.EyesLookingStraight, eyeLook.EyesLookingUp)
                           + GetAngle(eyeLook.EyesLookingStraight, eyeLook.EyesLookingDown);
                eyeMovementConfig.EyeMovType = EyeMovementType.Bones;
                eyeMovementConfig.EyeBoneLeft = leftEye;
                eyeMovementConfig.EyeBoneRight = rightEye;
                eyeMovementConfig.GazeAngleX = ToGazeAngle(horizontalAngle);
                eyeMovementConfig.GazeAngleY = ToGazeAngle(verticalAngle);
                report.AddLine(string.Format(aa.ý.生常(), leftEye.name, rightEye.name,
                    eyeMovementConfig.GazeAngleX, eyeMovementConfig.GazeAngleY));
                // The warning compares the raw sums, before clamping, so it fires exactly when
                // ToGazeAngle had to cut a value down to 45.
                if (horizontalAngle > 45f || verticalAngle > 45f)
                {
                    report.AddWarning(string.Format(aa.ý.生М(), 45f, horizontalAngle, verticalAngle));
                }

                // This return skips the missing-bone warning below.
                return;
            }

            report.AddWarning(aa.ý.生ß() + FormatEyePath(eyeLook.LeftEyePath) + aa.ý.生Х() + FormatEyePath(eyeLook.RightEyePath) + aa.ý.生军());
        }

        /// <summary>
        /// Gives the rotation difference in degrees between two poses. When both poses are linked,
        /// only the left eye is measured. Otherwise the two eyes are averaged, so left 10 and right
        /// 20 gives 15.
        /// </summary>
        private float GetAngle(AvatarTransferContract.EyeBone from, AvatarTransferContract.EyeBone to)
        {
            var leftAngle = Quaternion.Angle(AvatarTransferContract.ContractConverter.ToQuaternion(from.Left), AvatarTransferContract.ContractConverter.ToQuaternion(to.Left));
            if (from.Linked && to.Linked)
                return leftAngle;
            return (leftAngle + Quaternion.Angle(AvatarTransferContract.ContractConverter.ToQuaternion(from.Right),
                       AvatarTransferContract.ContractConverter.ToQuaternion(to.Right))) *
                   0.5f;
        }

        private void ApplyDetectedEyeBones(
            AvatarSettingsDetector detector,
            EyeMovementConfig eyeMovementConfig,
            ImportReport report)
        {
            // The detector is asked once per side; a null result for either side leaves the
            // movement type at its default.
            var leftEye = detector.FindEyeBone(true);
            var rightEye = detector.FindEyeBone(false);
            if (leftEye != null && rightEye != null)
            {
                eyeMovementConfig.EyeMovType = EyeMovementType.Bones;
                eyeMovementConfig.EyeBoneLeft = leftEye;
                eyeMovementConfig.EyeBoneRight = rightEye;
                report.AddLine(aa.ý.生下() + leftEye.name + aa.ý.生に() + rightEye.name + aa.ý.生м());
            }
            else
            {
                report.AddLine(aa.ý.生天());
            }
        }

        private void ApplyDetectedBlink(
            AvatarSettingsDetector detector,
            EyeMovementConfig eyeMovementConfig,
            ImportReport report)
        {
            // On success, the detector supplies the mesh and a separate closing shape name for
            // each eye.
            if (detector.TryFindBlink(out var skinMesh, out var eyeCloseLeft, out var eyeCloseRight))
            {
                eyeMovementConfig.BlinkType = BlinkingType.BlendShapes;
                eyeMovementConfig.BlinkSkinMesh = skinMesh;
                eyeMovementConfig.EyeCloseLeft = eyeCloseLeft;
                eyeMovementConfig.EyeCloseRight = eyeCloseRight;
                report.AddLine(aa.ý.生Y() + eyeCloseLeft + aa.ý.生に() + eyeCloseRight + aa.ý.生ε() + skinMesh.name + aa.ý.生ç());
            }
            else
            {
                report.AddLine(aa.ý.生Β());
            }
        }

        private void ApplyBlink(
            AvatarTransferContract.EyeLook eyeLook,
            EyeMovementConfig eyeMovementConfig,
            ExportedReferenceResolver references,
            ImportReport report)
        {
            var eyelidType = eyeLook.EyelidType;
            // Eyelid bones are not mapped. BlinkType stays at its default and the report only gets
            // a line, as it does for any type that is neither bones nor blend shapes.
            if (eyelidType == AvatarTransferContract.EyelidType.Bones)
            {
                report.AddLine(aa.ý.生А());
            }
            else if (eyelidType == AvatarTransferContract.EyelidType.Blendshapes)
            {
                ApplyBlinkBlendShape(eyeLook, eyeMovementConfig, references, report);
                // Looking-up and looking-down blend shapes are not carried over. A report line is
                // added only when at least one of them is set.
                if (!string.IsNullOrEmpty(eyeLook.LookingUpBlendShapeName) ||
                    !string.IsNullOrEmpty(eyeLook.LookingDownBlendShapeName))
                    report.AddLine(aa.ý.生物());
            }
            else
            {
                report.AddLine(aa.ý.生é());
            }
        }

        private void ApplyBlinkBlendShape(
            AvatarTransferContract.EyeLook eyeLook,
            EyeMovementConfig eyeMovementConfig,
            ExportedReferenceResolver references,
            ImportReport report)
        {
            // One blink shape closes both eyes, so the same name is written to the left and right
            // sides below.
            if (!string.IsNullOrEmpty(eyeLook.BlinkBlendShapeName))
            {
                var skinnedMesh = references.FindSkinnedMesh(eyeLook.EyelidRendererPath);
                // A negative index means the shape was not found on the resolved mesh. In that
                // case the blink settings stay at their defaults and only a warning is added.
                if (references.FindBlendShapeIndex(skinnedMesh, eyeLook.BlinkBlendShapeName) < 0)
                {
                    report.AddWarning(aa.ý.生た() + eyeLook.BlinkBlendShapeName + aa.ý.生ε() + eyeLook.EyelidRendererPath + aa.ý.生日());
                }
                else
                {
                    eyeMovementConfig.BlinkType = BlinkingType.BlendShapes;
                    eyeMovementConfig.BlinkSkinMesh = skinnedMesh;
                    eyeMovementConfig.EyeCloseLeft = eyeLook.BlinkBlendShapeName;
                    eyeMovementConfig.EyeCloseRight = eyeLook.BlinkBlendShapeName;
                    report.AddLine(aa.ý.生Y() + eyeLook.BlinkBlendShapeName + aa.ý.生ε() + skinnedMesh.name + aa.ý.生ψ());
                }
            }
            else
            {
                report.AddLine(aa.ý.生チ());
            }
        }

        /// <summary>
        /// Keeps an amplitude between 0 and 45 degrees and rounds it to a whole number. For
        /// example, 12.6 becomes 13 and 60 becomes 45. The inputs are sums of Quaternion.Angle
        /// results, so they are never negative.
        /// </summary>
        private float ToGazeAngle(float amplitude)
        {
            return Mathf.Round(Mathf.Clamp(amplitude, 0f, 45f));
        }
    }
}
