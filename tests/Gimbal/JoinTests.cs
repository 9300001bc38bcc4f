/*
 * Runs the real game loop in-process to check that a second client can join a host, browse to it
 * and be refused, and checks that network messages read back as they were written. RunWithHost
 * drives each game test from a 50 ms timer inside game.Run. The first tick resets the screens,
 * builds host and joiner ClientOptions and launches the server. Later ticks pass to the test's
 * step callback until it returns true, something throws, or 60 seconds pass. Every test swaps the
 * single static GimbalGameManager.ClientOptions to the joiner's copy before any client-side code
 * runs, because both sides read that one slot. SyncMessageTests turn an outgoing message's bytes
 * into an incoming one, so they need no network.
 */
using System;
using System.Reflection;
using System.Threading;
using Bririnia.Crude;
using Bririnia.Gimbal;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Xunit;

namespace Bririnia.Tests.Gimbal
{
    /// <summary>
    /// A host and a joining client in one process: the host is the game's screen, the client is
    /// launched and loaded on a worker thread as JoinerScreen and HeavyLoadingScreen do, then
    /// updated beside it. Each side reads its own ClientOptions (own serial and name).
    /// </summary>
    [Collection("Game")]
    public class JoinTests
    {
        /// <summary>
        /// Both are filled on the host's first tick and read by the step callbacks afterwards. The
        /// joiner's copy differs from the host's only in serial, name, vehicle and saved password.
        /// </summary>
        ClientOptions mHostOptions, mJoinerOptions;

        /// <summary>Starts the game, hosts a match on port, then calls step each tick until it returns true.</summary>
        void RunWithHost(int port, Action<ServerOptions> setup, Func<GimbalGameInstance, int, bool> step)
        {
            GameRun.NewFolder();
            GimbalGameManager.ClientOptions = ClientOptions.Load();
            GimbalGameManager.ServerOptions = ServerOptions.Load();
            Exception failure = null;
            GimbalGameInstance host = null;
            using (GimbalGameManager game = new GimbalGameManager())
            {
                // The saved resolution, as GimbalLauncher sets it (the online combat table needs more than 800 px).
                GimbalGameManager.GraphicsManager.PreferredBackBufferWidth = GimbalGameManager.ClientOptions.XResolution;
                GimbalGameManager.GraphicsManager.PreferredBackBufferHeight = GimbalGameManager.ClientOptions.YResolution;
                // A Forms timer raises Tick through the message loop of the thread that created
                // it, which game.Run pumps, so each tick runs on the game's thread between frames
                // and does not race the game.
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                int n = 0;
                // The deadline covers server loading as well as the test's steps, and it is
                // checked on every tick, including the tick that sets up the host.
                DateTime end = DateTime.Now.AddSeconds(60);
                timer.Tick += delegate
                {
                    try
                    {
                        ScreenManager screens = GimbalGameManager.ScreenManager;
                        // A null host marks the first tick, which sets up and launches the server;
                        // every later tick is a step.
                        if (host == null)
                        {
                            while (!(screens.TopScreen is GimbalTitleScreen)) screens.RelinquishControl(screens.TopScreen);
                            mHostOptions = GimbalGameManager.ClientOptions;
                            // It is set before the copy on the next line, so the joiner inherits
                            // the same setting.
                            mHostOptions.Multithreading = false;
                            // The serial is the host's plus one, so the server sees two distinct
                            // players. The name "Joiner" is what the later assertions and the
                            // "Joiner disconnected." check expect.
                            mJoinerOptions = new ClientOptions(mHostOptions) { SerialNumber = mHostOptions.SerialNumber + 1, PlayerName = "Joiner" };
                            // The test ship goes into the shared vehicle cache, and its guid
                            // becomes the joiner's chosen vehicle.
                            Vehicle v = HangarTests.BuildTestShip(new EmptyWorld(null, Maps.Empty));
                            GimbalGameManager.VehicleCache.AddVehicle(v);
                            mJoinerOptions.VehicleID = v.VehicleGuid;
                            ServerOptions so = GimbalGameManager.ServerOptions;
                            // Each test uses its own port (15201, 15202, 15203). With no bots, the
                            // player counts are exact: the host alone is 1, and the host plus the
                            // joiner is 2.
                            so.NetPort = port; so.Map = Maps.RiftMini; so.Publish = false; so.NumBotsA = 0; so.NumBotsB = 0;
                            // The test's own setup runs after these defaults, so it can override
                            // any of them.
                            setup(so);
                            host = GimbalGameInstance.LaunchGameServer();
                            screens.PushScreen(host);
                        }
                        else if (host.LoadIsComplete && step(host, n++)) { timer.Stop(); game.Exit(); }
                        if (DateTime.Now > end) throw new TimeoutException();
                    }
                    catch (Exception e) { failure = e; timer.Stop(); game.Exit(); }
                };
                timer.Start();
                // This blocks until game.Exit is called from a tick.
                game.Run();
                timer.Dispose();
            }
            // The failure from inside the loop becomes the InnerException, so the original
            // assertion message survives.
            if (failure != null)
                throw new Exception("Check inside the running game failed", failure);
        }

