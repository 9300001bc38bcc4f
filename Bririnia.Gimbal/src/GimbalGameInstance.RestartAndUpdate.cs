/*
 * Rebuilds and advances the running match. ReloadGame resets the current world in place, while
 * RestartGame (host) and RestartGameClient (client) build a new world for the options' map, put
 * every player on the spectator team and restart the round. The host sends each ready connection a
 * GameRestartMessage, and the client rebuilds from that data with the same seed and team numbers.
 * A loading screen calls these through the typeless WaitCallback wrappers, with LoadIsComplete
 * false until the restart finishes. ScreenUpdate then runs each frame: inputs, physics, teams,
 * game logic, visibility, HUD, network and sound cues.
 */
#region Using Statements
using System;
using System.Threading;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Bririnia.Crude;
using Bririnia.Gimbal.Parts;
using Lidgren.Network;
#endregion

namespace Bririnia.Gimbal
{
	public sealed partial class GimbalGameInstance : IScreen
	{
		#region methods

		/// <summary>
		/// Resets the current world in place instead of loading a new map. The client's vehicle is
		/// a fresh copy of mForcedClientVehiclePrototype when one is set, otherwise of the cached
		/// vehicle for ClientOptions.VehicleID, and the client always joins TeamA.
		/// </summary>
		internal void ReloadGame()
		{
            GimbalGameManager.ScreenManager.ClearMinorGameScreens();
			StopSounds();

			this.World.Clear();
			this.World.SetupTeams();
			this.World.ResetIDCountersForGame();

			this.GameLogicHandler = new GameLogicHandler(this);

			// The true flag here and in ResetRound differs from the false passed by both full
			// restarts.
			this.GameLogicHandler.RestartRound(Utility.Random.Next_i(), true);

			if (mForcedClientVehiclePrototype == null)
				this.World.ClientPlayer.AssignPrimaryVehicle(GimbalGameManager.VehicleCache.GetVehicle(GimbalGameManager.ClientOptions.VehicleID).DuplicateMeFromBluePrints(false));
			else
				this.World.ClientPlayer.AssignPrimaryVehicle(mForcedClientVehiclePrototype.DuplicateMeFromBluePrints(false));
			
			this.World.ClientPlayer.Team = this.World.TeamA;
			this.World.IntroduceNewPlayer(this.World.ClientPlayer, PlayerType.Contestant, true);
		
            // Content loads only after the client player and vehicle are in the world, and the HUD
            // is pointed at the new vehicle afterwards.
            this.World.LoadContent();
			this.World.Camera.ResetCam();

			this.HUD.Vehicle = this.World.ClientPlayer.PrimaryVehicle;

			this.Chat.Clear();
			mMoneyMessageManager.Clear();
			mWarningMessageManager.Clear();
		}
	
		internal void StartNextGameWithLoadingScreen()
		{
			// Headless instances skip the loading screen and change level directly.
			if (GimbalGameManager.Headless)
			{
				ForceChangeLevelFromExternal();
				return;
			}

			ServerOptions nextOptions = GetNextServerOptions();

			// Clearing the flag makes ScreenUpdate return early until RestartGame sets
			// mLoadIsComplete at its end.
			LoadIsComplete = false;
			HeavyLoadingScreen newScreen = new HeavyLoadingScreen(this, new WaitCallback(RestartGameTypelessCallback), nextOptions);
			GimbalGameManager.ScreenManager.DeferredSwap(this, newScreen);
		}
	
		internal void RestartGameTypelessCallback(object newServerOptions)
		{
			// The loading screen passes its options as an object, so they are cast back to
			// ServerOptions here.
			this.RestartGame(newServerOptions as ServerOptions);
		}

