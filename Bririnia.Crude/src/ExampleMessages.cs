/*
 * Defines an example request/response pair: ExampleTwoWayRequest (ID 100) carries no payload, and
 * ExampleTwoWayResponse (ID 101) carries one string, the computer name. Both use reliable ordered
 * delivery on channel 0. The response is built with the request's sequence number, which is how
 * SendBlockingRequest matches a reply to the request it sent.
 */
using Lidgren.Network;

namespace Bririnia.Crude
{
    public class ExampleTwoWayRequest : CrudeDataMessage
    {
        public const byte StaticMessageID = 100;

        /// <summary>
        /// Shared by all request instances; the base constructor takes its value and advances it,
        /// wrapping 255 to 0, so the 257th request reuses sequence 0.
        /// </summary>
        static byte SequenceCounter = 0;

        public ExampleTwoWayRequest()
            : base()
        { }

        public ExampleTwoWayRequest(byte seq)
            : base(seq)
        {}

        public override byte MessageID { get { return StaticMessageID; } }
        public override NetDeliveryMethod DeliveryMethod { get { return NetDeliveryMethod.ReliableOrdered; } }
        public override int Channel { get { return 0; } }

        protected override byte SequenceNumberCounter { get { return SequenceCounter; } set { SequenceCounter = value; } }

        /// <summary>
        /// The blocking senders read only this instance's MessageID for matching; the sequence they
        /// compare comes from the request.
        /// </summary>
        public override CrudeDataMessage GetResponseInstance()
        {
            return new ExampleTwoWayResponse(SequenceNumber);
        }

        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            
        }

        /// <summary>
        /// Nothing is written, so nothing is read; a bare object is returned.
        /// </summary>
        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            return new object();
        }
    }

    public struct ExampleTwoWayResponseData
    {
        public string ComputerName;
    }

    public class ExampleTwoWayResponse: CrudeDataMessage
    {
        public const byte StaticMessageID = 101;
        ExampleTwoWayResponseData mData;
        static byte SequenceCounter = 0;

        /// <summary>
        /// Used by ExampleNetHandler to echo the incoming request's sequence number.
        /// </summary>
        public ExampleTwoWayResponse(ExampleTwoWayResponseData data, byte seq)
            : base(seq)
        {
            mData = data;
        }

        public ExampleTwoWayResponse(byte seq)
            : base(seq)
        { }

        public override byte MessageID { get { return StaticMessageID; } }
        public override NetDeliveryMethod DeliveryMethod { get { return NetDeliveryMethod.ReliableOrdered; } }
        public override int Channel { get { return 0; } }

        protected override byte SequenceNumberCounter { get { return SequenceCounter; } set { SequenceCounter = value; } }

        public override CrudeDataMessage GetResponseInstance()
        {
            return null;
        }

        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            msg.Write(mData.ComputerName);
        }

        /// <summary>
        /// Reads the single string SerializePayload wrote and returns it boxed as
        /// ExampleTwoWayResponseData.
        /// </summary>
        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            mData = new ExampleTwoWayResponseData();
            mData.ComputerName = msg.ReadString();
            return mData;
        }
    }
}
