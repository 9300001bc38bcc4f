/*
 * Asks for the list of player names as message 50 with an empty payload. GetResponseInstance
 * supplies the matching PlayerListResponse with the same sequence number.
 */
using Lidgren.Network;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    public class PlayerListRequest : CrudeDataMessage
    {
        public const byte StaticMessageID = (byte)50;

        /// <summary>
        /// Counter shared by every PlayerListRequest and kept apart from the counter of the
        /// response.
        /// </summary>
        private static byte SequenceCounter = 0;

        public PlayerListRequest()
            : base() { }

        public PlayerListRequest(byte seq)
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
            return new PlayerListResponse(SequenceNumber);
        }

        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            ;
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            // Returns a new empty object rather than null, unlike PlayerJoinRequest and
            // SuicideMessage, which return null.
            return new object();
        }
    }
}
