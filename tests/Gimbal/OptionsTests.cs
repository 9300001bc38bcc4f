/*
 * Round-trips the client and server option files through their static Load and Save calls. Each
 * test points the static FileName at a fresh temporary file, loads once so defaults get written,
 * changes some fields, saves and loads again to compare. FileName is static state shared with
 * other tests, so the class joins the "Game" collection, whose tests xUnit runs one at a time.
 */
using System.Collections.Generic;
using System.IO;
using Bririnia.Gimbal;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Bririnia.Tests.Gimbal
{
    [Collection("Game")]
    public class OptionsTests
    {
        /// <summary>
        /// Each call makes a new randomly named folder under the system temp path, so no test reads
        /// a file that another run left behind.
        /// </summary>
        static string TempFile(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), "gimbal-tests-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        [Fact]
        public void ClientOptionsAreWrittenWithDefaultsThenReadBackAsSaved()
        {
            ClientOptions.FileName = TempFile("ClientOptions.xml");
            // No file exists yet at the path, so Load is expected to write one holding the
            // defaults, as the next assertion checks.
            ClientOptions defaults = ClientOptions.Load();
            Assert.True(File.Exists(ClientOptions.FileName));
            Assert.StartsWith("http://127.0.0.1:", defaults.MasterServerUri);
            Assert.StartsWith("http://127.0.0.1:", defaults.ErrKeeperUri);

            defaults.PlayerName = "Test Pilot";
            defaults.Money = 12345;
            defaults.HUDColor = new Color(10, 20, 30);
            defaults.Logging = true;
            ClientOptions.Save(defaults);

            ClientOptions read = ClientOptions.Load();
            Assert.Equal("Test Pilot", read.PlayerName);
            Assert.Equal(12345, read.Money);
            Assert.Equal(new Color(10, 20, 30), read.HUDColor);
            Assert.True(read.Logging);
            // SerialNumber is not set in this test, so equality shows that the default value
            // survives a save and a load.
            Assert.Equal(defaults.SerialNumber, read.SerialNumber);
        }

        [Fact]
        public void ServerOptionsAreWrittenWithDefaultsThenReadBackAsSaved()
        {
            ServerOptions.FileName = TempFile("ServerOptions.xml");
            ServerOptions defaults = ServerOptions.Load();
            Assert.True(File.Exists(ServerOptions.FileName));

            defaults.Name = "Test Server";
            defaults.NetPort = 15000;
            defaults.MapRotation = new List<Maps> { Maps.Fray, Maps.Rift };
            ServerOptions.Save(defaults);

            ServerOptions read = ServerOptions.Load();
            Assert.Equal("Test Server", read.Name);
            Assert.Equal(15000, read.NetPort);
            Assert.Equal(new List<Maps> { Maps.Fray, Maps.Rift }, read.MapRotation);
        }
    }
}
