/*
 * Sends a chat line as message ID 13, reliable but unordered on channel 0, with the sender number,
 * team, message kind and text. ChatNetMessageData is the plain holder that SerializePayload reads
 * from and DeserializePayload rebuilds, field by field in the same order.
 */
using System;
using Lidgren.Network;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
	public class ChatNetMessage : CrudeDataMessage
	{
		public const byte StaticMessageID = 13;

		public ChatNetMessageData mData;
		private static byte SequenceCounter;

		public ChatNetMessage(ChatNetMessageData data) { mData = data; }
		public ChatNetMessage(byte seq) : base(seq) { }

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
			// The player number is cut to 16 bits, and TeamNum and MessageType to one byte each,
			// so their values must fit those widths to come back unchanged on the reading side.
			msg.Write((UInt16)mData.SourcePlayerID);
			msg.Write((Byte)mData.SourceTeamNum);
			msg.Write((Byte)mData.MessageType);
			msg.Write(mData.Message);
		}

		protected override object DeserializePayload(NetIncomingMessage msg)
		{
			mData = new ChatNetMessageData();
			mData.SourcePlayerID = msg.ReadUInt16();
			mData.SourceTeamNum = (TeamNum)msg.ReadByte();
			mData.MessageType = (MessageType)msg.ReadByte();
			mData.Message = msg.ReadString();
			return mData;
		}
	}

	public class ChatNetMessageData
	{
		public int SourcePlayerID;
		public TeamNum SourceTeamNum;
		public MessageType MessageType;
		public string Message;

		public ChatNetMessageData() { }
	}
}
