/*
 * Network message, ID 31, announcing a respawn, sent reliable and ordered on channel 0 with no
 * reply. It carries vehicle and player IDs, position, velocity, angle and insertion-vehicle
 * details. Non-player respawns also carry the whole vehicle through NetworkVehicleSerializer,
 * while player respawns don't.
 */
using System;
using Bririnia.Crude;
using Lidgren.Network;
using Lidgren.Network.Xna;

namespace Bririnia.Gimbal
{
    public class RespawnMessage : CrudeDataMessage
    {
        public const byte StaticMessageID = 31;
        public RespawnData mData;
        /// <summary>
        /// Static counter shared by every RespawnMessage, read and advanced by the base class.
        /// </summary>
        private static byte SequenceCounter = 0;

        public RespawnMessage(RespawnData data)
        {
            mData = data;
        }

        public RespawnMessage(byte seq)
            : base(seq)
        {
        }

        public override byte MessageID
        {
            get { return StaticMessageID; }
        }

        public override NetDeliveryMethod DeliveryMethod
        {
            get { return (NetDeliveryMethod.ReliableOrdered); }
        }

        public override int Channel
        {
            get { return (0); }
        }

        protected override byte SequenceNumberCounter
        {
            get { return (SequenceCounter); }
            set { SequenceCounter = value; }
        }

        public override CrudeDataMessage GetResponseInstance()
        {
            return (null);
        }

        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            // Both IDs travel as 16 bits, so only values in 0..65535 round-trip.
            msg.Write((UInt16)mData.VehicleID);
            msg.Write((UInt16)mData.PlayerID);
            // Position, velocity and angle are written at half precision, so the receiver gets
            // close but not exact values.
            msg.WriteHalfPrecision(mData.Position.X);
            msg.WriteHalfPrecision(mData.Position.Y);
            msg.WriteHalfPrecision(mData.Velocity.X);
            msg.WriteHalfPrecision(mData.Velocity.Y);
            msg.WriteHalfPrecision(mData.Angle);
            msg.Write(mData.IsOnInsertionVehicle);
            msg.Write((UInt16)mData.InsertionVehicleID);
            msg.Write(mData.IsPlayer);
            // Pads to a byte boundary after the three booleans, matching SkipPadBits on the
            // reading side.
            msg.WritePadBits();
            // IsPlayer decides whether a vehicle body follows; the reader tests the same flag, so
            // the two sides stay in step.
            if (!mData.IsPlayer)
            { 
                NetworkVehicleSerializer.SerializeVehicle(mData.SerializedVehicle, msg); 
            }
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            mData = new RespawnData();
            mData.VehicleID = msg.ReadUInt16();
            mData.PlayerID = msg.ReadUInt16();
            mData.Position = new Microsoft.Xna.Framework.Vector2(msg.ReadHalfPrecisionSingle(), msg.ReadHalfPrecisionSingle());
            mData.Velocity = new Microsoft.Xna.Framework.Vector2(msg.ReadHalfPrecisionSingle(), msg.ReadHalfPrecisionSingle());
            mData.Angle = msg.ReadHalfPrecisionSingle();
            mData.IsOnInsertionVehicle = msg.ReadBoolean();
            mData.InsertionVehicleID = msg.ReadUInt16();
            mData.IsPlayer = msg.ReadBoolean();
            msg.SkipPadBits();
            if (!mData.IsPlayer)
            {
                // The vehicle is rebuilt using the VehicleID read at the start of the payload.
                mData.SerializedVehicle = NetworkVehicleSerializer.DeserializeVehicle(msg, mData.VehicleID);
            }
            return (mData);
        }
    }

    /// <summary>
    /// Plain payload for RespawnMessage; the int IDs travel as 16 bits, and SerializedVehicle is
    /// only written and read when IsPlayer is false.
    /// </summary>
    public class RespawnData
    {
        public int VehicleID;
        public int PlayerID;
        public Microsoft.Xna.Framework.Vector2 Position;
        public Microsoft.Xna.Framework.Vector2 Velocity;
        public float Angle;
        public bool IsOnInsertionVehicle;
        public int InsertionVehicleID;
        public bool IsPlayer;
        public Vehicle SerializedVehicle;
    }
}
