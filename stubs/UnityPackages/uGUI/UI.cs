// Stand-in for the uGUI package (UnityEngine.UI): Dropdown options and value, GraphicRaycaster (Button and Slider: UI.Selectables.cs).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : MonoBehaviour
    {
        public class OptionData
        {
            public string text { get; set; }
            public OptionData(string text) { this.text = text; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        int value_;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public bool interactable { get; set; } = true;
        public int value
        {
            get => value_;
            // Unlike uGUI, which clamps the value to the option range, any int is stored and
            // reported here.
            set { if (value_ == value) return; value_ = value; onValueChanged.Invoke(value); }
        }
    }

    public partial class Slider : MonoBehaviour { }

    public class GraphicRaycaster : Behaviour { }
}
