/*
 * Draws screen overlays and runs the admin and console commands for a game instance.
 * DrawFlightZone outlines a polygon and, when it is valid, its bounding box. DrawMessages stacks
 * the bonus and warning notifications queued through PushMoneyNotification and
 * PushWarningNotification. Kick and Ban look up a player by ID, serial or name and pass them to
 * KickPlayer or BanPlayer, which drop, log and announce the player. The master ban checks scan a
 * shared list under mBanListLock. The small classes after the instance only hold per-vehicle
 * transfer and network smoothing state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Lidgren.Network;


namespace Bririnia.Gimbal {
	/// <summary>
	/// Executes all the game logic.
	/// </summary>
	public sealed partial class GimbalGameInstance : IScreen
	{
		private static int WORKCHUNKSIZE = 20;
		private static int WORKCHUNKSIZE2 = 20;

		/// <summary>
		/// Draws each edge from point i to the next point. The line width is 0.2 divided by the
		/// camera's ScaleAdjustment, so an adjustment of 2 gives a width of 0.1.
		/// </summary>
		private void DrawFlightZone(SpriteBatch spriteBatch, Polygon polygon)
		{
			for (int i=0; i<polygon.Points.Count; i++)
			{
				int nexti = i+1;
				// Wraps the last point back to the first to close the outline; with 4 points, i =
				// 3 joins to point 0. With no points nothing is drawn.
				if (i == polygon.Points.Count-1)
				{
					nexti = 0;
				}

				mTestLine.Draw(spriteBatch, polygon.Points[i], polygon.Points[nexti], 0.2f/World.Camera.ScaleAdjustment, Color.White);
			}

			// The four black lines form the axis-aligned box from BoundsPos to BoundsPos +
			// BoundsDims. The first two start at the near corner and go along X and Y.
			if (polygon.CheckIsValid())
			{
				//LINEs to help see the bounds
				mTestLine.Draw(spriteBatch, 
								polygon.BoundsPos, 
								polygon.BoundsPos + new Vector2(polygon.BoundsDims.X, 0), 
								0.2f/World.Camera.ScaleAdjustment, 
								Color.Black);
				mTestLine.Draw(spriteBatch, 
								polygon.BoundsPos, 
								polygon.BoundsPos + new Vector2(0, polygon.BoundsDims.Y), 
								0.2f/World.Camera.ScaleAdjustment, 
								Color.Black);
				// These last two sides start at the far corner, BoundsPos + BoundsDims, and go
				// back to the two remaining corners.
				mTestLine.Draw(spriteBatch, 
								polygon.BoundsPos + polygon.BoundsDims, 
								polygon.BoundsPos + new Vector2(polygon.BoundsDims.X, 0), 
								0.2f/World.Camera.ScaleAdjustment, 
								Color.Black);
				mTestLine.Draw(spriteBatch, 
								polygon.BoundsPos + polygon.BoundsDims, 
								polygon.BoundsPos + new Vector2(0, polygon.BoundsDims.Y), 
								0.2f/World.Camera.ScaleAdjustment, 
								Color.Black);
			}
		}

		/// <summary>
		/// Is this instance opening?
		/// </summary>
		public bool IsFadingIn
		{
			// True only while the screen state is Opening.
			get
			{
				return mGameScreenState == GameScreenState.Opening;
			}
		}

		/// <summary>
		/// Draw the messages
		/// </summary>
		private void DrawMessages(SpriteBatch spriteBatch)
		{
			// Shadows are drawn 2 pixels down-right of the main text; the small caption's shadow
			// is 1 pixel off.
			Vector2 ShadowOff = new Vector2(2.0f, 2.0f);				
			Vector2 HighlightOff = new Vector2(1.0f, 1.0f);

			Vector2 pMessage = mMoneyMessageOrigin;
			Vector2 stackDelta = new Vector2(0, 7f);
			float lineOffsetY = 63f;

			// accum is never reset inside the loop, so each message is placed relative to the one
			// before it, and the list stacks upward from mMoneyMessageOrigin.
			Vector2 accum = pMessage;
			
			for (int i=0; i<mMoneyMessageManager.Messages.Count; i++)
			{
			  BonusMessage message = mMoneyMessageManager.Messages[i];
			  
			  if (message.IsFadingOut)
			  {
			    // A fading-out message moves up a full line and right by 400·(1−p)². For p = 0.5
			    // that is 100 pixels, and for p = 1 it is 0. Because accum carries over, this X
			    // shift also moves every later message.
			    accum += new Vector2(400.0f * (1-message.FadeProgress) * (1-message.FadeProgress), 
			                         -lineOffsetY);
			  }
			  else
			  {
			    // Otherwise the step up grows with FadeProgress; p = 0.5 moves 31.5 pixels up, so
			    // a new message slides into its slot.
			    accum += new Vector2(0, lineOffsetY * -(message.FadeProgress));
			  }

			   
			  // The shadow pass comes first so the coloured text is drawn over it. The shadow's
			  // alpha is the message alpha scaled by CameraZoomMin.
			  spriteBatch.DrawString(mMoneyFont, "+ $" + message.Amount + " Trillion", accum + ShadowOff, 
			                         new Color(0.0f, 0.0f, 0.0f, 
			                                    (message.SourceColor.A/255.0f) * CameraZoomMin), 
			                                    0.0f, Vector2.Zero, 1.0f, 
			                                    SpriteEffects.None, 0.0f);

			  spriteBatch.DrawString(mMoneyFont, "+ $" + message.Amount + " Trillion", accum, 
			                         message.SourceColor, 
			                         0.0f, Vector2.Zero, 1.0f, 
			                         SpriteEffects.None, 0.0f);

			  // The caption sits 19 pixels above the amount. Its shadow takes the message's raw
			  // byte alpha, not scaled by CameraZoomMin.
			  spriteBatch.DrawString(mGenericFont, "Your budget has been boosted!", accum + 
			                         new Vector2(0, -19) + HighlightOff, 
			                         new Color(0,0,0, 
			                                    message.SourceColor.A), 
			                                    0.0f, Vector2.Zero, 1.0f, 
			                                    SpriteEffects.None, 0.0f);

			  spriteBatch.DrawString(mGenericFont, "Your budget has been boosted!", accum + new Vector2(0, -19), 
			                         message.SourceColor, 
			                         0.0f, Vector2.Zero, 1.0f, 
			                         SpriteEffects.None, 0.0f);
			}

			Vector2 pWarningMessage = mWarningMessageOrigin;
			stackDelta = new Vector2(0, 7f);
			float WarninglineOffsetY = 51f;

			Vector2 WarningAccum = pWarningMessage;
			
			for (int i=0; i<mWarningMessageManager.Messages.Count; i++)
			{
			  WarningMessage message = mWarningMessageManager.Messages[i];
			  
			  if (message.IsFadingOut)
			  {
			    // Warnings use the same stacking, but with 51-pixel lines and a slide to the left
			    // (−400) instead of the right.
			    WarningAccum += new Vector2(-400.0f * (1-message.FadeProgress) * (1-message.FadeProgress), 
			                         -WarninglineOffsetY);
			  }
			  else
			  {
			    WarningAccum += new Vector2(0, WarninglineOffsetY * -(message.FadeProgress));
			  }

			   
			  spriteBatch.DrawString(mWarningFont, message.Text, WarningAccum + ShadowOff, 
			                         new Color(0.0f, 0.0f, 0.0f, 
			                                    (message.SourceColor.A/255.0f) * CameraZoomMin), 
			                                    0.0f, Vector2.Zero, 1.0f, 
			                                    SpriteEffects.None, 0.0f);

			  spriteBatch.DrawString(mWarningFont, message.Text, WarningAccum, 
			                         message.SourceColor, 
			                         0.0f, Vector2.Zero, 1.0f, 
			                         SpriteEffects.None, 0.0f);

			  // The "Alert!" caption sits 18 pixels above the warning text, with a 1-pixel shadow.
			  spriteBatch.DrawString(mGenericFont, "Alert!", WarningAccum + 
			                         new Vector2(0, -18) + HighlightOff, 
			                         new Color(0,0,0, 
			                                    message.SourceColor.A), 
			                                    0.0f, Vector2.Zero, 1.0f, 
			                                    SpriteEffects.None, 0.0f);

			  spriteBatch.DrawString(mGenericFont, "Alert!", WarningAccum + new Vector2(0, -18), 
			                         message.SourceColor, 
			                         0.0f, Vector2.Zero, 1.0f, 
			                         SpriteEffects.None, 0.0f);
			}
		}

		/// <summary>
		/// The player is dropped first, then logged and announced. The log reads Soul and its
		/// connection after DropPlayer, so it relies on them still being set at that point.
		/// </summary>
		internal void KickPlayer(Player player)
		{
			DropPlayer(player);

			// The log line is skipped when Soul is null; the chat announcement is still sent.
			if (player.Soul != null)
			{
				GimbalGameManager.Console.Push("Kicked player " + player.Name + " [" + player.Soul.SerialNumber + "]" + " ip=" + player.Soul.Connection.RemoteEndpoint.Address.ToString());
			}

			// The announcement is sent as admin chat from World.ClientPlayer.
			ChatSay(new ChatMessage(World.ClientPlayer, player.Name + " has been kicked.", MessageType.AdminChat));
		}

		/// <summary>
		/// Works like KickPlayer, then records banParams in BanList after the announcement.
		/// </summary>
		internal void BanPlayer(Player player, Ban banParams)
		{
			DropPlayer(player);

			if (player.Soul != null)
			{
				GimbalGameManager.Console.Push("Banned player " + player.Name + " [" + player.Soul.SerialNumber + "]" + " ip=" + player.Soul.Connection.RemoteEndpoint.Address.ToString());
			}

			ChatSay(new ChatMessage(World.ClientPlayer, player.Name + " has been banned.", MessageType.AdminChat));
			BanList.AddBan(banParams);
		}

		/// <summary>
		/// Returns true if any master entry has this serial and Hard severity. A null list gives
		/// false. The lock keeps the scan from overlapping other users of mBanListLock.
		/// </summary>
		internal bool IsMasterBanned(uint serialNumber)
		{
			lock(mBanListLock)
			{
				if (MasterBanList == null)
				{
					return false;
				}
	
				foreach (Bririnia.MasterService.Dependencies.BanEntry ban in MasterBanList)
				{
					if (ban.SerialNumber == serialNumber && ban.Severity == Bririnia.MasterService.Dependencies.BanSeverity.Hard)
					{
						return true;
					}
				}
			}
			
			return false;
		}

		/// <summary>
		/// Same scan as IsMasterBanned, but it matches Soft severity entries.
		/// </summary>
		internal bool IsMasterBojangles(uint serialNumber)
		{
			lock(mBanListLock)
			{
				if (MasterBanList == null)
				{
					return false;
				}
	
				foreach (Bririnia.MasterService.Dependencies.BanEntry ban in MasterBanList)
				{
					if (ban.SerialNumber == serialNumber && ban.Severity == Bririnia.MasterService.Dependencies.BanSeverity.Soft)
					{
						return true;
					}
				}
			}
			
			return false;
		}

		/// <summary>
		/// Queued messages are drawn and animated by DrawMessages.
		/// </summary>
		internal void PushMoneyNotification(BonusMessage message)
		{
			mMoneyMessageManager.Push(message);
		}

		internal void PushWarningNotification(WarningMessage message)
		{
			mWarningMessageManager.Push(message);
		}

		#region IScreen Members

		/// <summary>
		/// Only the network shutdown is done here.
		/// </summary>
		public void CrashCloseEverything()
		{
			//destroy network systems
			ShutdownNetwork();
		}

		/// <summary>
		/// Writes to standard output, while the player and score listings go to the in-game
		/// console.
		/// </summary>
		public void PrintServerOptions()
		{
			System.Console.WriteLine("Version " + GimbalGameManager.GameVersionString);
			System.Console.WriteLine("Server Name: " + ServerOptions.Name);
			System.Console.WriteLine("MOTD: " + ServerOptions.MOTD);
			System.Console.WriteLine("Map: " + ServerOptions.Map);
			System.Console.WriteLine("Map Rotation: " + Utility.PrintMapRotation(ServerOptions.MapRotation));
			System.Console.WriteLine("Current Players: " + Players.Count);
			System.Console.WriteLine("Max Players: " + ServerOptions.MaxPlayers);
			System.Console.WriteLine("Respawns: " + ServerOptions.NumRespawns);
			System.Console.WriteLine("Respawn Delay: " + ServerOptions.RespawnDurationInSeconds + " seconds");
			System.Console.WriteLine("Round Length: " + ServerOptions.RoundDurationInMinutes + " minutes");
			System.Console.WriteLine("Game Length: " + ServerOptions.GameDurationInMinutes + " minutes");
			System.Console.WriteLine("Team Damage: " + Utility.PrintPercent(ServerOptions.TeamDamage));
			System.Console.WriteLine("Collision Damage: " + Utility.PrintPercent(ServerOptions.CollisionDamage));
			System.Console.WriteLine("Relicts: " + Utility.PrintYesNo(ServerOptions.Relicts));			
			System.Console.WriteLine("Carrier Patrols: " + Utility.PrintYesNo(ServerOptions.CarrierPatrols));
			System.Console.WriteLine("Carrier Fights Carriers: " + Utility.PrintYesNo(ServerOptions.CarrierFightsCarrier));			
			System.Console.WriteLine("Air Density: " + Utility.PrintPercent(ServerOptions.AirDensity));
			System.Console.WriteLine("Net Update Rate: " + ServerOptions.NetUpdateRate.ToString("0.0"));
		}

		/// <summary>
		/// Each collection line shows the live count and then the pending adds and removes, for
		/// example "#bullets= 10 (+2,-1)".
		/// </summary>
		public void PrintStats()
		{
			System.Console.WriteLine("fps: " + mPhysicsFPSCounter.GetReading());			
			System.Console.WriteLine("kB/s up: " + mNetUpCounter.GetAverage().ToString("0"));
			System.Console.WriteLine("kB/s down: " + mNetDownCounter.GetAverage().ToString("0"));

			System.Console.WriteLine("#players: " + Players.Count);
			System.Console.WriteLine("#vehicles= "+World.Vehicles.Count+" (+"+World.Vehicles.PendingAddCount+",-"+World.Vehicles.PendingRemoveCount+")");
			System.Console.WriteLine("#bullets= "+World.Bullets.Count+" (+"+World.Bullets.PendingAddCount+",-"+World.Bullets.PendingRemoveCount+")");
			System.Console.WriteLine("#lasers= "+World.LaserBeams.Count+" (+"+World.LaserBeams.PendingAddCount+",-"+World.LaserBeams.PendingRemoveCount+")");
			System.Console.WriteLine("#flares= "+World.Flares.Count+" (+"+World.Flares.PendingAddCount+",-"+World.Flares.PendingRemoveCount+")");
			System.Console.WriteLine("#particles= "+World.Particles.Count+" (+"+World.Particles.PendingAddCount+",-"+World.Particles.PendingRemoveCount+")");
			System.Console.WriteLine("#trails= "+World.Trails.Count+" (+"+World.Trails.PendingAddCount+",-"+World.Trails.PendingRemoveCount+")");
			System.Console.WriteLine("#glowyparticles= "+World.GlowyParticles.Count+" (+"+World.GlowyParticles.PendingAddCount+",-"+World.GlowyParticles.PendingRemoveCount+")");
			System.Console.WriteLine("#glowytrails= "+World.GlowyTrails.Count+" (+"+World.GlowyTrails.PendingAddCount+",-"+World.GlowyTrails.PendingRemoveCount+")");
			System.Console.WriteLine("#explosions= "+World.Explosions.Count+" (+"+World.Explosions.PendingAddCount+",-"+World.Explosions.PendingRemoveCount+")");
			System.Console.WriteLine("#doomed= "+World.DoomedComponents.Count+" (+"+World.DoomedComponents.PendingAddCount+",-"+World.DoomedComponents.PendingRemoveCount+")");
		}

		public void PrintPlayers()
		{
			// "No Players" is printed, but the method carries on; the loop below then has nothing
			// to print.
			if (Players.Count == 0)
			{
				GimbalGameManager.Console.Push("No Players");
			}

			// Sorting a copy leaves the order of Players unchanged. Players are sorted by team
			// number, then by ascending PlayerID.
			List<Player> sortedList = new List<Player>(Players);
			sortedList.Sort(
					delegate(Player a, Player b){
						if (a.Team.Num == b.Team.Num)
						{
							return a.PlayerID.CompareTo(b.PlayerID);
						}
						else
						{
							return a.Team.Num.CompareTo(b.Team.Num);
						} });

			foreach (Player player in sortedList)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("[" + player.PlayerID + "] ");
				sb.Append(player.Name + " ");
				if (player.IsBot == true)
				{
					sb.Append("(Bot) ");
				}
				sb.Append("[" + player.Team.DisplayName + "] ");
				// The serial needs a Soul. The IP also needs ConnectionIsReady before the
				// connection's endpoint is read.
				if (player.Soul != null)
				{
					sb.Append("Serial=" + player.Soul.SerialNumber + " ");
					if (player.ConnectionIsReady == true)
					{
						sb.Append("IP=" + player.Soul.Connection.RemoteEndpoint.Address.ToString() + " ");
					}
				}

				GimbalGameManager.Console.Push(sb.ToString());
			}
		}

		public void ForceChangeLevelFromExternal()
		{
			// Reloads the options from storage but keeps the current map.
			Maps prevMap = ServerOptions.Map;
			GimbalGameManager.ServerOptions = ServerOptions.Load();
			GimbalGameManager.ServerOptions.Map = prevMap;
			
			// The instance's options are replaced before GetNextServerOptions is evaluated for
			// RestartGame.
			ServerOptions = GimbalGameManager.ServerOptions;
			RestartGame(GetNextServerOptions());
		}

		/// <summary>
		/// Prints both team totals, then players grouped by team number.
		/// </summary>
		public void PrintScores()
		{
			GimbalGameManager.Console.Push(this.World.TeamA.DisplayName + " Points: " + this.World.TeamA.Points);
			GimbalGameManager.Console.Push(this.World.TeamB.DisplayName + " Points: " + this.World.TeamB.Points);

			if (Players.Count == 0)
			{
				GimbalGameManager.Console.Push("No Players");
			}

			List<Player> sortedList = new List<Player>(Players);
			sortedList.Sort(
					delegate(Player a, Player b){
						if (a.Team.Num == b.Team.Num)
						{
							// The comparison is negated, so within a team the highest Frags are
							// listed first.
							return -a.Frags.CompareTo(b.Frags);
						}
						else
						{
							return a.Team.Num.CompareTo(b.Team.Num);
						} });

			foreach (Player player in sortedList)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("[" + player.PlayerID + "] ");
				sb.Append(player.Name + " ");
				if (player.IsBot == true)
				{
					sb.Append("(Bot) ");
				}
				sb.Append("[" + player.Team.DisplayName + "] ");
				sb.Append("Frags=" + player.Frags + " ");
				sb.Append("Deaths=" + player.Deaths + " ");
				// Money is printed with a "T" suffix.
				sb.Append("Money=" + player.Money + "T ");

				GimbalGameManager.Console.Push(sb.ToString());
			}

			GimbalGameManager.Console.Push("Round time remaining: " + mGameLogicHandler.RoundTimeLeftInSeconds + "s");
			GimbalGameManager.Console.Push("Game time remaining: " + mGameLogicHandler.GameTimeLeftInSeconds + "s");
		}

		/// <summary>
		/// A player matches on an exact PlayerID string, an exact serial string (only when Soul is
		/// set), or a case-insensitive name. The first match in Players order is banned; if nothing
		/// matches, nothing happens.
		/// </summary>
		public void Ban(string nameOrIdOrSerial)
		{
			foreach (Player player in Players)
			{
				if (string.Compare(player.PlayerID.ToString(), nameOrIdOrSerial) == 0 || 
					(player.Soul != null && string.Compare(player.Soul.SerialNumber.ToString(), nameOrIdOrSerial) == 0) ||
					string.Compare(player.Name, nameOrIdOrSerial, true) == 0)
				{
					Ban banParams = new Ban();

					// The IP is recorded only when the connection is ready. Otherwise banParams
					// keeps its default IP.
					if (player.ConnectionIsReady == true && player.Soul != null)
					{
						banParams.IP = player.Soul.Connection.RemoteEndpoint.Address.ToString();
					}

					if (player.Soul != null)
					{
						banParams.SerialNumber = player.Soul.SerialNumber;
					}
					banParams.Reason = "Ban From Standalone Server Console";
					BanPlayer(player, banParams);
					// Returns right after the ban, so the loop does not continue over Players once
					// that player has been dropped.
					return;
				}
			}
		}

		/// <summary>
		/// Uses the same matching rules as Ban and kicks the first player that matches.
		/// </summary>
		public void Kick(string nameOrIdOrSerial)
		{
			foreach (Player player in Players)
			{
				if (string.Compare(player.PlayerID.ToString(), nameOrIdOrSerial) == 0 || 
					(player.Soul != null && string.Compare(player.Soul.SerialNumber.ToString(), nameOrIdOrSerial) == 0) ||
					string.Compare(player.Name, nameOrIdOrSerial, true) == 0)
				{
					KickPlayer(player);
					return;
				}
			}
		}

		#endregion

		/// <summary>
		/// Counts players whose IsBot is false.
		/// </summary>
		internal int CountHumans()
		{
			int count=0;

			foreach (Player player in Players)
			{
				if (player.IsBot == false)
				{
					count++;
				}
			}

			return count;
		}
	}

	/// <summary>
	/// Tracks one vehicle being passed from a source player: the sequence byte, the retry count and
	/// timing, whether it succeeded, and a copy of the request.
	/// </summary>
	public class VehicleTransfer
	{
		public Player SourcePlayer;
		public byte Seq;
		public Guid VehicleGuid;
		public TimeSpan LastAttemptedTime;
		public int NumAttempts;
		public bool Successful = false;
		public VehicleDissemMessageRequest RequestCopy;

		/// <summary>
		/// Two transfers are equal when they have the same SourcePlayer reference and VehicleGuid.
		/// Seq, the attempt fields and Successful are not compared, so a retried transfer matches
		/// its earlier entry.
		/// </summary>
		public override bool Equals(object obj)
		{
			VehicleTransfer asVehicleTransferObj = obj as VehicleTransfer;

			if (asVehicleTransferObj == null)
			{
				return false;
			}

			return 	(this.SourcePlayer == asVehicleTransferObj.SourcePlayer &&
					this.VehicleGuid == asVehicleTransferObj.VehicleGuid);
		}

		public override int GetHashCode()
		{
			// Equal transfers share the player and GUID, so they get the same hash. SourcePlayer
			// must be set before hashing because its PlayerID is read. The int addition is
			// unchecked by default and wraps on overflow.
			return this.SourcePlayer.PlayerID + this.VehicleGuid.GetHashCode();
		}
	};

	/// <summary>
	/// Pairs a vehicle with the time of its last attempt and a sequence byte.
	/// </summary>
	public class VehicleChange
	{
		public Vehicle Vehicle;
		public TimeSpan LastAttemptedTime;

		public byte Seq;
	}

	/// <summary>
	/// Holds timing for smoothing networked physics. IsBotched starts false.
	/// </summary>
	public class NetPhysSmoothing
	{
		public TimeSpan LastUpdate;

		public TimeSpan DiscrepancyT;
		public TimeSpan ServerDeltaT;
		public TimeSpan LocalDeltaT;
		public bool IsBotched = false;
	}

	/// <summary>
	/// Holds when the last update happened, a Progress value starting at 0, and whether an update
	/// is due to be sent.
	/// </summary>
	public class NetPhysUpdateTracking
	{
		public TimeSpan LastUpdate;
		public float Progress = 0f;

		public bool ReadyToSendUpdate;
	}
}
