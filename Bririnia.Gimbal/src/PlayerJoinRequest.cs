/*
 * Asks to join the game as message 45 with an empty payload. The answer is a PlayerJoinResponse
 * built by GetResponseInstance with this request's sequence number, so the reply can be matched to
 * the request.
 */
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    public class PlayerJoinRequest : CrudeDataMessage
    {
        public const byte StaticMessageID = (byte)45;

        /// <summary>
        /// This counter is separate from the counter of every other message type.
        /// </summary>
        private static byte SequenceCounter = 0;

        public PlayerJoinRequest()
            : base() { }

        public PlayerJoinRequest(byte seq)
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
            return new PlayerJoinResponse(SequenceNumber);
        }

        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            ;
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            // With no payload to read, decoding yields null rather than a data object.
            return null;
        }
    }
}
