/*
 * Announces the end of a match as message ID 39: the winning and losing team numbers and a draw
 * flag, sent reliable but unordered on channel 0. GameEndData can be built from Team objects or
 * straight from TeamNum values, and the message reads and writes its fields in one fixed order.
 */
using Bririnia.Crude;
using Lidgren.Network;
using System;

namespace Bririnia.Gimbal
{
	#region GameEndMessage

	public class GameEndMessage : CrudeDataMessage
	{
		public const byte StaticMessageID = 39;

		public GameEndData mData;
		private static byte SequenceCounter;

		public GameEndMessage(GameEndData data) { mData = data; }
		public GameEndMessage(byte seq) : base(seq) { }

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
			msg.Write((Byte)mData.Winners);
			msg.Write((Byte)mData.Losers);
			// The draw flag takes one bit, so WritePadBits fills out to the next byte boundary,
			// and DeserializePayload must call SkipPadBits at the same point.
			msg.Write(mData.Draw);
			msg.WritePadBits();
		}

		protected override object DeserializePayload(NetIncomingMessage msg)
		{
			mData = new GameEndData();
			mData.Winners = (TeamNum)msg.ReadByte();
			mData.Losers = (TeamNum)msg.ReadByte();
			mData.Draw = msg.ReadBoolean();
			msg.SkipPadBits();
			return mData;
		}
	}
	#endregion



	#region GameEndData

	public class GameEndData
	{
		public TeamNum Winners;
		public TeamNum Losers;
		public bool Draw;

		public GameEndData() { }

		public GameEndData(Team winners, Team losers)
		{
			// A null team leaves that field at the default TeamNum value. Neither constructor sets
			// Draw, so it stays false unless assigned.
			if (winners != null)
				Winners = winners.Num;
			if (losers != null)
				Losers = losers.Num;
		}
		public GameEndData(TeamNum winners, TeamNum losers)
		{
			Winners = winners;
			Losers = losers;
		}
	}
	#endregion
}
