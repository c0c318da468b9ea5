/*
 * Abstracts player input: movement and look are polled as Vector2 values, while jump, grab, drop
 * and menu-switch arrive at handlers that receive an Input System callback context.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace RaldaVio.SDK.Controllers
{
    public interface IPlayerInput
    {
        Vector2 GetMovementInput();
        Vector2 GetLookInput();
        void SubscribeJump(System.Action<InputAction.CallbackContext> handler);
        /// <summary>
        /// Removal only matches an equal delegate, so pass the same method or instance that was
        /// subscribed.
        /// </summary>
        void UnsubscribeJump(System.Action<InputAction.CallbackContext> handler);
        void SubscribeGrab(System.Action<InputAction.CallbackContext> handler);
        void UnsubscribeGrab(System.Action<InputAction.CallbackContext> handler);
        void SubscribeDrop(System.Action<InputAction.CallbackContext> handler);
        void UnsubscribeDrop(System.Action<InputAction.CallbackContext> handler);
        void SubscribeMenuSwitch(System.Action<InputAction.CallbackContext> handler);
        void UnsubscribeMenuSwitch(System.Action<InputAction.CallbackContext> handler);
    }
}
