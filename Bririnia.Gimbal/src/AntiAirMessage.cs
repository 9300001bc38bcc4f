/*
 * Carries a single vehicle ID as message 32, sent reliably but unordered on channel 0, with no
 * reply expected. SerializePayload writes the ID as an unsigned 16-bit value and pads to a byte
 * boundary, and DeserializePayload reads it back into a new AntiAirData.
 */
using Bririnia.Crude;

using Lidgren.Network;

namespace Bririnia.Gimbal
{
	public class AntiAirMessage : CrudeDataMessage
	{
		#region Message/Response Logistics
		
		public const byte StaticMessageID = 32;
		public override byte MessageID { get { return StaticMessageID; } }

		public override NetDeliveryMethod DeliveryMethod { get { return NetDeliveryMethod.ReliableUnordered; } }
		
		public override int Channel { get { return 0; } }

		public AntiAirMessage(AntiAirData data) : base() { mData = data; }
		public AntiAirMessage(byte seq) : base(seq) { }

		/// <summary>
		/// Static, so every AntiAirMessage draws from this one counter, kept apart from the
		/// counters of other message classes.
		/// </summary>
		private static byte SequenceCounter;
		protected override byte SequenceNumberCounter { get { return SequenceCounter; } set { SequenceCounter = value; } }
		public override CrudeDataMessage GetResponseInstance() { return null; }
		#endregion
		#region Data/Methods
		
		public AntiAirData mData;

		protected override void SerializePayload(NetOutgoingMessage msg)
		{
			// The cast keeps only the low 16 bits, so IDs outside 0–65535 arrive changed; for
			// example, 70000 is read back as 4464.
			msg.Write((ushort)mData.VehicleID);
			msg.WritePadBits();
		}

		protected override object DeserializePayload(NetIncomingMessage msg)
		{
			mData = new AntiAirData();
			mData.VehicleID = msg.ReadUInt16();
			return mData;
		}
		#endregion
	}

	public class AntiAirData
	{
		#region Fields
		
		public int VehicleID;
		
		#endregion
		#region Constructors
		public AntiAirData()
		{

		}
		#endregion
	}
}
