/*
 * Defines message 11, a reliable ordered message on channel 0 that sends one PlayerNetData field
 * by field. SerializePayload and DeserializePayload must keep the same fields in the same order
 * and with the same sizes, so a change to one needs the same change to the other. The receiving
 * side creates a fresh PlayerNetData each time. GetResponseInstance builds the reply with this
 * message's sequence number.
 */
using System;
using System.Collections.Generic;
using Lidgren.Network;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// A joining client's player record and the prototypes it already has; the host answers with a
    /// ServerPlayerSyncResponse carrying the same sequence number.
    /// </summary>
    public class ServerPlayerSyncRequest : CrudeDataMessage
    {
        public const byte StaticMessageID = (byte)11;

        private PlayerNetData mData;

        private static byte SequenceCounter = 0;

        public ServerPlayerSyncRequest(PlayerNetData data)
            : base()
        {
            mData = data;
        }

        /// <summary>
        /// Used on receipt; mData stays unset until DeserializePayload runs.
        /// </summary>
        public ServerPlayerSyncRequest(byte seq)
            : base(seq) { }

        public override byte MessageID
        {
            get { return StaticMessageID; }
        }

        public override NetDeliveryMethod DeliveryMethod
        {
            get { return NetDeliveryMethod.ReliableOrdered; }
        }

        public override int Channel
        {
            get { return 0; }
        }

        protected override byte SequenceNumberCounter
        {
            get { return SequenceCounter; }
            set { SequenceCounter = value; }
        }

        public override CrudeDataMessage GetResponseInstance()
        {
            return new ServerPlayerSyncResponse(SequenceNumber);
        }

        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            msg.Write(mData.SerialNumber);
            msg.Write(mData.PlayerName);
            // Gender and TeamNum are sent as one byte each, so their values must fit in 0–255.
            msg.Write((byte)mData.PlayerGender);
            msg.Write(mData.IsBot);
            msg.Write(mData.IsDemo);
            msg.Write(mData.Bojangles);
            // Lidgren writes each of the three bools as one bit. The padding realigns the stream
            // to a byte boundary, and SkipPadBits does the same when reading.
            msg.WritePadBits();
            msg.Write(mData.PlayerID);
            msg.Write(mData.Money);
            msg.Write(mData.BonusCount);
            msg.Write((byte)mData.TeamNum);
            msg.Write(mData.PrototypeGuid.ToByteArray());
            // The count comes first so the reader knows how many 16-byte Guids follow; with two
            // known vehicles, everything after the name takes 67 bytes.
            msg.Write(mData.KnownVehicles.Count);
            foreach (Guid g in mData.KnownVehicles)
            {
                msg.Write(g.ToByteArray());
            }
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            // A new object is made each time and its KnownVehicles list starts empty, so entries
            // are never appended to an earlier read.
            mData = new PlayerNetData();
            mData.SerialNumber = msg.ReadUInt32();
            mData.PlayerName = msg.ReadString();
            mData.PlayerGender = (Gender)msg.ReadByte();
            mData.IsBot = msg.ReadBoolean();
            mData.IsDemo = msg.ReadBoolean();
            mData.Bojangles = msg.ReadBoolean();
            msg.SkipPadBits();
            mData.PlayerID = msg.ReadInt32();
            mData.Money = msg.ReadInt32();
            mData.BonusCount = msg.ReadInt32();
            mData.TeamNum = (TeamNum)msg.ReadByte();
            // Guid.ToByteArray always gives 16 bytes, so exactly 16 are read back.
            mData.PrototypeGuid = new Guid(msg.ReadBytes(16));
            int count = msg.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                mData.KnownVehicles.Add(new Guid(msg.ReadBytes(16)));
            }
            return mData;
        }
    }
}
