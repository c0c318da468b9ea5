// Stand-in for the Input System's devices, bindings and action enabling: an action is bound to named controls
// ("move/x", "jump", ...) and, while enabled (PlayerInput enables its actions), reads their value, is performed
// when one is actuated and canceled when it returns to zero. The host sets the controls (scripted input).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public partial class InputAction
    {
        /// <summary>Paths of the controls this action reads.</summary>
        public List<string> bindings = new List<string>();

        public bool enabled => InputSystem.enabledActions.Contains(this);
        public void Enable() { if (!enabled) InputSystem.enabledActions.Add(this); }
        public void Disable() => InputSystem.enabledActions.Remove(this);

        public TValue ReadValue<TValue>() where TValue : struct
        {
            if (!enabled || typeof(TValue) != typeof(float)) return default;
            return (TValue)(object)bindings.Select(InputSystem.ControlValue).OrderByDescending(Math.Abs).FirstOrDefault();
        }

        internal void Raise(bool actuated)
        {
            var context = new CallbackContext { action = this };
            if (actuated) performed?.Invoke(context);
            else canceled?.Invoke(context);
        }
    }

    public partial class InputActionAsset
    {
        public void Enable() => Actions.ForEach(a => a.Enable());
        public void Disable() => Actions.ForEach(a => a.Disable());
    }

    public partial class PlayerInput
    {
        void OnEnable() => actions?.Enable();
        void OnDisable() => actions?.Disable();
    }

    public static partial class InputSystem
    {
        internal static readonly List<InputAction> enabledActions = new List<InputAction>();
        static readonly Dictionary<string, float> controls = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);

        internal static float ControlValue(string path) => path != null && controls.TryGetValue(path, out var v) ? v : 0f;

        /// <summary>Sets a control as a device would: enabled actions bound to it are performed while it is actuated
        /// and canceled when it goes back to zero.</summary>
        public static void SetControl(string path, float value)
        {
            var old = ControlValue(path);
            controls[path] = value;
            if (value == old) return;
            foreach (var action in enabledActions.Where(a => a.bindings.Contains(path, StringComparer.OrdinalIgnoreCase)).ToArray())
                action.Raise(value != 0);
        }

        /// <summary>Releases every control and disables every action (play mode ends).</summary>
        public static void ResetDevices()
        {
            controls.Clear();
            enabledActions.Clear();
        }
    }
}
