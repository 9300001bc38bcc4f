/*
 * Reports a vehicle's current target, or the lack of one, as message 48. A one-bit IsNull flag,
 * padded to a byte, decides whether a 16-bit vehicle ID follows.
 */
using Microsoft.Xna.Framework;
using Lidgren.Network;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    public class TargetMessage : CrudeDataMessage
    {
        public const byte StaticMessageID = (byte)48;
        
        public TargetData mData;

        private static byte SequenceCounter = 0;

        public TargetMessage(TargetData data)
        {
            mData = data;
        }

        public TargetMessage(byte seq)
            : base(seq) { }

        public override byte MessageID
        {
            get { return StaticMessageID; }
        }
        
        public override NetDeliveryMethod DeliveryMethod
        {
            // Uses ReliableSequenced delivery on its own channel 2. Lidgren drops any target
            // update that arrives after a newer one, so only the latest target counts, and
            // channel-0 traffic does not hold it up.
            get { return NetDeliveryMethod.ReliableSequenced; }
        }

        public override int Channel
        {
            get { return 2; }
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
            msg.Write(mData.IsNull);
            msg.WritePadBits();
            if (!mData.IsNull)
            {
                // IDs above 65535 keep only their low 16 bits.
                msg.Write((ushort)mData.VehicleID);
            }
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            mData = new TargetData();
            mData.IsNull = msg.ReadBoolean();
            msg.SkipPadBits();
            if (!mData.IsNull)
            {
                mData.VehicleID = msg.ReadUInt16();
            }
            return mData;
        }
    }

    public class TargetData
    {
        public bool IsNull;
        public int VehicleID;

        public TargetData() { }

        public TargetData(bool isNull, int vehicleID)
        {
            this.IsNull = isNull;
            this.VehicleID = vehicleID;
        }
        
        /// <summary>
        /// Compares both fields even when IsNull is true, so two empty targets match only if their
        /// VehicleIDs agree. A decoded empty target always has VehicleID 0.
        /// </summary>
        public override bool Equals(object b)
        {
            TargetData d = b as TargetData;
            return (d != null && d.IsNull == this.IsNull && d.VehicleID == this.VehicleID);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
