/*
 * Drives a button built from stacked child elements, found by name under one root, so that exactly
 * one look is visible at a time. Mouse enter, leave, down and up callbacks on the root update the
 * hover and press flags and then switch which child is displayed. Releasing over the button runs
 * the stored action. ActualNormalElement is a shared slot for the resting look, swapped between
 * Normal, Active and Disable, which the three state setters show or hide. Press is optional
 * because every use of it is null-checked, while Normal and Hover are used unchecked.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;

namespace RaldaVio.SDK.Tools.Packages
{
	public class CUIToolkitButton
	{
		private readonly VisualElement ActiveElement;

		private readonly VisualElement HoverElement;

		private readonly VisualElement PressElement;

		private readonly VisualElement DisableElement;

		public readonly VisualElement NormalElement;

		public VisualElement MainVisualElement;

		public Label Textlabel;

		/// <summary>
		/// Resting-state element that the state setters toggle in place of NormalElement, so an
		/// active or disabled look comes back after hover and press.
		/// </summary>
		private VisualElement ActualNormalElement;

		/// <summary>
		/// Resting element in use before the button was disabled, restored when it is re-enabled.
		/// </summary>
		private VisualElement EnabledNormalElement;

		/// <summary>
		/// Updated even while disabled, so the right look can be picked once the button is
		/// re-enabled.
		/// </summary>
		private bool _isHovering;

		private bool _isPressing;

		private bool _isDisabled;

		public Action OnPressCallback;

		public bool IsDisabled => _isDisabled;

		public CUIToolkitButton(VisualElement buttonRoot, Action onPressCallback = null)
		{
			MainVisualElement = buttonRoot;
			OnPressCallback = onPressCallback;
			NormalElement = buttonRoot.Q<VisualElement>("Normal");
			HoverElement = buttonRoot.Q<VisualElement>("Hover");
			PressElement = buttonRoot.Q<VisualElement>("Press");
			ActiveElement = buttonRoot.Q<VisualElement>("Active");
			DisableElement = buttonRoot.Q<VisualElement>("Disable");
			Textlabel = buttonRoot.Q<Label>("Textlabel");
			ConstructCommon(buttonRoot);
		}

		/// <summary>
		/// Finds the button root by name under higherParent, then wires it up exactly like the
		/// other constructor.
		/// </summary>
		public CUIToolkitButton(VisualElement higherParent, string name, Action onPressCallback = null)
		{
			OnPressCallback = onPressCallback;
			VisualElement visualElement = higherParent.Q<VisualElement>(name);
			MainVisualElement = visualElement;
			NormalElement = visualElement.Q<VisualElement>("Normal");
			HoverElement = visualElement.Q<VisualElement>("Hover");
			PressElement = visualElement.Q<VisualElement>("Press");
			ActiveElement = visualElement.Q<VisualElement>("Active");
			DisableElement = visualElement.Q<VisualElement>("Disable");
			Textlabel = visualElement.Q<Label>("Textlabel");
			ConstructCommon(visualElement);
		}

		/// <summary>
		/// Must run after NormalElement is assigned, since the resting slot starts as that element.
		/// </summary>
		private void ConstructCommon(VisualElement buttonRoot)
		{
			ActualNormalElement = NormalElement;
			_isHovering = false;
			buttonRoot.RegisterCallback<MouseEnterEvent>(OnMouseEnter);
			buttonRoot.RegisterCallback<MouseLeaveEvent>(OnMouseLeave);
			buttonRoot.RegisterCallback<MouseDownEvent>(OnMouseDown);
			buttonRoot.RegisterCallback<MouseUpEvent>(OnMouseUp);
		}

		public void SetStateNormal()
		{
			ActualNormalElement.style.display = DisplayStyle.Flex;
			HoverElement.style.display = DisplayStyle.None;
			if (PressElement != null)
			{
				PressElement.style.display = DisplayStyle.None;
			}
		}

		public void SetStateHover()
		{
			ActualNormalElement.style.display = DisplayStyle.None;
			HoverElement.style.display = DisplayStyle.Flex;
			if (PressElement != null)
			{
				PressElement.style.display = DisplayStyle.None;
			}
		}

		public void SetStatePress()
		{
			ActualNormalElement.style.display = DisplayStyle.None;
			HoverElement.style.display = DisplayStyle.None;
			if (PressElement != null)
			{
				PressElement.style.display = DisplayStyle.Flex;
			}
		}

		/// <summary>
		/// Each branch reduces to: press if pressing, else hover if hovering, else normal. The old
		/// resting element is hidden first because the setters only touch the current one. For
		/// example, activating while the mouse is held down shows Press, and Active appears after
		/// release.
		/// </summary>
		public void SetButtonActive(bool isActive)
		{
			if (isActive)
			{
				NormalElement.style.display = DisplayStyle.None;
				ActualNormalElement = ActiveElement;
				if (_isHovering)
				{
					if (_isPressing)
					{
						SetStatePress();
					}
					else
					{
						SetStateHover();
					}
				}
				else if (_isPressing)
				{
					SetStatePress();
				}
				else
				{
					SetStateNormal();
				}
			}
			else
			{
				ActiveElement.style.display = DisplayStyle.None;
				ActualNormalElement = NormalElement;
				if (!_isHovering)
				{
					if (_isPressing)
					{
						SetStatePress();
					}
					else
					{
						SetStateNormal();
					}
				}
				else if (_isPressing)
				{
					SetStatePress();
				}
				else
				{
					SetStateHover();
				}
			}
		}

		private void OnMouseEnter(MouseEnterEvent evt)
		{
			_isHovering = true;
			if (!_isDisabled)
			{
				SetStateHover();
			}
		}

		private void OnMouseLeave(MouseLeaveEvent evt)
		{
			_isHovering = false;
			if (!_isDisabled)
			{
				SetStateNormal();
			}
		}

		private void OnMouseDown(MouseDownEvent evt)
		{
			_isPressing = true;
			if (!_isDisabled)
			{
				SetStatePress();
			}
		}

		/// <summary>
		/// Releasing with the pointer already gone restores the resting look without calling the
		/// action, so a press dragged off the button is cancelled.
		/// </summary>
		private void OnMouseUp(MouseUpEvent evt)
		{
			_isPressing = false;
			if (_isDisabled)
			{
				return;
			}
			if (_isHovering)
			{
				SetStateHover();
				if (OnPressCallback != null)
				{
					OnPressCallback();
				}
			}
			else
			{
				SetStateNormal();
			}
		}

		public void SetOnPressCallback(Action onPressCallback)
		{
			OnPressCallback = onPressCallback;
		}

		/// <summary>
		/// Shows or hides the whole button and is independent of the disabled flag.
		/// </summary>
		public void SetEnable(bool value)
		{
			MainVisualElement.style.display = (value ? DisplayStyle.Flex : DisplayStyle.None);
		}

		/// <summary>
		/// Hides hover and press through the current resting element before swapping in Disable or
		/// the previous resting look, and later events leave the look untouched while disabled.
		/// </summary>
		public void SetDisable(bool value)
		{
			SetStateNormal();
			_isDisabled = value;
			if (value)
			{
				if (ActualNormalElement != DisableElement)
				{
					EnabledNormalElement = ActualNormalElement;
				}
				ActualNormalElement.style.display = DisplayStyle.None;
				DisableElement.style.display = DisplayStyle.Flex;
				ActualNormalElement = DisableElement;
			}
			else
			{
				DisableElement.style.display = DisplayStyle.None;
				if (ActualNormalElement == DisableElement)
				{
					ActualNormalElement = EnabledNormalElement;
				}
				if (_isPressing)
				{
					SetStatePress();
				}
				else if (_isHovering)
				{
					SetStateHover();
				}
				else
				{
					SetStateNormal();
				}
			}
		}

		/// <summary>
		/// Recolours backgrounds only, skipping any element that was not found, and leaves Active
		/// and Disable as they are.
		/// </summary>
		public void SetColor(Color normal, Color hover, Color press)
		{
			if (NormalElement != null)
			{
				NormalElement.style.backgroundColor = new StyleColor(normal);
			}
			if (HoverElement != null)
			{
				HoverElement.style.backgroundColor = new StyleColor(hover);
			}
			if (PressElement != null)
			{
				PressElement.style.backgroundColor = new StyleColor(press);
			}
		}

		/// <summary>
		/// Applies one colour to all four borders of the hover look.
		/// </summary>
		public void SetHoverBorderColor(Color borderColor)
		{
			if (HoverElement != null)
			{
				IStyle style = HoverElement.style;
				style.borderLeftColor = borderColor;
				style.borderRightColor = borderColor;
				style.borderTopColor = borderColor;
				style.borderBottomColor = borderColor;
			}
		}
	}
}
