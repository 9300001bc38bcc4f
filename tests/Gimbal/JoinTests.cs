using System;
using System.Reflection;
using System.Threading;
using Bririnia.Gimbal;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Xunit.Abstractions;

namespace Bririnia.Tests.Gimbal
{
    [Collection("Game")]
    public class JoinTests
    {
        ITestOutputHelper mOut;
        public JoinTests(ITestOutputHelper o) { mOut = o; }

        /// <summary>Runs the game, calling step from its loop each tick until step returns true.</summary>
        static void Run(Func<int, bool> step, int timeoutMs)
        {
            GimbalGameManager.ClientOptions = ClientOptions.Load();
            GimbalGameManager.ServerOptions = ServerOptions.Load();
            Exception failure = null;
            using (GimbalGameManager game = new GimbalGameManager())
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
                int n = 0;
                DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
                timer.Tick += delegate
                {
                    try
                    {
                        if (step(n++)) { timer.Stop(); game.Exit(); }
                        else if (DateTime.Now > end) throw new TimeoutException("step " + n);
                    }
                    catch (Exception e) { failure = e; timer.Stop(); game.Exit(); }
                };
                timer.Start();
                game.Run();
                timer.Dispose();
            }
            if (failure != null)
                throw new Exception("Check inside the running game failed", failure);
        }

        static bool Said(GimbalGameInstance game, string text)
        {
            foreach (ChatMessage m in game.Chat.Messages) if (m.Text == text) return true;
            return false;
        }

        [Fact]
        public void ClientJoinsHost()
        {
            GameRun.NewFolder();
            GimbalGameInstance host = null, client = null;
            ClientOptions hostOptions = null, joinerOptions = null;
            Exception joinFailure = null;
            Thread joiner = null;
            int phase = 0;
            Run(n =>
            {
                ScreenManager screens = GimbalGameManager.ScreenManager;
                GimbalGameManager.Console.Update();
                if (phase == 0)
                {
                    while (!(screens.TopScreen is GimbalTitleScreen)) screens.RelinquishControl(screens.TopScreen);
                    hostOptions = GimbalGameManager.ClientOptions;
                    hostOptions.Multithreading = false;
                    joinerOptions = new ClientOptions(hostOptions) { SerialNumber = hostOptions.SerialNumber + 1, PlayerName = "Joiner" };
                    Vehicle v = new Vehicle("Stabby", null, ClippingType.ActiveVehicle);
                    v.AssignCoreComponent(new Bririnia.Gimbal.Parts.AirStabber());
                    GimbalGameManager.VehicleCache.AddVehicle(v);
                    joinerOptions.VehicleID = v.VehicleGuid;
                    ServerOptions so = GimbalGameManager.ServerOptions;
                    so.NetPort = 15201; so.Map = Maps.RiftMini; so.Publish = false; so.NumBotsA = 0; so.NumBotsB = 0; so.RespawnDurationInSeconds = 1;
                    host = GimbalGameInstance.LaunchGameServer();
                    screens.PushScreen(host);
                    phase = 1;
                }
                else if (phase == 1 && host.LoadIsComplete)
                {
                    GimbalGameManager.ClientOptions = joinerOptions;
                    joiner = new Thread(() =>
                    {
                        try
                        {
                            client = GimbalGameInstance.LaunchGameClient("127.0.0.1", 15201);
                            client.ScreenLoadContent();
                        }
                        catch (Exception e) { joinFailure = e; }
                    });
                    joiner.Start();
                    phase = 2;
                }
                else if (phase == 2 && !joiner.IsAlive)
                {
                    if (joinFailure != null) throw joinFailure;
                    Assert.Equal(2, host.Players.Count);
                    Assert.Equal(2, client.Players.Count);
                    client.ChatSay(new ChatMessage(client.World.ClientPlayer, "hello host", MessageType.GameChat, true));
                    host.ChatSay(new ChatMessage(host.World.ClientPlayer, "hello joiner", MessageType.GameChat, true));
                    typeof(GameLogicHandler).GetMethod("RequestTeamChange", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(client.GameLogicHandler, new object[] { client.World.ClientPlayer, client.World.TeamA });
                    phase = 3;
                }
                else if (phase == 3)
                {
                    client.ScreenUpdate(Utility.TempGameTime);
                    if (!(Said(host, "hello host") && Said(client, "hello joiner") && n > 60)) return false;
                    Vector2 there = host.World.TeamA.Mothership.CoreComponent.Physics.Position;
                    Vector2 here = client.World.TeamA.Mothership.CoreComponent.Physics.Position;
                    mOut.WriteLine(there + " " + here);
                    Assert.Equal(host.World.TeamA.Num, client.World.ClientPlayer.Team.Num);
                    return true;
                }
                return false;
            }, 60000);
        }
    }
}
