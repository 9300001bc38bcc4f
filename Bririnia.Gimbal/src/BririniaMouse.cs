/*
 * Converts between XNA MouseState and a MouseButtons flag set. It lists the buttons held down, ORs
 * a list into one combined value, and tests a combined value for one button. IsMouseButtonDown
 * maps each enum value to the matching MouseState button, and GetPressedMouseButtons calls it for
 * every value of the enum.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

#endregion

namespace Bririnia.Gimbal
{
	public static class BririniaMouse
	{
		internal static MouseButtons CombineButtons(MouseButtons[] mouseButtons)
		{
			// An empty array yields None.
			MouseButtons combinedButtonsData = MouseButtons.None;
			foreach (MouseButtons mouseButton in mouseButtons)
			{
				combinedButtonsData |= mouseButton;
			}
			return combinedButtonsData;
		}

		internal static ButtonState GetButtonFromCombinedState(MouseButtons combinedButtonsData, MouseButtons criteriaButton)
		{
			// Passing None as criteriaButton always gives Released, since the AND is then None.
			if ((combinedButtonsData & criteriaButton) == MouseButtons.None)
				return ButtonState.Released;
			else
				return ButtonState.Pressed;
		}

		internal static MouseButtons[] GetPressedMouseButtons(MouseState mouseState)
		{
			List<MouseButtons> buttons = new List<MouseButtons>();
			// None is also visited, but IsMouseButtonDown returns false for it, so it never
			// appears in the result.
			foreach (MouseButtons button in Enum.GetValues(typeof(MouseButtons)))
			{
				if (IsMouseButtonDown(mouseState, button))
					buttons.Add(button);
			}
			return buttons.ToArray();
		}

		internal static bool IsMouseButtonDown(MouseState inMouse, MouseButtons button)
		{
			switch (button)
			{
				case MouseButtons.LeftClick:
					if (inMouse.LeftButton == ButtonState.Pressed)
						return true;
					else
						return false;

				case MouseButtons.MiddleClick:
					if (inMouse.MiddleButton == ButtonState.Pressed)
						return true;
					else
						return false;

				case MouseButtons.RightClick:
					if (inMouse.RightButton == ButtonState.Pressed)
						return true;
					else
						return false;

				case MouseButtons.X1:
					if (inMouse.XButton1 == ButtonState.Pressed)
						return true;
					else
						return false;

				case MouseButtons.X2:
					if (inMouse.XButton2 == ButtonState.Pressed)
						return true;
					else
						return false;

				case MouseButtons.None:
					return false;

				// Any value that is not one of the named buttons, such as a combination of flags,
				// counts as not down.
				default:
					return false;
			}
		}
	}
}
