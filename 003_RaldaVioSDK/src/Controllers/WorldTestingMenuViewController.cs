/*
 * Keeps the world-testing panel's height slider and label in step and passes the panel's button
 * and slider events on to subscribed delegates. Init shows a starting height without raising the
 * height event, while user changes raise it and then refresh the label. Missing slider or label
 * references are skipped, so the panel still works without them.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RaldaVio.SDK.Controllers
{
    public class WorldTestingMenuViewController : MonoBehaviour
    {
        [SerializeField] private Slider _playerHeightSlider;
        [SerializeField] private TMP_Text _playerHeightInfo;
        
        public Action OnClosePanelClicked;
        public Action OnExitTestmodeClicked;
        public Action OnRespawnClicked; 
        public Action<float> OnHeightChanged;

        public void OnClosePanelClick()
        {
            OnClosePanelClicked?.Invoke();
        }

        public void OnRespawnClick()
        {
            OnRespawnClicked?.Invoke();
        }
        
        private void UpdateHeightInfo(float height)
        {
            if(_playerHeightInfo == null)
                return;
            
            // Shows two decimals, so 1.756 is displayed as 1.76.
            _playerHeightInfo.text = height.ToString("F2");
        }
        
        public void Init(float playerHeight)
        {
            SetHeight(playerHeight);
        }
        
        /// <summary>
        /// SetValueWithoutNotify keeps the slider's change callback from firing, so setting the
        /// starting value is not reported back to subscribers as a height change.
        /// </summary>
        private void SetHeight(float height)
        {
            if(_playerHeightSlider != null)
                _playerHeightSlider.SetValueWithoutNotify(height);
            
            UpdateHeightInfo(height);
        }

        public void OnExitTestmodeClick()
        {
            OnExitTestmodeClicked?.Invoke();
        }
        
        /// <summary>
        /// Subscribers are told first, then the label shows the new value.
        /// </summary>
        public void OnHeightChange(float height)
        {
            OnHeightChanged?.Invoke(height); 
            UpdateHeightInfo(height);
        }
    }
}
