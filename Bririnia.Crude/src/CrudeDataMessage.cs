using Lidgren.Network;
namespace Bririnia.Crude
{
    /// <summary>
    /// Derive this class in order to create typed messages for various commands / 2-way request-responses
    /// </summary>
    public abstract class CrudeDataMessage
    {
        /// <summary>
        /// Written as the first byte of every message; receivers peek it to pick the message class,
        /// so each derived type needs a distinct value.
        /// </summary>
        public abstract byte MessageID { get; }

        public abstract NetDeliveryMethod DeliveryMethod { get; }
        public abstract int Channel { get; }

        /// <summary>
        /// Backed by a static field in each derived class, so numbering is shared by all instances
        /// of that type and independent between types.
        /// </summary>
        protected abstract byte SequenceNumberCounter { get; set; }

        /// <summary>
        /// Use this method to get an empty message that recieved request response messages should expect.
        /// If the message is one-way, than this method should return null.
        /// </summary>
        /// <returns>A new empty response type, or null</returns>
        public abstract CrudeDataMessage GetResponseInstance();

        protected abstract void SerializePayload(NetOutgoingMessage msg);

        protected abstract object DeserializePayload(NetIncomingMessage msg);

        /// <summary>
        /// Automatically generates an incrementing unique sequence number from the derived class.
        /// </summary>
        public CrudeDataMessage()
        { SequenceNumber = GetNextSequenceNumber(); }

        /// <summary>
        /// Use this contructor to assign a specific sequence number
        /// </summary>
        /// <param name="seq">Sequence number</param>
        public CrudeDataMessage(byte seq)
        { SequenceNumber = seq; }

        public byte SequenceNumber { get; private set; }

        /// <summary>
        /// Returns the current counter, then advances it, wrapping 255 back to 0, so only 256
        /// requests of one type can be told apart before numbers repeat.
        /// </summary>
        private byte GetNextSequenceNumber()
        {
            byte seq = SequenceNumberCounter;
            if (seq == byte.MaxValue)
            { SequenceNumberCounter = byte.MinValue; }
            else
            { ++SequenceNumberCounter; }
            return seq;
        }

        /// <summary>
        /// Wire layout is ID byte, sequence byte, then payload; the blocking request loops and
        /// handlers peek the first two bytes, so this order must not change.
        /// </summary>
        public void Serialize(NetOutgoingMessage msg)
        {
            msg.Write(MessageID);
            msg.Write(SequenceNumber);
            SerializePayload(msg);
        }

        /// <summary>
        /// Consumes the header written by Serialize so DeserializePayload starts at the payload.
        /// </summary>
        public object Deserialize(NetIncomingMessage msg)
        {
            /* Read off the ID and sequence # */
            msg.ReadByte();
            SequenceNumber = msg.ReadByte();
            return DeserializePayload(msg);
        }
    }
}
