/*
 * Wires a testing menu view to a testing manager and switches between menu and main play states.
 * Init stores the manager, seeds the view and camera with a starting height, and subscribes
 * handlers that forward close, exit, respawn and height events to the manager. SetState then
 * toggles the menu, raycaster, pointer and cursor together. OnDestroy removes the subscriptions.
 */
using RaldaVio.SDK.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace RaldaVio.SDK.Controllers
{
    public class WorldTestingMenuController : MonoBehaviour
    {
        [SerializeField]
        private WorldTestingMenuViewController _testMenuView;
        [SerializeField] private GameObject _pointer;
        [SerializeField] private GraphicRaycaster _raycaster;

        /// <summary>
        /// Starting height, sent to the view and camera in Init; ApplyHeight overwrites it.
        /// </summary>
        private float _playerHeight = 1.8f;
        private IWorldTestingManager _worldTestingManager;
        private void Respawn()
        {
            _worldTestingManager?.Respawn();
        }

        private void SetUIState(WorldTestingStateType state)
        {
            // If any one reference is missing, none of the three toggles run, so they never end up
            // partly switched.
            if (_testMenuView == null || _raycaster == null || _pointer == null)
            {
                return;
            }

            _testMenuView.gameObject.SetActive(state == WorldTestingStateType.Menu);
            _raycaster.enabled = state == WorldTestingStateType.Menu;
            // Any state other than Menu or Main hides the menu, raycaster and pointer alike.
            _pointer.SetActive(state == WorldTestingStateType.Main);
        }
        private void SetCursor(WorldTestingStateType state)
        {
            // States other than Menu and Main leave the cursor as it was.
            if (state == WorldTestingStateType.Menu)
            {
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
            }
            else if (state == WorldTestingStateType.Main)
            {
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
            }
        }

        public void Init(IWorldTestingManager worldTestingManager)
        {
            _worldTestingManager = worldTestingManager;
            // When the view is missing, the manager is still stored, but no handlers are
            // subscribed and no camera height is set.
            if (_testMenuView == null)
            {
                Debug.LogError(nameof(WorldTestingMenuViewController) + " is null");
                return;
            }

            _testMenuView.Init(_playerHeight);
            _testMenuView.OnClosePanelClicked += ClosePanel;
            _testMenuView.OnExitTestmodeClicked += ExitTestmode;
            _testMenuView.OnRespawnClicked += Respawn;
            _testMenuView.OnHeightChanged += ApplyHeight;

            worldTestingManager?.SetCameraHeight(_playerHeight);
        }

        private void OnDestroy()
        {
            if (_testMenuView == null) return;

            _testMenuView.OnClosePanelClicked -= ClosePanel;
            _testMenuView.OnExitTestmodeClicked -= ExitTestmode;
            _testMenuView.OnRespawnClicked -= Respawn;
            _testMenuView.OnHeightChanged -= ApplyHeight;
        }

        private void ClosePanel()
        {
            // Closing asks the manager for the Main state rather than hiding the menu here.
            _worldTestingManager?.SetTestingState(WorldTestingStateType.Main);
        }
        private void ExitTestmode()
        {
            _worldTestingManager?.ExitTestMode();
        }

        private void ApplyHeight(float height)
        {
            // The stored height is read only by Init, so a later Init starts from the last chosen
            // value.
            _playerHeight = height;
            _worldTestingManager?.SetCameraHeight(height);
        }

        public void SetState(WorldTestingStateType worldTestingStateType)
        {
            SetUIState(worldTestingStateType);
            SetCursor(worldTestingStateType);
        }
    }
}
