using System;
using System.IO;
using System.Windows.Forms;
using Bririnia.Gimbal;
using Xunit;

namespace Bririnia.Tests.Gimbal
{
    /// <summary>The game's static state allows one running game at a time, so its tests run one by one.</summary>
    [CollectionDefinition("Game", DisableParallelization = true)]
    public class GameCollection { }

    public static class GameRun
    {
        /// <summary>A fresh folder made the current one, as a new install's folder is.</summary>
        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "gimbal-tests-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);
            ClientOptions.FileName = "ClientOptions.xml";
            ServerOptions.FileName = "ServerOptions.xml";
            return dir;
        }

        /// <summary>
        /// Starts the game as GimbalLauncher does and runs it; once LoadContent is done and a few
        /// frames have passed, onRunning is called from the game's own loop, then the game exits.
        /// </summary>
        public static void Start(Action<GimbalGameManager> onRunning)
        {
            GimbalGameManager.ClientOptions = ClientOptions.Load();
            GimbalGameManager.ServerOptions = ServerOptions.Load();
            Exception failure = null;
            using (GimbalGameManager game = new GimbalGameManager())
            {
                Timer timer = new Timer { Interval = 300 };
                timer.Tick += delegate
                {
                    timer.Stop();
                    try { onRunning(game); }
                    catch (Exception e) { failure = e; }
                    game.Exit();
                };
                timer.Start();
                game.Run();
                timer.Dispose();
            }
            if (failure != null)
                throw new Exception("Check inside the running game failed", failure);
        }
    }
}
