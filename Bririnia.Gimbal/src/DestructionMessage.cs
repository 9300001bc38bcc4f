/*
 * Carries one DestructionData across the network as a CrudeDataMessage. The host fills a
 * DestructionData and sends it through the data constructor. A receiver builds an instance with
 * the sequence-number constructor, and DeserializePayload fills mData. SerializePayload and
 * DeserializePayload must write and read the same fields in the same order, and the four
 * trajectory values are present only for DetachWithTrajectory. A static counter backs
 * SequenceNumberCounter for every instance of this type.
 */
using Microsoft.Xna.Framework;
using Lidgren.Network;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// The host tells clients that a component was destroyed or detached, so they split the same
    /// vehicle the same way. Only DetachWithTrajectory carries the flight of the new piece.
    /// </summary>
    public class DestructionMessage : CrudeDataMessage
    {
        public const byte StaticMessageID = 29;

        public DestructionData mData;

        /// <summary>
        /// Static, so all DestructionMessage instances share one counter, exposed through
        /// SequenceNumberCounter.
        /// </summary>
        private static byte SequenceCounter = 0;

        public DestructionMessage(DestructionData data)
        {
            mData = data;
        }

        /// <summary>
        /// Used on the receiving side; mData stays null until DeserializePayload fills it.
        /// </summary>
        public DestructionMessage(byte seq)
            : base(seq) { }

        public override byte MessageID
        {
            get { return StaticMessageID; }
        }

        public override NetDeliveryMethod DeliveryMethod
        {
            // Reliable and ordered, so clients receive every destruction and apply them in the
            // order the host sent them.
            get { return NetDeliveryMethod.ReliableOrdered; }
        }

        public override int Channel
        {
            // 0 is the same value as BririniaChannels.Main.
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

        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            // The type is sent as a single byte, so DestructionType values must fit in 0 to 255.
            msg.Write((byte)mData.DestructionType);
            // IDs are held as int but sent as 16 bits, so a value above 65535 wraps: 70000 arrives
            // as 70000 - 65536 = 4464. TrajectoryNewVehicleID is sent for every type, not only for
            // detachments.
            msg.Write((ushort)mData.VehicleID);
            msg.Write((ushort)mData.ComponentID);
            msg.Write((ushort)mData.TrajectoryNewVehicleID);
            if (mData.DestructionType == DestructionType.DetachWithTrajectory)
            {
                DataJew.WritePosition(msg, mData.TrajectoryPosition, 0);
                DataJew.WriteVelocity(msg, mData.TrajectoryVelocity, 0);
                DataJew.WriteAngle(msg, mData.TrajectoryAngle, 0);
                DataJew.WriteAngularVelocity(msg, mData.TrajectoryAngularVelocity, 0);
            }
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            mData = new DestructionData();
            mData.DestructionType = (DestructionType)msg.ReadByte();
            mData.VehicleID = msg.ReadUInt16();
            mData.ComponentID = msg.ReadUInt16();
            mData.TrajectoryNewVehicleID = msg.ReadUInt16();
            // For the other types the four trajectory fields keep their defaults: zero vectors and
            // 0.
            if (mData.DestructionType == DestructionType.DetachWithTrajectory)
            {
                mData.TrajectoryPosition = DataJew.ReadPosition(msg, 0);
                mData.TrajectoryVelocity = DataJew.ReadVelocity(msg, 0);
                mData.TrajectoryAngle = DataJew.ReadAngle(msg, 0);
                mData.TrajectoryAngularVelocity = DataJew.ReadAngularVelocity(msg, 0);
            }
            return mData;
        }
    }

    /// <summary>
    /// The ID fields are ints, but only their low 16 bits survive the trip through
    /// DestructionMessage.
    /// </summary>
    public class DestructionData
    {
        public int VehicleID;
        public int ComponentID;
        public DestructionType DestructionType;
        public int TrajectoryNewVehicleID;
        public Vector2 TrajectoryPosition;
        public Vector2 TrajectoryVelocity;
        public float TrajectoryAngle;
        public float TrajectoryAngularVelocity;
    }
}
