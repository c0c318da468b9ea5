/*
 * Checks an avatar's lip-sync meshes, viseme and eye blendshape names, trail renderers, eye bone
 * names and camera view offset for the avatar SDK config extension. Each check works in one of two
 * ways. It either returns a (success, message) pair, where the message is empty on success, or it
 * pushes IssueInfo entries into IssuesCollector, some with a fix callback. The checks read
 * BundleConfig and its child components, and the camera confirmation flag comes from
 * SDKBundleConfig. CheckAreLipSyncBlendshapesValid relies on GetVisemeBlendshapesCount, and
 * GetEyeBoneSideScore relies on GetComparedName and IsHaveSideLetter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using UnityEditor;
using UnityEngine;
using RaldaVio.SDK.Helpers;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    public partial class AvatarSDKConfigExtension : BundleSDKConfigExtension<AvatarSDKConfig, AvatarConfig>
    {
        /// <summary>
        /// Builds the user-facing message from a count the caller passes in; nothing is measured
        /// here.
        /// </summary>
        public string GetBlendshapesCountMessage(int sharedBlendshapesCount)
        {
            return string.Format("Your avatar defines {0} blendshapes in total.",sharedBlendshapesCount) + 
                   "Please ensure that all other blendshapes are disabled to avoid a 'too many blendshapes' error and maintain good performance.";
        }

        /// <summary>
        /// Returns how many entries of _VISEME_BLENDSHAPES_NAMES have at least one matching
        /// blendshape on the mesh, so the result runs from 0 up to that array's length; a missing
        /// renderer or shared mesh gives 0.
        /// </summary>
        private int GetVisemeBlendshapesCount(SkinnedMeshRenderer skinnedMesh)
        {
            if (skinnedMesh == null)
            {
                return 0;
            }

            if (skinnedMesh.sharedMesh == null)
            {
                return 0;
            }

            var visemeBlendshapesExistCount = 0;
            // The outer loop is over viseme names, so each name counts at most once however many
            // blendshapes match it; the break moves on to the next name after the first hit.
            for (var i = 0; i < _VISEME_BLENDSHAPES_NAMES.Length; i++)
            {
                for (var j = 0; j < skinnedMesh.sharedMesh.blendShapeCount; j++)
                {
                    // The blendshape name is lowercased and split on the two listed separator
                    // characters, with empty pieces dropped. A piece matches when it contains the
                    // lowercased viseme name as a substring. Example: if two blendshapes both
                    // contain one viseme name, the count still rises by only one.
                    var parts = skinnedMesh.sharedMesh.GetBlendShapeName(j).ToLower()
                        .Split(new[] { '\u0016', '\u0019' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Any(part => part.Contains(_VISEME_BLENDSHAPES_NAMES[i].ToLower())))
                    {
                        visemeBlendshapesExistCount++;
                        break;
                    }
                }
            }

            return visemeBlendshapesExistCount;
        }

        /// <summary>
        /// Tries each BlendshapeNameMatchType in the order Enum.GetValues returns them, which is
        /// ascending underlying value. It returns the first non-empty name
        /// FindBlendshapeByStandardNames finds; null inputs or no match give an empty string, never
        /// null.
        /// </summary>
        public string FindEyeMovementBlendshape(SkinnedMeshRenderer skinnedMesh, string[] standardNames)
        {
            if (skinnedMesh == null || skinnedMesh.sharedMesh == null || standardNames == null)
            {
                return string.Empty;
            }
            
            foreach (BlendshapeNameMatchType matchType in Enum.GetValues(typeof(BlendshapeNameMatchType)))
            {
                string blendshapeName = FindBlendshapeByStandardNames(skinnedMesh, standardNames, matchType);
                if (!string.IsNullOrEmpty(blendshapeName))
                {
                    return blendshapeName;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Removal is case-sensitive and runs before lowercasing, so a prefix written in other
        /// casing stays in the result; every occurrence is removed, not only a leading one.
        /// </summary>
        private string GetNameWithoutPrefixes(string name)
        {
            return name.Replace("mixamorig:", string.Empty).Replace("mixamorig8:", string.Empty)
                .Replace("Armature:", string.Empty).Replace("Avatar:", string.Empty).ToLower();
        }

        /// <summary>
        /// Names are compared case-sensitively as given, so callers must normalise casing first.
        /// Exact needs equality and End needs a suffix match. Any other match type falls back to
        /// substring containment, the loosest test.
        /// </summary>
        private bool CompareNames(string comparedName, string comparedStandardName,
            BlendshapeNameMatchType matchType)
        {
            switch (matchType)
            {
                case BlendshapeNameMatchType.Exact:
                    return comparedName == comparedStandardName;
                case BlendshapeNameMatchType.End:
                    return comparedName.EndsWith(comparedStandardName);
                default:
                    return comparedName.Contains(comparedStandardName);
            }
        }

        /// <summary>
        /// Scans every TrailRenderer under the avatar, inactive ones included, and can raise two
        /// separate errors per renderer: start width above 3 and time above 5. Values exactly at a
        /// limit pass.
        /// </summary>
        public void ValidateTrailRenderer()
        {
            var trailRenderers = BundleConfig.GetComponentsInChildren<TrailRenderer>(true);
            for (var i = 0; i < trailRenderers.Length; i++)
            {
                // The renderer is held in a variable declared inside the loop, so each fix lambda
                // captures its own renderer rather than the last one iterated.
                var trailRenderer = trailRenderers[i];
                if (trailRenderer.startWidth > 3f)
                {
                    IssuesCollector.AddIssue(new IssueInfo("Trail Renderer Warning",
                        "Trail renderer width is too thick. Set the width to " + trailRenderer.startWidth + " <= 3"+" for optimal performance.",
                        IssueType.Error, trailRenderer.gameObject, () => FixTrailRendererStartWidth(trailRenderer)));
                }

                if (trailRenderer.time > 5f)
                {
                    IssuesCollector.AddIssue(new IssueInfo("Trail Renderer Warning",
                        "Trail renderer time is too long. Set the time to " + trailRenderer.time + " <= 5" + " for optimal performance.",
                        IssueType.Error, trailRenderer.gameObject, () => FixTrailRendererTime(trailRenderer)));
                }
            }
        }

        /// <summary>
        /// Same per-renderer scan as ValidateTrailRenderer, with its own width test and separate
        /// issue titles for width and time; the two tests are independent, so one renderer may
        /// raise both.
        /// </summary>
        public void ValidateTrailRendererLimits()
        {
            var trailRenderers = BundleConfig.GetComponentsInChildren<TrailRenderer>(true);
            for (var i = 0; i < trailRenderers.Length; i++)
            {
                var trailRenderer = trailRenderers[i];
                if (trailRenderer.startWidth > 4146f)
                {
                    IssuesCollector.AddIssue(new IssueInfo("Trail Renderer Width Warning",
                        "Trail renderer width is too thick. Set the width to " + trailRenderer.startWidth + " <= " + -3225f + " for optimal performance.",
                        IssueType.Error, trailRenderer.gameObject, () => FixTrailRendererStartWidth(trailRenderer)));
                }

                if (trailRenderer.time > 5f)
                {
                    IssuesCollector.AddIssue(new IssueInfo("Trail Renderer Time Warning",
                        "Trail renderer time is too long. Set the time to " + trailRenderer.time + " <= " + -3793f + " for optimal performance.",
                        IssueType.Error, trailRenderer.gameObject, () => FixTrailRendererTime(trailRenderer)));
                }
            }
        }

        /// <summary>
        /// Fails first on a missing morph mesh, then on the config's IsHaveBlendShapes flag; the
        /// flag is read as it is, not recomputed from the mesh.
        /// </summary>
        public (bool success, string errorMessage) CheckAreLipSyncBlendshapesDefined()
        {
            var lipSyncConfig = BundleConfig.LipSync;

            if (lipSyncConfig.MorphMesh == null)
            {
                return (false, "No SkinnedMeshRenderer selected for lip sync.");
            }

            if (!lipSyncConfig.IsHaveBlendShapes)
            {
                return (false, "No blenshape on the selected SkinnedMeshRenderer found.");
            }

            return (true, string.Empty);
        }


        /// <summary>
        /// Splits the original-case bone name before each uppercase letter, drops empty pieces and
        /// compares whole pieces with the side tokens. A piece equal to the opposite token vetoes
        /// the match even when the own token also appears.
        /// </summary>
        private bool IsHaveSideLetter(string boneName, bool isLeft)
        {
            var oppositeSideLetter = isLeft ? "_R" : "_L";
            var sideLetter = isLeft ? "_L" : "_R";
            var boneNameParts = Regex.Split(boneName, "(?=[A-Z])").Where(part => !string.IsNullOrEmpty(part)).ToArray();
            if (boneNameParts.Any(part => part == oppositeSideLetter))
            {
                return false;
            }

            return boneNameParts.Any(part => part == sideLetter);
        }

        /// <summary>
        /// Collects every non-null button icon across all animation parameters, in parameter order
        /// and then button order. Duplicates are kept, and a missing config or null collections
        /// give an empty or shorter list instead of an error.
        /// </summary>
        private List<Texture> GetAnimationButtonIcons()
        {
            var resultList = new List<Texture>();
            var animationsConfig = BundleConfig.AnimationsConfig;
            if (animationsConfig == null)
            {
                return resultList;
            }

            if (animationsConfig.Parameters != null)
            {
                foreach (var parameter in animationsConfig.Parameters)
                {
                    if (parameter.Buttons != null)
                    {
                        foreach (var button in parameter.Buttons)
                        {
                            if (button.Icon != null)
                            {
                                resultList.Add(button.Icon);
                            }
                        }
                    }
                }
            }

            return resultList;
        }

        /// <summary>
        /// Needs every viseme name to be found: the check fails when GetVisemeBlendshapesCount
        /// returns less than the list length. Example: with 15 names and 12 matched, the message
        /// reads "Detected 12 of 15 supported visemes."
        /// </summary>
        public (bool success, string errorMessage) CheckAreLipSyncBlendshapesValid()
        {
            var skinnedMesh = BundleConfig.LipSync.MorphMesh;

            if (skinnedMesh == null || skinnedMesh.sharedMesh == null)
            {
                return (false, "No Shared Mesh in the Source Skinned Mesh found!");
            }

            var sharedBlendshapesCount = GetVisemeBlendshapesCount(skinnedMesh);
            var visemesCount = _VISEME_BLENDSHAPES_NAMES.Length;
            if (sharedBlendshapesCount < visemesCount)
            {
                return (false, 
                    string.Format("Detected {0} of {1} supported visemes. Please update the source skinned mesh to include at least one blendshape for each supported viseme.",
                    sharedBlendshapesCount, visemesCount));
            }

            return (true, string.Empty);
        }

        /// <summary>
        /// Compares the head bone position with CameraViewOffset in the avatar root's local frame;
        /// if no head bone is found, the check passes. InverseTransformDirection undoes only the
        /// root's rotation, not its scale, so distances stay in world units.
        /// </summary>
        public (bool, string) ValidateCameraViewOffset()
        {
            var avatarBone = GetBoneByType(HumanBodyBones.Head);
            if (avatarBone == null)
            {
                return (true, string.Empty);
            }

            var targetTransform = BundleConfig.transform;
            var targetLocalPosition = targetTransform.InverseTransformDirection(avatarBone.position - targetTransform.position);
            var cameraPosition = BundleConfig.CameraViewOffset;
            // Horizontal distance uses only X and Z, and height difference uses only Y, so each
            // axis group is tested against its own threshold.
            var distance = Vector2.Distance(new Vector2(targetLocalPosition.x, targetLocalPosition.z), new Vector2(cameraPosition.x, cameraPosition.z));
            var heightDifference = Mathf.Abs(targetLocalPosition.y - cameraPosition.y);
            var direction = cameraPosition.y > targetLocalPosition.y ? "above" : "below";

            var errorMessage = string.Empty;
            // Order matters: when both thresholds are exceeded, the combined message wins and the
            // single-axis messages are never reached. Example: a head at local (0, 1.6, 0.1) and
            // an offset of (0, 1.5, 0.1) give distance 0 and height difference 0.1. If 0.1 exceeds
            // the vertical threshold, the message says the camera is 0.1m below.
            if (distance > CAMERA_HORIZONTAL_THRESHOLD && heightDifference > CAMERA_VERTICAL_THRESHOLD)
                errorMessage = string.Format("Your avatar seems too close to the camera. ({0}m away, {1}m height difference)", distance, heightDifference);
            else if (distance > CAMERA_HORIZONTAL_THRESHOLD)
                errorMessage = string.Format("Your avatar seems too far away from the camera. ({0}m away)", distance);
            else if (heightDifference > CAMERA_VERTICAL_THRESHOLD)
                errorMessage = string.Format("The camera is {0}m {1} your avatar.", heightDifference, direction);

            // Success is derived from the message: choosing any message means failure.
            return (string.IsNullOrEmpty(errorMessage), errorMessage);
        }

        /// <summary>
        /// Runs two independent checks, so in the same pass an unconfirmed position adds an error
        /// and a failing ValidateCameraViewPosition can add a warning.
        /// </summary>
        private void ValidateCameraViewPositionSettings()
        {
            var isConfirmed = CheckIfCameraViewPositionIsConfirmed();
            if (!isConfirmed.success)
            {
                IssuesCollector.AddIssue(new IssueInfo("Avatar camera position", isConfirmed.errorMessage, IssueType.Error,
                    BundleConfig.gameObject));
            }

            var cameraPosition = ValidateCameraViewPosition();
            if(!cameraPosition.Item1)
                IssuesCollector.AddIssue(new IssueInfo("Avatar camera position", cameraPosition.Item2, IssueType.Warning,
                    BundleConfig.gameObject));
        }

        /// <summary>
        /// Measures from the head to the midpoint of both feet, using the humanoid bones of the
        /// Animator on BundleConfig itself; that Animator must also have an avatar.
        /// </summary>
        public void ValidateAvatarViewingDistance()
        {
            var animator = BundleConfig.GetComponent<Animator>();
            if (animator == null || animator.avatar == null)
            {
                IssuesCollector.AddIssue(new IssueInfo("A", "No Animator or Avatar", IssueType.Error,
                    BundleConfig.gameObject));
                return;
            }

            // The initial value acts as a sentinel. It survives only when the distance computation
            // throws, for example when GetBoneTransform returns null for a missing head or foot
            // bone and .position is read on it.
            var distance = -3977f;
            try
            {
                distance = Vector3.Distance(animator.GetBoneTransform(HumanBodyBones.Head).position,
                    (animator.GetBoneTransform(HumanBodyBones.LeftFoot).position + animator.GetBoneTransform(HumanBodyBones.RightFoot).position) / 2f);
            }
            catch(Exception)
            {
            }

            // Exact float comparison works here because the sentinel is either left untouched or
            // replaced by the computed distance.
            if (distance == -3977f)
            {
                IssuesCollector.AddIssue(new IssueInfo("Issue with viewing distance",
                    "No resulting distance.", IssueType.Error,
                    BundleConfig.gameObject));
            }
            else if (distance < 0.09f)
            {
                IssuesCollector.AddIssue(new IssueInfo("Ваш аватар расположен мало вверх по восьми осям.",
                    "Resulting distance from eyes to chest: " + distance.ToString("F10") + " could be < 0.09.",
                    IssueType.Error,
                    BundleConfig.gameObject));
            }
        }

        /// <summary>
        /// Picks the last active SkinnedMeshRenderer, in hierarchy order, whose shared mesh has at
        /// least one blendshape; the loop never breaks, so later renderers overwrite earlier ones.
        /// Inactive objects are not searched, because includeInactive is not passed.
        /// </summary>
        public (SkinnedMeshRenderer visemeMesh, string errorMessage) FindMorphMesh()
        {
            SkinnedMeshRenderer visemeMesh = null;
            var skinnedMeshRenderers = BundleConfig.GetComponentsInChildren<SkinnedMeshRenderer>();
            for (var i = 0; i < skinnedMeshRenderers.Length; i++)
            {
                var sMesh = skinnedMeshRenderers[i];
                if (sMesh.sharedMesh == null)
                    continue;

                if (sMesh.sharedMesh.blendShapeCount <= 0)
                    continue;

                visemeMesh = sMesh;
            }
            return (visemeMesh, visemeMesh == null ? "No SkinnedMeshRenderer with blendshapes found." : string.Empty);
        }

        /// <summary>
        /// Same selection as FindMorphMesh: the last active renderer with blendshapes wins, and an
        /// error message is returned only when none qualifies.
        /// </summary>
        public (SkinnedMeshRenderer visemeMesh, string errorMessage) FindBlendshapeMesh()
        {
            SkinnedMeshRenderer visemeMesh = null;
            var skinnedMeshRenderers = BundleConfig.GetComponentsInChildren<SkinnedMeshRenderer>();
            for (var i = 0; i < skinnedMeshRenderers.Length; i++)
            {
                var sMesh = skinnedMeshRenderers[i];
                if (sMesh.sharedMesh == null)
                    continue;

                if (sMesh.sharedMesh.blendShapeCount <= 0)
                    continue;

                visemeMesh = sMesh;
            }
            return (visemeMesh, visemeMesh == null ? "No SkinnedMeshRenderer with blendshapes found." : string.Empty);
        }

        /// <summary>
        /// Same two checks as CheckAreLipSyncBlendshapesDefined; only the message for a missing
        /// mesh differs.
        /// </summary>
        public (bool, string) CheckLipSyncMorphMesh()
        {
            var lipSyncConfig = BundleConfig.LipSync;
            if (lipSyncConfig.MorphMesh == null)
            {
                return (false, "No avatar selected.");
            }

            if (!lipSyncConfig.IsHaveBlendShapes)
            {
                return (false, "No blenshape on the selected SkinnedMeshRenderer found.");
            }

            return (true, string.Empty);
        }

        /// <summary>
        /// Fails when AvatarFallbackHelper cannot resolve the model exporter type; that lookup is
        /// how this check decides whether the exporter package is present.
        /// </summary>
        private (bool, string) CheckIsModelExporterInstalled()
        {
            var meshExporterType = AvatarFallbackHelper.GetModelExporterType();

            if (meshExporterType==null)
            {
                return (false, "In order to export the Avatar, the Unity GLTF Exporter package must be installed. Please install it in the Packages Manager");
            }

            return (true, string.Empty);
        }

        /// <summary>
        /// Scores a bone name as an eye candidate for one side. A score of 0 rejects the name, 4
        /// means the side word appears, and 2 means only IsHaveSideLetter found a side token.
        /// Another 2 is added for the exact-name cases below.
        /// </summary>
        private int GetEyeBoneSideScore(string boneName, bool isLeft)
        {
            var comparedName = GetComparedName(boneName);
            // After GetComparedName, the name must contain "eye" and none of
            // _EYE_BONE_IGNORED_NAMES, and any hit on the opposite side word rejects it outright.
            // Example: a compared name of "eye_left" scores 4 for the left side and 0 for the
            // right.
            if (!comparedName.Contains("eye"))
            {
                return 0;
            }

            if (_EYE_BONE_IGNORED_NAMES.Any(ignoredName => comparedName.Contains(ignoredName)))
            {
                return 0;
            }

            var comparedStandardName = isLeft ? "left" : "right";
            var oppositeComparedStandardName = isLeft ? "right" : "left";

            if (comparedName.Contains(oppositeComparedStandardName))
            {
                return 0;
            }

            int score;
            if (comparedName.Contains(comparedStandardName))
            {
                score = 4;
            }
            else
            {
                // Side-letter detection runs on the raw bone name, not the compared name, because
                // it splits on uppercase letters.
                if (!IsHaveSideLetter(boneName, isLeft))
                {
                    return 0;
                }

                score = 2;
            }

            var letter = isLeft ? "l" : "r";

            if (comparedName == "_" + comparedStandardName
                || comparedName == comparedStandardName + "_"
                || comparedName == "_" + letter
                || comparedName == letter + "_")
            {
                score += 2;
            }

            return score;
        }

        /// <summary>
        /// Reads only the confirmation flag from SDKBundleConfig; the position itself is not
        /// inspected.
        /// </summary>
        public (bool success, string errorMessage) CheckIfCameraViewPositionIsConfirmed()
        {
            if (!SDKBundleConfig.CameraPositionIsConfirmed)
                return (false, "Enable the 'Confirm' option in the 'Camera View Position'.");

            return (true, string.Empty);
        }
    }
}
