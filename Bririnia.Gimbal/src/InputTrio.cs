/*
 * Holds one snapshot of keyboard, pad and mouse state plus the typing and building flags, and
 * compares all five field by field in Equals.
 */
using System;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
	public class InputTrio
	{
		public KeyboardState KeyboardState;
		public BririniaPadState BririniaPadState;
		public MouseState MouseState;
		public bool IsTyping;
		public bool IsBuilding;

		public InputTrio() { }

		/// <summary>
		/// IsTyping and IsBuilding are left false here and must be set separately.
		/// </summary>
		public InputTrio(KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
		{
			KeyboardState = keyboardState;
			BririniaPadState = bririniaPadState;
			MouseState = mouseState;
		}

		public override bool Equals(object b)
		{
			InputTrio a = b as InputTrio;
			// A null argument, or any object that is not an InputTrio, gives false.
			if (null == a) return false;
			return (KeyboardState.Equals(a.KeyboardState) && BririniaPadState.Equals(a.BririniaPadState) &&
				MouseState.Equals(a.MouseState) && IsTyping == a.IsTyping && IsBuilding == a.IsBuilding);
		}

		// Overridden only to go with Equals; this type is never used as a key in a HashMap/HashSet
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
