/*
 * Builds the game session when the screen loads, moves each frame's network traffic for host and
 * client, and serves the host side of the join handshake. On load, a host sets up teams and a
 * round itself. A client instead runs a fixed chain of blocking requests (team numbers, player
 * sync, vehicle dissemination, player join, full vehicle state), moving its soul's SyncState from
 * A to E and throwing if any reply is missing. DoNetwork pumps the server or client, sends updates
 * limited by gates, drops disconnected players and computes traffic rates. The handlers let the
 * host admit a connection as a spectator, integrate and announce players, and check, cache and fan
 * out vehicles.
 */
using System;
using System.Collections.Generic;
using Bririnia.Crude;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Bririnia.Gimbal {
	public sealed partial class GimbalGameInstance : IScreen {
		#region Overrides
		public void ScreenLoadContent() {
			mCPUName = Utility.GetCPUName();
			mGPUName = Utility.GetGPUName();
			// The world is created first because teams, the HUD, the game logic handler and the
			// client player are all attached to it.
			World = World.GetWorld(this, ServerOptions.Map);
			// Scales a base density of 1.7 by the server option; an option of 2.0 gives 3.4.
			World.AirDensity = 1.7f * ServerOptions.AirDensity;
			// The host picks team numbers itself, while a client asks the server so both sides
			// resolve the same team numbers.
			if (IsGameHost) {
				World.SetupTeams();
			}
			else {
				// Blocks for up to BlockingRequestTimeoutInSeconds; a null result counts as no
				// answer and aborts loading.
				TeamNumsMessageResponseData teamNums = (TeamNumsMessageResponseData)mNetClient.SendBlockingRequest(new TeamNumsMessageRequest(), BlockingRequestTimeoutInSeconds);
				if (teamNums == null) {
					throw new Exception("Server did not respond");
				}
				World.SetupTeams(teamNums.TeamNumA, teamNums.TeamNumB);
			}
			HUD = new HUD();
			HUD.World = World;
			GameLogicHandler = new GameLogicHandler(this);
			if (IsGameHost) {
				// Only the host starts a round, seeded with a random number.
				GameLogicHandler.RestartRound(Utility.Random.Next_i(), false);
			}
			// The local soul has no connection. The disconnect scan in DoNetwork needs a non-null
			// Connection, so it never drops the local player.
			Soul mySoul = new Soul();
			mySoul.Connection = null;
			mySoul.ConnectedTime = DateTime.Now;
			mySoul.SerialNumber = GimbalGameManager.ClientOptions.SerialNumber;
			mySoul.SyncState = SoulSynchState.A_NoSync;
			// In the flight test world the local player starts on team A; everywhere else they
			// start among the spectators.
			if (World is FlightTestWorld) {
				World.ClientPlayer = new Player(World.TeamA, mySoul);
			}
			else {
				World.ClientPlayer = new Player(World.TeamSpectators, mySoul);
			}
			World.ClientPlayer.Name = GimbalGameManager.ClientOptions.PlayerName;
			World.ClientPlayer.Gender = GimbalGameManager.ClientOptions.PlayerGender;
			World.ClientPlayer.Money = GimbalGameManager.ClientOptions.Money;
			World.ClientPlayer.BonusCount = GimbalGameManager.ClientOptions.BonusCount;
			World.ClientPlayer.IsDemo = GimbalGameManager.IsDemo;
			// A forced prototype wins. Otherwise the cached vehicle chosen in client options is
			// duplicated. If that ID is not cached, a placeholder with an AirStabber core is
			// built, so the player always gets a primary vehicle.
			if (mForcedClientVehiclePrototype == null) {
				if (GimbalGameManager.VehicleCache.Exists(GimbalGameManager.ClientOptions.VehicleID)) {
					World.ClientPlayer.AssignPrimaryVehicle(GimbalGameManager.VehicleCache.GetVehicle(GimbalGameManager.ClientOptions.VehicleID).DuplicateMeFromBluePrints(false));
				}
				else {
					Vehicle dummy = new Vehicle("blah", World.ClientPlayer, ClippingType.ActiveVehicle);
					dummy.AssignCoreComponent(new Parts.AirStabber());
					World.ClientPlayer.AssignPrimaryVehicle(dummy);
				}
			}
			else {
				World.ClientPlayer.AssignPrimaryVehicle(mForcedClientVehiclePrototype.DuplicateMeFromBluePrints(false));
			}
			World.IntroduceNewPlayer(World.ClientPlayer, PlayerType.Contestant, true);
			// Records the respawn prototype's GUID, which SetDataFromPlayer sends as PrototypeGuid
			// so other machines can look the vehicle up in their caches.
			World.ClientPlayer.RespawnPrototypeGuid = World.ClientPlayer.RespawnPrototype.VehicleGuid;
			if (IsGameClient) {
				World.ClientPlayer.PlayerID = mAssignedPlayerID;
			}
			World.LoadContent();
			if (IsGameHost) {
				AddBots();
			}
			else {
				// Client sync chain. Each step must succeed before the next, and SyncState records
				// how far it got. Any null or failed reply throws, so a partly synced client never
				// reaches the game loop.
				PlayerNetData myPlayerData = SetDataFromPlayer(World.ClientPlayer);
				// Sends every cached vehicle GUID. On the host, IntegrateNewPlayerFromData merges
				// these into the soul's known vehicles, and CreateNewVehicleTransfer skips peers
				// whose soul already knows a GUID.
				myPlayerData.KnownVehicles = GimbalGameManager.VehicleCache.GetGuidList();
				ServerPlayerSyncResponseData serverPlayerSyncResponse = (ServerPlayerSyncResponseData)mNetClient.SendBlockingRequest(new ServerPlayerSyncRequest(myPlayerData), BlockingRequestTimeoutInSeconds);
				if (serverPlayerSyncResponse == null || serverPlayerSyncResponse.Success == false) {
					throw new Exception("Unable to sync.");
				}
				World.ClientPlayer.Soul.SyncState = SoulSynchState.B_PlayerSyncedWithServer;
				GimbalGameManager.Console.Push("Player synced with server.");
				// Sends the chosen prototype. The host prices it and may drop this player if it is
				// over budget.
				Vehicle myPrototype = GimbalGameManager.VehicleCache.GetVehicle(GimbalGameManager.ClientOptions.VehicleID);
				VehicleDissemData data = new VehicleDissemData(myPrototype);
				VehicleDissemReplyData vehicleDissemReply = (VehicleDissemReplyData)mNetClient.SendBlockingRequest(new VehicleDissemMessageRequest(data), BlockingRequestTimeoutInSeconds);
				if (vehicleDissemReply == null || vehicleDissemReply.Success == false) {
					throw new Exception("Unable to sync.");
				}
				foreach (Vehicle prototype in vehicleDissemReply.Vehicles) {
					CheckAddVehicleToCache(prototype);
				}
				World.ClientPlayer.Soul.SyncState = SoulSynchState.C_VehicleSynced;
				GimbalGameManager.Console.Push("Vehicle sync complete.");
				// The reply lists the players the host reports. Each one's prototype must already
				// be in the local cache, which is why vehicle sync runs first. A missing prototype
				// aborts the join.
				List<PlayerNetData> network_playerlist = (List<PlayerNetData>)mNetClient.SendBlockingRequest(new PlayerJoinRequest(), BlockingRequestTimeoutInSeconds);
				if (network_playerlist == null) {
					throw new Exception("Unable to sync.");
				}
				foreach (PlayerNetData newPlayerData in network_playerlist) {
					Player newPlayer = IntegrateNewPlayerFromData(newPlayerData);
					Vehicle newPrototype = GimbalGameManager.VehicleCache.GetVehicle(newPlayer.RespawnPrototypeGuid);
					if (newPrototype == null) {
						throw new Exception("Join collision. Please retry.");
					}
					AddNewPlayerToWorld(newPlayer);
					// The ID from the host is set after AddNewPlayerToWorld, so it is the value
					// that remains whatever the world assigns during introduction.
					newPlayer.PlayerID = newPlayerData.PlayerID;
				}
				World.ClientPlayer.Soul.SyncState = SoulSynchState.D_PlayerSyncedWithEveryone;
				GimbalGameManager.Console.Push("Player synced with everyone.");
				// Full vehicle states arrive after players exist, so each state can be matched to
				// an owner already in the world.
				List<VehicleFullStateData> fullStates = (List<VehicleFullStateData>)mNetClient.SendBlockingRequest(new VehicleFullStateRequest(), BlockingRequestTimeoutInSeconds);
				if (fullStates == null) {
					throw new Exception("Unable to sync.");
				}
				Player owner;
				Vehicle vehicle;
				foreach (VehicleFullStateData fullstate in fullStates) {
					// The owner is looked up by ID among players first, then among existing
					// vehicles' owners.
					owner = GetPlayerByIDFromPlayers(fullstate.PlayerID);
					if (owner == null) {
						owner = GetPlayerByIDFromVehicles(fullstate.PlayerID);
					}
					vehicle = fullstate.Vehicle;
					// With no known owner, a bare player is built on the state's team, given this
					// vehicle if it is primary, and introduced as a mothership player or as a
					// plain vehicle.
					if (owner == null) {
						if (owner == null) {
							owner = new Player(World.ResolveTeam(fullstate.TeamNum));
							owner.Name = fullstate.PlayerName;
						}
						if (fullstate.IsPrimaryVehicle) {
							owner.AssignPrimaryVehicle(vehicle);
						}
						if (fullstate.IsMothership) {
							FixMothershipArmor();
							World.IntroduceMothershipPlayer(owner, false);
						}
						else {
							World.IntroduceNewVehicle(vehicle, false);
						}
						owner.PlayerID = fullstate.PlayerID;
					}
					else if (fullstate.IsPrimaryVehicle) {
						owner.AssignPrimaryVehicle(vehicle);
						World.Vehicles.Add(vehicle);
						vehicle.IntroduceToWorld(World, false);
						if (fullstate.PrototypeOverride != null) {
							owner.PrimaryVehicle.SolidifyRepairPrototype(fullstate.PrototypeOverride);
						}
						else {
							owner.PrimaryVehicle.SolidifyRepairPrototype(owner.RespawnPrototype);
						}
					}
					else {
						World.IntroduceNewVehicle(vehicle, false);
					}
					// World ID and owner are set on every branch, including the mothership branch
					// that introduces the player rather than the vehicle.
					vehicle.VehicleWorldID = fullstate.VehicleID;
					vehicle.OwnerPlayer = owner;
				}
				World.ClientPlayer.Soul.SyncState = SoulSynchState.E_FullySynced;
				GimbalGameManager.Console.Push("World sync complete.");
			}
			World.Camera.ScreenCenter = Utility.ScreenCenter;
			World.Camera.TriggerFadeIn();
			mGenericFont = Utility.LoadFont("colinsfont");
			mTimeFont = Utility.LoadFont("QuartzMS");
			mSmallFont = Utility.LoadFont("smallfont");
			mMoneyFont = Utility.LoadFont("moirehuge");
			mWarningFont = Utility.LoadFont("moirebig");
			mCrossHairTexture = Utility.LoadTexture("mouse_crosshair");
			mScreenDarknessTexture = Utility.LoadTexture("screendarkness");
			mVehicleHighlightTexture = Utility.LoadTexture("vehicle_highlight");
			mBlackTexture = Utility.LoadTexture("black");
			mWhiteTexture = Utility.LoadTexture("white");
			mPlaidTexture = Utility.LoadTexture("plaid");
			mTeamIndicatorMothershipTexture = Utility.LoadTexture("team_indicator_mothership");
			mRespawnsBackdrop = new StretchyBox("fourpx_round_box");
			mExtraShipTexture = Utility.LoadTexture("extra_ship");
			mExtraShipPlusTexture = Utility.LoadTexture("extra_ship_plus");
			mRespawnsBackdrop.LoadContent();
			// Admin buttons appear only for a host off the flight test map. They are laid out from
			// ScreenW - 537, and each x offset is the previous width plus 8: 134+8=142, then
			// 142+110+8=260. At a 1280 wide screen the buttons sit at x=743, 885 and 1003.
			if (IsGameHost && ServerOptions.Map != Maps.FlightTest) {
				int baseX = Utility.ScreenW - 537;
				int baseY = 10;
				mAdminButton = new Button(new Vector2(baseX, baseY), new Vector2(134f, 22f), false, "thinbutton");
				mAdminButton.Label = "Change Map";
				mAdminButton.LabelColor = Color.White;
				mAdminButton.OnClick += new BasicEventCallback(AdminButtonCallback);
				mControls.Add(mAdminButton);
				mAdminChatButton = new Button(new Vector2(baseX + 142, baseY), new Vector2(110f, 22f), false, "thinbutton");
				mAdminChatButton.Label = "Announce";
				mAdminChatButton.LabelColor = Color.White;
				mAdminChatButton.OnClick += new BasicEventCallback(AdminChatButtonCallback);
				mControls.Add(mAdminChatButton);
				mAdminKickButton = new Button(new Vector2(baseX + 260, baseY), new Vector2(96f, 22f), false, "thinbutton");
				mAdminKickButton.Label = "Kick/Ban";
				mAdminKickButton.LabelColor = Color.White;
				mAdminKickButton.OnClick += new BasicEventCallback(AdminKickBanButtonCallback);
				mControls.Add(mAdminKickButton);
			}
			mHangarButton = new SimpleImageButton(new Vector2(91f, Utility.ScreenH - 96f), true, "heartbeat_circle", new Color(Color.Black, 10), new Color(250, 235, 174, 50));
			mHangarButton.OnClick += new BasicEventCallback(HangarButtonCallback);
			mControls.Add(mHangarButton);
			mScoresButton = new StretchyButton(new Vector2(24, 23), new Vector2(104, 4), false,
				"fourpx_round_box", new Color(0, 0, 0, 100), new Color(110, 110, 15, 100));
			mScoresButton.OnClick += new BasicEventCallback(ToggleScoreboard_Callback);
			mControls.Add(mScoresButton);
			mJoinGameButton = new SimpleImageButton(new Vector2(Utility.ScreenCenter.X, Utility.ScreenH - 18), true, "join_game_button", new Color(255, 182, 77), new Color(255, 207, 139));
			mJoinGameButton.OnClick += new BasicEventCallback(TeamScreen_Callback);
			mControls.Add(mJoinGameButton);
			mSpectatingLabel = new Label(new Vector2(Utility.ScreenCenter.X, Utility.ScreenH * DeltaDamping), 1000f, WrapMode.Unbounded, "moirebold", Color.White);
			mSpectatingLabel.CenterText = true;
			mSpectatingLabel.Shadow = true;
			mControls.Add(mSpectatingLabel);
			mTestLine.LoadContent();
			mNormalArrow = Utility.LoadTexture("normal");
			// A headless host keeps no local player in Players, so it doesn't count toward
			// MaxPlayers in HandleAuthRequest.
			if (!GimbalGameManager.Headless) {
				Players.Add(World.ClientPlayer);
			}
			LoadNetworkAssets();
			// Threads start only after every asset and control above has loaded and the load flag
			// is set.
			mLoadIsComplete = true;
			StartThreads();
			GameLogicHandler.GameState = GameState.Combat;
			WelcomeScreen_Callback(this, new EventArgs());
			mToolTipOverlay.RefreshToolTips(World.ClientPlayer.PrimaryVehicle);
			GimbalGameManager.Console.Push("Game Initialized.");
		}
		/// <summary>
		/// Runs each frame. The server and client blocks are independent checks on which net object
		/// exists, so their order doesn't matter.
		/// </summary>
		public void DoNetwork(GameTime gameTime) {
			if (mNetServer != null) {
				// Read errors are logged rather than rethrown, so a bad read doesn't stop this
				// frame's gated sends or the disconnect scan.
				try {
					mNetServer.Update();
				}
				catch (Exception ex) {
					GimbalGameManager.Console.Push("Error on net read! " + ex.GetType().ToString() + " " + ex.Message);
				}
				#region Scoreboard Update
				// Each gate limits one kind of update to its own rate; TryUseGate returns true
				// when that update is due.
				if (mNetScoreboardGate.TryUseGate(gameTime)) {
					ComputeAndSendScoreboardUpdate();
				}
				#endregion
				#region Personal Update
				if (mNetPersonalUpdateGate.TryUseGate(gameTime)) {
					CheckAndIssuePersonalUpdates();
				}
				#endregion
				#region World State
				if (mNetVehicleStateGate.TryUseGate(gameTime)) {
					// The full-state gate is only tried when a regular state send is due, so a
					// full update always goes out with a state send.
					bool sendFullUpdate = mNetVehicleFullStateGate.TryUseGate(gameTime);
					ComputeAndSendVehicleStateUpdate(gameTime, sendFullUpdate);
					ComputeAndSendAmmoUpdate();
				}
				if (mNetGameStateGate.TryUseGate(gameTime)) {
					ComputeAndSendGameStateUpdate();
				}
				#endregion
				#region Scheduled Vehicle Transfers
				if (mNetServiceVehicleTransfersGate.TryUseGate(gameTime)) {
					ServiceAllOutstandingVehicleTransfers();
				}
				#endregion
				#region Player Disconnections
				Player checkedPlayer;
				// Iterates from the end so the list can shrink during the loop without skipping
				// entries.
				for (int i = Players.Count - 1; i >= 0; i--) {
					checkedPlayer = Players[i];
					if (checkedPlayer.Soul != null && checkedPlayer.Soul.Connection != null && checkedPlayer.Soul.Connection.Status == NetConnectionStatus.Disconnected) {
						ChatSay(new ChatMessage(null, checkedPlayer.Name + " disconnected.", MessageType.SystemMessage));
						DropPlayer(checkedPlayer);
					}
				}
				#endregion
				// Queued messages from all the steps above are flushed together once per frame.
				NetServer.Server.FlushSendQueue();
			}
			if (mNetClient != null) {
				try {
					mNetClient.Update();
				}
				catch (Exception ex) {
					GimbalGameManager.Console.Push("Error on net read! " + ex.GetType().ToString() + " " + ex.Message);
				}
				// A client sends nothing until sync reaches E_FullySynced.
				if (World.ClientPlayer.Soul.SyncState == SoulSynchState.E_FullySynced) {
					#region Input
					if (mReadyForInput && World.ClientPlayer.Soul.InputData != null && mNetInputGate.TryUseGate(gameTime)) {
						// The mouse offset is sent only when it moved more than 1 world unit
						// (squared length above 1). A change of (0.6, 0.6) gives 0.72 and is not
						// sent.
						if ((World.ClientPlayer.Soul.MouseOffsetFromVehicleInWorldCoords - World.ClientPlayer.Soul.LastMouseOffsetFromVehicleInWorldCoords).LengthSquared() > 1) {
							mNetClient.SendMessage(new MouseMessage(new MouseData(World.ClientPlayer.Soul.MouseOffsetFromVehicleInWorldCoords)));
							World.ClientPlayer.Soul.LastMouseOffsetFromVehicleInWorldCoords = World.ClientPlayer.Soul.MouseOffsetFromVehicleInWorldCoords;
						}
						// Input and target data are sent only when they differ from the last
						// values sent, and the last values are updated right after each send.
						if (!World.ClientPlayer.Soul.InputData.Equals(World.ClientPlayer.Soul.LastInputData)) {
							mNetClient.SendMessage(new InputMessage(World.ClientPlayer.Soul.InputData));
							World.ClientPlayer.Soul.LastInputData = World.ClientPlayer.Soul.InputData;
						}
						if (!World.ClientPlayer.Soul.TargetData.Equals(World.ClientPlayer.Soul.LastTargetData)) {
							mNetClient.SendMessage(new TargetMessage(World.ClientPlayer.Soul.TargetData));
							World.ClientPlayer.Soul.LastTargetData = World.ClientPlayer.Soul.TargetData;
						}
					}
					if (World.ClientPlayer.Soul.InputData != null) {
						// While building, input is resent whenever the input gate opens, even if
						// it has not changed.
						if (World.ClientPlayer.Soul.InputData.IsBuilding && mNetInputGate.TryUseGate(gameTime)) {
							mNetClient.SendMessage(new InputMessage(World.ClientPlayer.Soul.InputData));
							World.ClientPlayer.Soul.LastInputData = World.ClientPlayer.Soul.InputData;
						}
					}
					#endregion
					#region Scheduled Vehicle Change
					if (mNetServiceVehicleTransfersGate.TryUseGate(gameTime)) {
						ServiceOutstandingVehicleChangeClient();
					}
					#endregion
					#region Network Disconnection Handling
					// A dropped connection clears screens above the game, closes the instance and
					// shows a dialog.
					if (mNetClient.Client.ConnectionStatus == NetConnectionStatus.Disconnected) {
						GimbalGameManager.ScreenManager.ClearEverythingOnTopOfGameScreen();
						CloseGameInstance();
						GimbalGameManager.ScreenManager.PushScreen(new Dialog("Network connection dropped."));
					}
					#endregion
				}
				NetClient.Client.FlushSendQueue();
			}
			#region Update Network Stats
			// Byte counters are cumulative, so each frame subtracts the previous totals. Sending
			// 20480 bytes over 0.5 s gives 20 KB / 0.5 = 40 KB/s.
			mNetStopwatch.Stop();
			int bytesUp = 0;
			int bytesDown = 0;
			if (IsGameHost) {
				bytesUp = mNetServer.Server.Statistics.SentBytes;
				bytesDown = mNetServer.Server.Statistics.ReceivedBytes;
			}
			else {
				bytesUp = mNetClient.Client.Statistics.SentBytes;
				bytesDown = mNetClient.Client.Statistics.ReceivedBytes;
			}
			int upDiff = bytesUp - mNetUpLastBytes;
			int downDiff = bytesDown - mNetDownLastBytes;
			float upKB = upDiff / 1024.0f;
			float downKB = downDiff / 1024.0f;
			// Converts stopwatch ticks to seconds at 10,000,000 ticks per second.
			float timeIntervalInSeconds = mNetStopwatch.ElapsedTicks / 10000000.0f;
			// A zero interval is skipped to avoid dividing by zero, but the byte totals are still
			// updated below.
			if (timeIntervalInSeconds > 0) {
				mNetUpCounter.PackNewValue(upKB / timeIntervalInSeconds);
				mNetDownCounter.PackNewValue(downKB / timeIntervalInSeconds);
			}
			mNetUpLastBytes = bytesUp;
			mNetDownLastBytes = bytesDown;
			mNetStopwatch.Reset();
			mNetStopwatch.Start();
			#endregion
		}
		#endregion

		#region Network Cargo: Handling
		private TeamNumsMessageResponseData HandleTeamNumsRequest(NetConnection sender) {
			GimbalGameManager.Console.Push("Served TeamNums response. [" + sender.RemoteEndpoint.Address.ToString() + "]");
			return new TeamNumsMessageResponseData(World.TeamA.Num, World.TeamB.Num);
		}
		private PingMessageResponseData HandlePingRequest(NetConnection sender) {
			GimbalGameManager.Console.Push("Served Ping response. [" + sender.RemoteEndpoint.Address.ToString() + "]");
			return new PingMessageResponseData(ServerOptions.Name, World.GetMapDisplayName(ServerOptions.Map), Players.Count, ServerOptions.MaxPlayers, CountHumans(), ServerOptions.BudgetCap, GimbalGameManager.GameVersion);
		}
		/// <summary>
		/// Returns a copy of the options with the password blanked, so the password is not sent
		/// out.
		/// </summary>
		private ServerOptions HandleServerOptionsRequest(NetConnection sender) {
			GimbalGameManager.Console.Push("Served ServerOptions response. [" + sender.RemoteEndpoint.Address.ToString() + "]");
			return new ServerOptions(ServerOptions){ Password = "" };
		}
		/// <summary>
		/// Players whose primary vehicle is a mothership are left out, and bots get a " (Bot)"
		/// suffix.
		/// </summary>
		private List<String> HandlePlayerListRequest(NetConnection sender) {
			GimbalGameManager.Console.Push("Served Player List response. [" + sender.RemoteEndpoint.Address.ToString() + "]");
			List<String> output = new List<String>();
			foreach (Player player in Players) {
				if (player.PrimaryVehicle.IsMothership) { continue; }
				if (player.IsBot) { output.Add(player.Name + " (Bot)"); }
				else { output.Add(player.Name); }
			}
			return output;
		}
		/// <summary>
		/// Checks run in a fixed order and the first failure returns its reason code: version 10,
		/// key 40, password 5, ban 15, full 20, same serial as host 40. A demo flag or serial
		/// number 5 skips the key check and marks the player as demo.
		/// </summary>
		private AuthMessageResponseData HandleAuthRequest(AuthMessageRequestData inData, NetConnection sender) {
			GimbalGameManager.Console.Push("Serving Auth... [" + sender.RemoteEndpoint.Address.ToString() + "]");
			Boolean failedauth = false, isdemo = false;
			if (inData.IsDemo || inData.SerialNumber == 5)
				isdemo = true;
			else
				failedauth = !Activation.KeyMatchesSerial(inData.Key, inData.SerialNumber);
			if (inData.Version != GimbalGameManager.GameVersion) {
				GimbalGameManager.Console.Push(inData.PlayerName + " is rejected. Their version=" + inData.Version);
				return new AuthMessageResponseData(false, 10, "Game server is a different version. Please upgrade to " + GimbalGameManager.GameName, 0);
			}
			else if (failedauth) {
				GimbalGameManager.Console.Push(inData.PlayerName + " is rejected. Failed auth. (" + inData.SerialNumber + ")");
				return new AuthMessageResponseData(false, 40, "Dropped.", 0);
			}
			else if (!String.IsNullOrEmpty(ServerOptions.Password) && String.Compare(ServerOptions.Password, inData.Password, false) != 0) {
				GimbalGameManager.Console.Push(inData.PlayerName + " is rejected. Bad password.");
				return new AuthMessageResponseData(false, 5, "Incorrect Password", 0);
			}
			else if (BanList.IsBanned(sender.RemoteEndpoint.Address.ToString()) || BanList.IsBanned(new Nullable<uint>(inData.SerialNumber)) || IsMasterBanned(inData.SerialNumber)) {
				GimbalGameManager.Console.Push(inData.PlayerName + " is rejected. They are banned.");
				return new AuthMessageResponseData(false, 15, "Banned", 0);
			}
			else if (Players.Count >= ServerOptions.MaxPlayers) {
				GimbalGameManager.Console.Push(inData.PlayerName + " is rejected. Server is Full. n=" + Players.Count);
				return new AuthMessageResponseData(false, 20, "Server is full", 0);
			}
			else if (inData.SerialNumber == World.ClientPlayer.Soul.SerialNumber && !GimbalGameManager.Headless) {
				GimbalGameManager.Console.Push(inData.PlayerName + " is rejected. Same SerialNumber as server. (" + inData.SerialNumber + ")");
				return new AuthMessageResponseData(false, 40, "Dropped.", 0);
			}
			Soul soul = new Soul();
			// An existing player with the same serial number is dropped so the new connection
			// takes over. This is skipped for serial 5 and for the local player.
			Player oldDude = GetPlayerBySerialNumber(inData.SerialNumber);
			if (oldDude != null && inData.SerialNumber != 5 && oldDude != World.ClientPlayer)
				DropPlayer(oldDude);
			soul.Connection = inData.Connection;
			soul.ConnectedTime = DateTime.Now;
			soul.SerialNumber = inData.SerialNumber;
			soul.SyncState = SoulSynchState.A_NoSync;
			// Admitted connections start as spectators with a new world player ID, which the
			// response returns.
			soul.Player = new Player(World.TeamSpectators, soul);
			soul.Player.Name = inData.PlayerName;
			soul.Player.PlayerID = World.GetNewPlayerID();
			soul.Player.IsDemo = isdemo;
			if (IsMasterBojangles(inData.SerialNumber))
				soul.Bojangles = true;
			Players.Add(soul.Player);
			GimbalGameManager.Console.Push(inData.PlayerName + " is authed. WELCOME, HOMBRE.");
			ChatSay(new ChatMessage(null, inData.PlayerName + " connected.", MessageType.SystemMessage));
			return new AuthMessageResponseData(true, 0, "WELCOME", soul.Player.PlayerID);
		}
		/// <summary>
		/// Looks up the player by ID. If none exists, builds one with a fresh soul on the resolved
		/// team and adds the soul's player to Players. Then copies every field from the net data.
		/// On the host, it also merges the known vehicle GUIDs and marks the soul as synced with
		/// the server.
		/// </summary>
		private Player IntegrateNewPlayerFromData(PlayerNetData inData) {
			Player pRef = GetPlayerByIDFromPlayers(inData.PlayerID);
			if (pRef != null)
				pRef = GetPlayerBySerialNumber(inData.SerialNumber);
			else {
				Soul newSoul = new Soul();
				pRef = new Player(World.ResolveTeam(inData.TeamNum), newSoul);
				this.Players.Add(newSoul.Player);
			}
			pRef.Name = inData.PlayerName;
			pRef.Gender = inData.PlayerGender;
			pRef.IsBot = inData.IsBot;
			pRef.Soul.Bojangles = inData.Bojangles;
			pRef.PlayerID = inData.PlayerID;
			pRef.Soul.SerialNumber = inData.SerialNumber;
			pRef.Money = inData.Money;
			pRef.BonusCount = inData.BonusCount;
			pRef.Team = World.ResolveTeam(inData.TeamNum);
			pRef.RespawnPrototypeGuid = inData.PrototypeGuid;
			pRef.IsDemo = inData.IsDemo;
			if (IsGameHost) {
				pRef.Soul.MergeKnownVehicles(inData.KnownVehicles);
				pRef.Soul.SyncState = SoulSynchState.B_PlayerSyncedWithServer;
			}
			return pRef;
		}
		/// <summary>
		/// The prototype GUID must be in the vehicle cache, or GetVehicle's result is dereferenced
		/// here. Every caller checks or ensures this first. Clients vanish the new vehicle right
		/// after introducing it. The soul is marked fully synced.
		/// </summary>
		private void AddNewPlayerToWorld(Player newPlayer) {
			newPlayer.AssignPrimaryVehicle(GimbalGameManager.VehicleCache.GetVehicle(newPlayer.RespawnPrototypeGuid).DuplicateMeFromBluePrints(true));
			GimbalGameManager.Console.Push("Loaded vehicle from cache for player " + newPlayer.ToString());
			World.IntroduceNewPlayer(newPlayer, PlayerType.Contestant, true);
			if (IsGameClient) {
				World.VanishVehicle(newPlayer.PrimaryVehicle);
			}
			newPlayer.Soul.SyncState = SoulSynchState.E_FullySynced;
			GimbalGameManager.Console.Push("Added Player " + newPlayer.ToString() + " to world.");
		}
		/// <summary>
		/// A null soul leaves SerialNumber at its default; every other field is copied straight
		/// from the player.
		/// </summary>
		private PlayerNetData SetDataFromPlayer(Player player) {
			PlayerNetData data = new PlayerNetData();
			if (player.Soul != null)
				data.SerialNumber = player.Soul.SerialNumber;
			data.PlayerName = player.Name;
			data.PlayerGender = player.Gender;
			data.IsBot = player.IsBot;
			data.Bojangles = player.Bojangles;
			data.PlayerID = player.PlayerID;
			data.Money = player.Money;
			data.BonusCount = player.BonusCount;
			data.TeamNum = player.Team.Num;
			data.IsDemo = player.IsDemo;
			data.PrototypeGuid = player.RespawnPrototypeGuid;
			return data;
		}
		#endregion
		#region Network Cargo: Handling/Server
		/// <summary>
		/// Only a connection already admitted by HandleAuthRequest gets a success reply.
		/// </summary>
		private ServerPlayerSyncResponseData HandleServerPlayerSyncRequest(PlayerNetData inData, NetConnection sender, byte seq) {
			Player authedPlayer = GetPlayerByConnection(sender);
			if (authedPlayer == null || authedPlayer.Soul == null) {
				return new ServerPlayerSyncResponseData(false);
			}
			//Identity and account flags come from what was established at auth time
			inData.PlayerID = authedPlayer.PlayerID;
			inData.SerialNumber = authedPlayer.Soul.SerialNumber;
			inData.Bojangles = authedPlayer.Soul.Bojangles;
			inData.IsDemo = authedPlayer.IsDemo;
			// A remote connection is never treated as a bot, whatever the client sent.
			inData.IsBot = false;
			// With PlayerID set to the admitted player's ID, the lookup finds that player, and the
			// client's name, gender, money, team and prototype GUID are copied onto it.
			Player newPlayer = IntegrateNewPlayerFromData(inData);
			GimbalGameManager.Console.Push("New player synced with server - " + newPlayer.ToString());
			return new ServerPlayerSyncResponseData(true);
		}

		private List<PlayerNetData> HandlePlayerJoinRequest(NetConnection sender, byte seq) {
			Player newPlayer = GetPlayerByConnection(sender);
			// The ID is stashed and restored around AddNewPlayerToWorld so the one given at auth
			// is kept.
			int stashedID = newPlayer.PlayerID;
			AddNewPlayerToWorld(newPlayer);
			newPlayer.PlayerID = stashedID;
			PlayerNetData newPlayerData = SetDataFromPlayer(newPlayer);

			//Alert everyone of our preciousness
			ClientPlayerSyncMessage cpsm = new ClientPlayerSyncMessage(newPlayerData);
			// Announces the new player to every ready remote peer except the new player and the
			// host's local player.
			foreach (Player player in Players) {
				if (!player.IsClientPlayer && player != newPlayer && player.ConnectionIsReadyForStream) {
					NetServer.SendMessage(cpsm, player.Soul.Connection);
				}
			}

			//CREATE RESPONSE
			List<PlayerNetData> response = new List<PlayerNetData>();
			// The reply lists ready remote peers, bots and the host's local player, but never the
			// joining player.
			foreach (Player player in Players) {
				if (player != newPlayer) {
					if (player.ConnectionIsReadyForStream || player.IsBot || player.IsClientPlayer) {
						response.Add(SetDataFromPlayer(player));
					}
				}
			}

			GimbalGameManager.Console.Push("Player joined the game - " + newPlayer.ToString());
			return response;
		}

		/// <summary>
		/// Runs on a client when the host announces another player's join; the ID from the message
		/// is set after the player enters the world.
		/// </summary>
		private void HandleClientPlayerSyncRequest(PlayerNetData inData, NetConnection sender) {
			Player newPlayer = IntegrateNewPlayerFromData(inData);
			GimbalGameManager.Console.Push("Player joined the game - " + newPlayer.ToString());
			AddNewPlayerToWorld(newPlayer);
			newPlayer.PlayerID = inData.PlayerID;
		}

		/// <summary>
		/// The cost is computed on a blueprint duplicate. The player is dropped if the cost exceeds
		/// 6000, the server's BudgetCap, or 2000 for demo players. With a cap of 5000, a 5500
		/// vehicle is rejected.
		/// </summary>
		private VehicleDissemReplyData HandleVehicleDissemRequestServer(VehicleDissemData inData, NetConnection sender, byte seq) {
			Player sourcePlayer = GetPlayerByConnection(sender);
			if (sourcePlayer != null) {
				Vehicle vehicle = inData.Vehicle.DuplicateMeFromBluePrints(true);
				int vcost = vehicle.CoreComponent.GetPriceRecursive();
				if (vcost > 6000 || vcost > ServerOptions.BudgetCap || (sourcePlayer.IsDemo && vcost > 2000)) {
					DropPlayer(sourcePlayer);
					return new VehicleDissemReplyData(false, null);
				}
			}
			if (sourcePlayer == null) {
				return new VehicleDissemReplyData(false, null);
			}
			else {
				//Add it to our cache and merge with player's known vehicle list
				CheckAddVehicleToCache(inData.Vehicle);
				sourcePlayer.Soul.MergeKnownVehicle(inData.Vehicle.VehicleGuid);
				GimbalGameManager.Console.Push("Vehicle dissem received. Fanning vehicle data...");

				//Schedule new transfers
				CreateNewVehicleTransfer(sourcePlayer, inData.Vehicle, seq);
			}
			return null;
		}

		/// <summary>
		/// Keeps a master record in OutstandingVehicleTransfers, with LastAttemptedTime set to now
		/// and NumAttempts set to 1 for this first send. Each ready remote peer other than the
		/// sender gets its own record with its own request object.
		/// </summary>
		private void CreateNewVehicleTransfer(Player sourcePlayer, Vehicle vehicle, byte seq) {
			VehicleTransfer vt = new VehicleTransfer();
			vt.SourcePlayer = sourcePlayer;
			vt.Seq = seq;
			vt.VehicleGuid = vehicle.VehicleGuid;
			vt.RequestCopy = new VehicleDissemMessageRequest(new VehicleDissemData(vehicle));
			vt.LastAttemptedTime = Utility.TempGameTime.TotalGameTime;
			vt.NumAttempts = 1;
			OutstandingVehicleTransfers.Add(vt);
			foreach (Player player in Players) {
				if (!player.IsClientPlayer && player != sourcePlayer && player.ConnectionIsReadyForStream) {
					VehicleTransfer vttemp = new VehicleTransfer();
					vttemp.SourcePlayer = vt.SourcePlayer;
					vttemp.Seq = vt.Seq;
					vttemp.VehicleGuid = vt.VehicleGuid;
					vttemp.RequestCopy = new VehicleDissemMessageRequest(new VehicleDissemData(vehicle));
					vttemp.LastAttemptedTime = Utility.TempGameTime.TotalGameTime;
					vttemp.NumAttempts = 1;
					// Peers whose soul already knows this GUID are skipped and nothing is queued
					// for them. All others get the record queued on their player and the request
					// sent at once.
					if (player.Soul.KnownVehicles.Contains(vttemp.VehicleGuid)) { GimbalGameManager.Console.Push("Skipped vehicle transfer to " + player.ToString()); }
					else {
						player.OutstandingVehicleTransfers.Add(vttemp);
						NetServer.SendMessage(vttemp.RequestCopy, player.Soul.Connection);
					}
				}
			}
		}
		#endregion
	}
}
