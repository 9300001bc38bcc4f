/*
 * Sends a round restart as a reliable message with ID 53. It carries the server options, both team
 * numbers, the random seed, the bot players and, optionally, serialized bot vehicles.
 * SerializePayload and DeserializePayload must write and read the same fields in the same order
 * and sizes, because the bytes carry no field tags. Counts and blob lengths go out as 32-bit ints
 * and are checked on read by ReadLength. The sequence counter is one static byte shared by all
 * instances.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using Lidgren.Network;

#endregion

namespace Bririnia.Gimbal
{
	public class GameRestartMessage : Bririnia.Crude.CrudeDataMessage
	{
		public const byte StaticMessageID = 53;
		public GameRestartData mData;
		/// <summary>
		/// Shared by every GameRestartMessage through SequenceNumberCounter.
		/// </summary>
		private static byte SequenceCounter = (byte)0;

		public GameRestartMessage(GameRestartData data)
		{
			mData = data;
		}

		/// <summary>
		/// Receive-side constructor; mData stays null until DeserializePayload fills it.
		/// </summary>
		public GameRestartMessage(byte seq)
			: base(seq)
		{
			;
		}

		public override byte MessageID
		{
			get { return StaticMessageID; }
		}

		public override NetDeliveryMethod DeliveryMethod
		{
			get { return NetDeliveryMethod.ReliableUnordered; }
		}

		public override int Channel
		{
			get { return (int)BririniaChannels.Main; }
		}

		protected override byte SequenceNumberCounter
		{
			get { return GameRestartMessage.SequenceCounter; }
			set { GameRestartMessage.SequenceCounter = value; }
		}

		public override Bririnia.Crude.CrudeDataMessage GetResponseInstance()
		{
			// Returns no response instance.
			return null;
		}

		protected override void SerializePayload(NetOutgoingMessage msg)
		{
			// The options are length-prefixed so the reader knows how many bytes belong to them.
			byte[] serverOptions = Gimbal.ServerOptions.SerializeToBytes(mData.ServerOptions);
			msg.Write(serverOptions.Length);
			msg.Write(serverOptions);

			msg.Write((byte)mData.TeamNumA);
			msg.Write((byte)mData.TeamNumB);
			msg.Write(mData.RandomSeed);//so bots (and anyone) predict will be identical to before
			msg.Write(mData.Bots.Count);
			foreach (PlayerNetData bot in mData.Bots)
			{
				msg.Write(bot.SerialNumber);
				msg.Write(bot.PlayerName);
				msg.Write((byte)bot.PlayerGender);
				msg.Write(bot.IsBot);
				msg.Write(bot.IsDemo);
				msg.Write(bot.Bojangles);
				// Pads to the next byte boundary after the three one-bit booleans; the reader's
				// SkipPadBits must stay at the same point.
				msg.WritePadBits();
				msg.Write(bot.PlayerID);
				msg.Write(bot.Money);
				msg.Write((byte)bot.TeamNum);
				// A Guid is always 16 bytes, which is why the reader takes exactly 16 without a
				// length prefix.
				msg.Write(bot.PrototypeGuid.ToByteArray());
			}

			//writes the bots send down as part of the restart data
			if (mData.BotVehicles != null)
			{
				msg.Write(mData.BotVehicles.Count);
				foreach (Vehicle bot in mData.BotVehicles)
				{
					byte[] serializedVehicle = BitmapVehicleSerializer.SerializeVehicle(bot);
					msg.Write(serializedVehicle.Length);
					msg.Write(serializedVehicle);
				}
			}
			else
			{
				// A null list is sent as a count of zero, so receivers always get a list, possibly
				// an empty one.
				msg.Write(0);
			}
		}

		protected override object DeserializePayload(NetIncomingMessage msg)
		{
			mData = new GameRestartData();
			int lengthServerOptions = ReadLength(msg);
			mData.ServerOptions = ServerOptions.DerializeFromBytes(msg.ReadBytes(lengthServerOptions));
			mData.TeamNumA = (TeamNum)msg.ReadByte();
			mData.TeamNumB = (TeamNum)msg.ReadByte();
			mData.RandomSeed = msg.ReadInt32();
			// The bot count is checked against the remaining bytes, a loose upper bound since each
			// bot takes several bytes.
			int numBots = ReadLength(msg);
			mData.Bots = new List<PlayerNetData>(numBots);
			for (int i = 0; i < numBots; i++)
			{
				PlayerNetData bot = new PlayerNetData();
				bot.SerialNumber = msg.ReadUInt32();
				bot.PlayerName = msg.ReadString();
				bot.PlayerGender = (Gender)msg.ReadByte();
				bot.IsBot = msg.ReadBoolean();
				bot.IsDemo = msg.ReadBoolean();
				bot.Bojangles = msg.ReadBoolean();
				msg.SkipPadBits();
				bot.PlayerID = msg.ReadInt32();
				bot.Money = msg.ReadInt32();
				bot.TeamNum = (TeamNum)msg.ReadByte();
				bot.PrototypeGuid = new Guid(msg.ReadBytes(16));
				mData.Bots.Add(bot);
			}

			numBots = ReadLength(msg);
			mData.BotVehicles = new List<Vehicle>(numBots);
			for (int i = 0; i < numBots; i++)
			{
				int lengthVeh = ReadLength(msg);
				mData.BotVehicles.Add(BitmapVehicleSerializer.DeserializeVehicle(msg.ReadBytes(lengthVeh)));
			}

			return mData;
		}

		private static int ReadLength(NetIncomingMessage msg)
		{
			int value = msg.ReadInt32();
			// Rejects negatives and values above the unread byte count; for example, 500 with 120
			// bytes left throws NetException rather than over-reading.
			if (value < 0 || value > msg.LengthBytes - msg.PositionInBytes)
				throw new NetException("Length out of range: " + value);
			return value;
		}
	}

	public class GameRestartData
	{
		public ServerOptions ServerOptions;
		public TeamNum TeamNumA, TeamNumB;
		public int RandomSeed;
		public List<PlayerNetData> Bots;
		public List<Vehicle> BotVehicles;

		public GameRestartData()
		{
			;
		}

		/// <summary>
		/// BotVehicles is left null here, and the sender then writes a vehicle count of zero.
		/// </summary>
		public GameRestartData(ServerOptions serverOptions, TeamNum teamA, TeamNum teamB, int randomSeed, List<PlayerNetData> bots)
		{
			ServerOptions = serverOptions;
			TeamNumA = teamA;
			TeamNumB = teamB;
			RandomSeed = randomSeed;
			Bots = bots;
		}
	}
}