        static bool Said(GimbalGameInstance game, string text)
        {
            // This is an exact, case-sensitive match against every message in the instance's chat
            // log.
            foreach (ChatMessage m in game.Chat.Messages) if (m.Text == text) return true;
            return false;
        }

        [Fact]
        public void ClientJoinsHostSeesPlayersChatAndShips()
        {
            GimbalGameInstance client = null;
            Exception joinFailure = null;
            Thread joiner = null;
            bool left = false;
            // A negative round means the flight check has not run yet. settle counts the ticks
            // spent after both greetings have arrived.
            int round = -1, settle = 0;
            bool greeted = false, synced = false;
            bool flying = false;
            // This holds the host-side position of the joiner's ship, taken on the first tick it
            // is alive and off its insertion vehicle.
            Vector2? spawn = null;
            RunWithHost(15201, so => { so.Password = "sesame"; so.RespawnDurationInSeconds = 1; }, (host, n) =>
            {
                if (joiner == null)
                {
                    // The saved password matches the server password set for this test, and the
                    // swap makes LaunchGameClient read the joiner's identity.
                    mJoinerOptions.SavedPassword = "sesame";
                    GimbalGameManager.ClientOptions = mJoinerOptions;
                    joiner = new Thread(() =>
                    {
                        try
                        {
                            // Launch and content loading run off the game thread, as a loading
                            // screen would run them. An exception is kept and rethrown on the game
                            // thread on the next check.
                            client = GimbalGameInstance.LaunchGameClient("127.0.0.1", 15201);
                            client.ScreenLoadContent();
                        }
                        catch (Exception e) { joinFailure = e; }
                    });
                    joiner.Start();
                    return false;
                }
                // Returning false keeps the timer ticking until the worker thread has finished.
                if (joiner.IsAlive) return false;
                if (joinFailure != null) throw joinFailure;
                // Once the client has closed, the test ends only when the host has logged the
                // disconnect and is back to its own single player.
                if (left) return Said(host, "Joiner disconnected.") && host.Players.Count == 1;
                if (!greeted)
                {
                    greeted = true;
                    // The joiner's game is the top screen, as on its own machine; the host is updated beside it.
                    GimbalGameManager.ScreenManager.PushScreen(client);
                    Assert.Equal(2, host.Players.Count);
                    Assert.Equal(2, client.Players.Count);
                    // The client's copy of the server options carries a blank password, so the
                    // password is not sent to joiners.
                    Assert.Equal("", client.ServerOptions.Password);
                    client.ChatSay(new ChatMessage(client.World.ClientPlayer, "hello host", MessageType.GameChat, true));
                    host.ChatSay(new ChatMessage(host.World.ClientPlayer, "hello joiner", MessageType.GameChat, true));
                    // This invokes RequestTeamChange by name, moving the joiner to TeamA, which
                    // the team assertions check later.
                    ShipYard.Call(client.GameLogicHandler, "RequestTeamChange", client.World.ClientPlayer, client.World.TeamA);
                }
                GameTime now = Utility.TempGameTime;
                TimeSpan tick = TimeSpan.FromMilliseconds(50);
                // The host is advanced by hand with a fixed 50 ms step that matches the timer
                // interval.
                host.ScreenUpdate(new GameTime(now.TotalRealTime, tick, now.TotalGameTime, tick));
                // ++settle is evaluated only once both greetings are seen, so synced turns true on
                // the 41st such tick (settle 41 > 40), about two seconds later. Before that, the
                // step waits.
                if (!synced && !(synced = Said(host, "hello host") && Said(client, "hello joiner") && ++settle > 40)) return false;
                // The joiner's player is looked up on the host by the client's player ID, so both
                // sides' views of one ship can be compared.
                Player joinerOnHost = host.GetPlayerByIDFromPlayers(client.World.ClientPlayer.PlayerID);
                Vehicle mine = client.World.ClientPlayer.PrimaryVehicle, theirs = joinerOnHost.PrimaryVehicle;
                if (round < 0)
                {
                    if (!flying)
                    {
                        Assert.Equal("Joiner", joinerOnHost.Name);
                        Assert.Equal(host.World.TeamA.Num, joinerOnHost.Team.Num);
                        Assert.Equal(host.World.TeamA.Num, client.World.ClientPlayer.Team.Num);
                        // Any key checks the dead joiner in for respawn; Up then flies the new ship.
                        ShipYard.Hold(Microsoft.Xna.Framework.Input.Keys.Up, true);
                        flying = true;
                    }
                    if (!theirs.Alive || !mine.Alive || theirs.IsOnInsertionVehicle) return false;
                    spawn = spawn ?? theirs.CoreComponent.Physics.Position;
                    // This waits until the host's copy is at least 50 units from spawn.
                    if ((theirs.CoreComponent.Physics.Position - spawn.Value).Length() < 50) return false;
                    ShipYard.Hold(Microsoft.Xna.Framework.Input.Keys.Up, false);
                    Assert.Equal(4, mine.FlatComponentList.Count);
                    Assert.Equal(mine.VehicleWorldID, theirs.VehicleWorldID);
                    Vector2 there = theirs.CoreComponent.Physics.Position, here = mine.CoreComponent.Physics.Position;
                    // The host's copy has moved at least 50 units. The client's ship must lie
                    // within 40 units of it and be more than 25 units from spawn, so both sides
                    // must have seen the movement.
                    Assert.True((there - here).Length() < 40 && (here - spawn.Value).Length() > 25, there + " on the host, " + here + " on the client");
                    round = client.GameLogicHandler.RoundNumber;
                    // The current round is recorded first, so the next check can wait for the
                    // client to reach the following round.
                    host.GameLogicHandler.RestartRound(7, true);
                }
                if (client.GameLogicHandler.RoundNumber != round + 1) return false;
                client.CloseGameInstance();
                // From here on, every tick goes to the disconnect check near the top of the step.
                left = true;
                return false;
            });
        }

