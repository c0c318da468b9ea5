// Stand-in for UnityEditor.Animations: an animator controller's parameters, layers, state machines, states,
// transitions and conditions as plain data (no animation is played).
using System.Linq;
using UnityEngine;

namespace UnityEditor.Animations
{
    /// <summary>
    /// Keeps an animator controller's parameters, layers, state machines, states, transitions and
    /// conditions as plain arrays that each Add call extends. Unlike Unity, nothing here plays
    /// animation, a transition carries only its conditions and destination (no duration or exit
    /// time), and added states and transitions are never stored as sub-assets of the controller's
    /// asset file.
    /// </summary>
    public enum AnimatorConditionMode { If = 1, IfNot = 2, Greater = 3, Less = 4, Equals = 6, NotEqual = 7 }

    [System.Serializable]
    public struct AnimatorCondition
    {
        public AnimatorConditionMode mode;
        public string parameter;
        public float threshold;
    }

    public class AnimatorTransitionBase : Object
    {
        public AnimatorCondition[] conditions = new AnimatorCondition[0];
        public AnimatorState destinationState;
        public void AddCondition(AnimatorConditionMode mode, float threshold, string parameter) =>
            conditions = conditions.Concat(new[] { new AnimatorCondition { mode = mode, threshold = threshold, parameter = parameter } }).ToArray();
    }

    public class AnimatorStateTransition : AnimatorTransitionBase { }

    public class AnimatorState : Object
    {
        public AnimatorStateTransition[] transitions = new AnimatorStateTransition[0];
        public AnimatorStateTransition AddTransition(AnimatorState destination)
        {
            var t = new AnimatorStateTransition { destinationState = destination };
            transitions = transitions.Concat(new[] { t }).ToArray();
            return t;
        }
    }

    [System.Serializable]
    public struct ChildAnimatorState
    {
        public AnimatorState state;
        public Vector3 position;
    }

    public class AnimatorStateMachine : Object
    {
        public ChildAnimatorState[] states = new ChildAnimatorState[0];
        public AnimatorStateTransition[] anyStateTransitions = new AnimatorStateTransition[0];
        public AnimatorState defaultState;

        public AnimatorState AddState(string name)
        {
            var s = new AnimatorState { name = name };
            states = states.Concat(new[] { new ChildAnimatorState { state = s } }).ToArray();
            if (defaultState == null) defaultState = s;
            return s;
        }
        public AnimatorStateTransition AddAnyStateTransition(AnimatorState destination)
        {
            var t = new AnimatorStateTransition { destinationState = destination };
            anyStateTransitions = anyStateTransitions.Concat(new[] { t }).ToArray();
            return t;
        }
    }

    [System.Serializable]
    public class AnimatorControllerLayer
    {
        public string name = "";
        public AnimatorStateMachine stateMachine;
    }

    public class AnimatorController : RuntimeAnimatorController
    {
        public AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[0];
        public AnimatorControllerLayer[] layers = new AnimatorControllerLayer[0];

        internal override AnimatorControllerParameter[] Parameters => parameters;

        public void AddParameter(string name, AnimatorControllerParameterType type) =>
            parameters = parameters.Concat(new[] { new AnimatorControllerParameter { name = name, type = type } }).ToArray();
        public void AddLayer(string name) =>
            layers = layers.Concat(new[] { new AnimatorControllerLayer { name = name, stateMachine = new AnimatorStateMachine { name = name } } }).ToArray();
    }
}
