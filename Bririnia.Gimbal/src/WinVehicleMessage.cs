/*
 * Defines a one-way message, ID 40, that sends a vehicle's Guid as its 16-byte array with reliable
 * unordered delivery on channel 0. No reply is expected, and on receipt a WinVehicleData is
 * rebuilt from the bytes.
 */
using System;
using Bririnia.Crude;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lidgren.Network;

namespace Bririnia.Gimbal
{
	
	public class WinVehicleMessage : CrudeDataMessage
	{
		public const byte StaticMessageID = 40;

		//stored
		public WinVehicleData mData;
		
		/// <summary>
		/// Sequence counter for this message type alone, shared by all its instances.
		/// </summary>
		private static byte SequenceCounter;
		
		public WinVehicleMessage (WinVehicleData data) : base ()
		{
			mData = data;
		}
		
		public WinVehicleMessage (byte seq) : base(seq) {}
		
		public override byte MessageID {
			get { return StaticMessageID; }
		}
		
		public override NetDeliveryMethod DeliveryMethod {
			get { return NetDeliveryMethod.ReliableUnordered; }
		}
		
		public override int Channel {
			get { return 0; }
		}

		protected override byte SequenceNumberCounter {
			get { return SequenceCounter; }
			set { SequenceCounter = value; }
		}

		public override Crude.CrudeDataMessage GetResponseInstance ()
		{
			return null;
		}
		
		protected override void SerializePayload (NetOutgoingMessage msg)
		{
			msg.Write(mData.VehicleGuid.ToByteArray());
		}
		
		protected override object DeserializePayload (NetIncomingMessage msg)
		{
			this.mData = new WinVehicleData();
			// Reads exactly the 16 bytes that ToByteArray wrote, the fixed length of a Guid.
			mData.VehicleGuid = new Guid(msg.ReadBytes(16));
			
			return mData;
		}
	}
	
	public class WinVehicleData
	{
		public Guid VehicleGuid;
		
		public WinVehicleData() {}
		
		public WinVehicleData(Guid vehicleGuid) {
			this.VehicleGuid = vehicleGuid;
		}
	}
}
