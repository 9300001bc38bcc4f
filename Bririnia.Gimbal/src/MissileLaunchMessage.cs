/*
 * Announces a missile launch as message 49: which vehicle and component fired, whether flares can
 * attract the missile, and optionally a target component, a target position, or neither. Three
 * flags lead the payload and decide which optional blocks follow, so SerializePayload and
 * DeserializePayload must test them in the same order. The three constructors of MissileLaunchData
 * set up the unguided, component-targeted and location-targeted cases.
 */
using Microsoft.Xna.Framework;
using Lidgren.Network;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    public class MissileLaunchMessage : CrudeDataMessage
    {
        public const byte StaticMessageID = 49;

        public MissileLaunchData mData;

        private static byte SequenceCounter = 0;

        public MissileLaunchMessage(MissileLaunchData data)
        {
            mData = data;
        }

        public MissileLaunchMessage(byte seq)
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
            // Vehicle and component IDs are sent as 16 bits each, so values above 65535 keep only
            // their low bits.
            msg.Write((ushort)mData.VehicleID);
            msg.Write((ushort)mData.ComponentID);
            msg.Write(mData.FlareAttraction);
            msg.Write(mData.HasTargetComponent);
            msg.Write(mData.HasTargetLocation);
            // Pads the three one-bit flags out to a full byte so the optional IDs start
            // byte-aligned. The reader skips the same pad.
            msg.WritePadBits();
            if (mData.HasTargetComponent)
            {
                msg.Write((ushort)mData.TargetVehicleID);
                msg.Write((ushort)mData.TargetComponentID);
            }
            if (mData.HasTargetLocation)
            {
                // Passes the same 0 argument that DeserializePayload gives ReadPosition.
                DataJew.WritePosition(msg, mData.TargetLocation, 0);
            }
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            mData = new MissileLaunchData();
            mData.VehicleID = msg.ReadUInt16();
            mData.ComponentID = msg.ReadUInt16();
            mData.FlareAttraction = msg.ReadBoolean();
            mData.HasTargetComponent = msg.ReadBoolean();
            mData.HasTargetLocation = msg.ReadBoolean();
            msg.SkipPadBits();
            if (mData.HasTargetComponent)
            {
                mData.TargetVehicleID = msg.ReadUInt16();
                mData.TargetComponentID = msg.ReadUInt16();
            }
            if (mData.HasTargetLocation)
            {
                mData.TargetLocation = DataJew.ReadPosition(msg, 0);
            }
            return mData;
        }
    }


    /// <summary>
    /// Wire-level record of a launch. The two Has flags govern which target fields carry meaning.
    /// </summary>
    public class MissileLaunchData
    {
        public int VehicleID;
        public int ComponentID;
        public bool FlareAttraction;
        public bool HasTargetComponent;
        /// <summary>
        /// When both flags are false, no target is sent. The shown constructors set at most one
        /// flag, but if both are set by hand, the component IDs are written before the position.
        /// </summary>
        public bool HasTargetLocation;

        public int TargetVehicleID;
        public int TargetComponentID;

        public Vector2 TargetLocation;

        public MissileLaunchData() { }

        /// <summary>
        /// Leaves both target flags false, so only the launcher IDs and FlareAttraction are sent.
        /// </summary>
        public MissileLaunchData(int vehicleID, int componentID, bool flareAttraction)
        {
            this.VehicleID = vehicleID;
            this.ComponentID = componentID;
            this.FlareAttraction = flareAttraction;
        }

        public MissileLaunchData(int vehicleID, int componentID, bool flareAttraction, int targetVehicleID, int targetComponentID)
        {
            this.VehicleID = vehicleID;
            this.ComponentID = componentID;
            this.FlareAttraction = flareAttraction;
            this.HasTargetComponent = true;
            this.TargetVehicleID = targetVehicleID;
            this.TargetComponentID = targetComponentID;
        }

        /// <summary>
        /// FlareAttraction stays false with this constructor.
        /// </summary>
        public MissileLaunchData(int vehicleID, int componentID, Vector2 targetLocation)
        {
            this.VehicleID = vehicleID;
            this.ComponentID = componentID;
            this.HasTargetLocation = true;
            this.TargetLocation = targetLocation;
        }
    }
}
