/*
 * Implements a request/response pair for full vehicle state, both reliable and ordered on channel
 * 0. The request (ID 27) has an empty payload, and its GetResponseInstance builds a
 * VehicleFullStateResponse with the request's sequence number. The response (ID 28) carries a list
 * of VehicleFullStateData entries. Each entry holds player ID, name, team, vehicle ID, two flags
 * and the vehicle itself, written through NetworkVehicleSerializer. The format has no field tags,
 * so DeserializePayload must mirror SerializePayload field by field.
 */
using System;
using System.Collections.Generic;
using Bririnia.Crude;

using Lidgren.Network;

namespace Bririnia.Gimbal
{
	public class VehicleFullStateRequest : CrudeDataMessage
	{
		#region Message/Response Logistics

		public const byte StaticMessageID = 27;
		public override byte MessageID { get { return StaticMessageID; } }
		public override NetDeliveryMethod DeliveryMethod { get { return
					NetDeliveryMethod.ReliableOrdered; } }
		public override int Channel { get { return 0; } }

		public VehicleFullStateRequest() : base() {}
		public VehicleFullStateRequest(byte seq) : base(seq) { }

		private static byte SequenceCounter;
		protected override byte SequenceNumberCounter { get { return SequenceCounter; } set { SequenceCounter = value; } }
		/// <summary>
		/// The response is built with this request's SequenceNumber rather than taking a new one
		/// from the response's own counter.
		/// </summary>
		public override CrudeDataMessage GetResponseInstance() { return new VehicleFullStateResponse(SequenceNumber); }
		#endregion
		#region Data&Methods

		/// <summary>
		/// Nothing is written, so the message ID alone makes up the request.
		/// </summary>
		protected override void SerializePayload(NetOutgoingMessage msg)
		{
		}

		protected override object DeserializePayload(NetIncomingMessage msg)
		{
			return null;
		}
		#endregion
	}

	public class VehicleFullStateResponse : CrudeDataMessage
	{
		#region Message/Response Logistics

		public const byte StaticMessageID = 28;
		public override byte MessageID { get { return StaticMessageID; } }
		public override NetDeliveryMethod DeliveryMethod { get { return
					NetDeliveryMethod.ReliableOrdered; } }
		public override int Channel { get { return 0; } }

		public VehicleFullStateResponse(List<VehicleFullStateData> data,byte seq) : base(seq) { mData = data; }
		public VehicleFullStateResponse(byte seq) : base(seq) { }

		private static byte SequenceCounter;
		protected override byte SequenceNumberCounter { get { return SequenceCounter; } set { SequenceCounter = value; } }
		public override CrudeDataMessage GetResponseInstance() { return null; }
		#endregion
		#region Data&Methods

		private List<VehicleFullStateData> mData;

		protected override void SerializePayload(NetOutgoingMessage msg)
		{
			// The entry count is sent as one byte, so more than 255 entries wrap around; for
			// example, 300 is sent as 44, and the reader then reads only 44 entries.
			msg.Write((byte)mData.Count);
			foreach (VehicleFullStateData sd in mData)
			{
				msg.Write((ushort)sd.PlayerID);
				msg.Write(sd.PlayerName);
				msg.Write((byte)sd.TeamNum);
				msg.Write((ushort)sd.VehicleID);
				msg.Write(sd.IsPrimaryVehicle);
				msg.Write(sd.IsMothership);
				// Pads after the two one-bit flags so the vehicle data starts on a byte boundary;
				// the reader's SkipPadBits matches this.
				msg.WritePadBits();
				NetworkVehicleSerializer.SerializeVehicle(sd.Vehicle, msg);
			}

		}

		protected override object DeserializePayload(NetIncomingMessage msg)
		{
			int count = msg.ReadByte();
			// The list is sized from the received count; a count of 0 yields an empty list.
			mData = new List<VehicleFullStateData>(count);
			for (int i = 0; i < count; ++i)
			{
				VehicleFullStateData sd = new VehicleFullStateData();
				sd.PlayerID = msg.ReadUInt16();
				sd.PlayerName = msg.ReadString();
				sd.TeamNum = (TeamNum)msg.ReadByte();
				sd.VehicleID = msg.ReadUInt16();
				sd.IsPrimaryVehicle = msg.ReadBoolean();
				sd.IsMothership = msg.ReadBoolean();
				msg.SkipPadBits();
				// The vehicle ID read above is passed into vehicle deserialization, so it must be
				// read before this call.
				sd.Vehicle = NetworkVehicleSerializer.DeserializeVehicle(msg, sd.VehicleID);
				mData.Add(sd);
			}

			return mData;
		}

		#endregion
	}

	public class VehicleFullStateData
	{
		#region Fields
		
		public int PlayerID;
		public string PlayerName;
		public TeamNum TeamNum;
		public int VehicleID;
		public bool IsPrimaryVehicle;
		public bool IsMothership;
		public Vehicle Vehicle;

		/// <summary>
		/// If non-null, this is the type of the object which the client should show instead of
		/// this, rather than waiting for a (non-existent) message for that vehicle which will replace this.
		/// </summary>
		public Vehicle PrototypeOverride;
		
		#endregion
		#region Constructors
		/// <summary>
		/// DeserializePayload uses this constructor and fills the fields one by one.
		/// </summary>
		public VehicleFullStateData()
		{

		}
		#endregion
	}
}
