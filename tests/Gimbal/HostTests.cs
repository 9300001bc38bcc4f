using System;
using System.Reflection;
using System.Threading;
using Bririnia.Gimbal;
using Bririnia.Gimbal.Parts;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Bririnia.Tests.Gimbal
{
    [Collection("Game")]
    public class HostTests
    {
        static TimeSpan sClock;

        /// <summary>Runs the screen manager's updates for simulated seconds at 30 frames a second.</summary>
        static void Pump(float seconds)
        {
            TimeSpan step = TimeSpan.FromSeconds(1.0 / 30);
            for (int i = 0; i < seconds * 30; i++)
            {
                sClock += step;
                Utility.TempGameTime = new GameTime(sClock, step, sClock, step);
                GimbalGameManager.ScreenManager.ScreenUpdate(Utility.TempGameTime);
            }
        }

        /// <summary>Updates until the top screen is a loaded T (loading screens load on threads).</summary>
        static T PumpUntil<T>() where T : class, IScreen
        {
            for (int i = 0; i < 600; i++)
            {
                T top = GimbalGameManager.ScreenManager.TopScreen as T;
                if (top == null && typeof(T) == typeof(GimbalGameInstance))
                    top = GimbalGameManager.ScreenManager.TopMostGameScreen as T;
                if (top != null && top.LoadIsComplete)
                    return top;
                Pump(0.1f);
                Thread.Sleep(20);
            }
            AssertNoError();
            IScreen stuck = GimbalGameManager.ScreenManager.TopScreen;
            throw new Exception("Never reached " + typeof(T).Name + ", top is " + stuck + (stuck is Dialog ? ": " + Field(stuck, "mText") : ""));
        }

        static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>Behind the licence check, the way ActivationScreen's Okay button leaves it, with a ship chosen.</summary>
        static Vehicle PastActivationWithShip()
        {
            ScreenManager screens = GimbalGameManager.ScreenManager;
            screens.RelinquishControl(screens.TopScreen);
            screens.RelinquishControl(screens.TopScreen);
            Vehicle ship = new Vehicle("Test Ship", null, ClippingType.ActiveVehicle);
            ship.AssignCoreComponent(new Springtail());
            World.StickOnForwardMediumThruster(ship.CoreComponent, new Vector2(0, 30));
            Auto38mm gun = new Auto38mm(new Vector2(0, -20));
            gun.BindA(new Binding(Keys.Space));
            ship.CoreComponent.AddAttachmentToThis(gun);
            GimbalGameManager.VehicleCache.AddVehicle(ship);
            GimbalGameManager.ClientOptions.VehicleID = ship.VehicleGuid;
            return ship;
        }

        static void AssertNoError()
        {
            if (System.IO.Directory.Exists("Errors"))
                foreach (string f in System.IO.Directory.GetFiles("Errors"))
                    throw new Exception(System.IO.File.ReadAllText(f));
        }

        static GimbalGameInstance HostFromScreen(Action<HostGameScreen> edit)
        {
            HostGameScreen host = PumpUntil<HostGameScreen>();
            edit(host);
            host.OnStartButton(host, EventArgs.Empty);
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
                    ((TextBox)Field(host, "mPortTextBox")).Text = "15102";
                    host.NumBotsACallback(Field(host, "mNumBotsATextBox"), new TextBoxEventArgs("2", "0"));
                    host.NumBotsBCallback(Field(host, "mNumBotsBTextBox"), new TextBoxEventArgs("2", "0"));
                });
                for (int i = 0; i < 13; i++)
                {
                    int index = i;
                    match.AdminButtonCallback(null, EventArgs.Empty);
                    Maps map = Maps.Unknown;
                    match = HostFromScreen(host =>
                    {
                        Selector selector = (Selector)Field(host, "mMapSelector");
                        while (selector.SelectedIndex != index) selector.StepRight();
                        map = (Maps)selector.CurrentSelection.Payload;
                    });
                    Assert.Equal(map, match.ServerOptions.Map);
                    Pump(2);
                    AssertNoError();
                    Assert.Equal(5, match.Players.Count);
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
                    ((TextBox)Field(host, "mPortTextBox")).Text = "15101";
                    host.NumBotsACallback(Field(host, "mNumBotsATextBox"), new TextBoxEventArgs("2", "3"));
                    host.NumBotsBCallback(Field(host, "mNumBotsBTextBox"), new TextBoxEventArgs("2", "3"));
                    ((TextBox)Field(host, "mRespawnDurationTextBox")).Text = "1";
                });
                Assert.IsType<WelcomeScreen>(GimbalGameManager.ScreenManager.TopScreen);
                Pump(4);
                Player[] bots = match.Players.FindAll(p => p.IsBot).ToArray();
                Assert.Equal(4, bots.Length);
                Vector2[] before = Array.ConvertAll(bots, b => b.PrimaryVehicle.CoreComponent.AbsolutePosition);
                Pump(2);
                for (int i = 0; i < bots.Length; i++)
                    Assert.NotEqual(before[i], bots[i].PrimaryVehicle.CoreComponent.AbsolutePosition);

                Player killer = Array.Find(bots, b => b.Team == match.World.TeamA);
                killer.Money = 1850;
                match.GameLogicHandler.KillHappened(killer, match.World.TeamB.Mothership.CoreComponent, null, false);
                Assert.Equal(GameState.EndOfRound, match.GameLogicHandler.GameState);
                Assert.Equal(1, match.World.TeamA.Points);
                Assert.Equal(0, match.World.TeamB.Points);
                Pump(1);
                Assert.Equal(1850 + GameLogicHandler.MoneyForWinRound + GameLogicHandler.MoneyForWinnerOfRound, killer.Money);
                int round = match.GameLogicHandler.RoundNumber;
                Pump(GameLogicHandler.EndOfRoundDurationInSeconds + 1);
                Assert.Equal(GameState.Combat, match.GameLogicHandler.GameState);
                Assert.Equal(round + 1, match.GameLogicHandler.RoundNumber);
                Assert.Equal(1, match.World.TeamA.Points);
                AssertNoError();
            });
        }
    }
}
