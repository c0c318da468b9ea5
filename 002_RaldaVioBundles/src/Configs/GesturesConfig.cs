/*
 * Per-hand gesture lists for an avatar, where each gesture ties a gesture type to a UnityEvent and
 * to animator parameter actions. GetFirstUnusedGestureType picks the next type a hand can take,
 * and AnimatorActionDiapasons gives the value range for each animator parameter type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace RaldaVio.Bundles.Configs
{
    [Serializable]
    public class GesturesConfig
    {
        public const int MAX_GESTURES_COUNT = 6;
        public const int MAX_ANIMATOR_ACTIONS_COUNT = 10;

        public List<Gesture> LeftHandGestures = new List<Gesture>();
        public List<Gesture> RightHandGestures = new List<Gesture>();

        /// <summary>
        /// Collects the types already in use into a set, then walks the enum values in the
        /// ascending order Enum.GetValues returns them and takes the first that is neither NONE nor
        /// in use. If the list holds the first two such types, the third is returned. A null list
        /// or a fully used enum gives NONE.
        /// </summary>
        public static GestureType GetFirstUnusedGestureType(List<Gesture> gestures)
        {
            if (gestures == null)
            {
                return GestureType.NONE;
            }

            var exists = new HashSet<GestureType>(gestures.Select(g => g.Type));
            var names = Enum.GetValues(typeof(GestureType));

            foreach (GestureType type in names)
            {
                if (type != GestureType.NONE && !exists.Contains(type))
                {
                    return type;
                }
            }

            return GestureType.NONE;
        }
    }

    [Serializable]
    public class Gesture
    { 
        public GestureType Type;
        public UnityEvent Action;
        public List<AnimatorAction> AnimatorActions = new List<AnimatorAction>();
    }

    [Serializable]
    public class AnimatorAction
    {
        public Animator Animator;
        public AnimatorControllerParameterType ValueType;
        public string TransitionName;
        public float Value;
    }

    public class AnimatorActionDiapasons
    {
        private static readonly Vector2 IntDiapason = new Vector2(0f, 255f);
        private static readonly Vector2 FloatDiapason = new Vector2(-1f, 1f);
        private static readonly Vector2 BoolDiapason = new Vector2(0, 1);
        /// <summary>
        /// Uses the same ranges as MenuButtonDiapasons, keyed by Unity's parameter type; Bool and
        /// Trigger both fall to 0 to 1.
        /// </summary>
        public static Vector2 GetDiapasons(AnimatorControllerParameterType valueType)
        {
            switch (valueType)
            {
                case AnimatorControllerParameterType.Int:
                    return IntDiapason;

                case AnimatorControllerParameterType.Float:
                    return FloatDiapason;
            }

            return BoolDiapason;
        }
    }
}
