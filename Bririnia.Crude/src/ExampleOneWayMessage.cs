/*
 * Example fire-and-forget message with ID 90 carrying two integers, sent unreliably on channel 0
 * with no response type. On the wire it is the ID byte, the sequence byte, then A and B as
 * four-byte integers: ten bytes in total.
 */
using Lidgren.Network;

namespace Bririnia.Crude
{
    public struct ExampleOneWayMessageData
    {
        public int A;
        public int B;
    }

    public class ExampleOneWayMessage : CrudeDataMessage
    {
        public const byte StaticMessageID = 90;

        ExampleOneWayMessageData mData;
        /// <summary>
        /// Per-type counter, advanced by the base constructor when the data constructor is used.
        /// </summary>
        static byte SequenceCounter = 0;

        public ExampleOneWayMessage(ExampleOneWayMessageData data)
            : base()
        {
            mData = data;
        }

        /// <summary>
        /// Receiving side: ExampleNetHandler passes the peeked sequence, which Deserialize reads
        /// again anyway.
        /// </summary>
        public ExampleOneWayMessage(byte seq)
            : base(seq)
        {}

        public override byte MessageID { get { return StaticMessageID; } }
        public override NetDeliveryMethod DeliveryMethod { get { return NetDeliveryMethod.Unreliable; } }
        public override int Channel { get { return 0; } }

        protected override byte SequenceNumberCounter { get { return SequenceCounter; } set { SequenceCounter = value; } }

        public override CrudeDataMessage GetResponseInstance()
        {
            return null;
        }

        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            msg.Write(mData.A);
            msg.Write(mData.B);
        }

        /// <summary>
        /// Reads in the order SerializePayload wrote, A then B.
        /// </summary>
        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            ExampleOneWayMessageData data = new ExampleOneWayMessageData();
            data.A = msg.ReadInt32();
            data.B = msg.ReadInt32();

            return data;
        }
    }
}
