// Stand-in for the Input System package: PlayerInput with its action asset, actions found by name, their
// performed/canceled callbacks. No input device is connected here, so a control reads its default value.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        public InputActionAsset actions { get; set; }
    }

    public class InputActionAsset : ScriptableObject
    {
        public List<InputAction> Actions = new List<InputAction>();

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            var action = Actions.FirstOrDefault(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
            if (action == null && throwIfNotFound) throw new ArgumentException("No action named '" + actionNameOrId + "' in " + name);
            return action;
        }
    }

    public class InputAction
    {
        public string name { get; }
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public InputAction(string name) { this.name = name; }

        public TValue ReadValue<TValue>() where TValue : struct => default;

        public struct CallbackContext
        {
            public InputAction action { get; internal set; }
        }
    }
}
