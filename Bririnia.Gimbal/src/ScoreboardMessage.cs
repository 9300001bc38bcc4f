/*
 * A network message carrying one scoreboard row per player. It uses message ID 18,
 * unreliable-sequenced delivery on channel 5, and expects no response. SerializePayload writes a
 * count byte and then each entry's fields in a fixed order and width. DeserializePayload reads
 * them back in exactly that order, so any change to one must be mirrored in the other. The list
 * constructor is for sending and the sequence-number constructor is for receiving.
 */
using System;
using System.Collections.Generic;
using Lidgren.Network;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    public class ScoreboardMessage : CrudeDataMessage
    {
        public const byte StaticMessageID = 18;
        /// <summary>
        /// Holds the outgoing list when sending, and is replaced with a new list when a message is
        /// read.
        /// </summary>
        public List<ScoreboardEntryData> mData;

        /// <summary>
        /// Static, so one sequence counter is shared by every ScoreboardMessage and reached through
        /// SequenceNumberCounter.
        /// </summary>
        private static byte SequenceCounter;

        public ScoreboardMessage(List<ScoreboardEntryData> data) { mData = data; }
        public ScoreboardMessage(byte seq) : base(seq) { }

        public override byte MessageID { get { return StaticMessageID; } }
        public override NetDeliveryMethod DeliveryMethod { get { return NetDeliveryMethod.UnreliableSequenced; } }
        public override int Channel { get { return 5; } }

        protected override byte SequenceNumberCounter { get { return SequenceCounter; } set { SequenceCounter = value; } }
        /// <summary>
        /// Returns null because a scoreboard update has no reply.
        /// </summary>
        public override CrudeDataMessage GetResponseInstance() { return null; }

        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            // The count travels as one byte, so a message can carry at most 255 entries.
            msg.Write((byte)mData.Count);
            foreach (ScoreboardEntryData d in mData)
            {
                msg.Write((ushort)d.PlayerID);
                // The condition is sent as a whole percentage and truncated. For example, 0.756
                // becomes 75 and is read back as 0.75.
                msg.Write((byte)(d.Condition * 100f));
                // Frags and deaths are signed 16-bit values (−32768 to 32767). Money, bonus count,
                // ping and player ID are unsigned 16-bit values (0 to 65535).
                msg.Write((short)d.Frags);
                msg.Write((short)d.Deaths);
                msg.Write((ushort)d.Money);
                msg.Write((ushort)d.BonusCount);
                msg.Write((ushort)d.PingInMS);
                msg.Write(d.IsChatting);
                msg.Write(d.IsBuilding);
            }
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            int count = msg.ReadByte();
            // The list is sized to the received count before it is filled.
            mData = new List<ScoreboardEntryData>(count);

            for (int i = 0; i < count; i++)
            {
                ScoreboardEntryData d = new ScoreboardEntryData();
                d.PlayerID = msg.ReadUInt16();
                d.Condition = (float)(msg.ReadByte()) / 100f;
                d.Frags = msg.ReadInt16();
                d.Deaths = msg.ReadInt16();
                d.Money = msg.ReadUInt16();
                d.BonusCount = msg.ReadUInt16();
                d.PingInMS = msg.ReadUInt16();
                d.IsChatting = msg.ReadBoolean();
                d.IsBuilding = msg.ReadBoolean();
                mData.Add(d);
            }

            // The list is both kept in mData and returned as the decoded payload.
            return mData;
        }
    }

    /// <summary>
    /// One scoreboard row. It uses wider int fields than the wire format, which narrows them when
    /// sending.
    /// </summary>
    public class ScoreboardEntryData
    {
        public int PlayerID;
        public float Condition;
        public int Frags;
        public int Deaths;
        public int Money;
        public int BonusCount;
        public int PingInMS;
        public bool IsChatting;
        public bool IsBuilding;
    }
}
