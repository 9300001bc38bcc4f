/*
 * Announces the end of a round as CrudeDataMessage ID 38, reliable unordered on channel 0. It
 * carries the winning and losing teams plus three flags for a draw, a timeout win and an
 * elimination. The payload is two team bytes followed by three single-bit booleans padded to a
 * whole byte, and DeserializePayload reads them in the same order.
 */
using Lidgren.Network;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    public class RoundEndMessage : CrudeDataMessage
    {
        public const byte StaticMessageID = 38;

        public RoundEndData mData;

        /// <summary>
        /// Static, so all RoundEndMessage instances share one sequence counter.
        /// </summary>
        private static byte SequenceCounter = 0;

        public RoundEndMessage( RoundEndData data )
        {
            mData = data;
        }
        public RoundEndMessage( byte seq )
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
            msg.Write( (byte)mData.Winners );
            msg.Write( (byte)mData.Losers );
            msg.Write( mData.Draw );
            msg.Write( mData.WonByTimeout );
            msg.Write( mData.Elimination );
            // Lidgren writes each bool as one bit, so the three flags fill only part of a byte.
            // Padding realigns the buffer, and the reader mirrors it with SkipPadBits.
            msg.WritePadBits();
        }
        protected override object DeserializePayload( NetIncomingMessage msg )
        {
            mData = new RoundEndData();
            mData.Winners = (TeamNum)msg.ReadByte();
            mData.Losers = (TeamNum)msg.ReadByte();
            mData.Draw = msg.ReadBoolean();
            mData.WonByTimeout = msg.ReadBoolean();
            mData.Elimination = msg.ReadBoolean();
            msg.SkipPadBits();
            return mData;
        }
    }
    public class RoundEndData
    {
        public TeamNum Winners;
        public TeamNum Losers;

        public bool Draw;
        public bool WonByTimeout;
        public bool Elimination;

        public RoundEndData()
        {
        }
        /// <summary>
        /// A null team leaves that field at TeamNum's default value. No constructor sets the three
        /// flags, so they stay false unless the caller assigns them.
        /// </summary>
        public RoundEndData( Team winners, Team losers )
        {
            if ( winners != null )
            {
                Winners = winners.Num;
            }
            if ( losers != null )
            {
                Losers = losers.Num;
            }
        }
        public RoundEndData( TeamNum winners, TeamNum losers )
        {
            Winners = winners;
            Losers = losers;
        }
    }
}
