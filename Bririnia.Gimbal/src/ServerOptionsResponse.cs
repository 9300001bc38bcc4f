/*
 * Defines message 8, a reliable ordered reply on channel 0 that carries a ServerOptions as a byte
 * block preceded by its length.
 */
using Lidgren.Network;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// Sends a server's options in the compressed form ServerOptions.SerializeToBytes gives,
    /// prefixed with its length.
    /// </summary>
    public class ServerOptionsResponse : CrudeDataMessage
    {
        public const byte StaticMessageID = (byte)8;

        private ServerOptions mData;

        private static byte SequenceCounter = 0;

        public ServerOptionsResponse(ServerOptions data, byte seq)
            : base(seq)
        {
            mData = data;
        }

        /// <summary>
        /// Leaves mData unset until DeserializePayload fills it.
        /// </summary>
        public ServerOptionsResponse(byte seq)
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
            // Nothing is sent in answer to this message.
            return null;
        }

        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            byte[] bytes = ServerOptions.SerializeToBytes(mData);
            // The Int32 length is written first so the reader knows how many bytes to take; e.g. a
            // 300-byte block is sent as 300 and then the 300 bytes.
            msg.Write(bytes.Length);
            msg.Write(bytes);
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            int length = msg.ReadInt32();
            // Reads exactly the length that SerializePayload wrote, then rebuilds the options and
            // keeps them.
            mData = ServerOptions.DerializeFromBytes(msg.ReadBytes(length));
            return mData;
        }
    }
}
