/*
 * Drives a full game session through its real screens, with no keyboard or mouse, to check
 * hosting, map changes, bots, rounds, chat, kicking, banning and the escape menu. Each test starts
 * a game with GameRun, clears the first two screens and registers a ship, then steps the
 * ScreenManager with Pump and Run, which advance a shared simulated clock. PumpUntil waits for
 * screens that load on other threads. AssertNoError turns any file written to the Errors folder
 * into the test failure. Private fields and methods are read, set and called through ShipYard.
 */
using System;
using System.Reflection;
using System.Threading;
using Bririnia.Crude;
using Bririnia.Gimbal;
using Bririnia.Gimbal.Parts;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Bririnia.Tests.Gimbal
{
    /// <summary>
    /// xUnit runs tests in the same collection one after another, which matters because every test
    /// drives the static GimbalGameManager and its single ScreenManager.
    /// </summary>
    [Collection("Game")]
    public class HostTests
    {
        /// <summary>
        /// Shared by every test and never reset, so TotalGameTime only grows. ScreenInput divides
        /// by the change in TotalGameTime for mouse velocity, and its cooldowns compare against
        /// earlier times.
        /// </summary>
        static TimeSpan sClock;

        /// <summary>Runs the screen manager's updates for simulated seconds at 30 frames a second.</summary>
        static void Pump(float seconds, params Keys[] held)
        {
            // Input frames are sent only when keys are given; otherwise only updates run.
            Run(seconds, held.Length > 0, held);
        }

        /// <summary>
        /// One frame per 1/30 s of simulated time, so Pump(2) is 60 frames.
        /// </summary>
        static void Run(float seconds, bool input, Keys[] held)
        {
            TimeSpan step = TimeSpan.FromSeconds(1.0 / 30);
            for (int i = 0; i < seconds * 30; i++)
            {
                sClock += step;
                // Real and game time get the same values, so code that reads ElapsedRealTime, such
                // as right-stick cursor movement, sees the same step as game logic.
                Utility.TempGameTime = new GameTime(sClock, step, sClock, step);
                if (input)
                    GimbalGameManager.ScreenManager.ScreenInput(Utility.TempGameTime, new KeyboardState(i % 2 == 0 ? held : new Keys[0]), BririniaPad.GetState(), new MouseState());
                GimbalGameManager.ScreenManager.ScreenUpdate(Utility.TempGameTime);
            }
        }

        /// <summary>Updates until the top screen is a loaded T (loading screens load on threads).</summary>
        static T PumpUntil<T>() where T : class, IScreen
        {
            // Up to 600 tries, each a 0.1 s pump plus a 20 ms sleep, which gives loader threads
            // time to finish.
            for (int i = 0; i < 600; i++)
            {
                T top = GimbalGameManager.ScreenManager.TopScreen as T;
                // While a dialog or the welcome screen sits on top, a match is found through
                // TopMostGameScreen instead.
                if (top == null && typeof(T) == typeof(GimbalGameInstance))
                    top = GimbalGameManager.ScreenManager.TopMostGameScreen as T;
                if (top != null && top.LoadIsComplete)
                    return top;
                Pump(0.1f);
                Thread.Sleep(20);
            }
            // A logged error is reported first, since it usually explains why the screen never
            // appeared.
            AssertNoError();
            IScreen stuck = GimbalGameManager.ScreenManager.TopScreen;
            // When a dialog is blocking, its private text is added to the message.
            throw new Exception("Never reached " + typeof(T).Name + ", top is " + stuck + (stuck is Dialog ? ": " + ShipYard.Field(stuck, "mText") : ""));
        }

        /// <summary>Behind the licence check, the way ActivationScreen's Okay button leaves it, with a ship chosen.</summary>
        static Vehicle PastActivationWithShip()
        {
            // Relinquishing the top screen twice removes the two screens a fresh game starts with.
            ScreenManager screens = GimbalGameManager.ScreenManager;
            screens.RelinquishControl(screens.TopScreen);
            screens.RelinquishControl(screens.TopScreen);
            // The ship has a Springtail core, a forward thruster 30 units behind it and a 38 mm
            // gun 20 units ahead bound to Space.
            Vehicle ship = new Vehicle("Test Ship", null, ClippingType.ActiveVehicle);
            ship.AssignCoreComponent(new Springtail());
            World.StickOnForwardMediumThruster(ship.CoreComponent, new Vector2(0, 30));
            Auto38mm gun = new Auto38mm(new Vector2(0, -20));
            gun.BindA(new Binding(Keys.Space));
            ship.CoreComponent.AddAttachmentToThis(gun);
            // Starting a host needs a ship picked in ClientOptions.VehicleID;
            // StartWithoutAShipAsksForOne covers the case without one.
            GimbalGameManager.VehicleCache.AddVehicle(ship);
            GimbalGameManager.ClientOptions.VehicleID = ship.VehicleGuid;
            return ship;
        }

        static void AssertNoError()
        {
            // The first file found in Errors is thrown with its contents as the message.
            if (System.IO.Directory.Exists("Errors"))
                foreach (string f in System.IO.Directory.GetFiles("Errors"))
                    throw new Exception(System.IO.File.ReadAllText(f));
        }

        static GimbalGameInstance HostFromScreen(Action<HostGameScreen> edit)
        {
            // The edit runs on the loaded host screen before Start, so the settings it makes are
            // what the match launches with.
            HostGameScreen host = PumpUntil<HostGameScreen>();
            edit(host);
            host.OnStartButton(host, EventArgs.Empty);
            // One pump lets Start push its screens before PumpUntil looks for the loaded match.
            Pump(0.1f);
            GimbalGameInstance match = PumpUntil<GimbalGameInstance>();
            AssertNoError();
            return match;
        }

        [Fact]
        public void ChangeMapRunsEveryMapWithBots()
        {
            GameRun.NewFolder();
            GameRun.Start(game =>
            {
                PastActivationWithShip();
                GimbalGameManager.ScreenManager.PushScreen(new HostGameScreen());
                GimbalGameInstance match = HostFromScreen(host =>
                {
                    // Defaults fill the controls again without adding the maps a second time.
                    host.DefaultsButtonCallback(null, EventArgs.Empty);
                    // Thirteen entries after Defaults confirms that refilling the controls did not
                    // add the maps again.
                    Assert.Equal(13, ((Selector)ShipYard.Field(host, "mMapSelector")).Entries.Count);
                    ((TextBox)ShipYard.Field(host, "mPortTextBox")).Text = "15102";
                    ((TextBox)ShipYard.Field(host, "mRespawnDurationTextBox")).Text = "1";
                    // Two bots per team here give the four live bots expected after each map
                    // change.
                    host.NumBotsACallback(ShipYard.Field(host, "mNumBotsATextBox"), new TextBoxEventArgs("2", "0"));
                    host.NumBotsBCallback(ShipYard.Field(host, "mNumBotsBTextBox"), new TextBoxEventArgs("2", "0"));
                });
                for (int i = 0; i < 13; i++)
                {
                    int index = i;
                    // The admin button leads back to a host screen, which HostFromScreen waits for
                    // before choosing the next map.
                    match.AdminButtonCallback(null, EventArgs.Empty);
                    Maps map = Maps.Unknown;
                    match = HostFromScreen(host =>
                    {
                        Selector selector = (Selector)ShipYard.Field(host, "mMapSelector");
                        while (selector.SelectedIndex != index) selector.StepRight();
                        map = (Maps)selector.CurrentSelection.Payload;
                    });
                    Assert.Equal(map, match.ServerOptions.Map);
                    // With a 1 s respawn, 2.5 s is enough for all four bots to be alive.
                    Pump(2.5f);
                    AssertNoError();
                    Assert.Equal(4, match.Players.FindAll(p => p.IsBot && p.PrimaryVehicle.Alive).Count);
                }
                // These four maps are launched straight through LaunchGameServer with a copy of
                // the last options, not through the selector.
                foreach (Maps map in new[] { Maps.Empty, Maps.Debug, Maps.BoxArt, Maps.FlightTest })
                {
                    match.CloseGameInstance();
                    ServerOptions options = new ServerOptions(match.ServerOptions);
                    options.Map = map;
                    GimbalGameManager.ScreenManager.PushScreen(GimbalGameInstance.LaunchGameServer(options, GimbalGameManager.VehicleCache.GetVehicle(GimbalGameManager.ClientOptions.VehicleID)));
                    match = PumpUntil<GimbalGameInstance>();
                    Pump(1);
                    AssertNoError();
                }
            });
        }

        [Fact]
        public void HostedMatchRunsWithBotsAndRoundsEnd()
        {
            GameRun.NewFolder();
            GameRun.Start(game =>
            {
                PastActivationWithShip();
                GimbalGameManager.ScreenManager.PushScreen(new HostGameScreen());
                GimbalGameInstance match = HostFromScreen(host =>
                {
                    // Map rotation is edited on its own screen; only Fray and SolMini stay on
                    // before Done returns to the host screen.
                    host.ModeGButton(null, EventArgs.Empty);
                    host.OnMapRotationButton(null, EventArgs.Empty);
                    MapRotationScreen rotation = PumpUntil<MapRotationScreen>();
                    foreach (SelectionEntry entry in ((Reorderer)ShipYard.Field(rotation, "mMapOrderer")).Entries)
                        entry.On = (Maps)entry.Payload == Maps.Fray || (Maps)entry.Payload == Maps.SolMini;
                    rotation.DoneButtonCallback(null, EventArgs.Empty);
                    PumpUntil<HostGameScreen>();
                    ((TextBox)ShipYard.Field(host, "mPortTextBox")).Text = "15101";
                    ((TextBox)ShipYard.Field(host, "mPasswordTextBox")).Text = "pw";
                    host.NumBotsACallback(ShipYard.Field(host, "mNumBotsATextBox"), new TextBoxEventArgs("2", "3"));
                    host.NumBotsBCallback(ShipYard.Field(host, "mNumBotsBTextBox"), new TextBoxEventArgs("2", "3"));
                    ((TextBox)ShipYard.Field(host, "mRespawnDurationTextBox")).Text = "1";
                });
                // Options are saved by the time the welcome screen shows, so the saved file can be
                // checked right after.
                PumpUntil<WelcomeScreen>();
                ServerOptions saved = ServerOptions.Load();
                Assert.Equal(new[] { 15101, 2, 2, 1 }, new[] { saved.NetPort, saved.NumBotsA, saved.NumBotsB, saved.RespawnDurationInSeconds });
                // The saved rotation follows the reorderer's entry order, not the order of the
                // checks in the filter above.
                Assert.Equal(new[] { Maps.SolMini, Maps.Fray }, saved.MapRotation.ToArray());
                Assert.Equal(new object[] { 0f, "pw" }, new object[] { saved.AirDensity, saved.Password });
                Assert.Equal(15101, match.ServerOptions.NetPort);
                Assert.Equal("pw", match.ServerOptions.Password);
                // 4 s lets the bots spawn; each bot must then have moved during the next 2 s.
                Pump(4);
                Player[] bots = match.Players.FindAll(p => p.IsBot).ToArray();
                Assert.Equal(4, bots.Length);
                Vector2[] before = Array.ConvertAll(bots, b => b.PrimaryVehicle.CoreComponent.AbsolutePosition);
                Pump(2);
                for (int i = 0; i < bots.Length; i++)
                    Assert.NotEqual(before[i], bots[i].PrimaryVehicle.CoreComponent.AbsolutePosition);

                // A carrier's turrets spray their shots; its ship bytes, as GameRestart sends them, keep that.
                Func<Vehicle, bool[]> sprays = v => v.FlatComponentList.FindAll(c => c is GimbalTargetController).ConvertAll(c => (bool)ShipYard.Field(c, "mDeviate")).ToArray();
                // The carrier's turret controllers must have at least one spraying, and
                // serializing then deserializing the ship must keep every controller's flag in the
                // same order.
                Vehicle carrier = match.World.TeamA.Mothership;
                Assert.Contains(true, sprays(carrier));
                Assert.Equal(sprays(carrier), sprays(BitmapVehicleSerializer.DeserializeVehicle(BitmapVehicleSerializer.SerializeVehicle(carrier))));

                // Destroying TeamB's mothership core by a TeamA bot ends the round at once and
                // scores TeamA.
                Player killer = Array.Find(bots, b => b.Team == match.World.TeamA);
                killer.Money = 1850;
                match.GameLogicHandler.KillHappened(killer, match.World.TeamB.Mothership.CoreComponent, null, false);
                Assert.Equal(GameState.EndOfRound, match.GameLogicHandler.GameState);
                Assert.Equal(1, match.World.TeamA.Points);
                Assert.Equal(0, match.World.TeamB.Points);
                Pump(1);
                // Round bonuses are paid during the next second: 1850 plus MoneyForWinRound plus
                // MoneyForWinnerOfRound.
                Assert.Equal(1850 + GameLogicHandler.MoneyForWinRound + GameLogicHandler.MoneyForWinnerOfRound, killer.Money);
                int round = match.GameLogicHandler.RoundNumber;
                // After the end-of-round time plus one second the next round is in combat, the
                // round number is one higher and the points carry over.
                Pump(GameLogicHandler.EndOfRoundDurationInSeconds + 1);
                Assert.Equal(GameState.Combat, match.GameLogicHandler.GameState);
                Assert.Equal(round + 1, match.GameLogicHandler.RoundNumber);
                Assert.Equal(1, match.World.TeamA.Points);
                AssertNoError();
            });
        }

        /// <summary>Asks the host to let a demo player in, as LaunchGameClient does, while the host keeps updating.</summary>
        static AuthMessageResponseData Visit(int port, uint serial)
        {
            // The request blocks, so it runs on another thread while this thread keeps pumping the
            // host until the reply comes.
            AuthMessageResponseData reply = null;
            Thread visitor = new Thread(() =>
            {
                CrudeClient client = new CrudeClient(GimbalGameManager.GameName, port);
                Assert.True(client.Connect("127.0.0.1", 5));
                // The player name is "Visitor" plus the serial minus 4240, so serial 4242 joins as
                // "Visitor2".
                reply = client.SendBlockingRequest(new AuthMessageRequest(new AuthMessageRequestData(
                    GimbalGameManager.GameVersion, serial, "", true, "", "Visitor" + (serial - 4240))), 10) as AuthMessageResponseData;
            });
            visitor.Start();
            while (visitor.IsAlive)
            {
                Pump(0.1f);
                Thread.Sleep(10);
            }
            return reply;
        }

        [Fact]
        public void AnnounceKickAndBanFromTheScoreboard()
        {
            GameRun.NewFolder();
            GameRun.Start(game =>
            {
                PastActivationWithShip();
                GimbalGameManager.ScreenManager.PushScreen(new HostGameScreen());
                GimbalGameInstance match = HostFromScreen(host =>
                {
                    ((TextBox)ShipYard.Field(host, "mPortTextBox")).Text = "15103";
                    // One bot on TeamA and none on TeamB, so the bot found later is on TeamA.
                    host.NumBotsACallback(ShipYard.Field(host, "mNumBotsATextBox"), new TextBoxEventArgs("1", "3"));
                    host.NumBotsBCallback(ShipYard.Field(host, "mNumBotsBTextBox"), new TextBoxEventArgs("0", "3"));
                });
                GimbalGameManager.ScreenManager.RelinquishControl(PumpUntil<WelcomeScreen>());
                match.AdminChatButtonCallback(null, EventArgs.Empty);
                // Frames with nothing held let the opened admin chat input start taking input.
                Run(0.1f, true, new Keys[0]);
                ((Typey)ShipYard.Field(match, "mAdminChatInput")).Text = "Restart soon";
                // Alternating Enter frames give a press edge that sends the typed admin message.
                Pump(0.2f, Keys.Enter);
                Assert.Contains(match.Chat.Messages, m => (string)ShipYard.Field(m, "mText") == "Restart soon" && (MessageType)ShipYard.Field(m, "mMessageType") == MessageType.AdminChat);

                Assert.True(Visit(15103, 4242).Success);
                match.AdminKickBanButtonCallback(null, EventArgs.Empty);
                Run(0.1f, true, new Keys[0]);
                ScoreboardScreen scores = PumpUntil<ScoreboardScreen>();
                object table = ShipYard.Field(scores, "mScoresTable");
                var rows = (System.Collections.Generic.List<ScoresTableEntry>)ShipYard.Field(table, "mList");
                Player bot = match.Players.Find(p => p.IsBot);
                // Setting the table's private selected index picks the bot's row as if it were
                // clicked.
                ShipYard.Field(table, "mSelectedIndex", rows.FindIndex(r => r.Player == bot));
                Pump(0.05f);
                // Kick asks for confirmation; accepting removes the bot from the player list and
                // from its team.
                scores.KickButtonCallback(null, EventArgs.Empty);
                PumpUntil<ConfirmationDialog>();
                scores.AcceptKickCallback(null, EventArgs.Empty);
                Assert.DoesNotContain(bot, match.Players);
                Assert.DoesNotContain(bot, match.World.TeamA.Players);

                Player visitor = match.Players.Find(p => p.Name == "Visitor2");
                // ConfirmBan has a non-public constructor taking the player, so it is created by
                // reflection.
                IScreen confirm = (IScreen)Activator.CreateInstance(typeof(ConfirmBan), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { visitor }, null);
                GimbalGameManager.ScreenManager.PushScreen(confirm);
                // Hours that are not a round number are refused before the dialog closes.
                ((TextBox)ShipYard.Field(confirm, "mDurationTextBox")).Text = "two days";
                ((ConfirmBan)confirm).OkayButtonCallback(null, EventArgs.Empty);
                Assert.Contains(visitor, match.Players);
                GimbalGameManager.ScreenManager.RelinquishControl(PumpUntil<Dialog>());
                // After that dialog is dismissed the box holds "48", and the second Okay bans with
                // it.
                Assert.Equal("48", ((TextBox)ShipYard.Field(confirm, "mDurationTextBox")).Text);
                ((ConfirmBan)confirm).OkayButtonCallback(null, EventArgs.Empty);
                Assert.DoesNotContain(visitor, match.Players);
                // The ban is written to the ban file by serial number, and a new join with that
                // serial is refused with "Banned".
                Assert.Contains("<SerialNumber>4242</SerialNumber>", System.IO.File.ReadAllText(BanList.FileName));
                AuthMessageResponseData again = Visit(15103, 4242);
                Assert.False(again.Success);
                Assert.Equal("Banned", again.Message);
            });
        }

        static EscapeScreen Escape()
        {
            EscapeScreen escape = new EscapeScreen();
            GimbalGameManager.ScreenManager.PushScreen(escape);
            // Pushing the escape screen and waiting for it to load gives a menu whose buttons can
            // be called straight away.
            return PumpUntil<EscapeScreen>();
        }

        [Fact]
        public void EscapeMenuActsOnTheHostedMatchWithoutThreads()
        {
            GameRun.NewFolder();
            GameRun.Start(game =>
            {
                // Runs the same match with multithreading turned off in ClientOptions.
                GimbalGameManager.ClientOptions.Multithreading = false;
                PastActivationWithShip();
                GimbalGameManager.ScreenManager.PushScreen(new HostGameScreen());
                GimbalGameInstance match = HostFromScreen(host =>
                {
                    ((TextBox)ShipYard.Field(host, "mPortTextBox")).Text = "15104";
                    ((TextBox)ShipYard.Field(host, "mRespawnDurationTextBox")).Text = "1";
                    host.NumBotsACallback(ShipYard.Field(host, "mNumBotsATextBox"), new TextBoxEventArgs("1", "3"));
                    host.NumBotsBCallback(ShipYard.Field(host, "mNumBotsBTextBox"), new TextBoxEventArgs("1", "3"));
                });
                ScreenManager screens = GimbalGameManager.ScreenManager;
                screens.RelinquishControl(PumpUntil<WelcomeScreen>());
                Player me = match.World.ClientPlayer;

                Escape().TeamButtonCallback(null, EventArgs.Empty);
                TeamScreen team = PumpUntil<TeamScreen>();
                // Choosing TeamA through the private handler closes the team screen, so the match
                // is back on top with the player on that team.
                ShipYard.Call(team, "HandleSelection", match.World.TeamA);
                Assert.Same(match, screens.TopScreen);
                Assert.Same(match.World.TeamA, me.Team);
                // Repeated Enter presses over 3 s spawn the player's vehicle.
                Pump(3, Keys.Enter);
                Assert.True(me.PrimaryVehicle.Alive);

                Escape().ControlsButtonCallback(null, EventArgs.Empty);
                screens.RelinquishControl(PumpUntil<ControlsEditor>());
                Escape().HangarButtonCallback(null, EventArgs.Empty);
                screens.RelinquishControl(PumpUntil<HangarScreen>());
                AssertNoError();

                Escape().SpectateButtonCallback(null, EventArgs.Empty);
                Assert.Same(match.World.TeamSpectators, me.Team);

                Escape().DetailsButtonCallback(null, EventArgs.Empty);
                screens.RelinquishControl(PumpUntil<ServerDetailsScreen>());
                // Leaving the details screen returns to the escape menu, whose Resume puts the
                // match back on top.
                EscapeScreen escape = PumpUntil<EscapeScreen>();
                escape.ResumeButtonCallback(null, EventArgs.Empty);
                Assert.Same(match, screens.TopScreen);

                Escape().ExitButtonCallback(null, EventArgs.Empty);
                Pump(0.5f);
                // Exit closes the match entirely and leaves the host screen on top.
                Assert.Null(screens.TopMostGameScreen);
                Assert.IsType<HostGameScreen>(screens.TopScreen);
                AssertNoError();
            });
        }

        [Fact]
        public void StartWithoutAShipAsksForOne()
        {
            GameRun.NewFolder();
            GameRun.Start(game =>
            {
                ScreenManager screens = GimbalGameManager.ScreenManager;
                screens.RelinquishControl(screens.TopScreen);
                screens.RelinquishControl(screens.TopScreen);
                screens.PushScreen(new HostGameScreen());
                HostGameScreen host = PumpUntil<HostGameScreen>();
                host.OnStartButton(host, EventArgs.Empty);
                // Without a registered ship, Start shows this dialog and no match is created.
                Assert.Equal("You must choose a ship first", ShipYard.Field(PumpUntil<Dialog>(), "mText"));
                Assert.Null(screens.TopMostGameScreen);
            });
        }

        [Fact]
        public void AutoSelectBalancesTeamsAndTimeoutGoesToMoreFrags()
        {
            GameRun.NewFolder();
            GameRun.Start(game =>
            {
                PastActivationWithShip();
                GimbalGameManager.ScreenManager.PushScreen(new HostGameScreen());
                GimbalGameInstance match = HostFromScreen(host =>
                {
                    ((TextBox)ShipYard.Field(host, "mPortTextBox")).Text = "15105";
                    ((TextBox)ShipYard.Field(host, "mRespawnDurationTextBox")).Text = "1";
                    // Two bots on TeamA and one on TeamB, so auto select is expected to put the
                    // client on TeamB.
                    host.NumBotsACallback(ShipYard.Field(host, "mNumBotsATextBox"), new TextBoxEventArgs("2", "3"));
                    host.NumBotsBCallback(ShipYard.Field(host, "mNumBotsBTextBox"), new TextBoxEventArgs("1", "3"));
                });
                ScreenManager screens = GimbalGameManager.ScreenManager;
                screens.RelinquishControl(PumpUntil<WelcomeScreen>());
                match.TeamScreen_Callback(null, EventArgs.Empty);
                TeamScreen teams = PumpUntil<TeamScreen>();
                Vector2 tab = (Vector2)ShipYard.Field(teams, "mTeamTabDims");
                // The auto-select button position is worked out from the team screen's private
                // position and tab size plus fixed offsets.
                Vector2 auto = (Vector2)ShipYard.Field(teams, "mPosition") + new Vector2(tab.X + 40 + 20, 170 + 10);
                MouseState up = new MouseState((int)auto.X, (int)auto.Y, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
                MouseState down = new MouseState((int)auto.X, (int)auto.Y, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
                teams.ScreenInput(Utility.TempGameTime, new KeyboardState(), BririniaPad.GetState(), up);
                teams.ScreenInput(Utility.TempGameTime, new KeyboardState(), BririniaPad.GetState(), up);
                // Two released frames and then a pressed one give the screen a clean press edge on
                // the button.
                teams.ScreenInput(Utility.TempGameTime, new KeyboardState(), BririniaPad.GetState(), down);
                Assert.Same(match.World.TeamB, match.World.ClientPlayer.Team);

                Pump(2);
                Player killer = match.Players.Find(p => p.IsBot && p.Team == match.World.TeamB);
                Player victim = match.Players.Find(p => p.IsBot && p.Team == match.World.TeamA);
                killer.Money = 1800;
                match.GameLogicHandler.KillHappened(killer, victim.PrimaryVehicle.CoreComponent, null, false);
                Assert.Equal(1, match.World.TeamB.RoundFrags);
                Assert.True(killer.Money > 1800);
                // Running the round timer out with TeamB ahead 1 to 0 in frags gives TeamB the
                // round point.
                match.GameLogicHandler.RoundTimeLeftInSeconds = 0.05f;
                Pump(0.2f);
                Assert.Equal(GameState.EndOfRound, match.GameLogicHandler.GameState);
                Assert.Equal(new[] { 0, 1 }, new[] { match.World.TeamA.Points, match.World.TeamB.Points });

                Pump(GameLogicHandler.EndOfRoundDurationInSeconds + 0.5f);
                // Frags reset for the new round; a timeout with frags tied at 0 awards no point,
                // so the score stays 0 to 1.
                Assert.Equal(0, match.World.TeamB.RoundFrags);
                match.GameLogicHandler.RoundTimeLeftInSeconds = 0.05f;
                Pump(0.2f);
                Assert.Equal(GameState.EndOfRound, match.GameLogicHandler.GameState);
                Assert.Equal(new[] { 0, 1 }, new[] { match.World.TeamA.Points, match.World.TeamB.Points });
                AssertNoError();
            });
        }

        [Fact]
        public void BansHoldUntilTheyExpire()
        {
            GameRun.NewFolder();
            // Bans from one hour ago, until one hour from now and with no end date: only the
            // expired one and the unknown serial are not banned.
            BanList.AddBan((uint?)91001, "Old", "", DateTime.Now.AddHours(-1));
            BanList.AddBan((uint?)91002, "Later", "", DateTime.Now.AddHours(1));
            BanList.AddBan((uint?)91003, "Always", "", null);
            Assert.False(BanList.IsBanned((uint?)91001));
            Assert.True(BanList.IsBanned((uint?)91002));
            Assert.True(BanList.IsBanned((uint?)91003));
            Assert.False(BanList.IsBanned((uint?)91004));
            // A ban made by serial number alone, as ConfirmBan makes it, keeps the others.
            ShipYard.Call(typeof(BanList), "AddBan", new Ban { SerialNumber = 91005, Name = "ByDialog" });
            Assert.True(BanList.IsBanned((uint?)91005));
            Assert.True(BanList.IsBanned((uint?)91003));
        }
    }
}
