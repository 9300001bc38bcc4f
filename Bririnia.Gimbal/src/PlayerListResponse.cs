/*
 * Returns player names as message 51: a 16-bit count followed by that many Lidgren length-prefixed
 * strings, which are read back into a new list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lidgren.Network;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    public class PlayerListResponse : CrudeDataMessage
    {
        public const byte StaticMessageID = (byte)51;

        /// <summary>
        /// Set by the sending constructor, or replaced by a new list on each call to
        /// DeserializePayload.
        /// </summary>
        private List<string> mData;

        private static byte SequenceCounter = 0;

        public PlayerListResponse(List<string> data, byte seq)
            : base(seq)
        {
            mData = data;
        }

        public PlayerListResponse(byte seq)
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
            // The count is sent as 16 bits, so the list holds at most 65,535 names. A longer list
            // would be announced with only the low 16 bits of its count.
            msg.Write((ushort)mData.Count);
            for (int i = 0; i < mData.Count; i++)
            {
                msg.Write(mData[i]);
            }
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            mData = new List<string>();
            int count = (int)msg.ReadUInt16();
            for (int i = 0; i < count; i++)
            {
                mData.Add(msg.ReadString());
            }
            return mData;
        }
    }
}