        [Fact]
        public void OnlineCombatFindsHostByIPShowsDetailsAndAsksForPassword()
        {
            OnlineCombatScreen online = null;
            ServerTable table = null;
            ServerDetailsScreen details = null;
            int stage = 0;
            RunWithHost(15203, so => { so.Password = "sesame"; so.Name = "Join Me"; }, (host, n) =>
            {
                ScreenManager screens = GimbalGameManager.ScreenManager;
                // Each stage acts once and advances; a stage that breaks without advancing is
                // retried on the next tick.
                switch (stage)
                {
                    case 0:
                        // The browser screens read the joiner's options, including the saved
                        // password changed in stage 3.
                        GimbalGameManager.ClientOptions = mJoinerOptions;
                        screens.PushScreen(online = new OnlineCombatScreen());
                        stage++;
                        break;
                    case 1:
                        if (screens.TopScreen != online) break;
                        table = (ServerTable)ShipYard.Field(online, "mServerTable");
                        // This invokes the add-by-IP handler by name. The next line casts the top
                        // screen, which relies on that handler having pushed an IPPicker.
                        ShipYard.Call(table, "AddByIPCallback", null, null);
                        IPPicker picker = (IPPicker)screens.TopScreen;
                        ((TextBox)ShipYard.Field(picker, "mIPTextBox")).Text = "localhost";
                        ((TextBox)ShipYard.Field(picker, "mPortTextBox")).Text = "15203";
                        picker.OkayButtonCallback(null, null);
                        // Confirming the picker must pop it and leave the online screen on top.
                        Assert.Same(online, screens.TopScreen);
                        stage++;
                        break;
                    case 2:
                        ServerEntry entry = table.CurrentSelection;
                        // This waits until the table has queried the host and selected the entry
                        // named "Join Me".
                        if (entry == null || entry.Name != "Join Me") break;
                        Assert.Equal("127.0.0.1", entry.IP);
                        Assert.Equal(15203, entry.Port);
                        Assert.True(entry.PingInMS < 9999);
                        // With bots set to zero, the host is the only player.
                        Assert.Equal(1, entry.NumPlayers);
                        Assert.Contains("15203", System.IO.File.ReadAllText(ServerList.FavoritesFileName));
                        online.DetailsButtonCallback(null, null);
                        stage++;
                        break;
                    case 3:
                        if ((details = screens.TopScreen as ServerDetailsScreen) == null) break;
                        var players = (SimpleTable)ShipYard.Field(details, "mPlayersTable");
                        // This waits until the details screen has filled its players table with
                        // the host's name.
                        if (!players.Data.Contains(mHostOptions.PlayerName)) break;
                        Assert.Contains("Name: Join Me", ((SimpleTable)ShipYard.Field(details, "mServerOptionsTable")).Data);
                        screens.RelinquishControl(details);
                        // A wrong saved password makes the launch stop at a password prompt rather
                        // than join.
                        mJoinerOptions.SavedPassword = "wrong";
                        online.OnLaunchButton(null, null);
                        stage++;
                        break;
                    case 4:
                        if (!(screens.TopScreen is PasswordScreen)) break;
                        ((TextBox)ShipYard.Field(screens.TopScreen, "mPasswordTextBox")).Text = "sesame";
                        ((PasswordScreen)screens.TopScreen).OkayButtonCallback(null, null);
                        // Confirming the prompt stores the typed password back into the joiner's
                        // options.
                        Assert.Equal("sesame", mJoinerOptions.SavedPassword);
                        stage++;
                        break;
                    case 5:
                        // The test finishes once the join with the corrected password shows up as
                        // a second player on the host.
                        return host.Players.Count == 2;
                }
                return false;
            });
        }

