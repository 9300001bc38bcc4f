/*
 * Carries a batch of ammunition count updates over the network as CrudeDataMessage ID 33, sent
 * unreliable-sequenced on channel 7. The sender builds it from a list of AmmoChangeData entries.
 * SerializePayload writes a count byte, then one type byte and one 16-bit amount per entry.
 * DeserializePayload reads the same layout back into a fresh list.
 */
using System.Collections.Generic;

using Lidgren.Network;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    public class AmmoChangeMessage : CrudeDataMessage
    {
        public const byte StaticMessageID = 33;

        public List<AmmoChangeData> mData;

        /// <summary>
        /// Static, so one sequence counter is shared by every AmmoChangeMessage instance rather
        /// than kept per object.
        /// </summary>
        private static byte SequenceCounter = 0;

        public AmmoChangeMessage( List<AmmoChangeData> data )
        {
            mData = data;
        }
        public AmmoChangeMessage( byte seq )
            : base( seq )
        {
        }
        public override byte MessageID
        {
            get { return StaticMessageID; }
        }
        public override NetDeliveryMethod DeliveryMethod
        {
            get { return NetDeliveryMethod.UnreliableSequenced; }
        }
        public override int Channel
        {
            get { return 7; }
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
            if ( mData != null )
            {
                // The count is cast to a byte, so the count field can only express 0 to 255
                // entries. A null list is sent as a count of zero and arrives as an empty list.
                msg.Write( (byte)mData.Count );
                foreach ( AmmoChangeData data in mData )
                {
                    msg.Write( (byte)data.AmmoType );
                    // NewAmount is an int but is written as a ushort, so the values carried are
                    // limited to 0 to 65535.
                    msg.Write( (ushort)data.NewAmount );
                }
            }
            else
            {
                msg.Write( (byte)0 );
            }
        }
        protected override object DeserializePayload( NetIncomingMessage msg )
        {
            // The existing list is replaced rather than appended to, and fields are read in the
            // order SerializePayload wrote them.
            mData = new List<AmmoChangeData>();
            int count = msg.ReadByte();
            for ( int i = 0; i < count; i++ )
            {
                AmmoChangeData newDatum = new AmmoChangeData();
                newDatum.AmmoType = (AmmoType)msg.ReadByte();
                newDatum.NewAmount = msg.ReadUInt16();
                mData.Add( newDatum );
            }
            return mData;
        }
    }
    public class AmmoChangeData
    {
        public AmmoType AmmoType;
        public int NewAmount;

        public AmmoChangeData()
        {
        }
    }
}
