/*
 * Sends a player's money amount as CrudeDataMessage ID 24, reliable but unordered on channel 0.
 * The payload is a single MoneyData whose Amount is written as a 32-bit integer and read back into
 * a new MoneyData on receipt.
 */
using Lidgren.Network;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    public class MoneyMessage : CrudeDataMessage
    {
        public const byte StaticMessageID = 24;

        public MoneyData mData;

        /// <summary>
        /// Static, so all MoneyMessage instances share one sequence counter.
        /// </summary>
        private static byte SequenceCounter = 0;

        public MoneyMessage( MoneyData data )
        {
            mData = data;
        }
        public MoneyMessage( byte seq )
            : base( seq )
        {
        }
        public override byte MessageID
        {
            get { return StaticMessageID; }
        }
        public override NetDeliveryMethod DeliveryMethod
        {
            get { return NetDeliveryMethod.ReliableUnordered; }
        }
        public override int Channel
        {
            get { return 0; }
        }
        protected override byte SequenceNumberCounter
        {
            get { return SequenceCounter; }
            set { SequenceCounter = value; }
        }
        public override CrudeDataMessage GetResponseInstance()
        {
            return null;
        }
        protected override void SerializePayload( NetOutgoingMessage msg )
        {
            // Amount is an int, so this writes four bytes, matching the ReadInt32 in
            // DeserializePayload.
            msg.Write( mData.Amount );
        }
        protected override object DeserializePayload( NetIncomingMessage msg )
        {
            mData = new MoneyData();
            mData.Amount = msg.ReadInt32();
            return mData;
        }
    }
    public class MoneyData
    {
        public int Amount;

        public MoneyData()
        {
        }
        public MoneyData( int amount )
        {
            Amount = amount;
        }
    }
}
