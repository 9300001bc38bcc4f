// Stand-in for the game's master server (IMasterService) and error-report service (IErrKeeperService):
// one small program hosting both contracts over BasicHttpBinding.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using Bririnia.MasterService.Dependencies;

namespace GimbalServices
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class Services : IMasterService, IErrKeeperService
    {
        // A server whose heartbeats stop (the game sends one about every 181 s) is forgotten after this.
        static readonly TimeSpan ServerLifetime = TimeSpan.FromMinutes(10);

        readonly Dictionary<uint, ServerEntry> mServers = new Dictionary<uint, ServerEntry>();
        readonly Dictionary<uint, DateTime> mLastHeartbeat = new Dictionary<uint, DateTime>();
        readonly object mLock = new object();
        readonly string mBanListPath;
        readonly string mReportFolder;
        int mReportCount;

        public Services(string folder)
        {
            mBanListPath = Path.Combine(folder, "BanList.xml");
            mReportFolder = Path.Combine(folder, "ErrorReports");
        }

        static string CallerAddress()
        {
            var remote = (RemoteEndpointMessageProperty)OperationContext.Current.IncomingMessageProperties[RemoteEndpointMessageProperty.Name];
            return remote.Address;
        }

        public ServerEntry[] GetMasterServerList()
        {
            lock (mLock)
            {
                DateTime oldest = DateTime.UtcNow - ServerLifetime;
                foreach (uint serial in new List<uint>(mServers.Keys))
                {
                    if (mLastHeartbeat[serial] < oldest)
                    {
                        mServers.Remove(serial);
                        mLastHeartbeat.Remove(serial);
                    }
                }
                return new List<ServerEntry>(mServers.Values).ToArray();
            }
        }

        // BanList.xml beside the program holds a DataContract-serialized BanEntry[] (ArrayOfBanEntry).
        public BanEntry[] GetBanList()
        {
            if (!File.Exists(mBanListPath))
            {
                return new BanEntry[0];
            }
            using (FileStream stream = File.OpenRead(mBanListPath))
            {
                return (BanEntry[])new DataContractSerializer(typeof(BanEntry[])).ReadObject(stream);
            }
        }

        public void Heartbeat(ServerEntry entryInfo)
        {
            // The game leaves IP empty: the server is reached at the address the heartbeat came from.
            entryInfo.IP = CallerAddress();
            lock (mLock)
            {
                mServers[entryInfo.SerialNumber] = entryInfo;
                mLastHeartbeat[entryInfo.SerialNumber] = DateTime.UtcNow;
            }
            Console.WriteLine("Heartbeat: {0} at {1}:{2} (serial {3})", entryInfo.Name, entryInfo.IP, entryInfo.Port, entryInfo.SerialNumber);
        }

        public void RemoveMe(uint key)
        {
            lock (mLock)
            {
                mServers.Remove(key);
                mLastHeartbeat.Remove(key);
            }
            Console.WriteLine("RemoveMe: serial {0}", key);
        }

        public string GetMyIP()
        {
            return CallerAddress();
        }

        public void ReportError(uint senderID, string name, int severity, string ex, int uptimeInSeconds, string opts, string notes)
        {
            string path;
            lock (mLock)
            {
                Directory.CreateDirectory(mReportFolder);
                path = Path.Combine(mReportFolder, String.Format("{0:yyyyMMdd-HHmmss}-{1}-{2}.txt", DateTime.Now, senderID, ++mReportCount));
            }
            File.WriteAllText(path, String.Format(
                "Received: {0:u}\nFrom: {1}\nSender: {2}\nName: {3}\nSeverity: {4}\nUptime (s): {5}\nOptions: {6}\nNotes: {7}\nException:\n{8}\n",
                DateTime.UtcNow, CallerAddress(), senderID, name, severity, uptimeInSeconds, opts, notes, ex));
            Console.WriteLine("ReportError: {0}", path);
        }

        // Usage: GimbalServices.exe [address] [port]; defaults 127.0.0.1 11620, the game's ClientOptions defaults.
        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "127.0.0.1";
            string port = args.Length > 1 ? args[1] : "11620";
            Uri baseUri = new Uri("http://" + address + ":" + port + "/");

            Services services = new Services(AppDomain.CurrentDomain.BaseDirectory);
            ServiceHost host = new ServiceHost(services, baseUri);
            host.AddServiceEndpoint(typeof(IMasterService), new BasicHttpBinding(), "MasterService");
            host.AddServiceEndpoint(typeof(IErrKeeperService), new BasicHttpBinding(), "ErrKeeperService");
            host.Open();

            Console.WriteLine("Master server at {0}MasterService", baseUri);
            Console.WriteLine("Error-report service at {0}ErrKeeperService", baseUri);
            Console.WriteLine("Stop with Ctrl+C.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
