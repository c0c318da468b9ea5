/*
 * Drives a first-person test player each physics step: FixedUpdate refreshes the grounded flag,
 * then applies walking, gravity with the respawn-height check, and looking, in that order. Jumping
 * arrives separately as an input callback and relies on the grounded flag from the last step. Init
 * must run first, since it caches the CharacterController, hooks the jump callback and places the
 * player at the spawn point. SetState gates walking, looking and jumping, while gravity and the
 * fall check run in every state.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Worlds;

namespace RaldaVio.SDK.Controllers
{
    public class PlayerController : MonoBehaviour
    {
        [SerializeField]
        private float _gravity = -9.81f;
        [SerializeField]
        private float _groundCheckDistance = 0.4f;
        [SerializeField]
        private float _speed = 8f;
        [SerializeField]
        private float _rotationSpeed = 5f;
        [SerializeField]
        private float _jumpForce = 2f;
        /// <summary>
        /// Limits for the camera pitch in degrees, where negative values tilt the view upward.
        /// </summary>
        [SerializeField]
        private float _maxRotLimit = 70f;
        [SerializeField]
        private float _minRotLimit = -85f;
        [SerializeField]
        private Transform _cameraTransform;
        [SerializeField]
        private LayerMask _collisionLayers;
        private CharacterController _characterController;
        private IPlayerInput _playerInput;
        private bool _isGrounded;
        /// <summary>
        /// Accumulated camera pitch, kept separately so clamping never has to read back Euler
        /// angles.
        /// </summary>
        private float _cameraPitch;
        private float _respawnHeight;
        private bool _respawnHeightEnabled;
        private Vector3 _spawningPosition;
        private float _spawningDirection;
        private WorldTestingStateType _worldTestingStateType;
        /// <summary>
        /// Only the y component is ever changed, by Jump, Gravity and Respawn, so this holds the vertical
        /// speed carried between steps.
        /// </summary>
        private Vector3 _velocity;

        private void GroundCheck()
        {
            // Tests a sphere of radius _groundCheckDistance centred on the object's origin, and
            // only against _collisionLayers.
            _isGrounded = Physics.CheckSphere(transform.position, _groundCheckDistance, (int)_collisionLayers);
        }

        public void SetHeight(float height)
        {
            if (_cameraTransform == null)
                return;

            // Moves the camera only vertically within the player; x and z keep their current
            // values.
            _cameraTransform.localPosition = new Vector3(_cameraTransform.localPosition.x, height, _cameraTransform.localPosition.z);
        }

        private void FixedUpdate()
        {
            GroundCheck();
            Movement();
            Gravity();
            Rotation();
        }

        public void Init(IPlayerInput playerInput, WorldConfig worldConfig)
        {
            // With no config nothing is cached, so Movement, Gravity and Rotation keep returning
            // early.
            if (worldConfig == null)
                return;

            // Must come before SetSpawningPoint, which skips all placement while the controller is
            // null.
            _characterController = GetComponent<CharacterController>();
            _playerInput = playerInput;
            if (_playerInput != null)
                _playerInput.SubscribeJump(Jump);
            SetSpawningPoint(worldConfig.SpawnPointPos, worldConfig.SpawnPointDirection);
            SetRespawnLogic(worldConfig.RespawnHeightY, worldConfig.RespawningBehavior);
        }

        private void Jump(InputAction.CallbackContext context)
        {
            if (_isGrounded == false)
                return;

            if (_worldTestingStateType != WorldTestingStateType.Main)
                return;

            // Takes the launch speed from v = sqrt(jumpForce * g). With the defaults, sqrt(2 *
            // 9.81) ≈ 4.43, which rises about 4.43² / (2 * 9.81) = 1 unit.
            _velocity.y = Mathf.Sqrt(_jumpForce * -_gravity);
        }

        public void SetState(WorldTestingStateType worldTestingStateType)
        {
            _worldTestingStateType = worldTestingStateType;
        }

        private void SetSpawningPoint(Vector3 position, float direction)
        {
            _spawningPosition = position;
            _spawningDirection = direction;
            ApplySpawningPoint();
        }

        private void ApplySpawningPoint()
        {
            if (_cameraTransform == null)
                return;

            if (_characterController == null)
                return;

            // The CharacterController is switched off so that it does not override the direct
            // transform change.
            _characterController.enabled = false;

            // Levels the view on every spawn, so a respawn does not keep the pitch from before the
            // fall.
            _cameraPitch = 0;
            _cameraTransform.localEulerAngles = Vector3.zero;

            transform.SetPositionAndRotation(_spawningPosition, Quaternion.Euler(0, _spawningDirection, 0));

            _characterController.enabled = true;
        }

        private void Gravity()
        {
            if (_characterController == null)
                return;

            if (_cameraTransform == null)
                return;

            if (_isGrounded && _velocity.y < 0)
                _velocity.y = 0f;

            _velocity.y += _gravity * Time.fixedDeltaTime;
            // This is a second Move in the same step, separate from the horizontal one in
            // Movement.
            _characterController.Move(_velocity * Time.fixedDeltaTime);

            if (_respawnHeightEnabled == false)
                return;

            // The camera's world height is compared here, not the body's, so the trigger depends
            // on the SetHeight offset.
            if (_cameraTransform.position.y < _respawnHeight)
            {
                Respawn();
            }
        }

        private void Rotation()
        {
            if (_playerInput == null)
                return;

            if (_cameraTransform != null)
            {
                if (_worldTestingStateType == WorldTestingStateType.Main)
                {
                    float mouseX = _playerInput.GetLookInput().x * _rotationSpeed;
                    // Yaw turns the whole body, so later forward and right movement follows it.
                    transform.rotation *= Quaternion.Euler(0, mouseX, 0);

                    float mouseY = -_playerInput.GetLookInput().y * _rotationSpeed;
                    // With pitch 65 and look y of -2, mouseY is 10, which gives 75, clamped to 70.
                    _cameraPitch = Mathf.Clamp(_cameraPitch + mouseY, _minRotLimit, _maxRotLimit);
                    _cameraTransform.localEulerAngles = new Vector3(_cameraPitch, 0, 0);
                }
            }
        }

        public void Respawn()
        {
            _velocity.y = 0f;
            ApplySpawningPoint();
        }

        private void SetRespawnLogic(float respawnHeight, RespawningBehaviorType respawningBehavior)
        {
            _respawnHeight = respawnHeight;
            // Every behaviour except DisableRespawnHeightChecking turns the fall check on.
            _respawnHeightEnabled = respawningBehavior != RespawningBehaviorType.DisableRespawnHeightChecking;
        }

        private void Movement()
        {
            if (_playerInput == null)
                return;

            if (_characterController != null)
            {
                switch (_worldTestingStateType)
                {
                    case WorldTestingStateType.Main:
                        var input = _playerInput.GetMovementInput();
                        // Input y walks along the body's facing and x strafes sideways, both
                        // scaled by _speed.
                        var velocity = input.y * _speed * transform.forward + input.x * _speed * transform.right;
                        _characterController.Move(velocity * Time.fixedDeltaTime);
                        break;
                    case WorldTestingStateType.JoinTest:
                        break;
                    case WorldTestingStateType.Subtest:
                        break;
                }
            }
        }

        private void OnDestroy()
        {
            if (_playerInput == null)
                return;

            // Passes the same Jump method so the input stops calling back into a destroyed object.
            _playerInput.UnsubscribeJump(Jump);
        }
    }
}
