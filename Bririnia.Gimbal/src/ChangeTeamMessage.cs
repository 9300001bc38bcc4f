/*
 * Sends a player's team change as message 22, reliable and ordered on channel 0, with no response.
 * The payload is the player ID as an unsigned 16-bit value followed by the team number as one
 * byte, and DeserializePayload reads them in the same order into a new ChangeTeamData.
 */
using Bririnia.Crude;

using Lidgren.Network;

namespace Bririnia.Gimbal
{
	public class ChangeTeamMessage : CrudeDataMessage
	{
		#region Message/Response Logistics
		public const byte StaticMessageID = 22;
		public override byte MessageID { get { return StaticMessageID; } }

		public override NetDeliveryMethod DeliveryMethod { get { return NetDeliveryMethod.ReliableOrdered; } }

		public override int Channel { get { return 0; } }

		public ChangeTeamMessage(ChangeTeamData data) : base() { mData = data; }
		public ChangeTeamMessage(byte seq) : base(seq) { }

		/// <summary>
		/// Static, so one counter is shared by all ChangeTeamMessage instances and is separate from
		/// other message types.
		/// </summary>
		private static byte SequenceCounter;
		protected override byte SequenceNumberCounter { get { return SequenceCounter; } set { SequenceCounter = value; } }
		public override CrudeDataMessage GetResponseInstance() { return null; }
		#endregion
		#region Data/Methods

		public ChangeTeamData mData;

		protected override void SerializePayload(NetOutgoingMessage msg)
		{
			msg.Write((ushort)mData.PlayerID);
			// The team goes over the wire as a single byte, and the reader casts that byte
			// straight back to TeamNum. Only enum values from 0 to 255 survive the round trip.
			msg.Write((byte)mData.TeamNum);
		}

		protected override object DeserializePayload(NetIncomingMessage msg)
		{
			mData = new ChangeTeamData();
			mData.PlayerID = msg.ReadUInt16();
			mData.TeamNum = (TeamNum)msg.ReadByte();
			return mData;
		}
		#endregion
	}

	public class ChangeTeamData
	{
		#region Fields

		public int PlayerID;
		public TeamNum TeamNum;
		
		#endregion
		#region Constructors

		/// <summary>
		/// DeserializePayload uses this empty constructor and then fills the fields itself.
		/// </summary>
		public ChangeTeamData() { ; }
		
		public ChangeTeamData(int playerID, TeamNum teamNum)
		{
			this.PlayerID = playerID;
			this.TeamNum = teamNum;
		}
		
		#endregion
	}
}