		internal void RestartGame(ServerOptions newServerOptions)
		{
			// Players whose soul is not fully synced are collected first and dropped in a second
			// loop, so DropPlayer runs outside the enumeration of Players.
			List<Player> unsyncedPlayers = new List<Player>();
			foreach (Player p in this.Players)
				if (p.IsClientPlayer == false && p.Soul != null && p.Soul.SyncState != SoulSynchState.E_FullySynced)
					unsyncedPlayers.Add(p);
			
			foreach (Player p in unsyncedPlayers)
				DropPlayer(p);
			
			Player player = this.World.ClientPlayer;
			GimbalGameManager.ScreenManager.ClearMinorGameScreens();

			this.ServerOptions = newServerOptions;
			StopSounds();

			this.World = World.GetWorld(this, ServerOptions.Map);
			// Air density scales the option by 1.7; an option of 1 gives 1.7.
			this.World.AirDensity = 1.7f * ServerOptions.AirDensity;
			
			this.World.SetupTeams();
			this.World.ClientPlayer = player;

			// Bots are removed here and, on the host, recreated by AddBots after the round
			// restarts, so bots from the old game never reach the new world.
			this.Players.RemoveAll(item => item.IsBot);

			// all players go onto the spectator team until they spawn.
			foreach (Player player1 in this.Players)
			{
				player1.Team = this.World.TeamSpectators;
				player1.ResetScore();

				if (player1.IsClientPlayer == true)
					this.World.ClientPlayer = player1;

				this.World.IntroduceNewPlayer(player1, PlayerType.Contestant, true);
			}

			this.HUD.World = this.World;
			
			this.GameLogicHandler = new GameLogicHandler(this);
			this.World.LoadContent();
			
			// The seed is kept because it goes into every GameRestartMessage, so clients restart
			// the round with the same value.
			int randomSeed = Utility.Random.Next_i();
			this.GameLogicHandler.RestartRound(randomSeed, false);

			if (IsGameHost)
				AddBots();

			// One bot list is built once and shared by every outgoing message.
			List<PlayerNetData> botData = new List<PlayerNetData>();
			foreach (Player bot in this.Players)
				if (bot.IsBot)
					botData.Add(SetDataFromPlayer(bot));

			this.Chat.Clear();
			mMoneyMessageManager.Clear();
			mWarningMessageManager.Clear();

			WelcomeScreen_Callback(this, new EventArgs());

			foreach (Player p in this.Players)
			{
				if (p.ConnectionIsReadyForStream)
				{
					// Each ready connection gets its own message. BotVehicles lists only the other
					// players' bot prototypes whose GUID is not already in that recipient's
					// KnownVehicles.
					GameRestartData data = new GameRestartData(this.ServerOptions, this.World.TeamA.Num, this.World.TeamB.Num, randomSeed, botData);

					data.BotVehicles = new List<Vehicle>();
					foreach (Player otherP in this.Players)
						if (p != otherP)
							if (otherP.IsBot)
								if (otherP.RespawnPrototype != null)
									if (p.Soul.KnownVehicles.Contains(otherP.RespawnPrototypeGuid) == false)
										data.BotVehicles.Add(otherP.RespawnPrototype);

					mNetServer.SendMessage(new GameRestartMessage(data), p.Soul.Connection);
				}
			}

			// Set last, so ScreenUpdate resumes only after the world, bots and messages are in
			// place.
			this.mLoadIsComplete = true;
		}
	
		internal void RestartGameTypelessCallbackClient(object inData)
		{
			this.RestartGameClient(inData as GameRestartData);
		}

