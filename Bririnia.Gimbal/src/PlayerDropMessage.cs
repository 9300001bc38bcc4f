/*
 * Sends a single player ID as a reliable but unordered Lidgren message on channel 0, and rebuilds
 * a PlayerDropData from it on receipt; SerializePayload and DeserializePayload must keep the same
 * field order.
 */
namespace Bririnia.Gimbal
{
    using Bririnia.Crude;
    using Lidgren.Network;

    public class PlayerDropMessage : CrudeDataMessage
    {
        public const byte StaticMessageID = 14;
        public PlayerDropData mData;
        
        public PlayerDropMessage(PlayerDropData data)
        {
            mData = data;
        }

        /// <summary>
        /// Receiving-side constructor; mData stays null until DeserializePayload fills it.
        /// </summary>
        public PlayerDropMessage(byte seq) : base(seq)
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
        /// Static, so one counter is shared by every PlayerDropMessage instance.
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
            // PlayerID is cast to ushort, so only 0..65535 survives the trip; 65536 would arrive
            // as 0 and -1 as 65535.
            msg.Write((ushort)(mData.PlayerID));
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            mData = new PlayerDropData();
            mData.PlayerID = msg.ReadUInt16();

            return mData;
        }
    }

    public class PlayerDropData
    {
        public int PlayerID;

        public PlayerDropData() { }
        public PlayerDropData(int playerID) { PlayerID = playerID; }
    }
}
