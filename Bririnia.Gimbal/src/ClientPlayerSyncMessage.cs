/*
 * Network message, ID 47, carrying one player's PlayerNetData, sent reliable and ordered on
 * channel 0 with no reply. SerializePayload and DeserializePayload must keep the same field order
 * and widths. The three booleans are followed by padding to a byte boundary before the 16-bit
 * player ID.
 */
using System;
using Bririnia.Crude;
using Lidgren.Network;

namespace Bririnia.Gimbal
{
    public class ClientPlayerSyncMessage : CrudeDataMessage
    {
        public const byte StaticMessageID = 47;
        public PlayerNetData mData;
        /// <summary>
        /// Static, so it is shared by every instance of this message type; the base class reads and
        /// advances it through SequenceNumberCounter.
        /// </summary>
        private static byte SequenceCounter = 0;

        /// <summary>
        /// Used for sending; the seq constructor serves instances that DeserializePayload fills in.
        /// </summary>
        public ClientPlayerSyncMessage(PlayerNetData data)
        {
            mData = data;
        }

        public ClientPlayerSyncMessage(byte seq)
            : base(seq)
        {
        }

        public override byte MessageID
        {
            get { return StaticMessageID; }
        }

        public override NetDeliveryMethod DeliveryMethod
        {
            get { return (NetDeliveryMethod.ReliableOrdered); }
        }

        public override int Channel
        {
            get { return (0); }
        }

        protected override byte SequenceNumberCounter
        {
            get { return (SequenceCounter); }
            set { SequenceCounter = value; }
        }

        public override CrudeDataMessage GetResponseInstance()
        {
            return (null);
        }

        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            msg.Write(mData.SerialNumber);
            msg.Write(mData.PlayerName);
            msg.Write((byte)mData.PlayerGender);
            msg.Write(mData.IsBot);
            msg.Write(mData.IsDemo);
            msg.Write(mData.Bojangles);
            msg.WritePadBits();
            // PlayerID travels as 16 bits and TeamNum as 8, so only values within those widths
            // come back unchanged.
            msg.Write((UInt16)mData.PlayerID);
            msg.Write(mData.Money);
            msg.Write((byte)mData.TeamNum);
            // The Guid is written as its 16-byte array, matching ReadBytes(16) on the reading
            // side.
            msg.Write(mData.PrototypeGuid.ToByteArray());
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            mData = new PlayerNetData();
            mData.SerialNumber = msg.ReadUInt32();
            mData.PlayerName = msg.ReadString();
            mData.PlayerGender = (Gender)msg.ReadByte();
            mData.IsBot = msg.ReadBoolean();
            mData.IsDemo = msg.ReadBoolean();
            mData.Bojangles = msg.ReadBoolean();
            msg.SkipPadBits();
            mData.PlayerID = msg.ReadUInt16();
            mData.Money = msg.ReadInt32();
            mData.TeamNum = (TeamNum)msg.ReadByte();
            mData.PrototypeGuid = new Guid(msg.ReadBytes(16));
            return (mData);
        }
    }
}