        [Fact]
        public void HostAnswersDetailsAndRefusesBadJoins()
        {
            string launch = null;
            AuthMessageResponseData version = null, banned = null, full = null;
            ServerOptions details = null;
            System.Collections.Generic.List<string> names = null;
            Thread asker = null;
            // With MaxPlayers at 1, the host alone fills the server, so any auth that passes the
            // other checks is refused as full.
            RunWithHost(15202, so => { so.Password = "sesame"; so.MaxPlayers = 1; }, (host, n) =>
            {
                if (asker == null)
                {
                    // Serial 777 is banned so that the second raw auth below can be refused by the
                    // ban.
                    BanList.AddBan((uint?)777, "Rotten", "testing", null);
                    mJoinerOptions.SavedPassword = "wrong";
                    GimbalGameManager.ClientOptions = mJoinerOptions;
                    asker = new Thread(() =>
                    {
                        // The first client only queries options and the player list and never
                        // authenticates, so the full server still answers it.
                        CrudeClient c = new CrudeClient(GimbalGameManager.GameName, 15202);
                        c.Connect("127.0.0.1", 2);
                        details = c.SendBlockingRequest(new ServerOptionsRequest(), 2) as ServerOptions;
                        names = c.SendBlockingRequest(new PlayerListRequest(), 2) as System.Collections.Generic.List<string>;
                        c.Disconnect();
                        // A wrong saved password must make LaunchGameClient throw, and its message
                        // is checked afterwards on the game thread.
                        try { GimbalGameInstance.LaunchGameClient("127.0.0.1", 15202); }
                        catch (Exception e) { launch = e.Message; }
                        // Each call opens a fresh connection and sends one auth with the given
                        // version and serial, the correct password and the name "Raw".
                        Func<int, uint, AuthMessageResponseData> ask = (v, serial) =>
                        {
                            CrudeClient raw = new CrudeClient(GimbalGameManager.GameName, 15202);
                            raw.Connect("127.0.0.1", 5);
                            object answer = raw.SendBlockingRequest(new AuthMessageRequest(
                                new AuthMessageRequestData(v, serial, "", true, "sesame", "Raw")), 20);
                            raw.Disconnect();
                            return (AuthMessageResponseData)answer;
                        };
                        // Every ask hits a full server. The expected messages therefore need the
                        // version and ban checks to come before the capacity check.
                        version = ask(GimbalGameManager.GameVersion + 1, 1000);
                        banned = ask(GimbalGameManager.GameVersion, 777);
                        full = ask(GimbalGameManager.GameVersion, 1000);
                    });
                    asker.Start();
                }
                if (asker.IsAlive) return false;
                Assert.Equal(1, details.MaxPlayers);
                // Details are served with the password blanked.
                Assert.Equal("", details.Password);
                Assert.Equal(new[] { mHostOptions.PlayerName }, names);
                Assert.Equal("Incorrect Password", launch);
                Assert.False(version.Success);
                Assert.StartsWith("Game server is a different version.", version.Message);
                Assert.Equal("Banned", banned.Message);
                Assert.Equal("Server is full", full.Message);
                // None of the refused attempts may add a player.
                Assert.Single(host.Players);
                return true;
            });
        }
    }

    /// <summary>The sync messages and DataJew's quantised fields as the other side reads them.</summary>
    public class SyncMessageTests
    {
        /// <summary>
        /// This invokes ToArray by name and builds the incoming message through its non-public
        /// constructor, passing the written bit length so reads stop at the last written bit.
        /// </summary>
        static NetIncomingMessage Arrive(NetOutgoingMessage sent)
        {
            byte[] bytes = (byte[])ShipYard.Call(sent, "ToArray");
            return (NetIncomingMessage)Activator.CreateInstance(typeof(NetIncomingMessage), BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] { NetIncomingMessageType.Data, bytes, sent.LengthBits }, null);
        }

