/*
 * Drives a UI Toolkit dropdown: it finds a named element under a root and shows exactly one of its
 * three child visuals ("Normal", "Hover", "Press") in response to mouse events. The constructor
 * wires the mouse handlers, and ConfigOption then adds option buttons one at a time. Each button
 * captures its list index, so clicking it copies that button's label into the "Text" label, stores
 * its name and passes the name to the optional callback. GetSelectedOptionButtonName returns null
 * until some option has been clicked.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UIElements;


namespace RaldaVio.SDK.Editor.UIToolkitWindows
{
    public class CUIToolkitDropdown
    {
        // UI Node
        readonly VisualElement DropDown;
        readonly Label SelectedOptionText;

        readonly Action<string> OnOptionSelectedCallback;
        /// <summary>
        /// Flips on every mouse down; while it is true, enter and leave events leave the visuals
        /// alone so the pressed look stays.
        /// </summary>
        bool OpenState = false;

        List<CUIToolkitButton> ButtonsList = new List<CUIToolkitButton>();
        string SelectedOptionButtonName;

        void SetVisualStateHover(VisualElement normal, VisualElement hover, VisualElement press)
        {
            normal.style.display = DisplayStyle.None;
            hover.style.display = DisplayStyle.Flex;
            press.style.display = DisplayStyle.None;
        }
        void SwitchStateAndInvokeExternalCallback(string buttonName, int buttonIndex)
        {
            SelectedOptionButtonName = buttonName;
            // The index is valid because buttons are only appended and never removed, so
            // ButtonsList position matches the order of ConfigOption calls.
            SelectedOptionText.text = ButtonsList[buttonIndex].Textlabel.text;
            if (OnOptionSelectedCallback != null)
            {
                OnOptionSelectedCallback(buttonName);
            }
        }

        public CUIToolkitDropdown(VisualElement root, string elementName, Action<string> onOptionSelectedCallback = null)
        {


            // 获取dropDownNode 节点
            OnOptionSelectedCallback = onOptionSelectedCallback;
            DropDown = root.Q<VisualElement>(elementName);
            VisualElement normal = DropDown.Q<VisualElement>("Normal");
            VisualElement hover = DropDown.Q<VisualElement>("Hover");
            VisualElement press = DropDown.Q<VisualElement>("Press");
            SelectedOptionText = DropDown.Q<Label>("Text");
            // Local flag captured by the enter, leave and up handlers, so all three share it for
            // this dropdown instance.
            bool hovering = false;
            DropDown.RegisterCallback<MouseEnterEvent>(evt =>
            {
                if (OpenState == false)
                {
                    SetVisualStateHover(normal, hover, press);
                }
                hovering = true;
            });
            DropDown.RegisterCallback<MouseLeaveEvent>(evt =>
            {
                if (OpenState == false)
                {
                    SetVisualStateNormal(normal, hover, press);
                }
                hovering = false;
            });
            DropDown.RegisterCallback<MouseDownEvent>(evt =>
            {
                // The pressed visual is shown before the toggle even when closing; mouse up then
                // switches to hover if OpenState became false and the pointer is still over the
                // element.
                SetVisualStateOpen(normal, hover, press);
                OpenState = !OpenState;
            });
            DropDown.RegisterCallback<MouseUpEvent>(evt =>
            {
                if (hovering)
                {
                    if (OpenState)
                    {
                        SetVisualStateOpen(normal, hover, press);
                    }
                    else
                    {
                        SetVisualStateHover(normal, hover, press);
                    }
                }
                else
                {
                    // With the pointer outside the element on release, the pressed visual is kept
                    // whatever OpenState is.
                    SetVisualStateOpen(normal, hover, press);
                }
            });
        }

        public string GetSelectedOptionButtonName()
        {
            return SelectedOptionButtonName;
        }
        void SetVisualStateOpen(VisualElement normal, VisualElement hover, VisualElement press)
        {
            normal.style.display = DisplayStyle.None;
            hover.style.display = DisplayStyle.None;
            press.style.display = DisplayStyle.Flex;
        }
        void SetVisualStateNormal(VisualElement normal, VisualElement hover, VisualElement press)
        {
            normal.style.display = DisplayStyle.Flex;
            hover.style.display = DisplayStyle.None;
            press.style.display = DisplayStyle.None;
        }
        public void ConfigOption(string butonName)
        {
            // Read before Add, so the first option gets 0, the second 1, matching each button's
            // slot in ButtonsList.
            int index = ButtonsList.Count;
            CUIToolkitButton newButton = new
                CUIToolkitButton(DropDown, butonName, () => { SwitchStateAndInvokeExternalCallback(butonName, index); });
            ButtonsList.Add(newButton);
        }
    }
}
