/*
 * Runs the game's network side and the in-match input callbacks. LoadNetworkAssets picks a role
 * from IsGameHost: a host creates a CrudeServer and subscribes its request handlers to a new
 * GimbalNetHandler, while a client hooks the handler to the existing mNetClient and subscribes its
 * update handlers. A published host also runs a background heartbeat thread and queues a ban-list
 * fetch against the master service. Host-side methods build scoreboard, ammo, game-state and
 * personal updates and send them through the Broadcast overloads, which skip players whose
 * connection is not ready. Input callbacks toggle scope, chat boxes, camera modes and overlay
 * screens, and ShutdownNetwork tears the role down again.
 */
namespace Bririnia.Gimbal
{
    #region

    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.Threading;
    using System.Drawing.Imaging;
    using System.IO;

    using Bririnia.Crude;
    using Bririnia.MasterService;
    using Bririnia.MasterService.Dependencies;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    using Lidgren.Network;


    #endregion

    //Gimbal Counter Assault
    /// <summary>
    /// The main attraction. All game logic is handled here.
    /// </summary>
    public sealed partial class GimbalGameInstance : IScreen
    {
        #region Net Handler

        /// <summary>
        /// Client-side handler for a missile launch. It resolves the launching vehicle and then its
        /// component by ID, and drops the message without effect if either cannot be found. The
        /// target is optional: if the message names one but its vehicle is unknown, target stays
        /// null and the launch still goes ahead with the location data alone.
        /// </summary>
        private void HandleMissileLaunchMessage(MissileLaunchData inData, NetConnection sender)
        {
            Vehicle attackVehicle = GetVehicleByID(inData.VehicleID);
            if (attackVehicle == null)
            {
                return;
            }

            Component launchingComponent = attackVehicle.CoreComponent.ResolveIDReferenceAll(inData.ComponentID);
            if (launchingComponent == null)
            {
                return;
            }

            Component target = null;
            if (inData.HasTargetComponent)
            {
                Vehicle targetVehicle = GetVehicleByID(inData.TargetVehicleID);
                if (targetVehicle != null)
                {
                    target = targetVehicle.CoreComponent.ResolveIDReferenceAll(inData.TargetComponentID);
                }
            }

            // FlareAttraction maps to 0f when set and 1f when clear, and is passed as
            // ClientLaunch's first argument.
            float attraction = inData.FlareAttraction ? 0f : 1f;
            launchingComponent.ClientLaunch(attraction, target, inData.HasTargetLocation, inData.TargetLocation);
        }

        /// <summary>
        /// The sender's RandomSeed is passed through so that this client restarts the round from
        /// the same seed the message carries.
        /// </summary>
        private void HandleRoundRestart(RoundRestartData inData, NetConnection sender)
        {
            GameLogicHandler.RestartRound(inData.RandomSeed, false);
        }

        /// <summary>
        /// Hands control away from this instance and marks loading as incomplete before pushing the
        /// loading screen. The loading screen then drives RestartGameTypelessCallbackClient with
        /// the received restart data.
        /// </summary>
        private void HandleGameRestart(GameRestartData inData, NetConnection sender)
        {
            ScreenManager scrM = GimbalGameManager.ScreenManager;
            GimbalGameInstance instance = this;

            scrM.RelinquishControl(instance, false);
            instance.LoadIsComplete = false;

            HeavyLoadingScreen loadingScreen = new HeavyLoadingScreen(instance, RestartGameTypelessCallbackClient,
                                                                      inData);
            scrM.PushScreen(instance, loadingScreen);
        }

        /// <summary>
        /// ToggleScoreboard_Callback always pushes a new ScoreboardScreen, so the top-screen check
        /// stops repeated show messages from stacking several scoreboards.
        /// </summary>
        private void HandleShowScoreboardMessage(NetConnection sender)
        {
            if (!(GimbalGameManager.ScreenManager.TopScreen is ScoreboardScreen))
            {
                ToggleScoreboard_Callback(null, new EventArgs());
            }
        }

