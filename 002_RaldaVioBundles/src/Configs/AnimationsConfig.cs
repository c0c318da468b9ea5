/*
 * Avatar animation settings: a main animator controller plus transition parameters, each with its
 * own menu buttons. Only network-synced parameters add to the cost, and the diapason class gives
 * the minimum and maximum value for each parameter type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RaldaVio.Bundles.Configs
{
    [Serializable]
    public class AnimationsConfig
    {
        public const int MAX_PARAMETERS_COST = 256;
        public const int MAX_PARAMETERS_COUNT = 100;
        public const int MAX_BUTTONS_COUNT = 10;

        public RuntimeAnimatorController MainAnimator;
        public List<TransitionParameter> Parameters = new List<TransitionParameter>();

        /// <summary>
        /// Every synced parameter costs 8, whatever its ValueType. With 5 parameters of which 3 are
        /// synced the cost is 24, and MAX_PARAMETERS_COST of 256 is reached at 32 synced
        /// parameters. A null list costs 0.
        /// </summary>
        public int CalculateParametersCost()
        {
            int result = 0;
            if (Parameters == null)
            {
                return result;
            }

            foreach (var item in Parameters)
            {
                if (item.NetworkSynced)
                {
                    result += TypeCost();
                }
            }
            return result;
        }

        private int TypeCost()
        {
            return 8; // int, float, bool
        }
    }

    [Serializable]
    public class TransitionParameter
    {
        public string Name;
        public Animator Animator;
        public TransitionValueType ValueType;
        public float DefaultValue;
        /// <summary>
        /// Defaults to true, so a newly added parameter counts toward the cost until it is
        /// unchecked.
        /// </summary>
        public bool NetworkSynced = true;
        public List<MenuButton> Buttons = new List<MenuButton>();
    }

    [Serializable]
    public class MenuButton
    {
        public string Name;
        public Texture2D Icon;
        public MenuButtonType Type;

        public float TransitionValue;
        public float MinTransitionValue;
        public float MaxTransitionValue;

        /// <summary>
        /// A null icon counts as valid. A non-null icon that is not exactly 64 by 64 is cleared
        /// from the button before false is returned.
        /// </summary>
        public bool IsIconValid()
        {
            if (Icon != null)
            {
                if (Icon.width != 64 || Icon.height != 64)
                {
                    Icon = null;
                    return false;
                }
            }

            return true;
        }
    }

    public class MenuButtonDiapasons
    {
        private static readonly Vector2 IntDiapason = new Vector2(0f, 255f);
        private static readonly Vector2 FloatDiapason = new Vector2(-1f, 1f);
        private static readonly Vector2 BoolDiapason = new Vector2(0, 1);
        /// <summary>
        /// x is the minimum and y the maximum; Bool and any unlisted type get 0 to 1.
        /// </summary>
        public static Vector2 GetDiapasons(TransitionValueType transition)
        {
            switch (transition)
            {
                case TransitionValueType.Int:
                    return IntDiapason;

                case TransitionValueType.Float:
                    return FloatDiapason;
            }

            return BoolDiapason;
        }
    }
}
