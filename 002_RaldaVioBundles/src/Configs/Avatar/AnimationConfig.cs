/*
 * Holds one animator controller reference and an open flag, with checks for whether a controller
 * is set and whether it has any clips.
 */
using System;
using UnityEngine;

namespace RaldaVio.Bundles.Configs.Avatar
{
    [Serializable]
    public class AnimationConfig
    {
        public RuntimeAnimatorController AnimatorRef;
        public bool IsOpen;

        public bool IsHaveAnimator
        {
            get
            {
                // Uses Unity's bool conversion, so a destroyed controller also counts as missing.
                return AnimatorRef ? true : false;
            }
        }

        public bool IsHaveAnimationClips
        {
            get
            {
                if (IsHaveAnimator)
                {
                    if (AnimatorRef.animationClips == null || AnimatorRef.animationClips.Length == 0)
                    {
                        return false;
                    }

                    return true;
                }

                return false;
            }
        }
    }
}
