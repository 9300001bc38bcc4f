/*
 * Carries a player's switch to another vehicle as message ID 44, sent reliable and ordered on
 * channel 0: a player number plus the vehicle's Guid. SerializePayload and DeserializePayload must
 * handle the fields in the same order. Each message type keeps its own static sequence counter
 * behind SequenceNumberCounter.
 */
using System;
using System.Security.Cryptography;
using Lidgren.Network;
using Bririnia.Crude;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal
{
	/**
	 * @class ChangeVehicleData
	 */
	public class ChangeVehicleData
	{
		public int PlayerID;
		public Guid VehicleGuid;

		public ChangeVehicleData()
		{
		}
		public ChangeVehicleData(int playerID, Guid vehicleGuid)
		{
			PlayerID = playerID;
			VehicleGuid = vehicleGuid;
		}
	}


	public class ChangeVehicleMessage : CrudeDataMessage
	{
		public const byte StaticMessageID = 44;

		public ChangeVehicleData mData;
		private static byte SequenceCounter;

		public ChangeVehicleMessage(ChangeVehicleData data) { mData = data; }
		public ChangeVehicleMessage(byte seq) : base(seq) { }

		public override byte MessageID
		{
			get { return StaticMessageID; }
		}

		public override NetDeliveryMethod DeliveryMethod
		{
			get { return NetDeliveryMethod.ReliableOrdered; }
		}

		public override int Channel { get { return 0; } }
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
			// The ID travels as 16 bits, so only 0 to 65535 come back unchanged; under C#'s
			// default unchecked cast, 70000 would arrive as 4464.
			msg.Write((UInt16)mData.PlayerID);
			msg.Write(mData.VehicleGuid.ToByteArray());
		}

		protected override object DeserializePayload(NetIncomingMessage msg)
		{
			mData = new ChangeVehicleData();
			mData.PlayerID = msg.ReadUInt16();
			// Guid.ToByteArray always yields 16 bytes, which is why exactly 16 are read back here.
			mData.VehicleGuid = new Guid(msg.ReadBytes(16));
			return mData;
		}
	}
}