        /// <summary>
        /// Must run after IsGameHost, ServerOptions and, for clients, mNetClient are set, because
        /// every branch reads them. Each call creates a fresh GimbalNetHandler and fresh
        /// subscriptions.
        /// </summary>
        private void LoadNetworkAssets()
        {
            if (IsGameHost && ServerOptions.Publish)
            {
                // A new heartbeat thread starts only if none exists or the previous one has
                // stopped. ThreadState is a flags enum, so Stopped is tested with a bitwise AND
                // rather than equality. As a background thread it will not keep the process alive
                // on exit.
                if (mHeartBeatThread == null || (mHeartBeatThread.ThreadState & ThreadState.Stopped) != 0)
                {
                    mHeartBeatThread = new Thread(HeartBeatJob)
                    {
                        IsBackground = true
                    };
                    mHeartBeatThread.Start();
                }
                // The ban list is fetched on the thread pool so the network call does not block
                // loading. GetMasterBanListJob serialises overlapping fetches with its lock.
                ThreadPool.QueueUserWorkItem(GetMasterBanListJob);
            }

            // Options are in minutes and the logic counts in seconds; for example 20 minutes
            // becomes 1200f.
            GameLogicHandler.GameTimeLeftInSeconds = ServerOptions.GameDurationInMinutes*60f;
            GameLogicHandler.RoundTimeLeftInSeconds = ServerOptions.RoundDurationInMinutes*60f;

            mNetHandler = new GimbalNetHandler();

            // Team changes are handled by both host and client, so this subscription sits outside
            // the role branch.
            mNetHandler.HandleChangeTeamMessage += HandleChangeTeamMessage;

            if (IsGameHost)
            {
                mNetServer = new CrudeServer(GimbalGameManager.GameName, ServerOptions.NetPort);

                mNetServer.HandleErrorEvent += HandleNetError;
                mNetServer.HandleWarningEvent += HandleNetWarning;
                mNetServer.HandleDisconnectionEvent += HandleNetDisconnection;
                // Incoming server data is routed into the net handler, which raises the typed
                // events subscribed below.
                mNetServer.HandleDataEvent += mNetHandler.HandleNetData;

                mNetHandler.HandlePingRequest += HandlePingRequest;
                mNetHandler.HandleAuthRequest += HandleAuthRequest;
                mNetHandler.HandleServerOptionsRequest += HandleServerOptionsRequest;
                mNetHandler.HandlePlayerListRequest += HandlePlayerListRequest;
                mNetHandler.HandleChatNetMessage += HandleChatNetMessage;
                mNetHandler.HandleTeamNumsRequest += HandleTeamNumsRequest;
                mNetHandler.HandleInputMessage += HandleInputMessage;
                mNetHandler.HandleSuicideMessage += HandleSuicideMessage;
                mNetHandler.HandleVehicleFullStateRequest += HandleVehicleFullStateRequest;
                mNetHandler.HandleMouseMessage += HandleMouseMessage;
                mNetHandler.HandleVehicleDissemRequest += HandleVehicleDissemRequestServer;
                mNetHandler.HandleVehicleDissmAck += HandleVehicleDissemAckServer;
                mNetHandler.HandleChangeVehicleMessage += HandleChangeVehicleMessage;
                mNetHandler.HandleServerPlayerSyncRequest += HandleServerPlayerSyncRequest;
                mNetHandler.HandlePlayerJoinRequest += HandlePlayerJoinRequest;
                mNetHandler.HandleTargetMessage += HandleTargetMessage;

                // Start is skipped for a FlightTestWorld. The handlers are still wired up and the
                // console line is still written.
                if (!(World is FlightTestWorld))
                {
                    mNetServer.Start();
                }
                GimbalGameManager.Console.Push("Server is LIVE on port " + mNetServer.Port);
            }
            else
            {
                // The client connection is not created here; mNetClient must already be assigned
                // or this dereference throws.
                mNetClient.HandleDataEvent += mNetHandler.HandleNetData;

                mNetHandler.HandleChatNetMessage += HandleChatNetMessage;
                mNetHandler.HandleScoreboardMessage += HandleScoreboardMessage;
                mNetHandler.HandleVehicleDeltaMessage += HandleVehicleDeltaMessage;
                mNetHandler.HandleGameStateMessage += HandleGameStateMessage;
                mNetHandler.HandleMoneyMessage += HandleMoneyMessage;
                mNetHandler.HandlePersonalUpdateMessage += HandlePersonalUpdateMessage;
                mNetHandler.HandlePlayerDropMessage += HandlePlayerDropMessage;
                mNetHandler.HandleDestructionMessage += HandleDestructionMessage;
                mNetHandler.HandleResupplyMessage += HandleResupplyMessage;
                mNetHandler.HandleRespawnMessage += HandleRespawnMessage;
                mNetHandler.HandleAntiAirMessage += HandleAntiAirMessage;
                mNetHandler.HandleAmmoChangeMessage += HandleAmmoChange;
                mNetHandler.HandleSoundMessage += HandleSound;
                mNetHandler.HandleNotificationMessage += HandleNotification;
                mNetHandler.HandleWarningMessage += HandleWarning;
                mNetHandler.HandleRoundEndMessage += HandleRoundEnd;
                mNetHandler.HandleGameEndMessage += HandleGameEnd;
                mNetHandler.HandleWinVehicleMessage += HandleWinVehicle;
                mNetHandler.HandleVehicleDissemRequest += HandleVehicleDissemRequestClient;
                mNetHandler.HandleVehicleDissemResponse += HandleVehicleDissemResponseClient;
                // Vehicle change messages are subscribed in both branches, with the same handler
                // on host and client.
                mNetHandler.HandleChangeVehicleMessage += HandleChangeVehicleMessage;
                mNetHandler.HandleClientPlayerSyncMessage += HandleClientPlayerSyncRequest;
                mNetHandler.HandleMissileLaunchMessage += HandleMissileLaunchMessage;
                mNetHandler.HandleRoundRestartMessage += HandleRoundRestart;
                mNetHandler.HandleGameRestartMessage += HandleGameRestart;
                mNetHandler.HandleShowScoreboardMessage += HandleShowScoreboardMessage;
            }
        }

