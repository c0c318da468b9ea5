// Stand-in for uGUI's Button (onClick) and Slider (value kept in its range, onValueChanged): the host clicks and
// drags them by their object's name in play mode.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        [System.Serializable] public class ButtonClickedEvent : UnityEvent { }

        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public partial class Slider
    {
        [System.Serializable] public class SliderEvent : UnityEvent<float> { }

        public float minValue, maxValue = 1;
        [SerializeField] float m_Value;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get => m_Value;
            set { var old = m_Value; SetValueWithoutNotify(value); if (m_Value != old) onValueChanged.Invoke(m_Value); }
        }

        public void SetValueWithoutNotify(float input) => m_Value = Mathf.Clamp(input, minValue, maxValue);
    }
}
