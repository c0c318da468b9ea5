/*
 * Reads a player's controls from the PlayerInput component on the same GameObject and exposes them
 * as polled vectors and as event subscriptions. Init must run first: it takes the component's
 * action asset, and SetupInputs then resolves seven actions by name through TryGetAction. Any
 * action left null makes its getter return Vector2.zero and its subscribe and unsubscribe calls do
 * nothing. The grab action serves two event pairs: its performed phase for grab handlers and its
 * canceled phase for drop handlers.
 */
using System;
using ab;
using UnityEngine;
using UnityEngine.InputSystem;

namespace RaldaVio.SDK.Controllers
{
    public class PlayerInputController : MonoBehaviour, IPlayerInput
    {
        private    PlayerInput    _playerInput;

        private    InputActionAsset    _inputActions;

        private    InputAction    _movementHorizontal;

        private    InputAction    _movementVertical;

        private    InputAction    _lookHorizontal;

        private    InputAction    _lookVertical;

        private    InputAction    _jump;

        private    InputAction    _grab;

        private    InputAction    _menuSwitch;

        public void UnsubscribeMenuSwitch(Action<InputAction.CallbackContext> handler)    
        {
            if (this._menuSwitch != null)
            {
                this._menuSwitch.performed -= handler;
            }
        }

        /// <summary>
        /// Each lookup is independent, so a missing action is logged and left null while the rest
        /// still resolve.
        /// </summary>
        private void SetupInputs()
        {
            this._movementHorizontal = this.TryGetAction(ý.以());
            this._movementVertical = this.TryGetAction(ý.파());
            this._lookHorizontal = this.TryGetAction(ý.动());
            this._lookVertical = this.TryGetAction(ý.ヌ());
            this._jump = this.TryGetAction(ý.Й());
            this._grab = this.TryGetAction(ý.R());
            this._menuSwitch = this.TryGetAction(ý.V());
        }

        /// <summary>
        /// Both axes must exist, or the result is zero rather than half a vector. Each axis is read
        /// as its own float and the result is not normalized, so horizontal 1 and vertical -0.5
        /// give (1, -0.5).
        /// </summary>
        public Vector2 GetMovementInput()    
        {
            if (this._movementHorizontal != null && this._movementVertical != null)
            {
                float    horizontal = this._movementHorizontal.ReadValue<float>();
                float    vertical = this._movementVertical.ReadValue<float>();
                return new Vector2(horizontal, vertical);
            }
            return Vector2.zero;
        }

        public void UnsubscribeJump(Action<InputAction.CallbackContext> handler)    
        {
            if (this._jump != null)
            {
                this._jump.performed -= handler;
            }
        }

        public void UnsubscribeGrab(Action<InputAction.CallbackContext> handler)    
        {
            if (this._grab != null)
            {
                this._grab.performed -= handler;
            }
        }

        /// <summary>
        /// Passing false to FindAction makes a missing name return null instead of throwing. Both
        /// failure paths log an error, and the caller keeps the null.
        /// </summary>
        private InputAction TryGetAction(string actionName)    
        {
            if (this._inputActions == null)
            {
                Debug.LogError(ý.经() + actionName + ý.Ь());
                return null;
            }
            InputAction    inputAction = this._inputActions.FindAction(actionName, false);
            if (inputAction == null)
            {
                Debug.LogError(ý.ω() + actionName + ý.ü());
            }
            return inputAction;
        }

        /// <summary>
        /// Drop handlers sit on the grab action's canceled phase, so they fire when the grab
        /// control is released. Removing one leaves grab handlers on performed untouched.
        /// </summary>
        public void UnsubscribeDrop(Action<InputAction.CallbackContext> handler)    
        {
            if (this._grab != null)
            {
                this._grab.canceled -= handler;
            }
        }

        public void SubscribeMenuSwitch(Action<InputAction.CallbackContext> handler)    
        {
            if (this._menuSwitch != null)
            {
                this._menuSwitch.performed += handler;
            }
        }

        public Vector2 GetLookInput()    
        {
            if (this._lookHorizontal != null && this._lookVertical != null)
            {
                float    horizontal = this._lookHorizontal.ReadValue<float>();
                float    vertical = this._lookVertical.ReadValue<float>();
                return new Vector2(horizontal, vertical);
            }
            return Vector2.zero;
        }

        public void SubscribeGrab(Action<InputAction.CallbackContext> handler)    
        {
            if (this._grab != null)
            {
                this._grab.performed += handler;
            }
        }

        /// <summary>
        /// A handler is attached only if Init has already resolved the action, so a call made
        /// earlier is dropped without any log.
        /// </summary>
        public void SubscribeJump(Action<InputAction.CallbackContext> handler)    
        {
            if (this._jump != null)
            {
                this._jump.performed += handler;
            }
        }

        /// <summary>
        /// Stops at the first missing piece and logs it. If this happens on a first call, every
        /// action field stays null and the component reports no input.
        /// </summary>
        public void Init()    
        {
            if (!base.TryGetComponent<PlayerInput>(out this._playerInput))
            {
                Debug.LogError(ý.せキ());
                return;
            }
            this._inputActions = this._playerInput.actions;
            if (this._inputActions == null)
            {
                Debug.LogError(ý.せ工());
                return;
            }
            this.SetupInputs();
        }

        public void SubscribeDrop(Action<InputAction.CallbackContext> handler)    
        {
            if (this._grab != null)
            {
                this._grab.canceled += handler;
            }
        }
    }
}
