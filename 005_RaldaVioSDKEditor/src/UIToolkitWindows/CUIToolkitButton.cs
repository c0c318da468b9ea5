/*
 * Drives a UI Toolkit element as a button by switching between child views named g_normal,
 * g_hover, g_press, g_active and g_disable. Both constructors look these views up under a root
 * element and then hook mouse enter, down, up and leave handlers onto that root. The handlers
 * update the IsHovering, IsPressing and IsDisabled flags and choose which view is switched on. A
 * release while hovering runs OnPressCallback. ActualNormalElement names the resting view, so
 * SetButtonActive and the disable methods must set it before the state setters read it.
 */
using RaldaVio.SDK.Editor.Helpers;
using System;
using UnityEngine.UIElements;

namespace RaldaVio.SDK.Editor.UIToolkitWindows
{
    public class CUIToolkitButton
	{
        private readonly VisualElement         ActiveElement;
        private readonly VisualElement         HoverElement;
        private readonly VisualElement         PressElement;
        private readonly VisualElement         DisableElement;
                                               
        public readonly  VisualElement         NormalElement;
        public           VisualElement         MainVisualElement;
        public           Label                 Textlabel;
        /// <summary>
        /// The resting view that every state setter turns on or off. It is NormalElement after
        /// construction, ActiveElement after SetButtonActive(true), and DisableElement while
        /// disabled.
        /// </summary>
        private          VisualElement         ActualNormalElement;
        /// <summary>
        /// These flags are updated by the mouse handlers even while disabled, so SetButtonActive
        /// can later restore the correct view.
        /// </summary>
        private          bool                  IsHovering;
        private          bool                  IsPressing;
        private          bool                  IsDisabled;
        /// <summary>
        /// May be null; OnMouseUp checks it against default before invoking.
        /// </summary>
        public           Action                OnPressCallback;     

        /// <summary>
        /// Finds the button root among higherParent's descendants by name; the lookups below need
        /// that element to exist.
        /// </summary>
        public CUIToolkitButton(VisualElement higherParent, string name, Action onPressCallback = default)
        {
            OnPressCallback     = onPressCallback;
            var buttonRoot      = higherParent.Q<VisualElement>(name);
            MainVisualElement   = buttonRoot;
            NormalElement       = buttonRoot.Q<VisualElement>("g_normal");
            HoverElement        = buttonRoot.Q<VisualElement>("g_hover");
            PressElement        = buttonRoot.Q<VisualElement>("g_press");
            ActiveElement       = buttonRoot.Q<VisualElement>("g_active");
            DisableElement      = buttonRoot.Q<VisualElement>("g_disable");
            Textlabel           = buttonRoot.Q<Label>("g_text");

            // Must run after NormalElement is assigned, because it copies NormalElement into
            // ActualNormalElement.
            ConstructCommon(buttonRoot);
        }

        private void OnMouseDown(MouseDownEvent evt)
        {
            // Recorded before the disabled check so the press is still known if the button is
            // enabled or re-activated mid-press.
            IsPressing = true;

            if (IsDisabled) return;

            SetStatePress();
        }

        /// <summary>
        /// HoverElement must exist; PressElement is optional and skipped when absent.
        /// DisableElement is left untouched.
        /// </summary>
        public void SetStateHover()
        {
            ActualNormalElement.SetActive(false);
            HoverElement.SetActive(true);

            if (PressElement != null)
            {
                PressElement.SetActive(false);
            }
        }


        /// <summary>
        /// Writes the g_text label inside each of the normal, hover and press views, skipping any
        /// view or label that is missing. Textlabel, the active view and the disabled view are not
        /// changed.
        /// </summary>
        public void SetText(string text)
        {
            if (NormalElement != null)
            {
                var labelForSet = NormalElement.Q<Label>("g_text");

                if (labelForSet != null)
                {
                    labelForSet.text = text;
                }
            }

            if (HoverElement != null)
            {
                var labelForSet = HoverElement.Q<Label>("g_text");

                if (labelForSet != null)
                {
                    labelForSet.text = text;
                }
            }

            if (PressElement != null)
            {
                var labelForSet = PressElement.Q<Label>("g_text");

                if (labelForSet != null)
                {
                    labelForSet.text = text;
                }
            }
        }

        /// <summary>
        /// SetNewOnPressCallback, SetOnCallback and ReplaceOnPressCallback assign the same field.
        /// Passing null leaves a release with no action.
        /// </summary>
        public void SetOnPressCallback(Action onPressCallback)
        {
            OnPressCallback = onPressCallback;
        }


