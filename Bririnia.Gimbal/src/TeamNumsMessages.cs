/*
 * Defines a request and reply pair for fetching two team numbers. The request, ID 15, carries no
 * payload, and its GetResponseInstance builds a reply with the same sequence number. The reply, ID
 * 16, writes TeamNumA then TeamNumB as one byte each; deserializing reads them back in that order
 * into a new TeamNumsMessageResponseData. Both use reliable ordered delivery on channel 0.
 */
using Bririnia.Crude;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lidgren.Network;

namespace Bririnia.Gimbal
{
	public class TeamNumsMessageRequest : CrudeDataMessage
	{
		public const byte StaticMessageID = 15;

		/// <summary>
		/// One byte counter per message class, shared by all its instances and exposed to the base
		/// through SequenceNumberCounter.
		/// </summary>
		private static byte SequenceCounter;
		
		public TeamNumsMessageRequest () {}
		public TeamNumsMessageRequest (byte seq) : base(seq) {}
		
		public override byte MessageID {
			get { return StaticMessageID; }
		}
		
		public override NetDeliveryMethod DeliveryMethod {
			get { return NetDeliveryMethod.ReliableOrdered; }
		}
		
		public override int Channel {
			get { return 0; }
		}

		protected override byte SequenceNumberCounter {
			get { return SequenceCounter; }
			set { SequenceCounter = value; }
		}

		public override Crude.CrudeDataMessage GetResponseInstance ()
		{
			// Carries this request's sequence number over to the reply.
			return new TeamNumsMessageResponse(this.SequenceNumber);
		}
		
		protected override void SerializePayload (NetOutgoingMessage msg)
		{
		}
		
		protected override object DeserializePayload (NetIncomingMessage msg)
		{
			// There is no payload to read, so a plain object is returned.
			return new object();
		}
	}
	
	public class TeamNumsMessageResponse : CrudeDataMessage
	{
		public const byte StaticMessageID = 16;

		private TeamNumsMessageResponseData mData;
		private static byte SequenceCounter;
		
		public TeamNumsMessageResponse (TeamNumsMessageResponseData data, byte seq) : base(seq)
		{
			mData = data;
		}

		public TeamNumsMessageResponse (byte seq) : base(seq) {}
		
		public override byte MessageID {
			get { return StaticMessageID; }
		}
		
		public override NetDeliveryMethod DeliveryMethod {
			get { return NetDeliveryMethod.ReliableOrdered; }
		}
		
		public override int Channel {
			get { return 0; }
		}

		protected override byte SequenceNumberCounter {
			get { return SequenceCounter; }
			set { SequenceCounter = value; }
		}

		public override Crude.CrudeDataMessage GetResponseInstance ()
		{
			return null; //there is no reply to this message, so return null
		}
		
		protected override void SerializePayload (NetOutgoingMessage msg)
		{
			// Each team number is narrowed to one byte, so values must fit in 0–255, and the write
			// order must match DeserializePayload.
			msg.Write((byte)mData.TeamNumA);
			msg.Write((byte)mData.TeamNumB);
		}
		
		protected override object DeserializePayload (NetIncomingMessage msg)
		{
			this.mData = new TeamNumsMessageResponseData();
			mData.TeamNumA = (TeamNum)msg.ReadByte();
			mData.TeamNumB = (TeamNum)msg.ReadByte();
			return mData;
		}

	}
	
	public class TeamNumsMessageResponseData
	{
		public TeamNum TeamNumA;
		public TeamNum TeamNumB;
		
		public TeamNumsMessageResponseData() {}
		
		public TeamNumsMessageResponseData(TeamNum a, TeamNum b) {
			this.TeamNumA = a;
			this.TeamNumB = b;
		}
	}
}
