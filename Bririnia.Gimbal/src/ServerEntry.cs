/*
 * One row of the server list, holding address, version, map, player counts, cap, ping, favorite,
 * LAN flag and last-played time as public fields.
 */
using System;

namespace Bririnia.Gimbal
{
	public sealed class ServerEntry
	{
		public string Name;
		public int Version;
		public string IP;
		public int Port;
		public string MapName;
		public int NumPlayers;
		public int MaxPlayers;
		public int Humans;
		public int Cap;
		public int PingInMS;
		public bool Favorite;
		public bool IsLAN;
		public DateTime LastPlayed;

		public ServerEntry()
		{
			//empty - need for serializing
		}
		/// <summary>
		/// Placeholder for a server known only by address: the name is the IP plus " (Unknown)",
		/// Cap is int.MaxValue and ping is 9999, while IsLAN and LastPlayed keep their defaults.
		/// </summary>
		public ServerEntry(string ip, int port)
		{
			this.Name = ip + " (Unknown)";
			this.Version = 0;
			this.IP = ip;
			this.Port = port;
			this.MapName = "Unknown";
			this.NumPlayers = 0;
			this.MaxPlayers = 0;
			this.Humans = 0;
			this.Cap = int.MaxValue;
			this.PingInMS = 9999;
			this.Favorite = false;
		}
		public ServerEntry(string name, int version, string ip, int port, string mapName, int numPlayers, int maxPlayers, int humans, int cap, int pingInMS, bool favorite)
		{
			this.Name = name;
			this.Version = version;
			this.IP = ip;
			this.Port = port;
			this.MapName = mapName;
			this.NumPlayers = numPlayers;
			this.MaxPlayers = maxPlayers;
			this.Humans = humans;
			this.Cap = cap;
			this.PingInMS = pingInMS;
			this.Favorite = favorite;
		}
	}
}
