/*
 * Holds an animator controller parameter together with its Animator, and checks whether a
 * TransitionParameter names the same parameter on the same Animator.
 */
using System;

using UnityEditor;
using UnityEditor.Animations;
using UnityEngine;
using UnityEngine.UIElements;

using RaldaVio.Bundles.Configs;

namespace RaldaVio.SDK.Editor.Helpers
{
    [Serializable]
    public class ExistedTransitionParameter
    {
        public AnimatorControllerParameter Parameter;
        public Animator Animator;
        public bool UsedOnlyFromAnyState = false;

        public bool IsMatch(TransitionParameter param)
        {
            if (param == null)
                return false;

            // A matching name is not enough; the Animator must match too.
            if (Parameter != null && Parameter.name == param.Name)
                return Animator == param.Animator;


            return false;
        }
    }
}
