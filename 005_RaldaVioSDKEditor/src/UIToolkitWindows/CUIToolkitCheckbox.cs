/*
 * Draws a two-state checkbox from four child elements of a named element. Exactly one child is
 * shown at a time, chosen by the stored value and by whether the pointer is over the checkbox.
 * Mouse handlers registered in the constructor update that state: pressing flips the value and
 * calls the change callback, and entering or leaving calls the hover callback. Public setters
 * change the value or only the display.
 */
using System;
using UnityEngine.UIElements;

namespace RaldaVio.SDK.Editor.UIToolkitWindows
{
	public class CUIToolkitCheckbox
	{

		public readonly VisualElement CheckboxElement;

		/// <summary>
		/// The four state children are looked up once in the constructor, and every display helper
		/// writes to all of them.
		/// </summary>
		private readonly VisualElement ElementTrue;

		private readonly VisualElement ElementTrueHover;

		private readonly VisualElement ElementFalse;

		private readonly VisualElement ElementFalseHover;

		private Action<bool> OnChangeCallback;

		private Action<bool> OnHoverCallback;

		/// <summary>
		/// Only MouseDown and SetValue change this value; the display-only methods leave it alone.
		/// </summary>
		private bool checkBoxValue;

		/// <summary>
		/// Set by MouseEnter and cleared by MouseLeave; SetValue and MouseUp use it to pick the
		/// hover variant.
		/// </summary>
		private bool hovering;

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
				OnHoverCallback(obj: false);
			}
			hovering = false;
		}

		/// <summary>
		/// Each of the four display helpers sets one child to Flex and the other three to None.
		/// </summary>
		private void SetCheckboxFalse()
		{
			ElementTrue.style.display = DisplayStyle.None;
			ElementTrueHover.style.display = DisplayStyle.None;
			ElementFalse.style.display = DisplayStyle.Flex;
			ElementFalseHover.style.display = DisplayStyle.None;
		}

		public bool GetValue()
		{
			return checkBoxValue;
		}

		/// <summary>
		/// Always shows the non-hover variant, even while the pointer is over the checkbox.
		/// </summary>
		public void RestoreVisualState()
		{
			if (checkBoxValue)
			{
				SetCheckboxTrue();
			}
			else
			{
				SetCheckboxFalse();
			}
		}

		/// <summary>
		/// Changes only what is shown; the next mouse event or SetValue redraws from the stored
		/// value and hover flag.
		/// </summary>
		public void ForceVisualState(bool value, bool hover)
		{
			if (!value)
			{
				if (!hover)
				{
					SetCheckboxFalse();
				}
				else
				{
					SetCheckboxFalseHover();
				}
			}
			else if (!hover)
			{
				SetCheckboxTrue();
			}
			else
			{
				SetCheckboxTrueHover();
			}
		}

		/// <summary>
		/// MouseDown always shows the non-hover variant, so on release this puts back the hover
		/// variant if the pointer is still inside.
		/// </summary>
		private void MouseUp(MouseUpEvent evt)
		{
			if (hovering)
			{
				if (checkBoxValue)
				{
					SetCheckboxTrueHover();
				}
				else
				{
					SetCheckboxFalseHover();
				}
			}
			else if (checkBoxValue)
			{
				SetCheckboxTrue();
			}
			else
			{
				SetCheckboxFalse();
			}
		}

		private void SetCheckboxTrueHover()
		{
			ElementTrue.style.display = DisplayStyle.None;
			ElementTrueHover.style.display = DisplayStyle.Flex;
			ElementFalse.style.display = DisplayStyle.None;
			ElementFalseHover.style.display = DisplayStyle.None;
		}

		public CUIToolkitCheckbox(VisualElement parent, string name, bool value, Action<bool> callback = null, Action<bool> callbackHover = null)
		{
			OnChangeCallback = callback;
			OnHoverCallback = callbackHover;
			CheckboxElement = parent.Q<VisualElement>(name);
			// Cleared before SetValue runs, so the first draw uses the non-hover variant; for
			// example, value true shows the plain true child.
			checkBoxValue = false;
			hovering = false;
			ElementTrue = CheckboxElement.Q<VisualElement>(aa.ý.せє());
			ElementTrueHover = CheckboxElement.Q<VisualElement>(aa.ý.せN());
			ElementFalse = CheckboxElement.Q<VisualElement>(aa.ý.せナ());
			ElementFalseHover = CheckboxElement.Q<VisualElement>(aa.ý.せσ());
			CheckboxElement.RegisterCallback<MouseEnterEvent>(MouseEnter);
			CheckboxElement.RegisterCallback<MouseLeaveEvent>(MouseLeave);
			CheckboxElement.RegisterCallback<MouseDownEvent>(MouseDown);
			CheckboxElement.RegisterCallback<MouseUpEvent>(MouseUp);
			SetValue(value);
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
			if (OnHoverCallback != null)
			{
				OnHoverCallback(obj: true);
			}
			hovering = true;
		}

		/// <summary>
		/// Replaces both callbacks, so any argument left out clears that callback to null.
		/// </summary>
		public void SetCallback(Action<bool> callback = null, Action<bool> callbackHover = null)
		{
			OnChangeCallback = callback;
			OnHoverCallback = callbackHover;
		}

		private void SetCheckboxFalseHover()
		{
			ElementTrue.style.display = DisplayStyle.None;
			ElementTrueHover.style.display = DisplayStyle.None;
			ElementFalse.style.display = DisplayStyle.None;
			ElementFalseHover.style.display = DisplayStyle.Flex;
		}

		private void MouseDown(MouseDownEvent evt)
		{
			// Flips the value on press rather than on release, then calls the change callback with
			// the new value, e.g. false becomes true and the callback gets true.
			checkBoxValue = !checkBoxValue;
			if (!checkBoxValue)
			{
				SetCheckboxFalse();
			}
			else
			{
				SetCheckboxTrue();
			}
			if (OnChangeCallback != null)
			{
				OnChangeCallback(checkBoxValue);
			}
		}

		/// <summary>
		/// Unlike MouseDown, this never calls the change callback.
		/// </summary>
		public void SetValue(bool value)
		{
			checkBoxValue = value;
			if (!value)
			{
				if (!hovering)
				{
					SetCheckboxFalse();
				}
				else
				{
					SetCheckboxFalseHover();
				}
			}
			else if (!hovering)
			{
				SetCheckboxTrue();
			}
			else
			{
				SetCheckboxTrueHover();
			}
		}

		private void SetCheckboxTrue()
		{
			ElementTrue.style.display = DisplayStyle.Flex;
			ElementTrueHover.style.display = DisplayStyle.None;
			ElementFalse.style.display = DisplayStyle.None;
			ElementFalseHover.style.display = DisplayStyle.None;
		}
	}
}
