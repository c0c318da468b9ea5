// Stand-in for the Input System package: PlayerInput with its action asset, actions found by name, their
// performed/canceled callbacks. Actions read the controls they are bound to (InputSystem.Controls.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public partial class PlayerInput : MonoBehaviour
    {
        [SerializeField] InputActionAsset m_Actions;
        public InputActionAsset actions { get => m_Actions; set => m_Actions = value; }
    }

    public partial class InputActionAsset : ScriptableObject
    {
        public List<InputAction> Actions = new List<InputAction>();

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            var action = Actions.FirstOrDefault(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
            if (action == null && throwIfNotFound) throw new ArgumentException("No action named '" + actionNameOrId + "' in " + name);
            return action;
        }
    }

    public partial class InputAction
    {
        [SerializeField] string m_Name;
        public string name => m_Name;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public InputAction(string name) { m_Name = name; }

        public struct CallbackContext
        {
            public InputAction action { get; internal set; }
        }
    }
}
