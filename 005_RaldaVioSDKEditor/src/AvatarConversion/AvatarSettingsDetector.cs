/*
 * Picks an avatar's eye bones, blink blend shapes and viseme data, mostly by delegating to an
 * AvatarSDKConfigExtension built from the root's AvatarSDKConfig. The root's humanoid Animator is
 * read once in the constructor and used first for eye bones, with the extension as fallback. Blink
 * detection tries the extension's eye mesh before every other skinned mesh under the root and
 * stops at the first that has both a left and a right eye-close shape.
 */
using System.Linq;
using RaldaVio.Bundles.Configs;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Configs.Extensions;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class AvatarSettingsDetector
    {
        private readonly GameObject _avatarRoot;
        private readonly AvatarSDKConfigExtension _extension;
        private readonly Animator _animator;
        /// <summary>
        /// Uses the humanoid Animator's eye bone when the root has an Animator and that bone is
        /// mapped; otherwise the extension searches.
        /// </summary>
        public Transform FindEyeBone(bool isLeft)
        {
            Transform eyeBone = null;
            if (this._animator != null)
                eyeBone = this._animator.GetBoneTransform(isLeft ? HumanBodyBones.LeftEye : HumanBodyBones.RightEye);
            if (eyeBone != null)
                return eyeBone;
            return this._extension?.FindEyeBone(isLeft);
        }
        
        /// <summary>
        /// Searches side-specific names first, then falls back to a both-eyes close shape, so left
        /// and right can come back as the same blend shape name.
        /// </summary>
        private string FindEyeCloseBlendShape(SkinnedMeshRenderer skinnedMesh, bool isLeft)
        {
            string eyeClose = this._extension.FindEyeMovementBlendshape(skinnedMesh, isLeft ? this._extension._EYE_CLOSE_LEFT_NAMES : this._extension._EYE_CLOSE_RIGHT_NAMES);
            if (string.IsNullOrEmpty(eyeClose))
                return this._extension.FindEyeCloseBothBlendshape(skinnedMesh);
            return eyeClose;
        }

        public bool TryFindBlink(out SkinnedMeshRenderer skinnedMesh, out string eyeCloseLeft,
            out string eyeCloseRight)
        {
            // The extension's eye mesh is listed first so it wins when several meshes qualify.
            // Inactive children are included, meshes without blend shapes are dropped, and
            // Distinct keeps the eye mesh from being tried twice.
            foreach (var candidate in new[] { this._extension.FindEyeSkinnedMesh() }
                         .Concat(this._avatarRoot.GetComponentsInChildren<SkinnedMeshRenderer>(true))
                         .Where(renderer => renderer != null &&
                                            renderer.sharedMesh != null &&
                                            renderer.sharedMesh.blendShapeCount > 0)
                         .Distinct())
            {
                eyeCloseLeft = this.FindEyeCloseBlendShape(candidate, true);
                eyeCloseRight = this.FindEyeCloseBlendShape(candidate, false);

                // A mesh counts only if both sides resolve.
                if (string.IsNullOrEmpty(eyeCloseLeft) || string.IsNullOrEmpty(eyeCloseRight))
                    continue;

                skinnedMesh = candidate;
                return true;
            }

            // When no mesh matches, the names come back as empty strings, not null.
            skinnedMesh = null;
            eyeCloseLeft = string.Empty;
            eyeCloseRight = string.Empty;
            return false;
        }

        public SkinnedMeshRenderer FindVisemeMesh() => this._extension.DetectSkinnedMeshWithVisemeBlendShapes();

        public int[] FindVisemeIds(SkinnedMeshRenderer skinnedMesh) => this._extension.FindVisemeBlendshapes(skinnedMesh);

        public AvatarSettingsDetector(GameObject avatarRoot)
        {
            _avatarRoot = avatarRoot;
            // Fixes the extension to the AvatarSDKConfig on the root object itself.
            this._extension = new AvatarSDKConfigExtension(avatarRoot.GetComponent<AvatarSDKConfig>());
            this._animator = avatarRoot.GetComponent<Animator>();
        }
    }
}