		internal void RestartGameClient(GameRestartData inData)
		{
			GimbalGameManager.ScreenManager.ClearMinorGameScreens();

			// Options come from the host, and FixMothershipArmor must run after this assignment
			// because it reads CarrierArmor.
			this.ServerOptions = inData.ServerOptions;

			FixMothershipArmor();

			StopSounds();

			this.World = World.GetWorld(this, ServerOptions.Map);
			this.World.AirDensity = 1.7f * ServerOptions.AirDensity;

			// Team numbers come from the host's message.
			this.World.SetupTeams(inData.TeamNumA, inData.TeamNumB);

			// Bots are rebuilt below from inData.Bots instead of kept locally.
			Players.RemoveAll(item => item.IsBot);

			// all players go onto the spectator team until they spawn.
			foreach (Player player1 in this.Players)
			{
				player1.Team = this.World.TeamSpectators;
				player1.ResetScore();

				if (player1.IsClientPlayer == true)
					this.World.ClientPlayer = player1;

				this.World.IntroduceNewPlayer(player1, PlayerType.Contestant, true);
			}

			this.HUD.World = this.World;

			this.GameLogicHandler = new GameLogicHandler(this);

			// Uses the host's seed, so both sides start the round from the same value.
			this.GameLogicHandler.RestartRound(inData.RandomSeed, false);

			this.World.LoadContent();

			// Bot prototypes go into the cache before the bots that use them are integrated.
			foreach (Vehicle prototype in inData.BotVehicles)
				CheckAddVehicleToCache(prototype);

			foreach (PlayerNetData netData in inData.Bots)
			{
				Player p  = IntegrateNewPlayerFromData(netData);
				AddNewPlayerToWorld(p);
				// The host's PlayerID is written after the player is added to the world and
				// overrides any ID given while adding.
				p.PlayerID = netData.PlayerID;
			}

			this.Chat.Clear();
			mMoneyMessageManager.Clear();
			mWarningMessageManager.Clear();

			WelcomeScreen_Callback(this, new EventArgs());

			mLoadIsComplete = true;
		}

		/// <summary>
		/// When Mothership.Data is null, a throwaway Mothership is built and its StaticData read
		/// before the hit points are written; the next line writes through Data with no second null
		/// check. CarrierArmor 2 gives 64000 hit points.
		/// </summary>
		private void FixMothershipArmor()
		{
			if (Mothership.Data == null)
				new Mothership().StaticData.ToString();
			Mothership.Data.MaxHitPoints = 32000 * this.ServerOptions.CarrierArmor;
		}

		/// <summary>
		/// Copies the current options and moves Map one step along MapRotation; an empty rotation
		/// keeps the same map.
		/// </summary>
		internal ServerOptions GetNextServerOptions()
		{
			ServerOptions nextOptions;
			nextOptions = new ServerOptions(ServerOptions);
			if (ServerOptions.MapRotation.Count > 0)
			{
				// A map missing from the rotation gives -1, so index + 1 is 0 and the first entry
				// is chosen.
				int index = ServerOptions.MapRotation.FindIndex(item => item == ServerOptions.Map);
				int nextIndex = Utility.Wrap(index + 1, 0, ServerOptions.MapRotation.Count - 1);

				nextOptions.Map = ServerOptions.MapRotation[nextIndex];
			}
			return nextOptions;
		}

		internal void ResetRound()
		{
			this.GameLogicHandler.RestartRound(Utility.Random.Next_i(), true);
		}

		#endregion

		#region rendering

