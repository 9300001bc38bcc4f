/*
 * Signals a suicide as message 23 with no payload at all. Nothing is written, decoding returns
 * null and no response is paired with it, so the message type is the only information it holds.
 */
using Lidgren.Network;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    public class SuicideMessage : CrudeDataMessage
    {
        public const byte StaticMessageID = 23;

        /// <summary>
        /// Counter shared by every SuicideMessage and kept apart from the counters of other message
        /// types.
        /// </summary>
        private static byte SequenceCounter = 0;

        public SuicideMessage()
            : base() { }

        public SuicideMessage(byte seq)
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
            // Returns null because no reply message is paired with this one.
            return null;
        }

        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            ;
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            return null;
        }
    }
}
