/*
 * Finds viseme and eye-close blendshapes by name and runs avatar checks for face tracking, lip
 * sync, leg pose and fallback needs. Each problem goes to IssuesCollector as a warning or error
 * tied to a GameObject. Viseme matching lower-cases every blendshape name, splits it on '.' and
 * '-', and takes the first blendshape that has a piece contained in the wanted viseme name.
 * Counting and finding share this test, so the count equals the number of slots the finder fills.
 * Lip sync checks branch on the configured type, and the component checks run in one fixed
 * sequence.
 */
using System;
using System.Linq;
using UnityEngine;

using RaldaVio.SDK;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Helpers;

using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    public partial class AvatarSDKConfigExtension : BundleSDKConfigExtension<AvatarSDKConfig, AvatarConfig>
    {
        /// <summary>
        /// Counts how many entries of _VISEME_BLENDSHAPES_NAMES have at least one matching
        /// blendshape. The break after a match counts each viseme at most once, so the result runs
        /// from 0 to that array's length. A missing renderer or mesh gives 0.
        /// </summary>
        private int CountVisemeBlendshapes(SkinnedMeshRenderer skinnedMesh)
        {
            if (skinnedMesh == null)
            {
                return 0;
            }
            if (skinnedMesh.sharedMesh == null)
            {
                return 0;
            }

            var count = 0;
            for (var i = 0; i < _VISEME_BLENDSHAPES_NAMES.Length; i++)
            {
                for (var j = 0; j < skinnedMesh.sharedMesh.blendShapeCount; j++)
                {
                    var name = skinnedMesh.sharedMesh.GetBlendShapeName(j).ToLower();
                    // For example, a blendshape named "Mouth.AA-L" yields the pieces "mouth", "aa"
                    // and "l". The test below asks whether the viseme name contains a piece, not
                    // the reverse, so short pieces match more widely than long ones.
                    var splitName = name.Split(new char[] { '.', '-' }, StringSplitOptions.RemoveEmptyEntries);
                    if (splitName.Any(s => _VISEME_BLENDSHAPES_NAMES[i].Contains(s)))
                    {
                        count++;
                        break;
                    }
                }
            }

            return count;
        }
        /// <summary>
        /// Counts the set bits of Tags, leaving out bit 0, which is cleared first. Each v &amp;= v
        /// - 1 removes the lowest set bit, so the loop runs once per set bit. For Tags = 0b1011, v
        /// goes to 0b1010, then 0b1000, then 0, giving 2.
        /// </summary>
        public int CountSelectedFlags()
        {
            ulong v = BundleConfig.Tags;
            v &= ~0x1UL;

            int count = 0;
            while (v != 0)
            {
                v &= (v - 1);
                count++;
            }

            return count;
        }
        /// <summary>
        /// Runs only when a face tracking type is chosen. An empty parameter list gives a warning
        /// and stops. A bad parameter count gives an error but checking goes on, so the
        /// shared-blendshape warning can still appear beside it.
        /// </summary>
        private void ValidateFaceTrackingSetup()
        {
            var faceTracking = BundleConfig.FaceTracking;

            if (faceTracking.Type != FaceTrackingType.None)
            {
                if (faceTracking.Parameters.Count == 0)
                {
                    IssuesCollector.AddIssue(new IssueInfo("Missing face tracking parameters", "Select Tobii parameters in FaceTracking panel", IssueType.Warning, BundleConfig.gameObject));
                    return;
                }

                var isValidParametersCount = ValidateFaceTrackingParametersCount();
                if (isValidParametersCount.Item1 == false)
                {
                    IssuesCollector.AddIssue(new IssueInfo("INVALID PARAMETERS COUNT", isValidParametersCount.Item2,  IssueType.Error, BundleConfig.gameObject));
                }

                var sharedBlendshapes = GetFaceTrackingSharedBlendshapes();
                if (sharedBlendshapes.Count <= 0)
                {
                    return;
                }

                var summary = GetFaceTrackingSharedBlendshapesSummary(sharedBlendshapes.Count) + ", use it at animation generation";

                IssuesCollector.AddIssue(new IssueInfo("Missing blendshapes", summary, IssueType.Warning, BundleConfig.gameObject));
            }
        }
        public string GetFaceTrackingSharedBlendshapesSummary(int sharedBlendshapesCount)
        {
            return $"Found {sharedBlendshapesCount} " + 
                   $"common blendshapes of meshes in Head and Fullbody cases";
        }
        /// <summary>
        /// Returns one slot per entry of _VISEME_BLENDSHAPES_NAMES, holding the index of the first
        /// blendshape that passes the same piece test as CountVisemeBlendshapes, or -1 when none
        /// does. The slots are set to -1 before the null checks, so a missing renderer or mesh
        /// still returns a full-length array of -1. With three names where only the second matches
        /// blendshape 4, the result is [-1, 4, -1].
        /// </summary>
        public int[] FindVisemeBlendshapes(SkinnedMeshRenderer skinnedMesh)
        {
            var visemeBlendshapes = new int[_VISEME_BLENDSHAPES_NAMES.Length];
            for (var i = 0; i < visemeBlendshapes.Length; i++)
            {
                visemeBlendshapes[i] = -1;
            }
            if (skinnedMesh == null)
            {
                return visemeBlendshapes;
            }
            if (skinnedMesh.sharedMesh == null)
            {
                return visemeBlendshapes;
            }

            for (var i = 0; i < _VISEME_BLENDSHAPES_NAMES.Length; i++)
            {
                for (var j = 0; j < skinnedMesh.sharedMesh.blendShapeCount; j++)
                {
                    var name = skinnedMesh.sharedMesh.GetBlendShapeName(j).ToLower();
                    var splitName = name.Split(new char[] { '.', '-' }, StringSplitOptions.RemoveEmptyEntries);
                    if (splitName.Any(s => _VISEME_BLENDSHAPES_NAMES[i].Contains(s)))
                    {
                        visemeBlendshapes[i] = j;
                        break;
                    }
                }
            }

            return visemeBlendshapes;
        }
        /// <summary>
        /// Judges one leg's pose by the angle between the thigh (upper bone to lower bone) and the
        /// shin (lower bone to foot). Below 0.5 degrees the leg counts as straight and checking
        /// stops. Above 20 degrees the leg gets a bend warning, but its knee direction is still
        /// checked. A missing animator or any missing bone skips the leg without an issue.
        /// </summary>
        private void CheckLeg(Animator targetAnimator, HumanBodyBones upperBone, HumanBodyBones lowerBone, HumanBodyBones footBone, string side)
        {
            if (targetAnimator == null) return;

            Transform upperLeg = targetAnimator.GetBoneTransform(upperBone);
            Transform midLeg = targetAnimator.GetBoneTransform(lowerBone);
            Transform foot = targetAnimator.GetBoneTransform(footBone);

            if (upperLeg == null || midLeg == null || foot == null) return;

            Vector3 upperDir = (midLeg.position - upperLeg.position).normalized;
            Vector3 lowerDir = (foot.position - midLeg.position).normalized;

            float kneeAngle = Vector3.Angle(upperDir, lowerDir);

            if (kneeAngle < 0.5f)
            {
                IssuesCollector.AddIssue(new IssueInfo("Straight Leg",
                    $"{side} leg is almost straight ({kneeAngle:F1}°).",
                    IssueType.Warning,
                    midLeg.gameObject));
                return;
            }
            if (kneeAngle > 20f)
            {
                IssuesCollector.AddIssue(new IssueInfo("Channel Angle on Legs",
                    $"{side} leg has excessive bend ({kneeAngle:F1}°).",
                    IssueType.Warning,
                    midLeg.gameObject));
            }

            // (u × l) × u equals l minus its part along u: the part of the shin direction
            // perpendicular to the thigh, so it points where the knee bends. The early return for
            // near-straight legs keeps it from being near zero. With the thigh straight down and
            // the shin angled down and backward, it points backward, its dot with the animator's
            // forward is negative, and no warning is raised.
            Vector3 expectedKneeDir = Vector3.Cross(Vector3.Cross(upperDir, lowerDir), upperDir);

            if (Vector3.Dot(expectedKneeDir.normalized, targetAnimator.transform.forward) > 0)
            {
                IssuesCollector.AddIssue(new IssueInfo("Wrong Knee Direction",
                    $"{side} knee appears backwards or invalid.",
                    IssueType.Warning,
                    midLeg.gameObject));
                return;
            }
        }
        /// <summary>
        /// BlendShape runs only the shared viseme/morph checks. JawBone needs a jaw bone reference,
        /// and its error targets SDKBundleConfig's object. Visemes stops if the shared checks fail,
        /// then checks the viseme blendshapes and their count. Any other type adds nothing.
        /// </summary>
        private void ValidateLipSyncCalibration()
        {
            var lipSyncData = BundleConfig.LipSync;
            var type = lipSyncData.Type;

            if (type == LipSyncType.BlendShape)
            {
                SameValidationsForVisemeAndMorph();
                return;
            }

            if (type == LipSyncType.JawBone)
            {
                if (lipSyncData.JawBone == null)
                {
                    IssuesCollector.AddIssue(new IssueInfo("LIP SYNC NOT CALIBRATED", "FILL JAW REFERENCE", IssueType.Error, SDKBundleConfig.gameObject));
                }
                return;
            }

            if (type == LipSyncType.Visemes)
            {
                if (!SameValidationsForVisemeAndMorph())
                {
                    return;
                }

                if (!lipSyncData.ValidateVisemeBlendShapes())
                {
                    IssuesCollector.AddIssue(new IssueInfo("LIP SYNC NOT CALIBRATED", "VISEME BLEND SHAPES MODE ENABLED", IssueType.Warning, BundleConfig.gameObject));
                }

                // This count check runs whether or not the blendshape check above failed, so both
                // warnings can appear together.
                var visemeShapesCount = VesemeBlendshapesCountIsCorrect();
                if (!visemeShapesCount.Item1)
                {
                    IssuesCollector.AddIssue(new IssueInfo("ARAKNOT CALIBRATION ERROR", visemeShapesCount.Item2, IssueType.Warning, BundleConfig.gameObject));
                    return;
                }
            }
        }
        /// <summary>
        /// Tries the eye-close names as exact matches first and only then as name endings, so an
        /// exact name wins over one that merely ends with a listed name. A missing renderer or mesh
        /// gives an empty string.
        /// </summary>
        public string FindEyeCloseBlendshapeName(SkinnedMeshRenderer skinnedMesh)
        {
            if (skinnedMesh == null || skinnedMesh.sharedMesh == null)
            {
                return string.Empty;
            }

            // Search for standard blink animation names
            // 0. Exact match: "eye_close", "close_both"
            var blinkShape = FindBlendshapeByStandardNames(skinnedMesh, _EYE_CLOSE_BOTH_NAMES, BlendshapeNameMatchType.Exact);
            if (!string.IsNullOrEmpty(blinkShape))
            {
                return blinkShape;
            }

            // 1. End with: "..._close_both"
            blinkShape = FindBlendshapeByStandardNames(skinnedMesh, _EYE_CLOSE_BOTH_NAMES, BlendshapeNameMatchType.End);

            return blinkShape;
        }

        /// <summary>
        /// Tries each BlendshapeNameMatchType in the order Enum.GetValues gives, which is by
        /// underlying value. Returns the first non-empty result, or an empty string when nothing
        /// matches or an input is missing.
        /// </summary>
        public string FindBlendshapeByAnyMatch(SkinnedMeshRenderer skinnedMesh, string[] standardNames)
        {
            if (skinnedMesh == null || skinnedMesh.sharedMesh == null || standardNames == null)
            {
                return string.Empty;
            }

            foreach (BlendshapeNameMatchType matchType in Enum.GetValues(typeof(BlendshapeNameMatchType)))
            {
                var shapeName = FindBlendshapeByStandardNames(skinnedMesh, standardNames, matchType);
                if (!string.IsNullOrEmpty(shapeName))
                {
                    return shapeName; 
                }
            }

            return string.Empty;
        }
        /// <summary>
        /// The base checks run first. Whether a fallback is required is recomputed and stored on
        /// SDKBundleConfig on every call, even when the answer is false. A custom fallback takes
        /// the place of the model exporter check. If it passes with a message, that message becomes
        /// a warning; if it fails, it becomes an error.
        /// </summary>
        public override void ValidateMainRequirements()
        {
            base.ValidateMainRequirements();

            SDKBundleConfig.FallbackRequired = AvatarFallbackValidationHelper.IsFallbackRequired(BundleConfig.gameObject);

            if (!SDKBundleConfig.FallbackRequired)
            {
                return;
            }

            if (SDKBundleConfig.CustomFallback != null)
            {
                var finalValidationResult = AvatarFallbackValidationHelper.ValidateCustomFallbackAvatar(BundleConfig.gameObject, SDKBundleConfig.CustomFallback, false);
                if (finalValidationResult.result)
                {
                    if (!string.IsNullOrEmpty(finalValidationResult.message))
                    {
                        IssuesCollector.AddIssue(
                        new IssueInfo(
                            "Fallback Override Warning",
                            finalValidationResult.message,
                            IssueType.Warning,
                            SDKBundleConfig.CustomFallback
                            ));
                    }
                    return;
                }
                IssuesCollector.AddIssue(
                new IssueInfo(
                    "Fallback Override Error",
                    finalValidationResult.message,
                    IssueType.Error,
                    SDKBundleConfig.CustomFallback
                    ));
                return;
            }

            // Reached only when a fallback is required and no custom fallback is set. A failed
            // exporter check becomes an error with no target object.
            if (SDKBundleConfig.FallbackRequired)
            {
                var validationResult = ValidateModelExporter();
                if (validationResult.Item1 == false)
                {
                    IssuesCollector.AddIssue(
                    new IssueInfo(
                        "Avatar is not optimized",
                        validationResult.Item2,
                        IssueType.Error
                        ));
                    return;
                }
            }
        }
        /// <summary>
        /// BoundsIsDisplay is passed by reference so the mesh bounds check can write the flag on
        /// SDKBundleConfig. Animation bounds use the same MaxMeshBounds limit as static meshes.
        /// </summary>
        public override void ValidateSettingsInComponents()
        {
            ValidateAudioSource();
            ValidateLightSource();
            ValidateTrailRenderer();
            ValidateLegs();
            ValidateHeight();
            ValidateMeshBounds(MaxMeshBounds, ref SDKBundleConfig.BoundsIsDisplay);
            ValidateParticleBounds(MaxParticlesBounds);
            ValidateAnimationsBounds(MaxMeshBounds);
            ValidateCustomAnimations();
        }
        /// <summary>
        /// Adds the same issues, with the same messages and in the same order, as
        /// ValidateFaceTrackingSetup.
        /// </summary>
        private void ValidateFaceTracking()
        {
            var faceTracking = BundleConfig.FaceTracking;

            if (faceTracking.Type != FaceTrackingType.None)
            {
                if (faceTracking.Parameters.Count == 0)
                {
                    IssuesCollector.AddIssue(new IssueInfo("Missing face tracking parameters", "Select Tobii parameters in FaceTracking panel", IssueType.Warning, BundleConfig.gameObject));
                    return;
                }

                var isValidParametersCount = ValidateFaceTrackingParametersCount();
                if (isValidParametersCount.Item1 == false)
                {
                    IssuesCollector.AddIssue(new IssueInfo("INVALID PARAMETERS COUNT", isValidParametersCount.Item2,  IssueType.Error, BundleConfig.gameObject));
                }

                var sharedBlendshapes = GetFaceTrackingSharedBlendshapes();
                if (sharedBlendshapes.Count <= 0)
                {
                    return;
                }

                var summary = GetFaceTrackingSharedBlendshapesSummary(sharedBlendshapes.Count) + ", use it at animation generation";

                IssuesCollector.AddIssue(new IssueInfo("Missing blendshapes", summary, IssueType.Warning, BundleConfig.gameObject));
            }
        }
    }
}