		public void ScreenUpdate(GameTime gameTime)
		{
			mLocalGameTime = gameTime;
            // Timing starts before the load check, and the elapsed time is recorded at the end of
            // the method.
            mThreadStopwatches[mMainThreadIDA].Reset();
            mThreadStopwatches[mMainThreadIDA].Start();
			if (LoadIsComplete == false)
				return;

			mHangarButton.Hide = (!World.ClientPlayer.PrimaryVehicle.Alive || World is FlightTestWorld);
            mScoresButton.Hide = (World is FlightTestWorld);

			mJoinGameButton.Hide = !(World.ClientPlayer.IsOnSpectatorTeam && GimbalGameManager.ScreenManager.TopScreen == this);

			if (World.ClientPlayer.Soul.InputData != null)
			{
				World.ClientPlayer.Soul.InputData.IsBuilding = (GimbalGameManager.ScreenManager.TopScreen is HangarScreen || GimbalGameManager.ScreenManager.TopScreen is DesignerScreen);
				World.ClientPlayer.IsBuilding = World.ClientPlayer.Soul.InputData.IsBuilding;
			}

			// this is run on both the server and clients.
			if (IsFadingIn == false)
			{
				if (IsGameHost == true)
				{
					// Only the host applies every player's input. The mouse target is rebuilt in
					// world coordinates as the cockpit position plus the soul's stored offset.
					foreach (Player p in this.Players)
						if (p.Soul != null)
							if (p.Soul.InputData != null)
							{
								Vector2 adjustedMouseLocation = p.PrimaryVehicle.CoreComponent.AbsoluteCockpitPosition + p.Soul.MouseOffsetFromVehicleInWorldCoords;
								p.ApplyInputs(p.Soul.InputData.KeyboardState, p.Soul.InputData.BririniaPadState, adjustedMouseLocation, p.Soul.InputData.MouseState);
								mToolTipOverlay.HandleInput(gameTime, p.Soul.InputData.KeyboardState, p.Soul.InputData.BririniaPadState, p.Soul.InputData.MouseState);
							}
				}
				else
				{
					// Clients apply only their own input, and only for tooltips, with a zero mouse
					// position.
					Player p = this.World.ClientPlayer;

					if (p.Soul.InputData != null)
						this.World.ClientPlayer.PrimaryVehicle.CoreComponent.ApplyInputsJustForToolTips(p.Soul.InputData.KeyboardState, p.Soul.InputData.BririniaPadState, Vector2.Zero, p.Soul.InputData.MouseState);
				}
			}

			foreach (IGUIControl control in mControls)
				control.Update(gameTime);

            // The client option picks which of the two physics routines runs this frame.
            if (GimbalGameManager.ClientOptions.AltThreadingModel)
                DoPhysics2(gameTime);
            else
                DoPhysics(gameTime);
			
			this.World.TeamA.Update(gameTime);
			this.World.TeamB.Update(gameTime);
			this.World.TeamSpectators.Update(gameTime);
			this.World.TeamNature.Update(gameTime);
			this.World.DoAntiAirSites(gameTime);
			
			this.GameLogicHandler.Update(gameTime);

			this.World.DoDockingsAndInsertions(gameTime);
			
			ComputeVisibilitiesForClient();

			this.Chat.Update(gameTime);

			if (GimbalGameManager.Headless == false)
			{
				mToolTipOverlay.Update(gameTime);
				mToolTipOverlay.Hide = !GimbalGameManager.ClientOptions.ToolTips || !World.ClientPlayer.PrimaryVehicle.Alive || World.ClientPlayer.PrimaryVehicle.IsOnInsertionVehicle;

				mMoneyMessageManager.Update(gameTime);
				mWarningMessageManager.Update(gameTime);

				this.HUD.Vehicle = this.World.ClientPlayer.PrimaryVehicle;
				this.HUD.World = this.World;
				this.HUD.Update(gameTime);
			}

			bool chatting;
			// A player counts as chatting while any team or game chat message from them is still
			// in mChat.Messages.
			foreach (Player p in Players)
			{
				chatting = false;
				foreach (ChatMessage m in mChat.Messages)
					if (p == m.SourcePlayer)
						if (m.MessageType == MessageType.TeamChat || m.MessageType == MessageType.GameChat)
						{
							chatting = true;
							break;
						}
				p.HasChattedRecently = chatting;
			}

			mSpectatingLabel.Hide = !IsSpectating;
			if (IsSpectating == true)
			{
				// The label reads "Free Camera" unless the camera has a target. For a secondary
				// vehicle the target's display name follows the owner's name.
				mSpectatingLabel.Text = "Free Camera";
				if (World.Camera.Target != null)
				{
					if (World.Camera.Target.OwnerVehicle.IsPrimaryVehicle)
						mSpectatingLabel.Text = "Watching " + World.Camera.Target.OwnerPlayer.Name;
					else
						mSpectatingLabel.Text = "Watching " + World.Camera.Target.OwnerPlayer.Name + "'s " + World.Camera.Target.StaticData.DisplayName;
				}
			}

			if (!World.ClientPlayer.PrimaryVehicle.Alive)
				DeScope();

			this.World.Camera.NorthAngle = this.World.ClientPlayer.Team.NorthAngle;
			this.World.Camera.ScreenCenter = Utility.ScreenCenter;

			DoNetwork(gameTime);
			
			
			if (GimbalGameManager.ClientOptions.MusicOn && GimbalGameManager.ClientOptions.SoundOn && ServerOptions.Map != Maps.FlightTest)
			{
				// Cues restart only when missing or stopped, so calling this every frame does not
				// stack copies. The scope hum and wind song cues replace each other as scoping
				// changes.
				if (mMusic == null || mMusic.IsStopped)
					mMusic = GimbalGameManager.SoundManager.PlayMusic("silence");
			}
			else
			{
				GimbalGameManager.SoundManager.Stop(mMusic);
			}
			
			if (World.Camera.IsScoped)
			{
				if (mScopeHumCue == null || mScopeHumCue.IsStopped)
					mScopeHumCue = GimbalGameManager.SoundManager.Play("scope_hum");

				GimbalGameManager.SoundManager.Stop(mWindSongCue);
			}
			else
			{
				GimbalGameManager.SoundManager.Stop(mScopeHumCue);

				if (mWindSongCue == null || mWindSongCue.IsStopped)
					mWindSongCue = GimbalGameManager.SoundManager.Play("wind_song");
			}

            mThreadStopwatches[mMainThreadIDA].Stop();
            mThreadDuration[mMainThreadIDA].PackNewValue((float)mThreadStopwatches[mMainThreadIDA].Elapsed.TotalMilliseconds);
			mFrameNumber++;
		}

