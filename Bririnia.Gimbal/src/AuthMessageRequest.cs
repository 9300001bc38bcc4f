/*
 * Carries a client's login details to the server as message 9 and rebuilds them on receipt. A
 * sender wraps an AuthMessageRequestData and serializes it through SerializePayload. The receiver
 * builds the message from a sequence number, and DeserializePayload fills a fresh data object and
 * tags it with the sending connection. GetResponseInstance pairs the request with an
 * AuthMessageResponse that carries the same sequence number.
 */
using System;
using Lidgren.Network;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    public class AuthMessageRequest : CrudeDataMessage
    {
        public const byte StaticMessageID = (byte)9;

        /// <summary>
        /// Public so callers can read the decoded login after DeserializePayload. On an instance
        /// made with the byte constructor it stays null until then.
        /// </summary>
        public AuthMessageRequestData mData;

        /// <summary>
        /// One counter is shared by every AuthMessageRequest, and the base class reaches it only
        /// through SequenceNumberCounter. As a byte it holds 0 to 255.
        /// </summary>
        private static byte SequenceCounter = 0;

        public AuthMessageRequest(AuthMessageRequestData data)
        {
            mData = data;
        }

        public AuthMessageRequest(byte seq)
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
            return new AuthMessageResponse(SequenceNumber);
        }

        /// <summary>
        /// The field order here must match DeserializePayload exactly. The pad bits after the
        /// single-bit IsDemo realign the stream to a byte boundary before the strings are written.
        /// </summary>
        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            msg.Write(mData.Version);
            msg.Write(mData.SerialNumber);
            msg.Write(mData.Key);
            msg.Write(mData.IsDemo);
            msg.WritePadBits();
            msg.Write(mData.Password);
            msg.Write(mData.PlayerName);
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            mData = new AuthMessageRequestData();
            mData.Version = msg.ReadInt32();
            mData.SerialNumber = msg.ReadUInt32();
            mData.Key = msg.ReadString();
            mData.IsDemo = msg.ReadBoolean();
            msg.ReadPadBits();
            mData.Password = msg.ReadString();
            mData.PlayerName = msg.ReadString();
            // Connection is not sent over the wire. It is taken from the Lidgren sender so a
            // handler can tell which peer sent the login.
            mData.Connection = msg.SenderConnection;
            return mData;
        }
    }

    public class AuthMessageRequestData
    {
        public int Version;
        public uint SerialNumber;
        public string Key;
        public bool IsDemo;
        public string Password;
        public string PlayerName;

        public NetConnection Connection;

        public AuthMessageRequestData() { }

        public AuthMessageRequestData(int version, uint serial, string key, bool isDemo, string password, string playerName)
        {
            this.Version = version;
            this.SerialNumber = serial;
            this.Key = key;
            this.IsDemo = isDemo;
            this.Password = password;
            this.PlayerName = playerName;
        }
    }
}
