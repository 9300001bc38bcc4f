/*
 * Wraps one boolean in a Crude data message with ID 12, sent ReliableOrdered on channel 0.
 * SerializePayload writes the flag from ServerPlayerSyncResponseData, and DeserializePayload reads
 * it back into a new instance that it both stores and returns. GetResponseInstance gives null, so
 * no reply message is paired with this one.
 */
using Lidgren.Network;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// The host's answer to a ServerPlayerSyncRequest: whether the player was taken in.
    /// </summary>
    public class ServerPlayerSyncResponse : CrudeDataMessage
    {
        public const byte StaticMessageID = (byte)12;

        private ServerPlayerSyncResponseData mData;

        /// <summary>
        /// Static, so the value the base class reads and writes through SequenceNumberCounter is
        /// one counter shared by every instance of this message type.
        /// </summary>
        private static byte SequenceCounter = 0;

        public ServerPlayerSyncResponse(ServerPlayerSyncResponseData data, byte seq)
            : base(seq)
        {
            mData = data;
        }

        /// <summary>
        /// Leaves mData null, so an instance built this way needs DeserializePayload to fill it
        /// before SerializePayload can run.
        /// </summary>
        public ServerPlayerSyncResponse(byte seq)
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
            return null;
        }

        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            msg.Write(mData.Success);
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            mData = new ServerPlayerSyncResponseData(msg.ReadBoolean());
            return mData;
        }
    }

    public class ServerPlayerSyncResponseData
    {
        public bool Success;

        public ServerPlayerSyncResponseData(bool success)
        {
            Success = success;
        }
    }
}
