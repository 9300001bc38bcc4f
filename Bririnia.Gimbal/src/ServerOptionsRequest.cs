/*
 * Defines message 7, an empty reliable ordered request on channel 0 whose reply is a
 * ServerOptionsResponse.
 */
using Lidgren.Network;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// Asks a server for its options. It is answered by a ServerOptionsResponse that carries the
    /// same sequence number.
    /// </summary>
    public class ServerOptionsRequest : CrudeDataMessage
    {
        public const byte StaticMessageID = (byte)7;

        /// <summary>
        /// Shared by all ServerOptionsRequest instances, and separate from the counter of each
        /// other message type.
        /// </summary>
        private static byte SequenceCounter = 0;

        public ServerOptionsRequest()
            : base() { }

        public ServerOptionsRequest(byte seq)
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
            // The reply reuses this request's sequence number so the two can be matched.
            return new ServerOptionsResponse(SequenceNumber);
        }

        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            // Nothing is written; the message ID alone makes the request.
            ;
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            // Nothing is read, and a new empty object is returned.
            return new object();
        }
    }
}
