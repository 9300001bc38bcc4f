/*
 * Sends a single warning string as message ID 37, reliable but unordered on channel 0, wrapped in
 * WarningNetData.
 */
using Lidgren.Network;
using Bririnia.Crude;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal
{
	public class WarningNetMessage : CrudeDataMessage
	{
		public const byte StaticMessageID = 37;

		public WarningNetData mData;
		/// <summary>
		/// Static, so all WarningNetMessage instances share one sequence counter, separate from the
		/// other message types.
		/// </summary>
		private static byte SequenceCounter;

		public WarningNetMessage(WarningNetData data) { mData = data; }
		public WarningNetMessage(byte seq) : base(seq) { }

		public override byte MessageID
		{
			get { return StaticMessageID; }
		}

		public override NetDeliveryMethod DeliveryMethod
		{
			get { return NetDeliveryMethod.ReliableUnordered; }
		}

		public override int Channel { get { return 0; } }
		protected override byte SequenceNumberCounter
		{
			get { return SequenceCounter; }
			set { SequenceCounter = value; }
		}

		public override CrudeDataMessage GetResponseInstance()
		{
			return null;
		}

		protected override void SerializePayload(NetOutgoingMessage msg)
		{
			// Lidgren's string write carries its own length, which lets ReadString on the other
			// side stop at the right place without an explicit length field.
			msg.Write(mData.Message);
		}

		protected override object DeserializePayload(NetIncomingMessage msg)
		{
			mData = new WarningNetData();
			mData.Message = msg.ReadString();
			return mData;
		}
	}

	public class WarningNetData
	{
		public string Message;

		public WarningNetData() { }
	}
}
