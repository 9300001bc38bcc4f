/*
 * Network message carrying a notification: text, display time and an optional rank change. It uses
 * message ID 36, is sent reliable but unordered on channel 0, and expects no response. The data
 * constructor is for sending; the sequence constructor builds an empty instance that
 * DeserializePayload fills.
 */
using Bririnia.Crude;
using Lidgren.Network;

namespace Bririnia.Gimbal
{
    public class NotificationMessage : CrudeDataMessage
    {
        public NotificationData mData;

        public NotificationMessage(NotificationData data)
        {
            mData = data;
        }
        public NotificationMessage(byte seq)
            : base(seq)
        {
        }

        public const byte StaticMessageID = 36;
        public override byte MessageID
        {
            get
            {
                return StaticMessageID;
            }
        }
        public override NetDeliveryMethod DeliveryMethod
        {
            get
            {
                return NetDeliveryMethod.ReliableUnordered;
            }
        }
        public override int Channel
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Backed by one static counter shared by all notification messages.
        /// </summary>
        protected override byte SequenceNumberCounter
        {
            get { return NotificationMessage.SequenceCounter; }
            set { NotificationMessage.SequenceCounter = value; }
        }
        private static byte SequenceCounter = 0;

        public override CrudeDataMessage GetResponseInstance()
        {
            return null;
        }

        #region Serialization

        /// <summary>
        /// The read order in DeserializePayload must match this write order. Duration is cast to
        /// ushort and wraps above 65535, so 70000 ms is sent as 4464. The pad bits realign to a
        /// byte boundary after the one-bit boolean.
        /// </summary>
        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            msg.Write(mData.Message);
            msg.Write((ushort)mData.DurationInMS);
            msg.Write(mData.IsRankChange);
            msg.WritePadBits();
            // The rank is sent as a single byte.
            msg.Write((byte)mData.Rank);
        }
        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            mData = new NotificationData();
            mData.Message = msg.ReadString();
            mData.DurationInMS = msg.ReadUInt16();
            mData.IsRankChange = msg.ReadBoolean();
            msg.SkipPadBits();
            mData.Rank = (PlayerRank)(msg.ReadByte());
            return mData;
        }

        #endregion

    }
    public class NotificationData
    {
        public string Message;
        public int DurationInMS;
        public bool IsRankChange;
        public PlayerRank Rank;
    }
}