        /// <summary>
        /// Same pattern as SetText, but inside each view it looks for a label named after that
        /// view, for example g_hover inside HoverElement.
        /// </summary>
        public void SetTextForLabelStates(string text)
        {
            if (NormalElement != null)
            {
                var labelForSet = NormalElement.Q<Label>("g_normal");

                if (labelForSet != null)
                {
                    labelForSet.text = text;
                }
            }

            if (HoverElement != null)
            {
                var labelForSet = HoverElement.Q<Label>("g_hover");

                if (labelForSet != null)
                {
                    labelForSet.text = text;
                }
            }

            if (PressElement != null)
            {
                var labelForSet = PressElement.Q<Label>("g_press");

                if (labelForSet != null)
                {
                    labelForSet.text = text;
                }
            }
        }

        /// <summary>
        /// Picks the resting view, hides the one being replaced, then reapplies the current mouse
        /// state. Example: SetButtonActive(true) while hovering turns NormalElement off and sets
        /// ActualNormalElement to ActiveElement. SetStateHover then turns ActiveElement off and
        /// HoverElement on.
        /// </summary>
        public void SetButtonActive(bool isActive)
        {
            if(!isActive)
            {
                ActiveElement.SetActive(false);
                ActualNormalElement = NormalElement;
            }
            else
            {
                NormalElement.SetActive(false);
                ActualNormalElement = ActiveElement;
            }

            // While disabled, the chosen view is switched off and ActualNormalElement points at
            // DisableElement; DisableElement's own visibility is not changed here.
            if (IsDisabled)
            {
                ActualNormalElement.SetActive(false);
                ActualNormalElement = DisableElement;
                return;
            }

            if (IsPressing)
            {
                SetStatePress();
                return;
            }
            if (IsHovering)
            {
                SetStateHover();
                return;
            }

            SetStateNormal();
        }

        /// <summary>
        /// Calls SetStateNormal first so the hover and press views are cleared before the flag
        /// changes. Re-enabling resets ActualNormalElement to NormalElement, even if
        /// SetButtonActive(true) had chosen ActiveElement.
        /// </summary>
        public void SetDisable(bool value)
        {
            SetStateNormal();
            IsDisabled = value;

            if(!value)
            {
                DisableElement.SetActive(false);
                NormalElement.SetActive(true);
                ActualNormalElement = NormalElement;
                return;
            }

            ActualNormalElement.SetActive(false);
            NormalElement.SetActive(false);
            DisableElement.SetActive(true);
            ActualNormalElement = DisableElement;
        }

        /// <summary>
        /// Performs the same steps as ConstructCommon.
        /// </summary>
        private void ConstructButtonCommon(VisualElement buttonRoot)
        {
            ActualNormalElement = NormalElement;

            IsHovering = false;

            buttonRoot.RegisterCallback<MouseEnterEvent>(OnMouseEnter);
            buttonRoot.RegisterCallback<MouseDownEvent>(OnMouseDown);
            buttonRoot.RegisterCallback<MouseUpEvent>(OnMouseUp);
            buttonRoot.RegisterCallback<MouseLeaveEvent>(OnMouseLeave);
        }

        /// <summary>
        /// The press view is optional, but the resting and hover views are required.
        /// </summary>
        public void SetStatePress()
        {
            ActualNormalElement.SetActive(false);
            HoverElement.SetActive(false);

            if (PressElement != null)
            {
                PressElement.SetActive(true);
            }
        }

        /// <summary>
        /// Switches views exactly as SetStatePress does: resting and hover views off, press view
        /// on.
        /// </summary>
        public void SetStateNormalCustom()
        {
            ActualNormalElement.SetActive(false);
            HoverElement.SetActive(false);

            if (PressElement != null)
            {
                PressElement.SetActive(true);
            }
        }

        /// <summary>
        /// The callback runs only if the button is enabled and the pointer is still over it.
        /// Otherwise the button just returns to its resting look.
        /// </summary>
        private void OnMouseUp(MouseUpEvent evt)
        {
            IsPressing = false;

            if (IsDisabled) return;

            if (!IsHovering)
            {
                SetStateNormal();
                return;
            }

            SetStateHover();

            if (OnPressCallback == default) return;

            OnPressCallback.Invoke();
        }

