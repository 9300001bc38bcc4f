/*
 * Message ID 54, asking peers to show the scoreboard. It has no payload, so the ID alone is the
 * signal, sent reliable but unordered on channel 0.
 */
using Lidgren.Network;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
	public class ShowScoreboardMessage : CrudeDataMessage
	{
		public const byte StaticMessageID = 54;

		private static byte SequenceCounter;

		public ShowScoreboardMessage() { }
		public ShowScoreboardMessage(byte seq) : base(seq) { }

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
		}

		protected override object DeserializePayload(NetIncomingMessage msg)
		{
			// Nothing is written, so nothing is read, and receivers get null instead of a data
			// object.
			return null;
		}
	}
}
