/*
 * Turns an existing UI Toolkit element into a checkbox that is drawn by showing exactly one of its
 * four child images. The constructor finds the element by name under the parent, looks up the
 * children CB_True, CB_TrueHover, CB_False and CB_FalseHover, and registers four mouse handlers on
 * it. The stored value and the hovering flag together decide which child is shown. Each
 * SetCheckbox helper shows one child and hides the other three. A mouse press flips the value and
 * reports it to the change listener, while entering and leaving report true or false to the hover
 * listener.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;
using VisualElement = UnityEngine.UIElements.VisualElement;

namespace RaldaVio.SDK.Tools.Packages
{
    public class CUIToolkitCheckbox
    {
        public readonly VisualElement CheckboxElement;
        /// <summary>
        /// These four children must exist under CheckboxElement, because every SetCheckbox helper
        /// writes to all four of them.
        /// </summary>
        private readonly VisualElement ElementTrue;
        private readonly VisualElement ElementTrueHover;
        private readonly VisualElement ElementFalse;
        private readonly VisualElement ElementFalseHover;

        private Action<bool> OnChangeCallback = null;
        private Action<bool> OnHoverCallback = null;
        /// <summary>
        /// The stored value, which only MouseDown and SetValue change.
        /// </summary>
        private bool checkBoxValue = false;
        /// <summary>
        /// This is true while the pointer is over the element, and SetValue and MouseUp read it to
        /// pick the hover look.
        /// </summary>
        private bool hovering = false;

        public CUIToolkitCheckbox(VisualElement parent, string name, bool value, Action<bool> callback = null, Action<bool> callbackHover = null)
        {
            OnChangeCallback = callback;
            OnHoverCallback = callbackHover;
            CheckboxElement = parent.Q<VisualElement>(name);
            // Both flags start false, so the SetValue call below always draws the initial value
            // with the non-hover image.
            checkBoxValue = false;
            hovering = false;
            ElementTrue = CheckboxElement.Q<VisualElement>("CB_True");
            ElementTrueHover = CheckboxElement.Q<VisualElement>("CB_TrueHover");
            ElementFalse = CheckboxElement.Q<VisualElement>("CB_False");
            ElementFalseHover = CheckboxElement.Q<VisualElement>("CB_FalseHover");
            CheckboxElement.RegisterCallback<MouseEnterEvent>(MouseEnter);
            CheckboxElement.RegisterCallback<MouseLeaveEvent>(MouseLeave);
            CheckboxElement.RegisterCallback<MouseDownEvent>(MouseDown);
            CheckboxElement.RegisterCallback<MouseUpEvent>(MouseUp);

            SetValue(value);
        }

        /// <summary>
        /// Draws the given state without touching the stored value, the hovering flag or any
        /// listener. For example, ForceVisualState(true, false) while the value is false shows the
        /// checked image, but GetValue still returns false.
        /// </summary>
        public void ForceVisualState(bool value, bool hover) {
            if (value) {
                if (hover) {
                    SetCheckboxTrueHover();
                    return;
                }
                SetCheckboxTrue();
                return;
            }
            if (hover) {
                SetCheckboxFalseHover();
                return;
            }
            SetCheckboxFalse();
        }

        /// <summary>
        /// Redraws the stored value, always with the non-hover image, even when hovering is true.
        /// </summary>
        public void RestoreVisualState() {
            if (checkBoxValue) {
                SetCheckboxTrue();
                return;
            }
            SetCheckboxFalse();
        }

        private void MouseEnter(MouseEnterEvent evt)
        {
            if (checkBoxValue)
            {
                SetCheckboxTrueHover();
            }
            else
            {
                SetCheckboxFalseHover();
            }
            // The listener runs before hovering is set, so a SetValue call made inside it draws
            // the non-hover image.
            if (OnHoverCallback != null)
            {
                OnHoverCallback.Invoke(true);
            }
            hovering = true;
        }

        /// <summary>
        /// MouseDown always draws the non-hover image, so the hover look comes back here if the
        /// pointer is still over the element.
        /// </summary>
        private void MouseUp(MouseUpEvent evt)
        {
            if (!hovering)
            {
                if (checkBoxValue)
                {
                    SetCheckboxTrue();
                }
                else
                {
                    SetCheckboxFalse();
                }
                return;
            }
            if (checkBoxValue)
            {
                SetCheckboxTrueHover();
            }
            else
            {
                SetCheckboxFalseHover();
            }
        }

        /// <summary>
        /// Leaving always falls back to the non-hover image for the current value.
        /// </summary>
        private void MouseLeave(MouseLeaveEvent evt)
        {
            if (checkBoxValue)
            {
                SetCheckboxTrue();
            }
            else
            {
                SetCheckboxFalse();
            }
            if (OnHoverCallback != null)
            {
                OnHoverCallback.Invoke(false);
            }
            hovering = false;
        }

        private void SetCheckboxTrue()
        {
            ElementTrue.style.display = DisplayStyle.Flex;
            ElementTrueHover.style.display = DisplayStyle.None;
            ElementFalse.style.display = DisplayStyle.None;
            ElementFalseHover.style.display = DisplayStyle.None;
        }

        /// <summary>
        /// The value flips on press rather than on release. The change listener gets the new value
        /// after the image is updated, so going from false to true passes true.
        /// </summary>
        private void MouseDown(MouseDownEvent evt)
        {
            checkBoxValue = !checkBoxValue;
            if (checkBoxValue)
            {
                SetCheckboxTrue();
            }
            else
            {
                SetCheckboxFalse();
            }
            if (OnChangeCallback != null)
            {
                OnChangeCallback.Invoke(checkBoxValue);
            }
        }

        private void SetCheckboxFalseHover()
        {
            ElementTrue.style.display = DisplayStyle.None;
            ElementTrueHover.style.display = DisplayStyle.None;
            ElementFalse.style.display = DisplayStyle.None;
            ElementFalseHover.style.display = DisplayStyle.Flex;
        }

        public bool GetValue()
        {
            return checkBoxValue;
        }

        /// <summary>
        /// Does not call the change listener, and it keeps the hover look if the pointer is over
        /// the element.
        /// </summary>
        public void SetValue(bool value)
        {
            checkBoxValue = value;
            if (value)
            {
                if (hovering)
                {
                    SetCheckboxTrueHover();
                    return;
                }
                SetCheckboxTrue();
                return;
            }
            if (hovering)
            {
                SetCheckboxFalseHover();
                return;
            }
            SetCheckboxFalse();
        }

        private void SetCheckboxFalse()
        {
            ElementTrue.style.display = DisplayStyle.None;
            ElementTrueHover.style.display = DisplayStyle.None;
            ElementFalse.style.display = DisplayStyle.Flex;
            ElementFalseHover.style.display = DisplayStyle.None;
        }

        private void SetCheckboxTrueHover()
        {
            ElementTrue.style.display = DisplayStyle.None;
            ElementTrueHover.style.display = DisplayStyle.Flex;
            ElementFalse.style.display = DisplayStyle.None;
            ElementFalseHover.style.display = DisplayStyle.None;
        }

        /// <summary>
        /// Replaces both listeners at once, and any argument left out becomes null. For example,
        /// SetCallback(f) also clears the hover listener.
        /// </summary>
        public void SetCallback(Action<bool> callback = null, Action<bool> callbackHover = null)
        {
            OnChangeCallback = callback;
            OnHoverCallback = callbackHover;
        }
    }
}
