/*
 * Turns the rig's humanoid mapping into a Unity HumanDescription, builds a human Avatar on
 * context.Root, saves it as an asset and attaches it through a new Animator. It needs
 * context.Transforms filled by an earlier step, since every bone and skeleton entry is resolved by
 * path there. Unmapped objects whose names match a mapped bone are renamed only while
 * AvatarBuilder.BuildHumanAvatar runs, and are restored afterwards. The resulting Animator is then
 * checked bone by bone, and any mismatch is reported as a warning.
 */
using System;
using System.Collections.Generic;
using RaldaVio.AvatarTransfer.Contract;
using UnityEditor;
using UnityEngine;
using Transform = UnityEngine.Transform;
using S = RaldaVio.SDK.Editor.AvatarConversion.LocalizationStrings.HumanoidAvatar;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Builds and saves a human avatar from explicit bone mappings.
    /// </summary>
    internal class HumanoidAvatarStep : IImportStep
    {
        public string ProgressText => S.ProgressText;

        private readonly AssetNameSanitizer _nameSanitizer = new AssetNameSanitizer();

        private const string TEMPORARY_NAME_SUFFIX = " (renamed while building rig)";
        private const string AVATAR_ASSET_SUFFIX = "_Avatar.asset";

        public void Execute(ImportContext context)
        {
            var rig = context.Package.Rig;

            // Built before renaming, which does not matter for the names because mapped transforms
            // are never renamed.
            var description = BuildDescription(rig, context.Transforms);

            // Unity resolves names through the full hierarchy instead of using explicit indices.
            // A mapped object therefore cannot also own a child with the resulting bone name.
            var renamedTransforms = RenameObjectsClashingWithBones(rig, context.Transforms);
            Avatar humanAvatar;

            try
            {
                humanAvatar = AvatarBuilder.BuildHumanAvatar(context.Root, description);
            }
            finally
            {
                // Restoring in the finally block gives the hierarchy its names back even when the
                // builder throws.
                foreach (var original in renamedTransforms)
                {
                    original.Key.name = original.Value;
                }
            }

            // A returned avatar can still be unusable, so anything invalid or not human aborts
            // before an asset is written.
            if (humanAvatar == null || !humanAvatar.isValid || !humanAvatar.isHuman)
            {
                throw new ImportException(S.InvalidAvatar);
            }

            var safeName = _nameSanitizer.ToSafeName(context.Root.name);
            // For a sanitized name of Robot, the path is AssetFolder followed by
            // /Robot_Avatar.asset.
            AssetDatabase.CreateAsset(humanAvatar, context.AssetFolder + '/' + safeName + AVATAR_ASSET_SUFFIX);

            var animator = context.Root.AddComponent<Animator>();
            animator.avatar = humanAvatar;

            context.Report.AddLine(string.Format(S.CreatedWithBones, description.human.Length));
            if (renamedTransforms.Count > 0)
            {
                // Only the first renamed object's original name is quoted, together with the total
                // count.
                context.Report.AddLine(string.Format(S.TemporarilyRenamed, renamedTransforms.Count, renamedTransforms[0].Value));
            }

            VerifyBinding(rig, context, animator);
        }

        private HumanDescription BuildDescription(ExportRigPackage rig, Dictionary<string, Transform> transforms)
        {
            var bones = new List<HumanBone>();
            foreach (var bone in rig.Humanoid.Bones)
            {
                // A mapped bone without a matching transform aborts the import, and a null path is
                // looked up as the empty string.
                if (!transforms.TryGetValue(bone.Path ?? string.Empty, out var transform))
                {
                    throw new ImportException(S.MissingBone + bone.HumanBoneName + S.AtPath + bone.Path + S.NoMatchingTransform);
                }

                // A missing limit falls back to a default Limit, whose fields then fill the
                // HumanLimit.
                var limit = bone.Limit ?? new Limit();
                bones.Add(new HumanBone
                {
                    humanName = bone.HumanBoneName,
                    // Use Unity's final transform name, not the original node path.
                    // Otherwise nodes such as Model/Root are searched as Model/Root/Hips.
                    boneName = transform.name,
                    limit = new HumanLimit
                    {
                        useDefaultValues = limit.UseDefaultValues,
                        min = limit.Min.ToVector3(),
                        max = limit.Max.ToVector3(),
                        center = limit.Center.ToVector3(),
                        axisLength = limit.AxisLength
                    }
                });
            }

            var skeletonBones = new List<SkeletonBone>();
            foreach (var skeletonBone in rig.Humanoid.Skeleton)
            {
                // Unlike human bones, skeleton entries with an unknown path are skipped silently
                // and get no rest pose entry.
                if (!transforms.TryGetValue(skeletonBone.Path ?? string.Empty, out var transform))
                {
                    continue;
                }

                skeletonBones.Add(new SkeletonBone
                {
                    // Match the bone and skeleton name form Unity's reference Mixamo avatar.
                    // Keep the authoritative skeletal node path in the exchange contract.
                    name = transform.name,
                    position = skeletonBone.Position.ToVector3(),
                    rotation = skeletonBone.Rotation.ToQuaternion(),
                    scale = skeletonBone.Scale.ToVector3()
                });
            }

            return new HumanDescription
            {
                human = bones.ToArray(),
                skeleton = skeletonBones.ToArray(),
                upperArmTwist = rig.Humanoid.UpperArmTwist,
                lowerArmTwist = rig.Humanoid.LowerArmTwist,
                upperLegTwist = rig.Humanoid.UpperLegTwist,
                lowerLegTwist = rig.Humanoid.LowerLegTwist,
                armStretch = rig.Humanoid.ArmStretch,
                legStretch = rig.Humanoid.LegStretch,
                feetSpacing = rig.Humanoid.FeetSpacing,
                hasTranslationDoF = rig.Humanoid.HasTranslationDoF
            };
        }

        private List<KeyValuePair<Transform, string>> RenameObjectsClashingWithBones(ExportRigPackage rig, Dictionary<string, Transform> transforms)
        {
            var mappedTransforms = new HashSet<Transform>();
            foreach (var bone in rig.Humanoid.Bones)
            {
                // Runs after BuildDescription, which has already thrown for bone paths that are
                // missing from the dictionary.
                mappedTransforms.Add(transforms[bone.Path]);
            }

            foreach (var skeletonBone in rig.Humanoid.Skeleton)
            {
                if (transforms.TryGetValue(skeletonBone.Path ?? string.Empty, out var transform))
                {
                    mappedTransforms.Add(transform);
                }
            }

            // Ordinal comparison means hips and Hips count as different names and do not clash.
            var boneNames = new HashSet<string>(StringComparer.Ordinal);
            foreach (var transform in mappedTransforms)
            {
                boneNames.Add(transform.name);
            }

            var renamed = new List<KeyValuePair<Transform, string>>();
            foreach (var transform in transforms.Values)
            {
                // Example: if a mapped object and an unmapped one are both named Hips, the
                // unmapped one becomes "Hips (renamed while building rig)". Mapped objects keep
                // their names even when they share one.
                if (mappedTransforms.Contains(transform) || !boneNames.Contains(transform.name))
                {
                    continue;
                }

                // The original name is stored before the suffix is appended, which lets Execute
                // restore it.
                renamed.Add(new KeyValuePair<Transform, string>(transform, transform.name));
                transform.name += TEMPORARY_NAME_SUFFIX;
            }

            return renamed;
        }

        private void VerifyBinding(ExportRigPackage rig, ImportContext context, Animator animator)
        {
            var humanNames = new Dictionary<string, int>(StringComparer.Ordinal);
            // Builds a map from each human bone name to its HumanTrait index, which is then cast
            // to HumanBodyBones for GetBoneTransform.
            for (int i = 0; i < HumanTrait.BoneCount; i++)
            {
                humanNames[HumanTrait.BoneName[i]] = i;
            }

            int verified = 0;
            foreach (var bone in rig.Humanoid.Bones)
            {
                var expected = context.Transforms[bone.Path];
                Transform actual = null;
                // A human name that HumanTrait does not list leaves actual null, and that case is
                // reported as not bound.
                if (humanNames.TryGetValue(bone.HumanBoneName, out var index))
                {
                    actual = animator.GetBoneTransform((HumanBodyBones)index);
                }

                // A bone counts as verified only when the Animator resolves it to the very
                // Transform stored under its path.
                if (actual == expected)
                {
                    verified++;
                    continue;
                }

                var actualName = actual != null ? S.BoundToDifferent + actual.name + S.InsteadOf : S.BoneNotBound;
                context.Report.AddWarning(S.HumanoidWarning + bone.HumanBoneName + '\'' + actualName + S.ExpectedAt + bone.Path + S.Dot);
            }

            // Reports the verified count against all mapped bones, for example 54 of 55 when one
            // binding differs.
            context.Report.AddLine(string.Format(S.BoundOfBones, verified, rig.Humanoid.Bones.Count));
        }
    }
}
