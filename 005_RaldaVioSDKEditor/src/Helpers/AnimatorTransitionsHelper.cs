/*
 * Scans Animator controllers in the editor, records every non-trigger parameter along with whether
 * transition conditions use it only from AnyState, and looks those records up against
 * TransitionParameter entries. SetupExistedTransitionParameters must run first: it rebuilds the
 * shared Transitions list that the lookup methods read. Lookups match by name and either the
 * Animator instance, the controller reference or the controller name and type text.
 * ConvertParameter turns a scanned entry into a TransitionParameter.
 */
using System.Collections.Generic;
using System.Linq;
using RaldaVio.Bundles.Configs;
using UnityEditor.Animations;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Helpers
{
    public class AnimatorTransitionsHelper
    {
        public List<ExistedTransitionParameter> Transitions = new List<ExistedTransitionParameter>();

        public void SetupExistedTransitionParameters(Animator[] animators)
        {
            // Replaced on each call, so entries from an earlier scan never carry over.
            Transitions = new List<ExistedTransitionParameter>();

            foreach (var animator in animators)
            {
                if (!animator.gameObject.activeInHierarchy)
                {
                    continue;
                }

                // Layers and transitions can only be read from an AnimatorController, so a
                // controller that fails this cast gives null and the animator is skipped.
                var controller = animator.runtimeAnimatorController as AnimatorController;
                if (controller == null)
                {
                    continue;
                }

                animator.runtimeAnimatorController = null;
                animator.runtimeAnimatorController = controller;
                var parameters = animator.parameters;
                for (var i = 0; i < parameters.Length; i++)
                {
                    var param = parameters[i];

                    var controllerParameter = new { param };

                    // Triggers are skipped here, so they never appear in Transitions or reach
                    // ConvertParameter.
                    if (controllerParameter.param.type == UnityEngine.AnimatorControllerParameterType.Trigger)
                    {
                        continue;
                    }

                    // Both flags accumulate across all layers. For example, if an AnyState
                    // transition in layer 0 tests "Speed" and an Idle to Run transition in layer 1
                    // also tests it, the result below is false.
                    var usedOnlyFromAnyState = false;
                    var hasRegularTransition = false;

                    foreach (var layer in controller.layers)
                    {
                        var stateMachine = layer.stateMachine;

                        foreach (var transition in stateMachine.anyStateTransitions)
                        {
                            if (transition.conditions.Any(cond => cond.parameter == controllerParameter.param.name))
                            {
                                usedOnlyFromAnyState = true;
                            }
                        }

                        // Only states listed directly on each layer's root state machine are
                        // visited; states inside nested state machines are not checked.
                        foreach (var state in stateMachine.states)
                        {
                            foreach (var transition in state.state.transitions)
                            {
                                if (transition.conditions.Any(cond => cond.parameter == controllerParameter.param.name))
                                {
                                    hasRegularTransition = true;
                                }
                            }
                        }
                    }

                    // Entries are kept per Animator, so two animators sharing one controller give
                    // two separate entries for the same parameter.
                    var existedTransitionParameter = new ExistedTransitionParameter
                    {
                        Parameter = controllerParameter.param,
                        Animator = animator,
                        UsedOnlyFromAnyState = usedOnlyFromAnyState && !hasRegularTransition
                    };

                    Transitions.Add(existedTransitionParameter);
                }
            }
        }

        /// <summary>
        /// Returns the first scanned entry that no given parameter matches through IsMatch, in scan
        /// order, or null when every entry is matched or nothing was scanned.
        /// </summary>
        public ExistedTransitionParameter GetFirstUniqueExistedParameter(List<TransitionParameter> parameters)
        {
            if (parameters == null)
            {
                Debug.LogError("Provided existing parameters is null.");
                return null;
            }

            return Transitions?.FirstOrDefault(existed =>
                !parameters.Any(param => existed.IsMatch(param))
            );
        }

        public List<ExistedTransitionParameter> GetNotUsedTransitions(List<TransitionParameter> parameters)
        {
            if (parameters == null)
            {
                Debug.LogError("Provided existing parameters is null.");
                return new List<ExistedTransitionParameter>();
            }

            // The key is the name plus the Animator instance, so type is ignored and duplicate
            // parameters collapse into one key.
            var existingParams = new HashSet<(string name, Animator animator)>(
                parameters.Select(p => (p.Name, p.Animator))
            );
            return Transitions
                .Where(existed => !existingParams.Contains((existed.Parameter.name, existed.Animator)))
                .ToList();
        }

        /// <summary>
        /// Compares controller references rather than Animator instances, so an entry from another
        /// animator that uses the same controller also counts as a match.
        /// </summary>
        public ExistedTransitionParameter FindFirstMatch(TransitionParameter parameter)
        {
            if (parameter == null || parameter.Animator == null || parameter.Animator.runtimeAnimatorController == null)
                return null;

            return Transitions?.FirstOrDefault(item =>
                item.Parameter != null &&
                item.Animator != null &&
                item.Parameter.name == parameter.Name &&
                item.Animator.runtimeAnimatorController == parameter.Animator.runtimeAnimatorController);
        }

        /// <summary>
        /// Matches by controller name and by the type's enum text, ignoring case. For example, the
        /// type string "float" matches a Float parameter.
        /// </summary>
        public ExistedTransitionParameter FindFirstMatch(string name, string animatorControllerName, string type)
        {
            if (Transitions == null || Transitions.Count == 0)
                return null;

            return Transitions?.FirstOrDefault(item =>
                item.Parameter != null &&
                item.Animator != null &&
                item.Parameter.name == name &&
                item.Animator.runtimeAnimatorController != null &&
                item.Animator.runtimeAnimatorController.name == animatorControllerName &&
                string.Equals(item.Parameter.type.ToString(), type, System.StringComparison.OrdinalIgnoreCase));
        }

        public TransitionParameter ConvertParameter(ExistedTransitionParameter ExistedParameter)
        {
            if (ExistedParameter == null)
            {
                return null;
            }

            // Int is the fallback for any type the switch does not list; the scan already excludes
            // triggers.
            TransitionValueType transitionValueType = TransitionValueType.Int;
            var paramType = ExistedParameter.Parameter.type;
            switch (paramType)
            {
                case UnityEngine.AnimatorControllerParameterType.Float:
                    transitionValueType = TransitionValueType.Float;
                    break;
                case UnityEngine.AnimatorControllerParameterType.Int:
                    transitionValueType = TransitionValueType.Int;
                    break;
                case UnityEngine.AnimatorControllerParameterType.Bool:
                    transitionValueType = TransitionValueType.Bool;
                    break;
            }

            var convertedParameter = new TransitionParameter
            {
                Name = ExistedParameter.Parameter.name,
                ValueType = transitionValueType,
                Animator = ExistedParameter.Animator
            };
            return convertedParameter;
        }

        /// <summary>
        /// The checks run in order: a missing parameter is reported first, then a parameter that is
        /// not used only from AnyState, and otherwise the duplicate message.
        /// </summary>
        public string GetValidationMessageForParameter(bool isExisted, bool anyState)
        {
            if (!isExisted)
            {
                return "Animator doesn't have a parameter with the same name and type.";
            }

            if (!anyState)
            {
                return "Transition can only be used if it is made from AnyState of the Animator.";
            }

            return "Parameter is already added (controller name, name and type).";
        }
    }
}
