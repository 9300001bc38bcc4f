/*
 * Sends one player's respawn status as message 25, unreliable and sequenced on channel 4, with no
 * response. On the wire it is a float of seconds, two booleans, padding to a byte boundary, then a
 * signed 16-bit respawn count. DeserializePayload must read the fields in exactly that order,
 * including SkipPadBits, or every later field shifts. With UnreliableSequenced, Lidgren discards a
 * packet that arrives after a newer one on the same channel, so only the latest status matters.
 */
using System;
using Bririnia.Crude;

using Lidgren.Network;

namespace Bririnia.Gimbal
{
	public class PersonalUpdateMessage : CrudeDataMessage
	{
		#region Message/Response Logistics
		
		public const byte StaticMessageID = 25;
		public override byte MessageID { get { return StaticMessageID; } }
		public override NetDeliveryMethod DeliveryMethod { get { return NetDeliveryMethod.UnreliableSequenced; } }
		public override int Channel { get { return 4; } }

		public PersonalUpdateMessage(PersonalUpdateData data) : base() { mData = data; }
		public PersonalUpdateMessage(byte seq) : base(seq) { }

		private static byte SequenceCounter;
		protected override byte SequenceNumberCounter { get { return SequenceCounter; } set { SequenceCounter = value; } }
		public override CrudeDataMessage GetResponseInstance() { return null; }

		#endregion
		#region Data&Methods
		
		public PersonalUpdateData mData;
		
		protected override void SerializePayload(NetOutgoingMessage msg)
		{
			// The TimeSpan is narrowed to a float of seconds, so large values lose fine precision.
			// The reader passes that float to Utility.GetTimeSpanInSeconds.
			msg.Write((float)mData.RespawnWaitStartTime.TotalSeconds);
			msg.Write(mData.PlayerHasCheckedInForRespawn);
			msg.Write(mData.WaitingForRespawn);
			// Pads after the two one-bit booleans so that the short starts on a whole byte;
			// SkipPadBits on the reading side mirrors this.
			msg.WritePadBits();
			// RespawnsLeft is cut to 16 signed bits, giving a range of -32768 to 32767.
			msg.Write((short)mData.RespawnsLeft);
		}
		
		protected override object DeserializePayload(NetIncomingMessage msg)
		{
			mData = new PersonalUpdateData();
			mData.RespawnWaitStartTime = Utility.GetTimeSpanInSeconds(msg.ReadFloat());
			mData.PlayerHasCheckedInForRespawn = msg.ReadBoolean();
			mData.WaitingForRespawn = msg.ReadBoolean();
			msg.SkipPadBits();
			mData.RespawnsLeft = msg.ReadInt16();
			return mData;
		}
		
		#endregion
	}
	
	public class PersonalUpdateData
	{
		#region Fields
		
		public TimeSpan RespawnWaitStartTime;
		public bool PlayerHasCheckedInForRespawn;
		public bool WaitingForRespawn;
		public int RespawnsLeft;
		#endregion
		#region Constructors
		
		public PersonalUpdateData() { ; }
		
		public PersonalUpdateData(TimeSpan respawnWaitStartTime, bool playerHasCheckedInForRespawn, bool waitingForRespawn, int respawnsLeft)
		{
			this.RespawnWaitStartTime = respawnWaitStartTime;
			this.PlayerHasCheckedInForRespawn = playerHasCheckedInForRespawn;
			this.WaitingForRespawn = waitingForRespawn;
			this.RespawnsLeft = respawnsLeft;
		}
		
		#endregion
	}
}
