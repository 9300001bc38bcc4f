/*
 * Carries a vehicle ID and the JustReloadWeapons flag as a reliable, unordered Lidgren message on
 * channel 0, and rebuilds a ResupplyData from them on receipt.
 */
namespace Bririnia.Gimbal
{
    using Bririnia.Crude;
    using Lidgren.Network;

    public class ResupplyMessage : CrudeDataMessage
    {
        public const byte StaticMessageID = 30;
        public ResupplyData mData;
        
        public ResupplyMessage(ResupplyData data)
        {
            mData = data;
        }

        /// <summary>
        /// Receiving-side constructor; mData stays null until DeserializePayload fills it.
        /// </summary>
        public ResupplyMessage(byte seq) : base(seq)
        {
        }

        public override byte MessageID
        {
            get
            {
                return StaticMessageID;
            }
        }

        public override NetDeliveryMethod DeliveryMethod
        {
            get
            {
                return NetDeliveryMethod.ReliableUnordered;
            }
        }

        public override int Channel
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Static, so one counter is shared by every ResupplyMessage instance.
        /// </summary>
        private static byte SequenceCounter;
        protected override byte SequenceNumberCounter
        {
            get { return SequenceCounter; }
            set { SequenceCounter = value; }
        }

        public override CrudeDataMessage GetResponseInstance()
        {
            return null;
        }

        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            // VehicleID travels as a ushort, so values above 65535 wrap, and a negative ID arrives
            // as a large positive one.
            msg.Write((ushort)mData.VehicleID);
            msg.Write(mData.JustReloadWeapons);
            // Padding fills out the byte after the one-bit flag; SkipPadBits on read must sit at
            // the same point so the reader stays aligned with the writer.
            msg.WritePadBits();
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            mData = new ResupplyData();
            mData.VehicleID = msg.ReadUInt16();
            mData.JustReloadWeapons = msg.ReadBoolean();
            msg.SkipPadBits();

            return mData;
        }
    }

    public class ResupplyData
    {
        public int VehicleID;
        public bool JustReloadWeapons;
    }
}
