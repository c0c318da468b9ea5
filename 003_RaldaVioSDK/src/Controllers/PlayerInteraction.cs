/*
 * Lets a desktop player carry physics objects with the camera. Each frame, Update either casts a
 * ray from the camera to show a hint and start a grab, or moves the held object. A held flag, set
 * and cleared by input callbacks from Init, decides when a grab starts and ends. Grab records the
 * object's parent and kinematic state, and CleanupGrab restores both.
 */
using RaldaVio.SDK.Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.XR.Interaction.Toolkit.Interactables;

namespace RaldaVio.SDK.Controllers
{
    public class PlayerInteraction : MonoBehaviour
    {
        [SerializeField] 
        private Camera _playerCamera;

        [SerializeField] 
        private float grabDistance = 5f;
        
        [SerializeField] 
        private TMP_Text _grabInfo;
        
        private IPlayerInput _playerInput;
        
        private GameObject _grabbedObject;
        private Transform _grabParent;
        private Transform _originalParent;
        private float _currentGrabDistance;
        private bool _originalKinematicState;
        /// <summary>
        /// Becomes true on the grab callback and false on the drop callback, and is read every
        /// frame. Holding the button while the view sweeps onto an interactable starts a grab.
        /// </summary>
        private bool _isGrab;

        /// <summary>
        /// With a null input nothing is subscribed, so the held flag never turns true and nothing
        /// can be grabbed.
        /// </summary>
        public void Init(IPlayerInput playerInput)
        {
            SetupCameraForCanvases();
            _playerInput = playerInput;
            _playerInput?.SubscribeGrab(OnGrab);
            _playerInput?.SubscribeDrop(OnDrop);
        }

        /// <summary>
        /// Only canvases that exist at Init get the camera, and only world-space ones that have no
        /// camera yet.
        /// </summary>
        private void SetupCameraForCanvases()
        {
            if(_playerCamera != null)
            {
                var canvases = FindObjectsByType<Canvas>(FindObjectsSortMode.None);
                for (var i = 0; i < canvases.Length; i++)
                {
                    var canvas = canvases[i];
                    if (canvas.renderMode != RenderMode.WorldSpace) continue;
                    if (canvas.worldCamera == null)
                	{
                        canvas.worldCamera = _playerCamera;
                    }
                }
                return;
            }
            Debug.LogError("Player camera not found");
        }

        private void Update()
        {
            GrabInteraction();
        }

        private void GrabInteraction()
        {
            if (_grabbedObject == null)
            {
                DetectGrab();
                return;
            }
            MoveGrabbedObject();
        }

        private void DetectGrab()
        {
            if (_playerCamera == null)
            {
                return;
            }
            
            // The hit collider's own GameObject must carry the XRGrabInteractable, because
            // TryGetComponent does not search parent objects.
            if (Physics.Raycast(new Ray(_playerCamera.transform.position, _playerCamera.transform.forward), out var hit, grabDistance))
            {
                if (hit.collider.TryGetComponent<XRGrabInteractable>(out var interactable))
                {
                    SetGrabInfo("<color=#00ff95>Grab:<color=#fff> " + interactable.name +"</color>\n<color=#757575>Right click to grab</color>");
                    if (_isGrab)
                    {
                        Grab(interactable.gameObject, hit.point);
                    }
                }
                else
                {
                    SetGrabInfo(string.Empty);
                }
            }
            else
            {
                SetGrabInfo(string.Empty);
            }
        }

        private void OnGrab(InputAction.CallbackContext context)
        {
            _isGrab = true;
        }

        private void Grab(GameObject interactable, Vector3 hitPoint)
        {
            _grabbedObject = interactable;
            
            // These returns still leave the object recorded as grabbed. The next frame then goes
            // to MoveGrabbedObject instead of detection.
            if (_grabbedObject == null) return;
            
            if (_playerCamera == null) return;
            
            _originalParent = _grabbedObject.transform.parent;

            if (_grabbedObject.TryGetComponent<Rigidbody>(out var rb))
            {
                _originalKinematicState = rb.isKinematic;
                // Making the body kinematic keeps physics from moving the object while it is
                // parented to the camera.
                rb.isKinematic = true;
            }

            // Example: camera at (0,1,0) and hit at (0,1,3) give a distance of 3, kept for the
            // whole grab.
            _currentGrabDistance = Vector3.Distance(_playerCamera.transform.position, hitPoint);
            // The pivot sits at the hit point with the object's rotation. The object keeps its
            // offset from the point where it was looked at and turns with the camera.
            _grabParent = new GameObject().transform;
            _grabParent.SetPositionAndRotation(hitPoint, _grabbedObject.transform.rotation);
            _grabParent.SetParent(_playerCamera.transform);
            _grabbedObject.transform.SetParent(_grabParent);
        }
        
        private void SetGrabInfo(string info)
        {
            if(_grabInfo != null) _grabInfo.text = info;
        }

        private void OnDrop(InputAction.CallbackContext context)
        {
            _isGrab = false;
        }

        private void MoveGrabbedObject()
        {
            if (_grabParent == null) return;
            if (_playerCamera == null) return;
            SetGrabInfo(string.Empty);
            // Example: a distance of 3 and a camera at the origin looking along +z put the pivot
            // at (0,0,3).
            _grabParent.position = _playerCamera.transform.position + _playerCamera.transform.forward * _currentGrabDistance;
            
            if (!_isGrab)
            {
                // A release still gets this frame's move before the object is let go.
                CleanupGrab();
            }
        }
        
        private void CleanupGrab()
        {
            if (_grabbedObject == null) return;
            
            // The object is reparented before the pivot is destroyed, so destroying the pivot does
            // not take the object with it.
            _grabbedObject.transform.SetParent(_originalParent);
            if (_grabbedObject.TryGetComponent<Rigidbody>(out var rb))
            {
                rb.isKinematic = _originalKinematicState;
            }
            Destroy(_grabParent.gameObject);
            // Clearing this sends the next Update back to detection.
            _grabbedObject = null;
            _originalParent = null;
        }

        private void OnDestroy()
        {
            // These are the same method groups Init subscribed, so the callbacks are removed when
            // this component is destroyed.
            _playerInput?.UnsubscribeGrab(OnGrab);
            _playerInput?.UnsubscribeDrop(OnDrop);
        }
    }
}
