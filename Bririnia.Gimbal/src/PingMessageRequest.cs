/*
 * Defines an empty-payload request with message ID 5, sent reliable-ordered on channel 0. Its
 * GetResponseInstance builds a PingMessageResponse that carries the request's own sequence number.
 */
using Bririnia.Crude;
using Lidgren.Network;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal
{
    public class PingMessageRequest : CrudeDataMessage
    {
        #region static stuff
        public const byte StaticMessageID = 5;
        /// <summary>
        /// Being static, this counter is shared by every request instance through
        /// SequenceNumberCounter and is separate from the response's counter.
        /// </summary>
        static byte SequenceCounter = 0;
        #endregion

        public PingMessageRequest() : base() { }
        public PingMessageRequest(byte seq) : base(seq) { }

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
            return new PingMessageResponse(SequenceNumber);
        }

        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            return;
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            // Nothing is read from the message; a new empty object is returned as the payload.
            return new object();
        }
    }
}
