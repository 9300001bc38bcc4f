/*
 * Request, response and acknowledgement messages for sending vehicle designs, all reliable and
 * unordered on channel 0. A request (ID 41) carries one vehicle encoded by
 * BitmapVehicleSerializer. It answers GetResponseInstance with a VehicleDissemMessageResponse (ID
 * 42) built with its own sequence number, so the two can be paired. The response carries a success
 * flag and, on success, a list of vehicles; VehicleDissemAck (ID 43) carries a vehicle Guid. Each
 * vehicle travels as a 32-bit byte count then the bytes, and readers check counts against the bits
 * left before reading.
 */
using System;
using System.Collections.Generic;
using Bririnia.Crude;
using Lidgren.Network;

namespace Bririnia.Gimbal
{
    public class VehicleDissemMessageRequest : CrudeDataMessage
    {
        public const byte StaticMessageID = 41;
        public VehicleDissemData mData;
        /// <summary>
        /// Each message class keeps its own static counter, shared by all its instances.
        /// </summary>
        private static byte SequenceCounter = 0;

        public VehicleDissemMessageRequest(VehicleDissemData data)
        {
            mData = data;
        }

        public VehicleDissemMessageRequest(byte seq)
            : base(seq)
        {
        }

        public override byte MessageID
        {
            get { return StaticMessageID; }
        }

        public override NetDeliveryMethod DeliveryMethod
        {
            get { return (NetDeliveryMethod.ReliableUnordered); }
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
            // The reply takes this request's sequence number.
            return (new VehicleDissemMessageResponse(this.SequenceNumber));
        }

        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            byte[] bytes = BitmapVehicleSerializer.SerializeVehicle(mData.Vehicle);
            // The length prefix tells the reader how many bytes to take.
            msg.Write(bytes.Length);
            msg.Write(bytes);
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            mData = new VehicleDissemData();
            int numBytes = msg.ReadInt32();
            // Rejects negative lengths and lengths beyond the bytes left; e.g. with 800 bits in
            // total and the read position at 40, at most (800 − 40) / 8 = 95 bytes are accepted.
            if (numBytes < 0 || numBytes > (msg.LengthBits - msg.Position) / 8)
            {
                throw new NetException("Invalid vehicle data length");
            }
            mData.Vehicle = BitmapVehicleSerializer.DeserializeVehicle(msg.ReadBytes(numBytes));
            return (mData);
        }
    }

    /// <summary>
    /// Payload of VehicleDissemMessageRequest: the single vehicle being sent.
    /// </summary>
    public class VehicleDissemData
    {
        public Vehicle Vehicle;

        public VehicleDissemData()
        {
        }

        public VehicleDissemData(Vehicle vehicle)
        {
            this.Vehicle = vehicle;
        }
    }

    /// <summary>
    /// Payload of VehicleDissemMessageResponse; Vehicles is only written or read when Success is
    /// true.
    /// </summary>
    public class VehicleDissemReplyData
    {
        public bool Success;
        public List<Vehicle> Vehicles;

        public VehicleDissemReplyData()
        {
        }

        public VehicleDissemReplyData(bool success, List<Vehicle> vehicles)
        {
            this.Success = success;
            this.Vehicles = vehicles;
        }
    }

    public class VehicleDissemMessageResponse : CrudeDataMessage
    {
        public const byte StaticMessageID = 42;
        private VehicleDissemReplyData mData;
        private static byte SequenceCounter = 0;

        public VehicleDissemMessageResponse(VehicleDissemReplyData data, byte seq) : base(seq)
        {
            mData = data;
        }

        public VehicleDissemMessageResponse(byte seq) : base(seq)
        { 
        }

        public override byte MessageID
        {
            get { return StaticMessageID; }
        }

        public override NetDeliveryMethod DeliveryMethod
        {
            get { return (NetDeliveryMethod.ReliableUnordered); }
        }

        public override int Channel
        {
            get { return (0); }
        }

        protected override byte SequenceNumberCounter
        {
            get { return(SequenceCounter); }
            set { SequenceCounter = value; }
        }

        public override CrudeDataMessage GetResponseInstance()
        {
            return (null);
        }

        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            msg.Write(mData.Success);
            // Pads after the flag; a failed response ends here, with no count.
            msg.WritePadBits();
            if (mData.Success)
            {
                // A null list is sent as count zero, so the receiver builds an empty list rather
                // than null.
                if (mData.Vehicles != null)
                {
                    msg.Write(mData.Vehicles.Count);
                    foreach (Vehicle v in mData.Vehicles)
                    {
                        byte[] bytes = BitmapVehicleSerializer.SerializeVehicle(v);
                        msg.Write(bytes.Length);
                        msg.Write(bytes);
                    }
                }
                else
                {
                    msg.Write(0);
                }
            }
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            mData = new VehicleDissemReplyData();
            mData.Success = msg.ReadBoolean();
            msg.SkipPadBits();
            if (mData.Success)
            {
                int count = msg.ReadInt32();
                // Each vehicle needs at least its 32-bit length, so the count can't exceed the
                // remaining bits divided by 32. E.g. 640 bits left allows at most 20, which bounds
                // the list capacity allocated next.
                if (count < 0 || count > (msg.LengthBits - msg.Position) / 32)
                {
                    throw new NetException("Invalid vehicle count");
                }
                mData.Vehicles = new List<Vehicle>(count);
                for (int i = 0; i < count; ++i)
                {
                    int bytesLength = msg.ReadInt32();
                    // Same bound as in the request: the length must be non-negative and fit in the
                    // bytes left.
                    if (bytesLength < 0 || bytesLength > (msg.LengthBits - msg.Position) / 8)
                    {
                        throw new NetException("Invalid vehicle data length");
                    }
                    mData.Vehicles.Add(BitmapVehicleSerializer.DeserializeVehicle(msg.ReadBytes(bytesLength)));
                }
            }
            return (mData);
        }
    }

    /// <summary>
    /// Payload of VehicleDissemAck: the Guid of one vehicle.
    /// </summary>
    public class VehicleDissemAckData
    {
        public Guid VehicleGuid;

        public VehicleDissemAckData()
        {
        }

        public VehicleDissemAckData(Guid vehicleGuid)
        {
            this.VehicleGuid = vehicleGuid;
        }
    }

    public class VehicleDissemAck : CrudeDataMessage
    {
        public const byte StaticMessageID = 43;
        private VehicleDissemAckData mData;
        private static byte SequenceCounter = 0;

        public VehicleDissemAck(VehicleDissemAckData data, byte seq)
            : base(seq)
        {
            mData = data;        
        }

        public VehicleDissemAck(byte seq) : base(seq)
        {
        }

        public override byte MessageID
        {
            get { return StaticMessageID; }
        }

        public override NetDeliveryMethod DeliveryMethod
        {
            get { return (NetDeliveryMethod.ReliableUnordered); }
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
            // Written as 16 bytes, read back with ReadBytes(16).
            msg.Write(mData.VehicleGuid.ToByteArray());
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            mData = new VehicleDissemAckData();
            mData.VehicleGuid = new Guid(msg.ReadBytes(16));
            return (mData);
        }
    }
}
