/*
 * Carries one InputTrio over a Lidgren connection as a compact message. SerializePayload writes
 * the pressed keys, the combined pad buttons, the combined mouse buttons and the two flags.
 * DeserializePayload reads them back in the same order and rebuilds an InputTrio. The InputTrio
 * constructor is used to build an outgoing message; the byte constructor builds an empty one that
 * DeserializePayload fills.
 */
using System;
using System.Collections.Generic;
using Bririnia.Crude;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;

namespace Bririnia.Gimbal
{
	public class InputMessage : CrudeDataMessage
	{
		public const byte StaticMessageID = 17;
		/// <summary>
		/// Static, so one sequence counter is shared by every InputMessage instance and is read and
		/// written through SequenceNumberCounter.
		/// </summary>
		static byte SequenceCounter = 0;
		public InputTrio mData;

		public InputMessage(InputTrio data)
		{
			mData = data;
		}

		/// <summary>
		/// Leaves mData unset; it stays null until DeserializePayload assigns a fresh InputTrio.
		/// </summary>
		public InputMessage(byte seq)
			: base(seq)
		{
		}

		public override byte MessageID
		{
			get { return StaticMessageID; }
		}

		public override NetDeliveryMethod DeliveryMethod
		{
			get { return NetDeliveryMethod.ReliableSequenced; }
		}

		public override int Channel
		{
			get { return 2; }
		}

		protected override byte SequenceNumberCounter
		{
			get
			{
				return SequenceCounter;
			}
			set
			{
				SequenceCounter = value;
			}
		}

		public override CrudeDataMessage GetResponseInstance()
		{
			// Input messages have no reply type, so null is returned.
			return null;
		}

		protected override void SerializePayload(NetOutgoingMessage msg)
		{
			// Write every key byte, followed by number
			List<Keys> pressedKeys = Utility.GetPressedKeys(mData.KeyboardState);
			// The count goes out as one byte and the reader takes exactly that many key bytes
			// next. Both payload methods must keep the same field order and widths, or every later
			// field is misread.
			msg.Write((byte)pressedKeys.Count);
			foreach (Keys k in pressedKeys)
				msg.Write((byte)k);

			// Write BririniaPad as integer, Mouse as byte.
			msg.Write(BririniaPad.CombineButtons(mData.BririniaPadState.GetPressedButtons()));
			msg.Write((byte)BririniaMouse.CombineButtons(BririniaMouse.GetPressedMouseButtons(mData.MouseState)));

			// Finally write the bool flags:
			msg.Write(mData.IsTyping);
			msg.Write(mData.IsBuilding);
		}

		protected override object DeserializePayload(NetIncomingMessage msg)
		{
			mData = new InputTrio();

			// Read every key
			byte keyCount = msg.ReadByte();
			Keys[] keysToAdd = new Keys[keyCount];
			for (int i = 0; i < keyCount; i++)
				keysToAdd[i] = (Keys)msg.ReadByte();
			mData.KeyboardState = new KeyboardState(keysToAdd);

			// Read BririniaPad state, then assemble.
			Buttons padButtons = (Buttons)msg.ReadInt32();

			// Only button bits cross the wire. Sticks and triggers are rebuilt from those same
			// bits by BririniaPad helpers, so no analog magnitudes are carried.
			mData.BririniaPadState = new BririniaPadState(new GamePadState
				(BririniaPad.GetSticksFromCombinedState(padButtons),
				BririniaPad.GetTriggersFromCombinedState(padButtons),
				new GamePadButtons(padButtons),
				new GamePadDPad(
					BririniaPad.GetButtonFromCombinedState(padButtons, Buttons.DPadUp),
					BririniaPad.GetButtonFromCombinedState(padButtons, Buttons.DPadDown),
					BririniaPad.GetButtonFromCombinedState(padButtons, Buttons.DPadLeft),
					BririniaPad.GetButtonFromCombinedState(padButtons, Buttons.DPadRight)
					)
				));

			// Read Mouse state, then assemble
			MouseButtons mouseButtons = (MouseButtons)msg.ReadByte();
			// Cursor position and scroll wheel are not sent, so the rebuilt MouseState always has
			// zeros there and only the five button states survive.
			mData.MouseState = new MouseState(0, 0, 0,
				BririniaMouse.GetButtonFromCombinedState(mouseButtons, MouseButtons.LeftClick),
				BririniaMouse.GetButtonFromCombinedState(mouseButtons, MouseButtons.MiddleClick),
				BririniaMouse.GetButtonFromCombinedState(mouseButtons, MouseButtons.RightClick),
				BririniaMouse.GetButtonFromCombinedState(mouseButtons, MouseButtons.X1),
				BririniaMouse.GetButtonFromCombinedState(mouseButtons, MouseButtons.X2)
				);

			// Finally read flags
			mData.IsTyping = msg.ReadBoolean();
			mData.IsBuilding = msg.ReadBoolean();

			return mData;
		}
	}
}
