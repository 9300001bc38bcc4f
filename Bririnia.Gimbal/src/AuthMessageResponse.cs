/*
 * Carries the server's answer to a login as message 10: whether it succeeded, a status code, a
 * text message and the assigned player ID. It is built with the request's sequence number, either
 * by AuthMessageRequest.GetResponseInstance on the receiving side or together with data by the
 * sender. It asks for no further response.
 */
using Lidgren.Network;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    public class AuthMessageResponse : CrudeDataMessage
    {
        public const byte StaticMessageID = (byte)10;

        /// <summary>
        /// Private, so the decoded answer leaves this class only as the return value of
        /// DeserializePayload.
        /// </summary>
        private AuthMessageResponseData mData;

        private static byte SequenceCounter = 0;

        public AuthMessageResponse(AuthMessageResponseData data, byte seq)
            : base(seq)
        {
            mData = data;
        }

        public AuthMessageResponse(byte seq)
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
            return null;
        }

        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            msg.Write(mData.Success);
            // StatusCode and AssignedPlayerID are narrowed on the wire: a status code of 300 goes
            // out as 44, and IDs keep only their low 16 bits. Values must stay within 0–255 and
            // 0–65535 to survive the round trip.
            msg.Write((byte)mData.StatusCode);
            msg.Write(mData.Message);
            msg.Write((ushort)mData.AssignedPlayerID);
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            mData = new AuthMessageResponseData();
            mData.Success = msg.ReadBoolean();
            mData.StatusCode = msg.ReadByte();
            mData.Message = msg.ReadString();
            mData.AssignedPlayerID = msg.ReadUInt16();
            return mData;
        }
    }

    public class AuthMessageResponseData
    {
        public bool Success;
        public int StatusCode;
        public string Message;
        public int AssignedPlayerID;

        public AuthMessageResponseData() { }

        public AuthMessageResponseData(bool success, int statusCode, string message, int assignedPlayerID)
        {
            this.Success = success;
            this.StatusCode = statusCode;
            this.Message = message;
            this.AssignedPlayerID = assignedPlayerID;
        }
    }
}
