/*
 * Tells peers that a round is restarting as message 52, carrying only the random seed for the new
 * round as an Int32. Unlike most messages here it uses ReliableUnordered delivery, so Lidgren
 * guarantees arrival but not order relative to other messages on channel 0.
 */
using Microsoft.Xna.Framework;
using Lidgren.Network;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    public class RoundRestartMessage : CrudeDataMessage
    {
        public const byte StaticMessageID = (byte)52;

        /// <summary>
        /// Public so a handler can read the seed after DeserializePayload. On an instance made with
        /// the byte constructor it stays null until then.
        /// </summary>
        public RoundRestartData mData;

        private static byte SequenceCounter = 0;

        public RoundRestartMessage(RoundRestartData data)
        {
            mData = data;
        }

        public RoundRestartMessage(byte seq)
            : base(seq) { }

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
            msg.Write(mData.RandomSeed);
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            mData = new RoundRestartData();
            mData.RandomSeed = msg.ReadInt32();
            return mData;
        }
    }

    public class RoundRestartData
    {
        /// <summary>
        /// Every receiver that decodes this message gets the same value the sender wrote.
        /// </summary>
        public int RandomSeed;

        public RoundRestartData() { }

        public RoundRestartData(int randomSeed)
        {
            this.RandomSeed = randomSeed;
        }
    }
}
