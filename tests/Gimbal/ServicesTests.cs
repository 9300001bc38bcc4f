/*
 * Exercises the game's online parts end to end. ServicesRun copies a built services program into a
 * temporary folder and starts it under mono on a loopback port, and PointOptionsAt aims the shared
 * client options at it. Tests then call it directly through a WCF MasterServiceClient, or through
 * the game's ServerList, BanList, hosting and crash-report code. Web calls run through OffThread,
 * and WaitFor retries timeouts while a host is still opening. Host drives a real game loop from a
 * Windows Forms timer while a worker thread runs the checks.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;
using Bririnia.Gimbal;
using BanEntry = Bririnia.MasterService.Dependencies.BanEntry;
using Xunit;

namespace Bririnia.Tests.Gimbal
{
    /// <summary>The master server and error-report stand-in, run from its own folder on a test port.</summary>
    public sealed class ServicesRun : IDisposable
    {
        /// <summary>
        /// Tests place BanList.xml in this folder and read ErrorReports from it; Dispose deletes it
        /// with everything inside.
        /// </summary>
        public readonly string Folder;
        public readonly string Uri;
        readonly Process mProcess;

        public ServicesRun(int port)
        {
            Folder = Path.Combine(Path.GetTempPath(), "gimbal-services-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Folder);
            string built = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/Services/bin/Services/Debug");
            foreach (string file in Directory.GetFiles(built))
                File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));
            Uri = "http://127.0.0.1:" + port + "/";
            // The program gets the address and port as arguments and runs with Folder as its
            // working directory, so relative files it uses land there.
            mProcess = Process.Start(new ProcessStartInfo("mono", "GimbalServices.exe 127.0.0.1 " + port)
            {
                WorkingDirectory = Folder, UseShellExecute = false, RedirectStandardOutput = true
            });
            var open = new ManualResetEvent(false);
            // Any output line sets the event, not just the expected one. WaitOne returns after 20
            // seconds even if nothing was printed, and later calls then go through WaitFor's
            // retries.
            mProcess.OutputDataReceived += (sender, e) => open.Set();
            mProcess.BeginOutputReadLine();
            open.WaitOne(20000); // "Master server at ..." once the host is open
        }

        public void Dispose()
        {
            // The process is killed only if it is still running, and the code waits for it to exit
            // so the folder is deleted only after it is gone.
            if (!mProcess.HasExited)
                mProcess.Kill();
            mProcess.WaitForExit();
            mProcess.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    [Collection("Game")]
    public class ServicesTests
    {
        /// <summary>
        /// No ServicesRun in these tests uses this port, so calls to it find nothing listening.
        /// </summary>
        const int DownPort = 15399;

        static void PointOptionsAt(string uri)
        {
            // A fresh ClientOptions object replaces whatever earlier tests left in the shared
            // static.
            GimbalGameManager.ClientOptions = new ClientOptions();
            GimbalGameManager.ClientOptions.MasterServerUri = uri + "MasterService";
            GimbalGameManager.ClientOptions.ErrKeeperUri = uri + "ErrKeeperService";
            GimbalGameManager.ClientOptions.TcpTimeoutInSeconds = 10f;
            ClientOptions.Save(GimbalGameManager.ClientOptions); // GameRun.Start loads them again
        }

        static MasterServiceClient Master()
        {
            var binding = new BasicHttpBinding();
            // With no default proxy, loopback calls go straight to the services process.
            binding.UseDefaultWebProxy = false;
            var client = new MasterServiceClient(binding, new EndpointAddress(GimbalGameManager.ClientOptions.MasterServerUri));
            // A five-second limit makes a call to a host that is not yet open fail with a
            // TimeoutException, which WaitFor catches and retries.
            client.InnerChannel.OperationTimeout = TimeSpan.FromSeconds(5);
            return client;
        }

        [Fact]
        public void HeartbeatListsTheServerInTheServerListUntilRemoveMe()
        {
            GameRun.NewFolder();
            using (var services = new ServicesRun(15300))
            {
                PointOptionsAt(services.Uri);
                var entry = new MasterService.Dependencies.ServerEntry
                {
                    Name = "Published", Port = 15301, Version = GimbalGameManager.GameVersion,
                    SerialNumber = 4242, MapName = "Desert", NumPlayers = 3, MaxPlayers = 8, Cap = 900
                };
                // The lambda returns an empty string only to give WaitFor a non-null value that
                // means done.
                WaitFor(() => { Master().Heartbeat(entry); return ""; });

                GameRun.Start(game =>
                {
                    // Single also asserts that exactly one listed server uses port 15301.
                    var listed = OffThread(Refresh).Single(s => s.Port == 15301);
                    Assert.Equal("127.0.0.1", listed.IP);
                    Assert.Equal("Desert", listed.MapName);
                    Assert.Equal(3, listed.NumPlayers);
                    Assert.Equal(8, listed.MaxPlayers);
                    Assert.Equal(GimbalGameManager.GameVersion, listed.Version);

                    // RemoveMe takes the serial number sent in the heartbeat, and the refreshed
                    // list must then lack the port.
                    WaitFor(() => { Master().RemoveMe(4242); return ""; });
                    Assert.DoesNotContain(OffThread(Refresh), s => s.Port == 15301);
                });
            }
        }

        /// <summary>A refresh as OnlineCombatScreen's list runs it (on a worker thread).</summary>
        static System.Collections.Generic.List<ServerEntry> Refresh()
        {
            var list = new ServerList();
            Exception error = null;
            // ServerList reports failures through OnError instead of throwing, so the handler
            // keeps the exception for rethrowing after the call; only errors raised before
            // RenewListingAsyncJob returns are seen.
            list.OnError += (sender, e) => error = ((ErrorEventArgs)e).GetException();
            list.RenewListingAsyncJob(null);
            if (error != null)
                throw error;
            return list.Servers;
        }

        /// <summary>
        /// Hosts a game as HostGameScreen does once the licence screen is gone, runs whileHosting on
        /// its own thread while the game loop goes on, then closes the game as EscapeScreen does.
        /// </summary>
        static void Host(ServerOptions options, Action<GimbalGameInstance> whileHosting)
        {
            // Loads the file PointOptionsAt saved, while server options start from defaults; the
            // hosted game gets the options passed in.
            GimbalGameManager.ClientOptions = ClientOptions.Load();
            GimbalGameManager.ServerOptions = new ServerOptions();
            Exception failure = null;
            using (GimbalGameManager game = new GimbalGameManager())
            {
                GimbalGameInstance host = null;
                Thread worker = null;
                // Tick is raised on the thread that created the timer, the same one that runs
                // game.Run, so screen changes happen on the game's own thread every 300 ms.
                var timer = new System.Windows.Forms.Timer { Interval = 300 };
                timer.Tick += delegate
                {
                    // The first tick swaps the top screen for the hosted game and starts
                    // whileHosting on a worker; later ticks only check whether that worker has
                    // ended.
                    if (host == null)
                    {
                        GimbalGameManager.ScreenManager.RelinquishControl(GimbalGameManager.ScreenManager.TopScreen);
                        host = GimbalGameInstance.LaunchGameServer(options, null);
                        GimbalGameManager.ScreenManager.PushScreen(host);
                        // An exception on the worker is stored instead of ending the process, and
                        // it is rethrown, wrapped, once the game has been disposed.
                        worker = new Thread(() => { try { whileHosting(host); } catch (Exception e) { failure = e; } });
                        worker.Start();
                    }
                    else if (!worker.IsAlive)
                    {
                        // Stopping the timer first keeps a later tick from closing the instance
                        // again before game.Exit lets Run return.
                        timer.Stop();
                        host.CloseGameInstance();
                        game.Exit();
                    }
                };
                timer.Start();
                game.Run();
                timer.Dispose();
            }
            if (failure != null)
                throw new Exception("Check beside the hosted game failed", failure);
        }

        /// <summary>
        /// Runs the calls on a thread of their own, as the game makes its web calls from worker
        /// threads: a web call made on the window's thread waits under Mono for a reply that needs that thread.
        /// </summary>
        static T OffThread<T>(Func<T> call)
        {
            T result = default(T);
            Exception failure = null;
            var thread = new Thread(() => { try { result = call(); } catch (Exception e) { failure = e; } });
            thread.Start();
            thread.Join();
            // Wrapping keeps the original exception as InnerException, which WaitFor's filter and
            // the down-server test both inspect.
            if (failure != null)
                throw new Exception("Call off the window's thread failed", failure);
            return result;
        }

        static T WaitFor<T>(Func<T> poll) where T : class
        {
            // Up to 100 polls with 200 ms pauses give about 20 seconds plus call time. A null
            // result means not ready; only failures whose inner exception is a TimeoutException
            // are retried, and others propagate at once.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    T found = OffThread(poll);
                    if (found != null)
                        return found;
                }
                catch (Exception e) when (e.InnerException is TimeoutException) { }
                Thread.Sleep(200);
            }
            throw new TimeoutException();
        }

        static MasterService.Dependencies.ServerEntry Listed(int port)
        {
            return Master().GetMasterServerList().FirstOrDefault(e => e.Port == port);
        }

        [Fact]
        public void PublishedHostIsListedAppliesTheMasterBanListAndLeavesTheListOnClose()
        {
            GameRun.NewFolder();
            using (var services = new ServicesRun(15310))
            {
                // Written after the services start, as a DataContract array that gives serial 111
                // a hard ban and serial 222 a soft one.
                using (var file = File.Create(Path.Combine(services.Folder, "BanList.xml")))
                    new DataContractSerializer(typeof(BanEntry[])).WriteObject(file, new[] {
                        new BanEntry { SerialNumber = 111, Severity = MasterService.Dependencies.BanSeverity.Hard },
                        new BanEntry { SerialNumber = 222, Severity = MasterService.Dependencies.BanSeverity.Soft } });
                PointOptionsAt(services.Uri);
                // Kept because the shared SerialNumber is switched below to pose as each client
                // and must be put back.
                uint hostSerial = GimbalGameManager.ClientOptions.SerialNumber;
                var options = new ServerOptions { Name = "Published Host", NetPort = 15311, Publish = true };

                Host(options, host =>
                {
                    var entry = WaitFor(() => Listed(15311));
                    Assert.Equal("Published Host", entry.Name);
                    Assert.Equal(hostSerial, entry.SerialNumber);
                    Assert.Equal(GimbalGameManager.GameVersion, entry.Version);
                    Assert.False(String.IsNullOrEmpty(entry.MapName));

                    WaitFor(() => host.LoadIsComplete ? "" : null);
                    GimbalGameManager.ClientOptions.SerialNumber = 111;
                    // The hard-banned serial must be refused with the message "Banned". The
                    // soft-banned one is let in and must appear among the host's players with
                    // Bojangles set.
                    var refused = Assert.Throws<Exception>(() => GimbalGameInstance.LaunchGameClient("127.0.0.1", 15311));
                    Assert.Equal("Banned", refused.Message);
                    GimbalGameManager.ClientOptions.SerialNumber = 222;
                    GimbalGameInstance.LaunchGameClient("127.0.0.1", 15311);
                    GimbalGameManager.ClientOptions.SerialNumber = hostSerial;
                    Assert.True(WaitFor(() => host.Players.FirstOrDefault(p => p.Soul != null && p.Soul.SerialNumber == 222)).Bojangles);
                });
                // After Host closes the game, the entry must drop off the master list.
                WaitFor(() => Listed(15311) == null ? "" : null);
            }
        }

        [Fact]
        public void LocalBanListMatchesByIPOrBySerial()
        {
            GameRun.NewFolder();
            // One ban by IP and one by serial; a Ban counts as banned if either field matches, and
            // a null serial never matches.
            BanList.AddBan("127.0.0.2", "By IP", "test", null);
            BanList.AddBan((uint?)5150, "By serial", "test", null);

            Assert.True(BanList.IsBanned("127.0.0.2"));
            Assert.False(BanList.IsBanned("127.0.0.3"));
            Assert.True(BanList.IsBanned((uint?)5150));
            Assert.False(BanList.IsBanned((uint?)null));
            Assert.True(BanList.IsBanned(new Ban { IP = "127.0.0.2", SerialNumber = 1 }));
            Assert.True(BanList.IsBanned(new Ban { IP = "127.0.0.4", SerialNumber = 5150 }));
            Assert.False(BanList.IsBanned(new Ban { IP = "127.0.0.4", SerialNumber = 1 }));
            Assert.True(File.Exists(BanList.FileName));
        }

        [Fact]
        public void ServerListReportsAnErrorWhenTheMasterServerIsDown()
        {
            GameRun.NewFolder();
            PointOptionsAt("http://127.0.0.1:" + DownPort + "/");
            GameRun.Start(game =>
            {
                // OffThread wraps the failure, so the message that ServerList reported is on
                // InnerException.
                var failure = Assert.Throws<Exception>(() => OffThread(Refresh));
                Assert.Equal("Server list is unavailable.", failure.InnerException.Message);
            });
        }

        [Fact]
        public void SilentCrashReportIsWrittenByTheService()
        {
            GameRun.NewFolder();
            using (var services = new ServicesRun(15302))
            {
                PointOptionsAt(services.Uri);
                GimbalGameManager.ClientOptions.SerialNumber = 777;
                // The report is expected in the service's ErrorReports folder, tagged with the
                // serial number, and also as one file in a local Errors folder under the current
                // directory.
                GimbalLauncher.HandleError(new InvalidOperationException("crash for the report"), true);

                string report = File.ReadAllText(Directory.GetFiles(Path.Combine(services.Folder, "ErrorReports")).Single());
                Assert.Contains("Sender: 777", report);
                Assert.Contains("crash for the report", report);
                Assert.Single(Directory.GetFiles("Errors"));
            }
        }

        [Fact]
        public void CrashReportWithTheServiceDownStillLogsLocally()
        {
            GameRun.NewFolder();
            PointOptionsAt("http://127.0.0.1:" + DownPort + "/");
            // With nothing listening, HandleError must still write the local file rather than
            // throw.
            GimbalLauncher.HandleError(new InvalidOperationException("nobody listens"), true);
            Assert.Contains("nobody listens", File.ReadAllText(Directory.GetFiles("Errors").Single()));
        }
    }
}
