/*
 * Sends the server's list of players to a joining client as message 46: an Int32 count followed by
 * one fixed-order record per player. SerializePayload and DeserializePayload must list the fields
 * in the same order and widths, including the pad after the three single-bit flags and the 16 raw
 * bytes of the prototype GUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lidgren.Network;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    public class PlayerJoinResponse : CrudeDataMessage
    {
        public const byte StaticMessageID = (byte)46;

        /// <summary>
        /// Null on a receiver until DeserializePayload fills it.
        /// </summary>
        private List<PlayerNetData> mData;

        private static byte SequenceCounter = 0;

        public PlayerJoinResponse(List<PlayerNetData> data, byte seq)
            : base(seq)
        {
            mData = data;
        }

        public PlayerJoinResponse(byte seq)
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
            return null;
        }

        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            msg.Write(mData.Count);
            foreach (PlayerNetData data in mData)
            {
                msg.Write(data.SerialNumber);
                msg.Write(data.PlayerName);
                msg.Write((byte)data.PlayerGender);
                msg.Write(data.IsBot);
                msg.Write(data.IsDemo);
                msg.Write(data.Bojangles);
                msg.WritePadBits();
                msg.Write(data.PlayerID);
                msg.Write(data.Money);
                // TeamNum and PlayerGender travel as single bytes and are cast back to their enums
                // on read.
                msg.Write((byte)data.TeamNum);
                // Guid.ToByteArray always yields 16 bytes, which is the length DeserializePayload
                // reads back.
                msg.Write(data.PrototypeGuid.ToByteArray());
            }
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            int count = msg.ReadInt32();
            // Capacity is capped by the bytes still unread, since every record takes well over one
            // byte. A claimed count of 1,000,000 with 200 bytes left reserves room for 200. A
            // negative count reserves 0 and skips the loop.
            int remainingBytes = (int)((msg.LengthBits - msg.Position) / 8);
            mData = new List<PlayerNetData>(Math.Max(0, Math.Min(count, remainingBytes)));
            for (int i = 0; i < count; i++)
            {
                PlayerNetData data = new PlayerNetData();
                data.SerialNumber = msg.ReadUInt32();
                data.PlayerName = msg.ReadString();
                data.PlayerGender = (Gender)msg.ReadByte();
                data.IsBot = msg.ReadBoolean();
                data.IsDemo = msg.ReadBoolean();
                data.Bojangles = msg.ReadBoolean();
                msg.SkipPadBits();
                data.PlayerID = msg.ReadInt32();
                data.Money = msg.ReadInt32();
                data.TeamNum = (TeamNum)msg.ReadByte();
                data.PrototypeGuid = new Guid(msg.ReadBytes(16));
                mData.Add(data);
            }
            return mData;
        }
    }
}