        /// <summary>
        /// One instance writes, and a second instance of the same message type reads.
        /// </summary>
        static object RoundTrip(CrudeDataMessage sent, CrudeDataMessage reader)
        {
            NetOutgoingMessage msg = new NetOutgoingMessage();
            sent.Serialize(msg);
            return reader.Deserialize(Arrive(msg));
        }

        [Fact]
        public void MessagesReadBackAsSent()
        {
            var chat = (ChatNetMessageData)RoundTrip(new ChatNetMessage(new ChatNetMessageData { SourcePlayerID = 7, SourceTeamNum = TeamNum.Spectators, MessageType = MessageType.TeamChat, Message = "on me" }), new ChatNetMessage(0));
            Assert.Equal(7, chat.SourcePlayerID);
            Assert.Equal(TeamNum.Spectators, chat.SourceTeamNum);
            Assert.Equal(MessageType.TeamChat, chat.MessageType);
            Assert.Equal("on me", chat.Message);
            Assert.Equal(12, ((PlayerDropData)RoundTrip(new PlayerDropMessage(new PlayerDropData(12)), new PlayerDropMessage(0))).PlayerID);
            // A negative amount must come back unchanged.
            Assert.Equal(-250, ((MoneyData)RoundTrip(new MoneyMessage(new MoneyData(-250)), new MoneyMessage(0))).Amount);
            var boom = (DestructionData)RoundTrip(new DestructionMessage(new DestructionData
            {
                DestructionType = DestructionType.DetachWithTrajectory, VehicleID = 40000, ComponentID = 3, TrajectoryNewVehicleID = 41,
                TrajectoryPosition = new Vector2(1234.5f, -99.25f), TrajectoryVelocity = new Vector2(300, -20), TrajectoryAngle = 1.5f, TrajectoryAngularVelocity = -2f
            }), new DestructionMessage(0));
            Assert.Equal(DestructionType.DetachWithTrajectory, boom.DestructionType);
            Assert.Equal(40000, boom.VehicleID);
            Assert.Equal(41, boom.TrajectoryNewVehicleID);
            // Position comes back within 0.05, while the angle must match exactly.
            Assert.True((boom.TrajectoryPosition - new Vector2(1234.5f, -99.25f)).Length() < 0.05f);
            Assert.Equal(1.5f, boom.TrajectoryAngle);
        }

        [Fact]
        public void QuantisedFieldsKeepTheirStepAndClampAtTheirSpan()
        {
            NetOutgoingMessage msg = new NetOutgoingMessage();
            // Five fields are written in sequence and must be read in the same order, because no
            // tags separate them.
            DataJew.WritePosition(msg, new Vector2(54321.123f, -7.5f), 0);
            DataJew.WritePosition(msg, new Vector2(250000, -250000), 0);
            DataJew.WriteVelocity(msg, new Vector2(123.4f, -5000), 0);
            DataJew.WriteAngularVelocity(msg, 100, 0);
            DataJew.WriteAngularVelocity(msg, 0.5f, 4);
            NetIncomingMessage read = Arrive(msg);
            Vector2 pos = DataJew.ReadPosition(read, 0);
            // At a magnitude of 54321, the position still reads back within 0.012, which bounds
            // its quantisation step.
            Assert.InRange(pos.X, 54321.123f - 0.012f, 54321.123f + 0.012f);
            Assert.InRange(pos.Y, -7.5f - 0.012f, -7.5f + 0.012f);
            // 250000 lies outside the span, so each axis is clamped to plus or minus
            // PositionMaxSpan.
            Assert.Equal(new Vector2(DataJew.PositionMaxSpan, -DataJew.PositionMaxSpan), DataJew.ReadPosition(read, 0));
            Vector2 vel = DataJew.ReadVelocity(read, 0);
            // Velocity has a coarser step, within 0.61 even at -5000.
            Assert.InRange(vel.X, 123.4f - 0.61f, 123.4f + 0.61f);
            Assert.InRange(vel.Y, -5000 - 0.61f, -5000 + 0.61f);
            // An angular velocity of 100 clamps to AngularVelocityMaxSpan, compared to three
            // decimal places.
            Assert.Equal(DataJew.AngularVelocityMaxSpan, DataJew.ReadAngularVelocity(read, 0), 3);
            // The last argument must match between each write and its read: 0 with 0, and 4 with
            // 4.
            Assert.InRange(DataJew.ReadAngularVelocity(read, 4), 0.5f - 0.0001f, 0.5f + 0.0001f);
        }
    }
}