        /// <summary>
        /// Uses the given element directly as the root instead of searching for it by name.
        /// </summary>
        public CUIToolkitButton(VisualElement buttonRoot, Action onPressCallback = default)
        {
            MainVisualElement = buttonRoot;
            OnPressCallback     = onPressCallback;
                      
            NormalElement       = buttonRoot.Q<VisualElement>("g_normal");
            HoverElement        = buttonRoot.Q<VisualElement>("g_hover");
            PressElement        = buttonRoot.Q<VisualElement>("g_press");
            ActiveElement       = buttonRoot.Q<VisualElement>("g_active");
            DisableElement      = buttonRoot.Q<VisualElement>("g_disable");
            Textlabel           = buttonRoot.Q<Label>("g_text");

            ConstructCommon(buttonRoot);
        }

        public void SetNewOnPressCallback(Action onPressCallback)
        {
            OnPressCallback = onPressCallback;
        }

        /// <summary>
        /// Switches views the same way as SetStateNormal.
        /// </summary>
        public void SetStateActive()
        {
            ActualNormalElement.SetActive(true);
            HoverElement.SetActive(false);

            if (PressElement != null)
            {
                PressElement.SetActive(false);
            }
        }

        /// <summary>
        /// Only switches views; IsDisabled and ActualNormalElement stay unchanged, so the next
        /// mouse event can bring back the normal views.
        /// </summary>
        public void SetStateDisable()
        {
            ActualNormalElement.SetActive(false);
            HoverElement.SetActive(false);

            if (PressElement != null)
            {
                PressElement.SetActive(false);
            }

            DisableElement.SetActive(true);
        }

        private void ConstructCommon(VisualElement buttonRoot)
        {
            ActualNormalElement = NormalElement;

            IsHovering = false;

            buttonRoot.RegisterCallback<MouseEnterEvent>(OnMouseEnter);
            buttonRoot.RegisterCallback<MouseDownEvent>(OnMouseDown);
            buttonRoot.RegisterCallback<MouseUpEvent>(OnMouseUp);
            buttonRoot.RegisterCallback<MouseLeaveEvent>(OnMouseLeave);
        }

        /// <summary>
        /// Sets the hover flag even while disabled, so OnMouseUp and SetButtonActive still know
        /// where the pointer is.
        /// </summary>
        private void OnMouseEnter(MouseEnterEvent evt)
        {
            IsHovering = true;

            if (IsDisabled) return;

            SetStateHover();
        }

        /// <summary>
        /// Switches views the same way as SetStateNormal.
        /// </summary>
        public void SetNormal()
        {
            ActualNormalElement.SetActive(true);
            HoverElement.SetActive(false);

            if (PressElement != null)
            {
                PressElement.SetActive(false);
            }
        }

        /// <summary>
        /// Differs from SetDisable only in that, when disabling, it does not switch off
        /// ActualNormalElement before replacing it.
        /// </summary>
        public void SetDisabled(bool value)
        {
            SetStateNormal();
            IsDisabled = value;

            if (!value)
            {
                DisableElement.SetActive(false);
                NormalElement.SetActive(true);
                ActualNormalElement = NormalElement;
                return;
            }

            NormalElement.SetActive(false);
            DisableElement.SetActive(true);
            ActualNormalElement = DisableElement;
        }

        public void SetOnCallback(Action onPressCallback)
        {
            OnPressCallback = onPressCallback;
        }

        public void ReplaceOnPressCallback(Action onPressCallback)
        {
            OnPressCallback = onPressCallback;
        }

        /// <summary>
        /// Used by the leave and up handlers and by both disable methods to show the resting view
        /// and hide the hover and press views.
        /// </summary>
        public void SetStateNormal()
        {
            ActualNormalElement.SetActive(true);
            HoverElement.SetActive(false);

            if (PressElement != null)
            {
                PressElement.SetActive(false);
            }
        }

        /// <summary>
        /// Switches views the same way as SetStateNormal.
        /// </summary>
        public void SetDefault()
        {
            ActualNormalElement.SetActive(true);
            HoverElement.SetActive(false);

            if (PressElement != null)
            {
                PressElement.SetActive(false);
            }
        }

        /// <summary>
        /// Acts on the whole root through UIToolkitHelper and ignores the state flags and views.
        /// </summary>
        public void SetEnable(bool value)
        {
            UIToolkitHelper.SetActive(MainVisualElement, value);
        }

        private void OnMouseLeave(MouseLeaveEvent evt)
        {
            // Cleared even while disabled, so a later release is not treated as a click over the
            // button.
            IsHovering = false;

            if (IsDisabled) return;

            SetStateNormal();
        }

        /// <summary>
        /// Switches views the same way as SetStateNormal.
        /// </summary>
        public void SetStateNormalNormal()
        {
            ActualNormalElement.SetActive(true);
            HoverElement.SetActive(false);

            if (PressElement != null)
            {
                PressElement.SetActive(false);
            }
        }

    }
}