		/// <summary>
		/// Sets how visible each vehicle is to the client player. With no primary vehicle or a dead
		/// one, every vehicle is fully visible.
		/// </summary>
		private void ComputeVisibilitiesForClient()
		{
			if( this.World.ClientPlayer.PrimaryVehicle == null ) { foreach( Vehicle veh in this.World.Vehicles ) { veh.Visibility = 1f; } return; }
			else if( !this.World.ClientPlayer.PrimaryVehicle.Alive )
			{
				Vehicle v = this.World.ClientPlayer.PrimaryVehicle;
				v.Visibility = 1f;
				foreach( Vehicle veh in this.World.Vehicles ) { veh.Visibility = 1f; }
				return;
			}

			Vehicle myVeh = this.World.ClientPlayer.PrimaryVehicle;
			myVeh.Visibility = 1f;
			if( myVeh.Alive )
			{
				foreach( Vehicle veh in this.World.Vehicles )
				{
					// Missiles, own and team vehicles, huge objects, insertion vehicles, their
					// passengers and owners flagged Bojangles stay fully visible.
					if( veh.CoreComponent.IsMissile || veh.OwnerPlayer == this.World.ClientPlayer || veh.OwnerPlayer.Team == this.World.ClientPlayer.Team || veh.ClippingType == ClippingType.HugeObject || veh.IsOnInsertionVehicle || veh.IsInsertionVehicle || veh.OwnerPlayer.Bojangles )
					{
						veh.Visibility = 1f;
						continue;
					}
					else
					{
						float maxSeeDistance = 2000;
						Vector2 delta = veh.CoreComponent.AbsolutePosition - this.World.ClientPlayer.PrimaryVehicle.CoreComponent.AbsolutePosition;
						float distance = delta.Length();

						// Visibility fades linearly over the last 600 units before 2000. At
						// distance 1700 it is (2000 - 1700) / 600 = 0.5; 1400 or closer clamps to
						// 1, and 2000 or beyond clamps to 0.
						float fadedVisibility = (maxSeeDistance - distance) / 600;
						fadedVisibility = MathHelper.Clamp(fadedVisibility, 0, 1);
						veh.Visibility = fadedVisibility;
					}
				}

				// The team's known-enemy data is read under its instance lock.
				lock( myVeh.OwnerPlayer.Team.SensorData.InstanceLock )
					myVeh.ComputeVisibility(myVeh.OwnerPlayer.Team.SensorData.KnownEnemies);
			}
		}

		#endregion
	}
}
