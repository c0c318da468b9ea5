/*
 * Wraps a TextField looked up by name and shows its child Label named "placeholder" only while the
 * field's value is empty. The constructor wires value-change and focus callbacks that all refresh
 * the label's visibility, and it can also forward key-down events. If either element is missing,
 * it logs an error and returns before any wiring.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;

namespace RaldaVio.SDK.Editor.UIToolkitWindows
{
    public class UIToolkitPlaceholderTextField
    {
        protected TextField _input;
        protected readonly Label _placeholder;
        protected readonly Action<KeyDownEvent> _onKeyDown;

        public string Input
        {
            // Reads as an empty string, not null, when the field was not found, and the setter
            // then does nothing.
            get => _input?.value ?? string.Empty;
            set
            {
                if (_input != null)
                    _input.value = value;
            }
        }

        public UIToolkitPlaceholderTextField(VisualElement higherParent, string textFieldName, Action<KeyDownEvent> onKeyDown = null)
        {
            _input = higherParent.Q<TextField>(textFieldName);
            _placeholder = _input?.Q<Label>("placeholder");
            _onKeyDown = onKeyDown;
            
            if (_input == null)
            {
                Debug.LogError("Didn't find textfield in ui toolkit file. " + textFieldName + " is missing!");
                return;
            }

            if (_placeholder == null)
            {
                Debug.LogError("Didn't find placeholder in ui toolkit file. Placeholder label is missing!");
                return;
            }

            // Clearing the value first makes the placeholder start visible whatever value the
            // layout file held.
            Input = string.Empty;
            // Pointer events pass through the label to the text field instead of being targeted at
            // the label.
            _placeholder.pickingMode = PickingMode.Ignore;
            UpdatePlaceholderVisibility();
            _input.RegisterValueChangedCallback(evt => UpdatePlaceholderVisibility());
            _input.RegisterCallback<FocusInEvent>(evt => UpdatePlaceholderVisibility());
            _input.RegisterCallback<FocusOutEvent>(evt => UpdatePlaceholderVisibility());

            // Key-down events are only subscribed when a handler was supplied.
            if (_onKeyDown != null)
            {
                _input.RegisterCallback<KeyDownEvent>(keyEvent =>
                {
                    _onKeyDown(keyEvent);
                });
            }
        }
        

        protected void UpdatePlaceholderVisibility()
        {
            // Flex shows the label for a null or empty value, and None hides it otherwise.
            if (_placeholder != null && _input != null)
                _placeholder.style.display = string.IsNullOrEmpty(_input.value) ? DisplayStyle.Flex : DisplayStyle.None;
        }
    }
}