        /// <summary>
        /// Scans Players and returns true at the first player whose connection is ready for
        /// streaming. An empty list, or one with only bots or unready connections, gives false.
        /// </summary>
        public bool HasConnectedPlayers
        {
            get
            {
                foreach (var player in Players)
                {
                    if (player.ConnectionIsReadyForStream)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Mirrors LoadNetworkAssets by role. The 100 ms pause gives the disconnect a moment to go
        /// out before the host shuts down the underlying Lidgren server, or before a client
        /// returns.
        /// </summary>
        private void ShutdownNetwork()
        {
            if (IsGameHost)
            {
                mNetServer.Disconnect();
                System.Threading.Thread.Sleep(100);
                mNetServer.Server.Shutdown("");
                if (ServerOptions.Publish)
                {
                    // A published host deregisters from the master service on the thread pool, so
                    // this method does not wait on that HTTP call.
                    ThreadPool.QueueUserWorkItem(ShutdownHeartBeatJob);
                }
            }
            else
            {
                mNetClient.Disconnect();
                System.Threading.Thread.Sleep(100);
            }
        }

        #region Net Event Handlers

        /// <summary>
        /// Network errors and warnings are only logged to the in-game console. Nothing is torn
        /// down.
        /// </summary>
        private static void HandleNetError(string msg)
        {
            GimbalGameManager.Console.Push("Net Error: " + msg);
        }

        private static void HandleNetWarning(string msg)
        {
            GimbalGameManager.Console.Push("Net Warning: " + msg);
        }

        /// <summary>
        /// Disconnection events are subscribed for the host but take no action here.
        /// </summary>
        private void HandleNetDisconnection(NetConnection connection)
        {
        }

        #endregion
        #endregion

        #region main-sequence
        /// <summary>
        /// Stays null until the first fetch succeeds. Each successful fetch then replaces the whole
        /// list.
        /// </summary>
        private List<BanEntry> MasterBanList { get; set; }

        /// <summary>
        /// Runs on a pool thread. mBanListLock makes concurrent fetches take turns. The WCF client
        /// skips the system proxy and uses the configured TCP timeout. Any exception is swallowed,
        /// which leaves the previous MasterBanList, possibly null, in place.
        /// </summary>
        private void GetMasterBanListJob(object threadContext)
        {
            lock (mBanListLock)
            {
                BasicHttpBinding transport = new BasicHttpBinding();
                transport.UseDefaultWebProxy = false;
                MasterServiceClient client = new MasterServiceClient(transport, new EndpointAddress(GimbalGameManager.ClientOptions.MasterServerUri));
                client.InnerChannel.OperationTimeout = Utility.GetTimeSpanInSeconds(GimbalGameManager.ClientOptions.TcpTimeoutInSeconds);

                try
                {
                    MasterBanList = new List<BanEntry>(client.GetBanList());
                }
                catch { return; }
            }
        }

        /// <summary>
        /// The loop keeps going while the game runs, and also while FrameNumber is still 0, so
        /// heartbeats go out during startup before mIsRunning is set. The inner loop sleeps
        /// mHeartBeatWaitInSeconds + 1 one-second steps: 180 gives 181 s and 2 gives 3 s. It checks
        /// mIsRunning every second, so shutdown ends the wait within about a second.
        /// </summary>
        private void HeartBeatJob()
        {
            while (mIsRunning || FrameNumber == 0)
            {
                SendHeartBeat();
                for (int i = 0; i <= mHeartBeatWaitInSeconds; i++)
                {
                    Thread.Sleep(1000);
                    if (!mIsRunning)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Asks the master service to drop this server's entry, keyed by serial number. Failures
        /// are ignored because the game is shutting down anyway.
        /// </summary>
        private void ShutdownHeartBeatJob(object threadContext)
        {
            BasicHttpBinding transport = new BasicHttpBinding();
            transport.UseDefaultWebProxy = false;
            MasterServiceClient client = new MasterServiceClient(transport, new EndpointAddress(GimbalGameManager.ClientOptions.MasterServerUri));
            client.InnerChannel.OperationTimeout = Utility.GetTimeSpanInSeconds(GimbalGameManager.ClientOptions.TcpTimeoutInSeconds);

            try
            {
                client.RemoveMe(GimbalGameManager.ClientOptions.SerialNumber);
            }
            catch { }
        }

        /// <summary>
        /// Builds a ServerEntry from the current options and player count and posts it. NumPlayers
        /// is Players.Count, which includes bots added by AddBots. The outcome sets the pause
        /// before the next beat: 180 s after success, 2 s after failure, so an unreachable master
        /// is retried quickly.
        /// </summary>
        private void SendHeartBeat()
        {
            Bririnia.MasterService.Dependencies.ServerEntry entry = new Bririnia.MasterService.Dependencies.ServerEntry();
            entry.Port = ServerOptions.NetPort;
            entry.Name = ServerOptions.Name;
            entry.Version = GimbalGameManager.GameVersion;
            entry.SerialNumber = GimbalGameManager.ClientOptions.SerialNumber;
            entry.MapName = World.GetMapDisplayName(ServerOptions.Map);
            entry.NumPlayers = Players.Count;
            entry.MaxPlayers = ServerOptions.MaxPlayers;
            entry.Cap = ServerOptions.BudgetCap;

            BasicHttpBinding transport = new BasicHttpBinding();
            transport.UseDefaultWebProxy = false;
            MasterServiceClient client = new MasterServiceClient(transport, new EndpointAddress(GimbalGameManager.ClientOptions.MasterServerUri));
            client.InnerChannel.OperationTimeout = Utility.GetTimeSpanInSeconds(GimbalGameManager.ClientOptions.TcpTimeoutInSeconds);

            try
            {
                client.Heartbeat(entry);
                GimbalGameManager.Console.Push("Successful HeartBeat to Gimbal Master Server. Server is public.");
                mHeartBeatWaitInSeconds = 180;
            }
            catch
            {
                GimbalGameManager.Console.Push("HeartBeat to Gimbal Master Server failed.");
                mHeartBeatWaitInSeconds = 2;
            }
        }


        /// <summary>
        /// Computes each player's ping, stores it on the player and copies it with the other stats
        /// into one entry per player. The list is presized to Players.Count. The finished
        /// scoreboard goes to every ready connection.
        /// </summary>
        private void ComputeAndSendScoreboardUpdate()
        {
            List<ScoreboardEntryData> scoreboardEntries = new List<ScoreboardEntryData>(Players.Count);

            foreach (Player player in Players)
            {
                // The local player has no round trip of its own, so it shows 0.
                if (player.IsClientPlayer)
                {
                    player.PingInMS = 0;
                }
                else if (player.ConnectionIsReadyForStream)
                {
                    // Lidgren reports AverageRoundtripTime in seconds; for example 0.045 × 1000
                    // gives 45 ms after truncation to int.
                    player.PingInMS = (int) (player.Soul.Connection.AverageRoundtripTime*1000f);
                }
                else if (player.Soul == null)
                {
                    // Players with no Soul have no connection to measure and show 0.
                    player.PingInMS = 0;
                }
                else
                {
                    // A Soul whose connection is not yet ready shows 9999 as a placeholder ping.
                    player.PingInMS = 9999;
                }

                ScoreboardEntryData scoreboardEntry = new ScoreboardEntryData();
                scoreboardEntry.PlayerID = player.PlayerID;
                scoreboardEntry.Condition = player.Condition;
                scoreboardEntry.Frags = player.Frags;
                scoreboardEntry.Deaths = player.Deaths;
                scoreboardEntry.Money = player.Money;
                scoreboardEntry.BonusCount = player.BonusCount;
                scoreboardEntry.PingInMS = player.PingInMS;
                scoreboardEntry.IsChatting = player.IsTyping;
                scoreboardEntry.IsBuilding = player.IsBuilding;

                scoreboardEntries.Add(scoreboardEntry);
            }

            ScoreboardMessage msg = new ScoreboardMessage(scoreboardEntries);
            Broadcast(msg);
        }

        internal void BroadcastDestructionMessage(DestructionData inData)
        {
            DestructionMessage message = new DestructionMessage(inData);
            Broadcast(message);
        }

        /// <summary>
        /// Unlike the broadcasts, ammo changes go to each ready player's own connection, and only
        /// for that player's primary vehicle. A message is sent only when GetAndSetAmmoChanges
        /// returns a non-empty list, so players with no changes get nothing.
        /// </summary>
        private void ComputeAndSendAmmoUpdate()
        {
            foreach (Player player in Players)
            {
                if (player.ConnectionIsReadyForStream)
                {
                    List<AmmoChangeData> ammoChangeData = player.PrimaryVehicle.AmmoManager.GetAndSetAmmoChanges();

                    if (ammoChangeData.Count > 0)
                    {
                        AmmoChangeMessage msg = new AmmoChangeMessage(ammoChangeData);
                        mNetServer.SendMessage(msg, player.Soul.Connection);
                    }
                }
            }
        }

        /// <summary>
        /// Packs team points, round frags and both timers into one snapshot for all ready
        /// connections.
        /// </summary>
        public void ComputeAndSendGameStateUpdate()
        {
            GameStateMessage message = new GameStateMessage
            (
                new GameStateData
                (
                    GameLogicHandler.GameState,
                    World.TeamA.Points,
                    World.TeamB.Points,
                    World.TeamA.RoundFrags,
                    World.TeamB.RoundFrags,
                    GameLogicHandler.RoundTimeLeftInSeconds,
                    GameLogicHandler.GameTimeLeftInSeconds
                )
            );

            Broadcast(message);
        }

        /// <summary>
        /// Respawn state is sent only to ready players whose primary vehicle is dead and who are
        /// not spectators. Living players and spectators get no personal update on this pass.
        /// </summary>
        public void CheckAndIssuePersonalUpdates()
        {
            foreach (Player player in Players)
            {
                if (player.ConnectionIsReadyForStream && !player.PrimaryVehicle.Alive && 
                    player.Team.Num != TeamNum.Spectators)
                {
                    PersonalUpdateData data = new PersonalUpdateData(player.RespawnWaitStartTimer,
                                                                     player.PlayerHasCheckedInForRespawn,
                                                                     player.WaitingForRespawn,
                                                                     player.RespawnsLeft);
                    PersonalUpdateMessage message = new PersonalUpdateMessage(data);
                    mNetServer.SendMessage(message, player.Soul.Connection);
                }
            }
        }

        /// <summary>
        /// Sends to every ready player in Players. Players whose connection is not ready for
        /// streaming, including those without a Soul, are skipped rather than queued.
        /// </summary>
        internal void Broadcast(CrudeDataMessage msg)
        {
            foreach (Player player in Players)
            {
                if (player.ConnectionIsReadyForStream)
                {
                    mNetServer.SendMessage(msg, player.Soul.Connection);
                }
            }
        }

        /// <summary>
        /// Same readiness rule as the full broadcast, limited to one team's players.
        /// </summary>
        internal void Broadcast(Team team, CrudeDataMessage msg)
        {
            foreach (Player player in team.Players)
            {
                if (player.ConnectionIsReadyForStream)
                {
                    mNetServer.SendMessage(msg, player.Soul.Connection);
                }
            }
        }

        /// <summary>
        /// Single-player form: sends only if that player's connection is ready, otherwise the
        /// message is dropped.
        /// </summary>
        internal void Broadcast(Player player, CrudeDataMessage msg)
        {
            if (player.ConnectionIsReadyForStream)
            {
                mNetServer.SendMessage(msg, player.Soul.Connection);
            }
        }

        #endregion
        #region Other

        public List<VehicleTransfer> OutstandingVehicleTransfers { get; set; }

        public VehicleChange ClientOutstandingVehicleChange { get; set; }

        #endregion

        #region player and team management

        /// <summary>
        /// Adds the configured number of bots per team; a count of zero adds none. Each bot is made
        /// as a random fighter, introduced as a contestant, has its vehicle vanished and gets a
        /// fresh player ID. It then joins Players, so it appears in scoreboards and heartbeat
        /// counts.
        /// </summary>
        public void AddBots()
        {
            int numBotsA = ServerOptions.NumBotsA;
            int numBotsB = ServerOptions.NumBotsB;

            for (int i = 0; i < numBotsA; i++)
            {
                Player bot = World.MakeRandomFighter(World.TeamA);
                World.IntroduceNewPlayer(bot, PlayerType.Contestant, true);
                World.VanishVehicle(bot.PrimaryVehicle);
                bot.PlayerID = World.GetNewPlayerID();
                Players.Add(bot);
            }

            for (int i = 0; i < numBotsB; i++)
            {
                Player bot = World.MakeRandomFighter(World.TeamB);
                World.IntroduceNewPlayer(bot, PlayerType.Contestant, true);
                World.VanishVehicle(bot.PrimaryVehicle);
                bot.PlayerID = World.GetNewPlayerID();
                Players.Add(bot);
            }
        }
        #endregion

        #region misc
        public bool IsGameHost { get; set; }

        /// <summary>
        /// Derived from IsGameHost and never stored separately, so the two roles cannot disagree.
        /// </summary>
        public bool IsGameClient
        {
            get { return !IsGameHost; }
        }

        /// <summary>
        /// Read-only view of mFrameNumber. HeartBeatJob treats 0 as still starting up.
        /// </summary>
        public long FrameNumber
        {
            get { return mFrameNumber; }
        }

        #endregion

        #region input

        #region Dispatched from Input Mappings

        #region Client Control Callbacks

        public void ToggleDebugMode_Callback(object sender, EventArgs e)
        {
            GimbalGameManager.ClientOptions.DebugMode = !GimbalGameManager.ClientOptions.DebugMode;
        }

        /// <summary>
        /// The console opens only when none of the three chat inputs is in mControls, so the
        /// console key typed into chat does not open it.
        /// </summary>
        public void ToggleConsole_Callback(object sender, EventArgs e)
        {
            if (!mControls.Contains(mGameChatInput) &&
                !mControls.Contains(mTeamChatInput) &&
                !mControls.Contains(mAdminChatInput))
            {
                GimbalGameManager.ScreenManager.PushScreen(new ConsoleScreen());
                DisableInputUntilReady();
                DeScope();
            }
        }

        /// <summary>
        /// Each existing chat input has its key state reset to the current keyboard before the
        /// scoreboard opens. Input is then held off and the scope is dropped.
        /// </summary>
        public void ToggleScoreboard_Callback(object sender, EventArgs e)
        {
            ToolTipOverlay.ClearToolTip(GameControlsToolTipID.ToggleScoreboard);

            if (mGameChatInput != null)
            {
                mGameChatInput.SetInitialKeyState(Keyboard.GetState());
            }
            if (mTeamChatInput != null)
            {
                mTeamChatInput.SetInitialKeyState(Keyboard.GetState());
            }
            if (mAdminChatInput != null)
            {
                mAdminChatInput.SetInitialKeyState(Keyboard.GetState());
            }
            GimbalGameManager.ScreenManager.PushScreen(new ScoreboardScreen(World));
            DisableInputUntilReady();
            DeScope();
        }

        /// <summary>
        /// Only clears mReadyForInput. Screens pushed after this call rely on it to stop the game
        /// reacting to keys meant for them.
        /// </summary>
        private void DisableInputUntilReady()
        {
            mReadyForInput = false;
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this returns when the vehicle is dead and not
        /// scoped, or when the player is a spectator. A dead player who is still scoped can
        /// therefore unscope.
        /// </summary>
        public void ToggleScope_Callback(object sender, EventArgs e)
        {
            if (!World.ClientPlayer.PrimaryVehicle.Alive && !World.Camera.IsScoped || World.ClientPlayer.Team.Num == TeamNum.Spectators)
            {
                return;
            }

            ToolTipOverlay.ClearToolTip(GameControlsToolTipID.ToggleScope);

            // The apparent position is captured before toggling so a spectator can be put back
            // there when unscoping.
            Vector2 originalApparentPos = World.Camera.ApparentPosition;

            // Converts the mouse's screen position to world space with the inverted camera
            // transform. This is the point to pan to when no target is locked.
            Vector2 worldPos = Vector2.Transform(new Vector2(mMouseState.X, mMouseState.Y),
                                                 World.Camera.GetInvertedCameraTransform(0));

            World.Camera.ToggleScope(mLocalGameTime);
            if (World.Camera.IsScoped)
            {
                // The zoom in use before scoping is saved so the unscope branch can restore it.
                mSavedNonScopeZoom = World.Camera.Zoom;
                World.Camera.ForceZoom(CameraScopeZoomMax);
                World.Camera.Zoom += -1;

                if (World.ClientPlayer.PrimaryVehicle.CurrentBestTarget != null)
                {
                    // With a locked target, the view centres on the target plus a 10-unit offset
                    // rotated by the negative camera angle, which keeps the offset aligned with
                    // the screen.
                    Vector2 offset = Utility.Rotate(new Vector2(10, 0), -World.Camera.ApparentAngle);

                    World.Camera.ScreenCenter = Utility.ScreenCenter;
                    World.Camera.ForcePanPosition(World.ClientPlayer.PrimaryVehicle.CurrentBestTarget.AbsolutePosition + offset);
                }
                else
                {
                    World.Camera.ForcePanPosition(worldPos);
                }

                // The cursor is warped to the screen centre and mLastMouseState is refreshed to
                // match the warped position.
                Mouse.SetPosition((int)Utility.ScreenCenter.X, (int)Utility.ScreenCenter.Y);
                mLastMouseState = Mouse.GetState();

                GimbalGameManager.SoundManager.Play("cam_click_2");
            }
            else
            {
                // Restores the saved zoom and reapplies the current camera mode so the normal
                // behaviour takes over again.
                World.Camera.Zoom = mSavedNonScopeZoom;
                World.Camera.SetMode(World.Camera.Mode);

                if (IsSpectating)
                {
                    World.Camera.SetPosition(originalApparentPos);
                }
                
                GimbalGameManager.SoundManager.Play("cam_click_1");
            }
        }

        /// <summary>
        /// Replaces any open team chat box with a new one, so repeated presses never leave two
        /// boxes. The vertical position is ScreenH − ChatWindowStartHeight, plus
        /// ChatSqueezeUpHeight when mChatGotSqueezedUpByAmmo is set. The prompt is the player's
        /// name with " (Team)" in team colour. The key state is seeded so the key that opened the
        /// box is not typed into it.
        /// </summary>
        public void TeamChat_Callback(object sender, EventArgs e)
        {
            ToolTipOverlay.ClearToolTip(GameControlsToolTipID.TeamChat);

            ResetInput();

            mControls.Remove(mTeamChatInput);
            float y = 0;
            if (mChatGotSqueezedUpByAmmo)
            {
                y = ChatSqueezeUpHeight;
            }
            mTeamChatInput = new Typey(new Vector2(ChatWindowStartPos, Utility.ScreenH - ChatWindowStartHeight + y), mChatWindowWidth, 240, 1, WrapMode.WindowBound, mGenericFont, World.ClientPlayer.Name + " (Team)", Color.White, World.ClientPlayer.Team.GetColor(TeamColorType.HUDColor), true);
            mTeamChatInput.OnClose += ChatCloseCallback;
            mTeamChatInput.OnEnter += TeamChatEnterCallback;
            mTeamChatInput.SetInitialKeyState(Keyboard.GetState());
            mControls.Add(mTeamChatInput);
            DeScope();
        }

        /// <summary>
        /// Same steps as team chat but for all-player chat: the prompt is the bare player name and
        /// Enter goes to GameChatEnterCallback.
        /// </summary>
        public void GameChat_Callback(object sender, EventArgs e)
        {
            ToolTipOverlay.ClearToolTip(GameControlsToolTipID.GameChat);

            ResetInput();

            mControls.Remove(mGameChatInput);
            float y = 0;
            if (mChatGotSqueezedUpByAmmo)
            {
                y = ChatSqueezeUpHeight;
            }
            mGameChatInput = new Typey(new Vector2(ChatWindowStartPos, Utility.ScreenH - ChatWindowStartHeight + y), mChatWindowWidth, 240, 1, WrapMode.WindowBound, mGenericFont, World.ClientPlayer.Name, Color.White, World.ClientPlayer.Team.GetColor(TeamColorType.HUDColor), true);
            mGameChatInput.OnClose += ChatCloseCallback;
            mGameChatInput.OnEnter += GameChatEnterCallback;
            mGameChatInput.SetInitialKeyState(Keyboard.GetState());
            mControls.Add(mGameChatInput);
            DeScope();
        }

        /// <summary>
        /// Only the host gets an admin chat box. ResetInput and DeScope still run for clients, so
        /// pressing the key as a client just unscopes.
        /// </summary>
        public void AdminChat_Callback(object sender, EventArgs e)
        {
            ToolTipOverlay.ClearToolTip(GameControlsToolTipID.AdminChat);

            ResetInput();

            if (IsGameHost)
            {
                mControls.Remove(mAdminChatInput);
                float y = 0;
                if (mChatGotSqueezedUpByAmmo)
                {
                    y = ChatSqueezeUpHeight;
                }
                mAdminChatInput = new Typey(new Vector2(ChatWindowStartPos, Utility.ScreenH - ChatWindowStartHeight + y), mChatWindowWidth, 240, 1, WrapMode.WindowBound, mGenericFont, "Admin", Color.White, Color.White, true);
                mAdminChatInput.OnClose += ChatCloseCallback;
                mAdminChatInput.OnEnter += AdminChatEnterCallback;
                mAdminChatInput.SetInitialKeyState(Keyboard.GetState());
                mControls.Add(mAdminChatInput);
            }
            DeScope();
        }

        /// <summary>
        /// The chosen mode is applied and also saved to ClientOptions so it persists. A
        /// notification with the mapping's name shows for 1.5 s only when the call came from an
        /// InputMapping, not from a button.
        /// </summary>
        public void CameraMatchPosition_Callback(object sender, EventArgs e)
        {
            ToolTipOverlay.ClearToolTip(GameControlsToolTipID.CameraMatchPosition);

            this.World.Camera.SetMode(CameraMode.MatchPosition);
            GimbalGameManager.ClientOptions.CameraMode = CameraMode.MatchPosition;
            ClientOptions.Save(GimbalGameManager.ClientOptions);

            if (sender is InputMapping)
            {
                GimbalGameManager.ScreenManager.PushNotification(new Notification((sender as InputMapping).Name, Utility.GetTimeSpanInSeconds(1.5f)));
            }
        }

        /// <summary>
        /// Same flow as MatchPosition, for the MatchAngle mode.
        /// </summary>
        public void CameraMatchAngle_Callback(object sender, EventArgs e)
        {
            ToolTipOverlay.ClearToolTip(GameControlsToolTipID.CameraMatchAngle);

            this.World.Camera.SetMode(CameraMode.MatchAngle);
            GimbalGameManager.ClientOptions.CameraMode = CameraMode.MatchAngle;
            ClientOptions.Save(GimbalGameManager.ClientOptions);

            if (sender is InputMapping)
            {
                GimbalGameManager.ScreenManager.PushNotification(new Notification((sender as InputMapping).Name, Utility.GetTimeSpanInSeconds(1.5f)));
            }
        }

        /// <summary>
        /// Ignored while spectating. Unlike the other two camera modes, Static is applied without
        /// being saved to ClientOptions.
        /// </summary>
        public void CameraStationary_Callback(object sender, EventArgs e)
        {
            if (!World.ClientPlayer.IsSpectating)
            {
                ToolTipOverlay.ClearToolTip(GameControlsToolTipID.CameraStationary);

                this.World.Camera.SetMode(CameraMode.Static);

                if (sender is InputMapping)
                {
                    GimbalGameManager.ScreenManager.PushNotification(new Notification((sender as InputMapping).Name, Utility.GetTimeSpanInSeconds(1.5f)));
                }
            }
        }

        /// <summary>
        /// Machinima mode and HUD visibility always flip together: turning the mode on hides the
        /// HUD and turning it off shows it.
        /// </summary>
        public void CameraMachinima_Callback(object sender, EventArgs e)
        {
            ToolTipOverlay.ClearToolTip(GameControlsToolTipID.CameraMachinima);

            if (!mMachinimaMode)
            {
                mShowHUD = false;
                mMachinimaMode = true;
                if (sender is InputMapping)
                {
                    GimbalGameManager.ScreenManager.PushNotification(new Notification("Machinima Mode: ON", Utility.GetTimeSpanInSeconds(1.5f)));
                }
            }
            else
            {
                mShowHUD = true;
                mMachinimaMode = false;
                if (sender is InputMapping)
                {
                    GimbalGameManager.ScreenManager.PushNotification(new Notification("Machinima Mode: OFF", Utility.GetTimeSpanInSeconds(1.5f)));
                }
            }
        }

        /// <summary>
        /// The host applies the suicide directly. A client asks the server with a SuicideMessage,
        /// which the host handles through HandleSuicideMessage.
        /// </summary>
        public void Suicide_Callback(object sender, EventArgs e)
        {
            ToolTipOverlay.ClearToolTip(GameControlsToolTipID.Suicide);
            
            if (IsGameHost)
            {
                World.ClientPlayer.Suicide();
            }
            else
            {
                mNetClient.SendMessage(new SuicideMessage());
            }
        }

        /// <summary>
        /// Builds a file name from the local short date, short time and current second, all
        /// culture-formatted. Spaces, slashes and colons become underscores and the result is
        /// sanitised before saving a .bmp into ScreenshotFolder, which is created if missing.
        /// </summary>
        public void Screenshot_Callback(object sender, EventArgs e)
        {
            ToolTipOverlay.ClearToolTip(GameControlsToolTipID.ScreenShot);

            Utility.DirExistsElseCreate(ScreenshotFolder);

            string timeStamp =
                DateTime.Now.ToShortDateString() + "_" +
                DateTime.Now.ToShortTimeString() + "_" +
                DateTime.Now.Second.ToString() + "s";

            timeStamp = timeStamp.Replace(' ', '_').Replace('/', '_').Replace(':', '_');

            string path = Path.Combine(ScreenshotFolder, Utility.SanitizeFilename(timeStamp + ".bmp"));
            
            Utility.SaveScreenShot(GimbalGameManager.GraphicsDevice, path);

            GimbalGameManager.Console.Push("Saved screenshot: " + path);
        }
        
        #endregion

        #region Chat Button Callbacks

        /// <summary>
        /// Opens the host settings screen over the game and holds off game input while it is shown.
        /// </summary>
        public void AdminButtonCallback(object sender, EventArgs args)
        {
            HostGameScreen hostGameScreen = new HostGameScreen();

            GimbalGameManager.ScreenManager.PushScreen(hostGameScreen);

            DisableInputUntilReady();
        }

        /// <summary>
        /// Fires the same input mapping as the admin chat key, so the button and the key share one
        /// code path.
        /// </summary>
        public void AdminChatButtonCallback(object sender, EventArgs args)
        {
            GimbalGameManager.ClientOptions.InputMappings.AdminChat.Trigger();
        }

        /// <summary>
        /// Kick and ban are reached through the scoreboard, so this button triggers the scoreboard
        /// mapping.
        /// </summary>
        public void AdminKickBanButtonCallback(object sender, EventArgs args)
        {
            GimbalGameManager.ClientOptions.InputMappings.ToggleScoreboard.Trigger();
        }

        public void RestartButtonCallback(object sender, EventArgs args)
        {
            ReloadGame();
        }

        /// <summary>
        /// Opens the hangar on the client player's respawn prototype and passes the server's budget
        /// cap. On leaving, LeaveHangarOrEditorCallback decides whether to request a change.
        /// </summary>
        public void HangarButtonCallback(object sender, EventArgs args)
        {
            HangarScreen hangarScreen =
                new HangarScreen
                (
                    GimbalGameManager.GimbalInstance.World.ClientPlayer.RespawnPrototype.VehicleGuid,
                    true,
                    ServerOptions.BudgetCap
                );
            hangarScreen.OnLeave += LeaveHangarOrEditorCallback;

            GimbalGameManager.ScreenManager.PushScreen(hangarScreen);

            DisableInputUntilReady();
        }

        /// <summary>
        /// Expects LeaveDesignerEventArgs; any other EventArgs type makes the cast throw. A
        /// prototype change is requested only when the vehicle was actually changed, using the
        /// edited copy.
        /// </summary>
        public void LeaveHangarOrEditorCallback(object sender, EventArgs e)
        {
            LeaveDesignerEventArgs args = (LeaveDesignerEventArgs)e;

            if (args.VehicleChanged)
            {
                RequestPrototypeChange(args.DoneEditingVehicleCopy);
            }
        }

        /// <summary>
        /// The team screen, like the welcome screen below, is not offered in a FlightTestWorld.
        /// </summary>
        public void TeamScreen_Callback(object sender, EventArgs args)
        {
            if (!(World is FlightTestWorld))
            {
                GimbalGameManager.ScreenManager.PushScreen(new TeamScreen(World.ClientPlayer, World, GameLogicHandler, ServerOptions));
                DisableInputUntilReady();
            }
        }

        public void WelcomeScreen_Callback(object sender, EventArgs args)
        {
            if (!(World is FlightTestWorld))
            {
                GimbalGameManager.ScreenManager.PushScreen(new WelcomeScreen(this));
                DisableInputUntilReady();
            }
        }


        #endregion

        #endregion
        #endregion
    }
}
