/*
 * Packs a GameDeltaData snapshot into a Lidgren message and rebuilds it on receipt.
 * SerializePayload writes a header, then each vehicle's flags and physics, then each component's
 * flags followed only by the values those flags mark present. DeserializePayload reads the same
 * fields in the same order, so any change to one method must be mirrored in the other.
 */
namespace Bririnia.Gimbal
{
    using System;
    using System.Collections.Generic;
    using Bririnia.Crude;
    using Lidgren.Network;
    using Microsoft.Xna.Framework;

    public class VehicleDeltaMessage : CrudeDataMessage
    {
        public const byte StaticMessageID = 20;
        public GameDeltaData mData;
        
        public VehicleDeltaMessage(GameDeltaData data)
        {
            mData = data;
        }

        /// <summary>
        /// Receiving-side constructor; mData stays null until DeserializePayload runs.
        /// </summary>
        public VehicleDeltaMessage(byte seq) : base(seq)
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
                // Lidgren drops unreliable sequenced messages that arrive after a newer one, so a
                // receiver sees deltas in order but not necessarily every one.
                return NetDeliveryMethod.UnreliableSequenced;
            }
        }

        public override int Channel
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Static, so one counter is shared by all VehicleDeltaMessage instances.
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
            // Ranged writes pack DeltaMS into 0..4096 and the sequence number into 0..16; the
            // reader must use the same bounds.
            msg.WriteRangedInteger(0, 4096, mData.DeltaMS);
            msg.WriteRangedInteger(0, 16, mData.DeltaSequenceNumber);
            msg.Write(mData.IncludesAllVehicles);
            // Pads to a byte boundary after the bool; the matching SkipPadBits keeps both sides
            // aligned.
            msg.WritePadBits();
            // Vehicles must be non-null, and a count above 65535 would wrap.
            msg.Write((ushort)mData.Vehicles.Count);
            foreach (VehicleDeltaData vehdat in mData.Vehicles)
            {
                //Header
                msg.Write((ushort)(vehdat.VehicleID));
                msg.Write(vehdat.Alive);
                msg.Write(vehdat.IsOnInsertionVehicle);
                msg.Write(vehdat.ClearedForClipping);

                //Physics
                DataJew.WriteAngle(msg, vehdat.Angle, 5);
                // The trailing int arguments must match those passed to the DataJew reads.
                DataJew.WriteAngularVelocity(msg, vehdat.AngularVelocity, 0);
                DataJew.WritePosition(msg, vehdat.Position, 0);
                DataJew.WriteVelocity(msg, vehdat.Velocity, 0);

                // ComponentData must be non-null; its count and each ComponentID are cast to byte,
                // so 256 would be sent as 0.
                msg.Write((byte)(vehdat.ComponentData.Count));
                foreach (ComponentDeltaData compdat in vehdat.ComponentData)
                {
                    msg.Write((byte)(compdat.ComponentID));
                    msg.Write(compdat.FunctionA);
                    msg.Write(compdat.FunctionB);
                    msg.Write(compdat.HasAngle);
                    msg.Write(compdat.HasTargetAngle);
                    msg.Write(compdat.HasRandomCursor);
                    msg.Write(compdat.HasHitPoints);
                    msg.WritePadBits();

                    // Values go out only when flagged, so a component with all four Has flags
                    // false costs just two bytes: its ID and the padded flag byte.
                    if (compdat.HasAngle) { DataJew.WriteAngle(msg, compdat.Angle, 8); }
                    if (compdat.HasTargetAngle) { DataJew.WriteAngle(msg, compdat.TargetAngle, 8); }
                    if (compdat.HasRandomCursor) { msg.Write((byte)compdat.RandomCursor); }
                    if (compdat.HasHitPoints) { msg.Write(compdat.HitPoints); }
                }
            }
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            mData = new GameDeltaData();
            mData.DeltaMS = msg.ReadRangedInteger(0, 4096);
            mData.DeltaSequenceNumber = msg.ReadRangedInteger(0, 16);
            mData.IncludesAllVehicles = msg.ReadBoolean();
            msg.SkipPadBits();

            int dataCount = msg.ReadUInt16();
            mData.Vehicles = new List<VehicleDeltaData>(dataCount);

            for (int i = 0; i < dataCount; i++)
            {
                VehicleDeltaData vehdat = new VehicleDeltaData();
                vehdat.VehicleID = msg.ReadUInt16();
                vehdat.Alive = msg.ReadBoolean();
                vehdat.IsOnInsertionVehicle = msg.ReadBoolean();
                vehdat.ClearedForClipping = msg.ReadBoolean();

                vehdat.Angle = DataJew.ReadAngle(msg, 5);
                vehdat.AngularVelocity = DataJew.ReadAngularVelocity(msg, 0);
                vehdat.Position = DataJew.ReadPosition(msg, 0);
                vehdat.Velocity = DataJew.ReadVelocity(msg, 0);

                int compCount = msg.ReadByte();
                // With a zero count, ComponentData stays null rather than empty, so consumers must
                // check for null.
                if (compCount > 0)
                {
                    vehdat.ComponentData = new List<ComponentDeltaData>(compCount);
                    for (int j = 0; j < compCount; j++)
                    {
                        ComponentDeltaData compdat = new ComponentDeltaData();
                        compdat.ComponentID = msg.ReadByte();
                        compdat.FunctionA = msg.ReadBoolean();
                        compdat.FunctionB = msg.ReadBoolean();
                        compdat.HasAngle = msg.ReadBoolean();
                        compdat.HasTargetAngle = msg.ReadBoolean();
                        compdat.HasRandomCursor = msg.ReadBoolean();
                        compdat.HasHitPoints = msg.ReadBoolean();
                        msg.SkipPadBits();

                        // Unflagged values are not read and keep their default of zero.
                        if (compdat.HasAngle) { compdat.Angle = DataJew.ReadAngle(msg, 8); }
                        if (compdat.HasTargetAngle) { compdat.TargetAngle = DataJew.ReadAngle(msg, 8); }
                        if (compdat.HasRandomCursor) { compdat.RandomCursor = msg.ReadByte(); }
                        if (compdat.HasHitPoints) { compdat.HitPoints = msg.ReadSingle(); }

                        vehdat.ComponentData.Add(compdat);
                    }
                }

                mData.Vehicles.Add(vehdat);
            }

            return mData;
        }
    }
}
