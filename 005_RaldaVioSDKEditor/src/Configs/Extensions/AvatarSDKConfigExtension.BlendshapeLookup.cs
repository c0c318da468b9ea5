/*
 * Adds avatar extension helpers that read the avatar config (BundleConfig, its lip sync data and
 * its face tracking list) and the avatar's meshes. They look up blend shapes by name, run editor
 * checks and drive lip sync previews. Blend shape lookups lowercase each mesh shape name, split or
 * normalize it, and compare it with a standard name list. They return an index, a name or a count,
 * or -1, an empty string or 0 when nothing matches. Checks report through IssuesCollector.AddIssue
 * instead of throwing, and the lip sync setter asks IsCanDoLipSyncProcess before writing a blend
 * shape weight or a jaw rotation.
 */
using System.Linq;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    public partial class AvatarSDKConfigExtension : BundleSDKConfigExtension<RaldaVio.SDK.Configs.AvatarSDKConfig, RaldaVio.Bundles.Configs.AvatarConfig>
    {
        /// <summary>
        /// Returns the index of the first shape whose lowercased name, split on the two characters
        /// given, has a piece equal to the lowercased face tracking name at position index. It
        /// returns -1 when the renderer or its mesh is null or no shape matches. index must lie
        /// within what GetFaceTrackingBlendshapes returns.
        /// </summary>
        public int GetFaceTrackingBlendshapeIndex(UnityEngine.SkinnedMeshRenderer skinnedMesh, int index)
        {
            if (skinnedMesh == null || skinnedMesh.sharedMesh == null)
                return -1;

            var faceTracking = BundleConfig.FaceTracking;
            var facetrackingBlendshapes = faceTracking.GetFaceTrackingBlendshapes();
            for (int i = 0; i < skinnedMesh.sharedMesh.blendShapeCount; i++)
            {
                // A piece must equal the target as a whole, so a shape named "jawopen" matches the
                // name "JawOpen" after lowercasing, while "jawopenleft" does not.
                string[] words = skinnedMesh.sharedMesh.GetBlendShapeName(i).ToLower().Split(new char[] { '!', 'D' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (words.Any(word => word == facetrackingBlendshapes[index].ToLower()))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Base import checks run first; every model file found for this config is then forced to
        /// import as a Humanoid rig with animation import on.
        /// </summary>
        protected override void CheckImportSettingsInternal()
        {
            base.CheckImportSettingsInternal();

            var models = RaldaVio.SDK.Editor.Helpers.BundleHelper.GetModelFiles(BundleConfig);
            if (models == null || models.Count <= 0)
                return;
            foreach (var model in models)
            {
                // FullName is absolute, and removing the project root gives the project-relative
                // path GetAtPath expects: with dataPath "/proj/Assets" the root is "/proj/", and
                // "/proj/Assets/Models/a.fbx" becomes "Assets/Models/a.fbx".
                string path = model.FullName.Replace(UnityEngine.Application.dataPath.Replace("Assets", ""), "");
                // A failure on one model is logged as a warning, and the loop carries on with the
                // next model.
                try
                {
                    // Files that are not model importers, or are already Humanoid, are left alone,
                    // so running the check again reimports nothing.
                    if (UnityEditor.AssetImporter.GetAtPath(path) is UnityEditor.ModelImporter mi && mi.animationType != UnityEditor.ModelImporterAnimationType.Human)
                    {
                        mi.importAnimation = true;
                        mi.animationType = UnityEditor.ModelImporterAnimationType.Human;
                        mi.SaveAndReimport();
                    }
                }
                catch (System.Exception e) { UnityEngine.Debug.LogWarning("[RalroNor] " + e.Message); }
            }
        }

        public override void DetectModelGeneralInfo()
        {
            // Model info is generated before the fallback flag is set, and the flag is recomputed
            // from the avatar's object on each call.
            GenerateModelInfo();
            SDKBundleConfig.FallbackRequired = RaldaVio.SDK.Editor.Helpers.AvatarFallbackValidationHelper.IsFallbackRequired(BundleConfig.gameObject);
        }

        /// <summary>
        /// None and unknown types give false, and JawBone needs a jaw bone. BlendShape and Visemes
        /// need a morph mesh and then answer with IsHaveBlendShapes, so Visemes with a mesh but
        /// IsHaveBlendShapes false gives false whatever the shape count.
        /// </summary>
        public bool IsCanDoLipSyncProcess { get
            {
                switch (_lipSync.Type)
                {
                    case RaldaVio.Bundles.Configs.Avatar.LipSyncType.None:
                        return false;
                    case RaldaVio.Bundles.Configs.Avatar.LipSyncType.BlendShape:
                    case RaldaVio.Bundles.Configs.Avatar.LipSyncType.Visemes:
                        if (_lipSync.MorphMesh == null)
                            return false;
                        if (!_lipSync.IsHaveBlendShapes && _lipSync.MorphMesh.sharedMesh.blendShapeCount < _lipSync.BlendShapeIdForMorph)
                            return false;
                        return _lipSync.IsHaveBlendShapes ? true : false;
                    case RaldaVio.Bundles.Configs.Avatar.LipSyncType.JawBone:
                        if (_lipSync.JawBone == null)
                            return false;
                        return _lipSync.JawBone == null ? false : true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Same lookup and -1 results as GetFaceTrackingBlendshapeIndex, splitting shape names on a
        /// different pair of characters, so a name can match here and not there.
        /// </summary>
        public int FindFaceTrackingBlendshapeIndex(UnityEngine.SkinnedMeshRenderer skinnedMesh, int index)
        {
            if (skinnedMesh == null || skinnedMesh.sharedMesh == null)
                return -1;

            var faceTracking = BundleConfig.FaceTracking;
            var facetrackingBlendshapes = faceTracking.GetFaceTrackingBlendshapes();
            for (int i = 0; i < skinnedMesh.sharedMesh.blendShapeCount; i++)
            {
                string[] words = skinnedMesh.sharedMesh.GetBlendShapeName(i).ToLower().Split(new char[] { 'Q', ')' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (words.Any(word => word == facetrackingBlendshapes[index].ToLower()))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Same lookup and -1 results again, with its own pair of split characters.
        /// </summary>
        public int GetFaceTrackingBlendshapeId(UnityEngine.SkinnedMeshRenderer skinnedMesh, int index)
        {
            if (skinnedMesh == null || skinnedMesh.sharedMesh == null)
                return -1;

            var faceTracking = BundleConfig.FaceTracking;
            var facetrackingBlendshapes = faceTracking.GetFaceTrackingBlendshapes();
            for (int i = 0; i < skinnedMesh.sharedMesh.blendShapeCount; i++)
            {
                string[] words = skinnedMesh.sharedMesh.GetBlendShapeName(i).ToLower().Split(new char[] { '\uFFA2', '\u0012' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (words.Any(word => word == facetrackingBlendshapes[index].ToLower()))
                    return i;
            }
            return -1;
        }

        public void ValidateAvatarHeight()
        {
            // The Animator is read from the config's own object only, not its children; if it or
            // its avatar is missing, one error is added and nothing is measured.
            UnityEngine.Animator componentInChildren = BundleConfig.GetComponent<UnityEngine.Animator>();
            if (componentInChildren == null || componentInChildren.avatar == null)
            {
                RaldaVio.SDK.Editor.Controllers.IssuesCollector.AddIssue(new RaldaVio.SDK.Editor.Controllers.IssueInfo("Avatar Height", "Avatar Prefab is missing a Humanoid animator or does not have a valid Avatar configuration.", RaldaVio.SDK.Editor.Controllers.IssueType.Error, BundleConfig.gameObject));
            }
            else
            {
                // -4029 is a sentinel that survives only when the measurement throws, for example
                // when GetBoneTransform returns null for a missing head or foot bone and position
                // is read from it.
                var maxBoundPoint = -4029f;
                try
                {
                    // Height is the distance from the head bone to the midpoint of both feet: head
                    // at (0, 1.7, 0) with feet at (-0.1, 0, 0) and (0.1, 0, 0) gives 1.7, which
                    // passes with no issue.
                    maxBoundPoint = UnityEngine.Vector3.Distance(componentInChildren.GetBoneTransform(UnityEngine.HumanBodyBones.Head).position, (componentInChildren.GetBoneTransform(UnityEngine.HumanBodyBones.LeftFoot).position + componentInChildren.GetBoneTransform(UnityEngine.HumanBodyBones.RightFoot).position) / 2f);
                }
                catch (System.Exception) { }
                if (maxBoundPoint == -4029f)
                {
                    RaldaVio.SDK.Editor.Controllers.IssuesCollector.AddIssue(new RaldaVio.SDK.Editor.Controllers.IssueInfo("Avatar Height", "Failed to calculate avatar height. Please ensure the avatar has a valid Humanoid avatar, and all body bones are configured.", RaldaVio.SDK.Editor.Controllers.IssueType.Error, BundleConfig.gameObject));
                }
                else if (maxBoundPoint < 0.6033f)
                {
                    // A height of 0.5 adds an error ending "Current height: 0.5m", since the
                    // "0.####" format drops trailing zeros.
                    RaldaVio.SDK.Editor.Controllers.IssuesCollector.AddIssue(new RaldaVio.SDK.Editor.Controllers.IssueInfo("Avatar Height", "Avatar is too small. Minimum height is 0.6033m. Current height: " + maxBoundPoint.ToString("0.####") + "m", RaldaVio.SDK.Editor.Controllers.IssueType.Error, BundleConfig.gameObject));
                }
            }
        }

        public RaldaVio.SDK.Editor.Helpers.AvatarFallbackValidationResult ValidateFallbackAvatar(UnityEngine.GameObject target)
        {
            // Passes this avatar's object as the source and target as the candidate, and returns
            // the helper's result unchanged.
            return RaldaVio.SDK.Editor.Helpers.AvatarFallbackValidationHelper.ValidateCustomFallbackAvatar(BundleConfig.gameObject, target, false);
        }

        public (bool, string) ValidateVisemeBlendShapes()
        {
            // Only the total shape count is checked, not shape names: with a 15-entry viseme list,
            // 10 shapes fail with "Morph mesh has 10 blendshapes, but 15 are required.", while 20
            // unrelated shapes pass.
            UnityEngine.SkinnedMeshRenderer morphMesh = BundleConfig.LipSync.MorphMesh;
            if (morphMesh == null || morphMesh.sharedMesh == null)
                return (false, "Lip sync morph mesh is not set or has no mesh.");

            int blendShapeCount = morphMesh.sharedMesh.blendShapeCount;
            int requiredCount = _VISEME_BLENDSHAPES_NAMES.Length;
            if (blendShapeCount < requiredCount)
                return (false, string.Format("Morph mesh has {0} blendshapes, but {1} are required.", blendShapeCount, requiredCount));

            return (true, string.Empty);
        }

        private void ValidateSelectedTags()
        {
            // ValidateTagsCount judges the number of selected flags, and only a failing result
            // adds an error carrying the message it returned.
            var (isValid, message) = ValidateTagsCount(CountSelectedFlags());
            if (!isValid)
            {
                RaldaVio.SDK.Editor.Controllers.IssuesCollector.AddIssue(new RaldaVio.SDK.Editor.Controllers.IssueInfo("Tags", message, RaldaVio.SDK.Editor.Controllers.IssueType.Error, BundleConfig.gameObject));
            }
        }

        private int GetBlendShapesCount(UnityEngine.SkinnedMeshRenderer skinnedMesh)
        {
            if (skinnedMesh == null || skinnedMesh.sharedMesh == null)
                return 0;

            // Counts how many viseme names have at least one matching shape, from 0 up to the
            // number of names. Shape names are lowercased and split on '.' and '-', while list
            // entries are compared as stored. "mouth.aa" gives the pieces "mouth" and "aa", and
            // counts for an entry "aa".
            int count = 0;
            for (int i = 0; i < _VISEME_BLENDSHAPES_NAMES.Length; i++)
            {
                for (int j = 0; j < skinnedMesh.sharedMesh.blendShapeCount; j++)
                {
                    string[] words = skinnedMesh.sharedMesh.GetBlendShapeName(j).ToLower().Split(new char[] { '.', '-' }, System.StringSplitOptions.RemoveEmptyEntries);
                    if (words.Any(word => word == _VISEME_BLENDSHAPES_NAMES[i]))
                    {
                        count++;
                        // Stopping at the first matching shape counts each name once, even if
                        // several shapes carry it.
                        break;
                    }
                }
            }
            return count;
        }

        protected override int TextureMemoryCalculation()
        {
            // Textures from the renderers included in the build and from the animation buttons go
            // into one list, and the helper turns that list into a size in megabytes.
            UnityEngine.Renderer[] renderers = GetRenderersIncludedInBuild(true).ToArray();
            var textures = GetTexturesFromRenderers(renderers);
            textures.AddRange(GetTexturesFromAnimationsButtons());
            return RaldaVio.Helpers.TexturesHelper.CalculateTexturesMemoryUsageMB(textures);
        }

        private void ValidateTags()
        {
            // Same check as ValidateSelectedTags; this is the one ValidateConfigSettings runs,
            // before the lip sync checks.
            var (isValid, message) = ValidateTagsCount(CountSelectedFlags());
            if (!isValid)
            {
                RaldaVio.SDK.Editor.Controllers.IssuesCollector.AddIssue(new RaldaVio.SDK.Editor.Controllers.IssueInfo("Tags", message, RaldaVio.SDK.Editor.Controllers.IssueType.Error, BundleConfig.gameObject));
            }
        }

        /// <summary>
        /// Returns the original, unnormalized name of the first shape in index order whose
        /// GetComparedName form matches any standard name under matchType, or an empty string. The
        /// renderer and its shared mesh must not be null.
        /// </summary>
        private string FindBlendshapeName(UnityEngine.SkinnedMeshRenderer skinnedMesh, string[] standardNames, AvatarSDKConfigExtension.BlendshapeNameMatchType matchType)
        {
            for (int i = 0; i < skinnedMesh.sharedMesh.blendShapeCount; i++)
            {
                string blendShapeName = skinnedMesh.sharedMesh.GetBlendShapeName(i);
                string comparedName = GetComparedName(blendShapeName);
                if (standardNames.Any(standardName => IsBlendshapeNamesMatch(comparedName, standardName, matchType)))
                    return blendShapeName;
            }
            return string.Empty;
        }

        public void SetLipSyncValue(float value)
        {
            // Nothing is written unless IsCanDoLipSyncProcess holds, so a missing mesh, jaw bone
            // or blend shape set leaves the avatar as it was.
            if (!IsCanDoLipSyncProcess)
                return;

            var lipSyncType = _lipSync.Type;
            if (lipSyncType == RaldaVio.Bundles.Configs.Avatar.LipSyncType.BlendShape || lipSyncType == RaldaVio.Bundles.Configs.Avatar.LipSyncType.Visemes)
            {
                if (_lipSync.MorphMesh == null)
                    return;
                if (!_lipSync.IsHaveBlendShapes)
                    return;
                // The weight goes to the shape at BlendShapeIdForMorph, which has to be a valid
                // index on that mesh.
                _lipSync.MorphMesh.SetBlendShapeWeight(_lipSync.BlendShapeIdForMorph, value);
            }
            else if (lipSyncType == RaldaVio.Bundles.Configs.Avatar.LipSyncType.JawBone)
            {
                if (_lipSync.JawBone == null)
                    return;
                // For a jaw bone, the value is divided by a fixed constant before
                // GetDirectionByAxis turns it into a rotation. That rotation replaces the bone's
                // local rotation instead of adding to it.
                _lipSync.JawBone.localRotation = GetDirectionByAxis(value / 8724f);
            }
        }

        public void SetLipSyncMethod(bool isNewMethod)
        {
            // Only a JawBone setup keeps the requested flag; every other type resets
            // UpdatedLipSyncMethod to false.
            if (_lipSync.Type == RaldaVio.Bundles.Configs.Avatar.LipSyncType.JawBone)
                SDKBundleConfig.UpdatedLipSyncMethod = isNewMethod;
            else
                SDKBundleConfig.UpdatedLipSyncMethod = false;
        }

        public UnityEngine.SkinnedMeshRenderer FindEyeSkinnedMesh()
        {
            if (BundleConfig == null)
                return null;

            // Candidates are all skinned renderers under the avatar, inactive ones included, whose
            // mesh has at least one blend shape.
            UnityEngine.SkinnedMeshRenderer[] skinnedMeshes = BundleConfig.GetComponentsInChildren<UnityEngine.SkinnedMeshRenderer>(true)
                .Where(skinnedMesh => skinnedMesh.sharedMesh != null && skinnedMesh.sharedMesh.blendShapeCount > 0)
                .ToArray();
            // A single candidate is returned whatever its name; with zero candidates the name loop
            // finds nothing and null is returned.
            if (skinnedMeshes.Length == 1)
                return skinnedMeshes[0];

            // Names are tried in _EYE_MESH_NAMES order, with GetComparedName applied to both
            // sides. The first listed name that any candidate carries wins, not the first renderer
            // in the hierarchy.
            foreach (string meshName in _EYE_MESH_NAMES)
            {
                var eyeMesh = skinnedMeshes.FirstOrDefault(skinnedMesh => GetComparedName(skinnedMesh.name) == GetComparedName(meshName));
                if (eyeMesh != null)
                    return eyeMesh;
            }
            return null;
        }

        /// <summary>
        /// Same search as FindBlendshapeName, with the same need for a non-null renderer and mesh.
        /// </summary>
        private string GetBlendshapeNameByStandardNames(UnityEngine.SkinnedMeshRenderer skinnedMesh, string[] standardNames, AvatarSDKConfigExtension.BlendshapeNameMatchType matchType)
        {
            for (int i = 0; i < skinnedMesh.sharedMesh.blendShapeCount; i++)
            {
                string blendShapeName = skinnedMesh.sharedMesh.GetBlendShapeName(i);
                string comparedName = GetComparedName(blendShapeName);
                if (standardNames.Any(standardName => IsBlendshapeNamesMatch(comparedName, standardName, matchType)))
                    return blendShapeName;
            }
            return string.Empty;
        }
    }
}
