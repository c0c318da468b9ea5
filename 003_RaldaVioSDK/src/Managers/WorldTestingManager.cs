/*
 * Wires a test player's input, movement, interaction and menu components together and keeps them
 * in one shared testing state, either Main or Menu. Init must be called once after instantiation.
 * It subscribes a menu-switch input callback that toggles the state, and OnDestroy removes that
 * subscription. Every state change is pushed to both the menu and player controllers so they stay
 * in step.
 */
using RaldaVio.Bundles.Configs;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Controllers;
using UnityEditor;
using UnityEngine;
using UnityEngine.InputSystem;

namespace RaldaVio.SDK.Managers
{
    public class WorldTestingManager : MonoBehaviour, IWorldTestingManager
    {
        [SerializeField] private PlayerInputController _playerInput;

        [SerializeField] private PlayerController _playerController;

        [SerializeField] private PlayerInteraction _playerInteraction;

        [SerializeField] private WorldTestingMenuController _testMenuController;


        private WorldSDKConfig _worldSDKConfig;

        private WorldTestingStateType _worldTestingStateType;

        /// <summary>
        /// Resets the player through its controller and then always returns to the Main state.
        /// </summary>
        public void Respawn()
        {
            if (_playerController != null)
            {
                _playerController.Respawn();
            }

            SetTestingState(WorldTestingStateType.Main);
        }

        /// <summary>
        /// Any state other than Main switches to Main, so repeated presses alternate between the
        /// two states.
        /// </summary>
        private void TestingStateSwitch(InputAction.CallbackContext context)
        {
            if (_worldTestingStateType == WorldTestingStateType.Main)
            {
                SetTestingState(WorldTestingStateType.Menu);
            }
            else
            {
                SetTestingState(WorldTestingStateType.Main);
            }
        }

        public void Init(WorldSDKConfig worldSDKConfig)
        {
            _worldSDKConfig = worldSDKConfig;

            // Each missing reference stops initialization at that point. Earlier components stay
            // initialized and later ones do not, and the initial state is set only when all four
            // are present.
            if (_playerInput == null)
            {
                Debug.LogError("PlayerInput is null!");
                return;
            }

            _playerInput.Init();
            _playerInput.SubscribeMenuSwitch(TestingStateSwitch);

            var worldConfig = _worldSDKConfig.Config;

            if (_playerController == null)
            {
                Debug.LogError("PlayerController is null!");
                return;
            }

            _playerController.Init(_playerInput, worldConfig);

            if (_playerInteraction == null)
            {
                Debug.LogError("PlayerInteraction is null!");
                return;
            }

            _playerInteraction.Init(_playerInput);

            if (_testMenuController == null)
            {
                Debug.LogError("TestingMenuController is null!");
                return;
            }

            _testMenuController.Init(this);

            // Testing begins in the Menu state rather than Main.
            SetTestingState(WorldTestingStateType.Menu);
        }

        public void ExitTestMode()
        {
            // Stopping play mode destroys this object, which runs OnDestroy and drops the input
            // subscription.
            EditorApplication.isPlaying = false;
        }

        private void OnDestroy()
        {
            if (_playerInput != null)
            {
                // Uses the same method group as Init on the same instance, so the delegates
                // compare equal and the handler is removed.
                _playerInput.UnsubscribeMenuSwitch(TestingStateSwitch);
            }
        }

        public void SetTestingState(WorldTestingStateType state)
        {
            // The field is updated even when controllers are unassigned, so later toggles still
            // alternate correctly.
            _worldTestingStateType = state;
            if (_testMenuController != null)
            {
                _testMenuController.SetState(state);
            }

            if (_playerController != null)
            {
                _playerController.SetState(state);
            }
        }

        public void SetCameraHeight(float height)
        {
            if (_playerController != null)
            {
                _playerController.SetHeight(height);
            }
        }
    }
}
