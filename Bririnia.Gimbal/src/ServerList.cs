/*
 * Keeps the in-memory list of game servers, which the UI thread and thread-pool jobs share, so
 * every access locks on the list itself. RenewListing drops non-favorites and queues
 * RenewListingAsyncJob. That job fills the list from the master service and LAN discovery, raises
 * OnListingComplete, then queues a ping job per entry to fill in live details. Favorites live in
 * an XML file that LoadFavorites reads and that the insert, remove and favorite-clearing methods
 * rewrite. Callers get snapshot copies through Servers and reorder the list with Sort.
 */
using System;
using System.Collections.Generic;
using Bririnia.Crude;
using System.IO;
using System.Xml.Serialization;
using System.Threading;
using Lidgren.Network;
using System.ServiceModel;
using Bririnia.MasterService;
using System.Diagnostics;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// This class contains and maintains the list of servers seen
    /// </summary>
    public sealed class ServerList
    {
        /// <summary>
        /// A relative path, so the file is read and written in the process's current directory.
        /// </summary>
        public const string FavoritesFileName = "MyServers.xml";
        private List<ServerEntry> mServers;
        private ServerListSortMode mSortMode;
        /// <summary>
        /// Set only inside RenewListingAsyncJob and always read or written under
        /// mRefreshJobThreadLock; it keeps RenewListing from queueing a second job while one is
        /// marked alive.
        /// </summary>
        private bool mRefreshJobThreadAlive = false;
        private event BasicEventCallback mOnErrorEvent;
        private event BasicEventCallback mOnListingEvent;
        private object mRefreshJobThreadLock = new object();
        private bool mFilterFavorites;

        public ServerList()
        {
            mServers = new List<ServerEntry>();
        }
        public event BasicEventCallback OnError
        {
            add { mOnErrorEvent += value; }
            remove { mOnErrorEvent -= value; }
        }
        public event BasicEventCallback OnListingComplete
        {
            add { mOnListingEvent += value; }
            remove { mOnListingEvent -= value; }
        }
        /// <summary>
        /// Pings are queued only while the online combat screen is on top; otherwise the call does
        /// nothing and the entry keeps whatever PingInMS it had.
        /// </summary>
        public void PingServer(ServerEntry entry)
        {
            if (GimbalGameManager.ScreenManager.TopScreen is OnlineCombatScreen)
            {
                System.Threading.ThreadPool.QueueUserWorkItem(PingServerAsyncJob, entry);
            }
        }
        private void HandleError(String msg)
        {
            GimbalGameManager.Console.Push("Ping Net Error: " + msg);
        }
        private void HandleWarning(String msg)
        {
            GimbalGameManager.Console.Push("Ping Net Warning: " + msg);
        }
        private void PingServerAsyncJob(Object threadContext)
        {
            ServerEntry entry = (ServerEntry)threadContext;
            // The same two-second limit is passed to Connect and to SendBlockingRequest.
            const int TimeoutInSeconds = 2;
            CrudeClient netClient = new CrudeClient(
                GimbalGameManager.GameName,
                entry.Port);

            netClient.Client.Configuration.ConnectionTimeout = netClient.Client.Configuration.PingInterval;

            netClient.HandleErrorEvent += HandleError;
            netClient.HandleWarningEvent += HandleWarning;

            // Makes up to three attempts. A good reply sets i past retries to leave the loop,
            // while each failure (no connection, a missing or wrong-typed reply, or an exception)
            // stamps 9999 and tries again. For example, a failed first attempt followed by a good
            // reply means two connects, and the entry ends with the server's values.
            int i = 0;
            int retries = 3;
            while (i < retries)
            {
                i++;
                try
                {
                    if (netClient.Connect(entry.IP, TimeoutInSeconds))
                    {
                        PingMessageResponseData data =
                            netClient.SendBlockingRequest(new PingMessageRequest(), TimeoutInSeconds) as PingMessageResponseData;

                        if (data != null)
                        {
                            entry.Name = data.Name;
                            entry.MapName = data.MapName;
                            entry.NumPlayers = data.Players;
                            entry.MaxPlayers = data.MaxPlayers;
                            entry.Humans = data.Humans;
                            entry.Cap = data.Cap;
                            entry.PingInMS = data.PingInMS;
                            entry.Version = data.Version;
                            i = retries + 1;
                        }
                        else
                        {
                            entry.PingInMS = 9999; //anti sorcery value
                        }
                    }
                    else
                    {
                        entry.PingInMS = 9999; //anti sorcery value
                    }
                }
                catch (Exception)
                {
                    entry.PingInMS = 9999; //anti sorcery value
                } // try
                // Runs after every attempt, whether it succeeded, failed or threw.
                netClient.Disconnect();
            } // while
        } // method

        /// <summary>
        /// Runs on a thread-pool thread. A master service failure only raises OnError with a fixed
        /// message, dropping the caught exception, and the job still goes on to LAN discovery, so
        /// LAN servers can appear even when the master list is unavailable.
        /// </summary>
        public void RenewListingAsyncJob(Object threadContext)
        {
            lock (mRefreshJobThreadLock)
            {
                mRefreshJobThreadAlive = true;
            }

            BasicHttpBinding serviceBinding = new BasicHttpBinding();
            serviceBinding.UseDefaultWebProxy = false;
            MasterServiceClient masterService =
                new MasterServiceClient(serviceBinding,
                    new EndpointAddress(GimbalGameManager.ClientOptions.MasterServerUri));

            masterService.InnerChannel.OperationTimeout =
                Utility.GetTimeSpanInSeconds(GimbalGameManager.ClientOptions.TcpTimeoutInSeconds);

            List<MasterService.Dependencies.ServerEntry> masterServerResults = null;

            Stopwatch timer = new Stopwatch();

            try
            {
                timer.Start();
                masterServerResults =
                    new List<MasterService.Dependencies.ServerEntry>(
                    masterService.GetMasterServerList());
                timer.Stop();

                // Master entries are added as non-favorites; an IP already in the list only gets
                // its Name refreshed by Insert.
                foreach (MasterService.Dependencies.ServerEntry entry in masterServerResults)
                {
                    ServerEntry se = new ServerEntry(
                        entry.IP, entry.Port);
                    se.Name = entry.Name;
                    se.Version = entry.Version;
                    se.MapName = entry.MapName;
                    se.NumPlayers = entry.NumPlayers;
                    se.MaxPlayers = entry.MaxPlayers;
                    se.Cap = entry.Cap;
                    se.Favorite = false;
                    Insert(se);
                } // foreach
            }
            catch (Exception)
            {
                if (mOnErrorEvent != null)
                {
                    mOnErrorEvent(this, new System.IO.ErrorEventArgs(new Exception("Server list is unavailable.")));
                }
            }

            // LAN discovery uses the port from a fresh ServerOptions, and each address found gets
            // that port and this client's own GameVersion.
            int port = new ServerOptions().NetPort;
            List<String> LANserverList = CrudeClient.DiscoverLANServers(GimbalGameManager.GameName, port);

            if (LANserverList != null)
            {
                foreach (String address in LANserverList)
                {
                    ServerEntry se = new ServerEntry(address, port);
                    se.Name = "LAN Server";
                    se.IsLAN = true;
                    se.Version = GimbalGameManager.GameVersion;
                    Insert(se);
                }
            }

            // Raised before any pings are queued, so listeners see entries whose ping details are
            // not yet filled.
            if (mOnListingEvent != null) { mOnListingEvent(this, new EventArgs()); }

            // Pings are queued from a copy, so the lock is not held while queueing and Insert can
            // keep changing the list.
            List<ServerEntry> toPing;
            lock (mServers)
            {
                toPing = new List<ServerEntry>(mServers);
            }
            foreach (ServerEntry entry in toPing)
            {
                PingServer(entry);
            }

            // Cleared once the pings are queued, not when they finish, so BusyUpdating can turn
            // false while pings are still updating entries.
            lock (mRefreshJobThreadLock)
            {
                mRefreshJobThreadAlive = false;
            }
        } // method

        public Boolean BusyUpdating
        {
            get
            {
                Boolean ret;
                lock (mRefreshJobThreadLock)
                {
                    ret = mRefreshJobThreadAlive;
                }
                return ret;
            }
        }
        /// <summary>
        /// Checking the flag and acting under one lock means a call made while a job is marked
        /// alive does nothing. Favorites survive the purge, so they stay listed across refreshes.
        /// </summary>
        public void RenewListing()
        {
            lock (mRefreshJobThreadLock)
            {
                if (mRefreshJobThreadAlive == false)
                {
                    lock (mServers)
                    {
                        mServers.RemoveAll(item => item.Favorite == false);
                    }
                    System.Threading.ThreadPool.QueueUserWorkItem(RenewListingAsyncJob);
                }
            }
        }
        /// <summary>
        /// A missing file returns with the list unchanged. Loaded entries carry a 9999 ping until a
        /// ping replaces it. Each entry goes through InsertFavorite, which rewrites the file again
        /// for every entry marked Favorite.
        /// </summary>
        public void LoadFavorites()
        {
            XmlSerializer xmlSer = new XmlSerializer(typeof(List<ServerEntry>));
            TextReader textRead = null;

            try
            {
                textRead = new StreamReader(FavoritesFileName);
            }
            catch (FileNotFoundException)
            {
                return;
            }

            List<ServerEntry> favorites = (List<ServerEntry>)
                xmlSer.Deserialize(textRead);

            textRead.Close();

            foreach (ServerEntry entry in favorites)
            {
                entry.PingInMS = 9999; //anti sorcery value

                InsertFavorite(entry);
            }
        } // method

        /// <summary>
        /// Copies under the lock and filters the copy, so the file holds only favorites; the false
        /// argument to StreamWriter overwrites the file rather than appending.
        /// </summary>
        public void SaveFavorites()
        {
            List<ServerEntry> favorites;
            lock (mServers)
            {
                favorites = new List<ServerEntry>(mServers);
            }
            favorites.RemoveAll(item => item.Favorite == false);
            XmlSerializer xmlSer = new XmlSerializer(typeof(List<ServerEntry>));
            TextWriter textWrite = new StreamWriter(FavoritesFileName, false); //truncates file
            xmlSer.Serialize(textWrite, favorites);
            textWrite.Close();
        }
        public ServerListSortMode SortMode
        {
            get
            {
                return mSortMode;
            }
        }
        public Boolean FilterFavorites
        {
            get
            {
                return mFilterFavorites;
            }
            set
            {
                mFilterFavorites = value;
            }
        }
        /// <summary>
        /// Entries match by IP alone, so two servers on one IP with different ports collapse into
        /// one. A match takes only the new Name and keeps its other fields and Favorite flag. New
        /// entries go to the front.
        /// </summary>
        public void Insert(ServerEntry se)
        {
            lock (mServers)
            {
                ServerEntry existingEntry = mServers.Find(item => item.IP == se.IP);

                if (existingEntry == null)
                {
                    mServers.Insert(0, se);
                }
                else
                {
                    existingEntry.Name = se.Name;
                }
            }

            // The file is rewritten outside the lock; SaveFavorites takes the lock itself.
            if (se.Favorite)
            {
                SaveFavorites();
            }
        }
        /// <summary>
        /// Uses the same IP matching as Insert, but a match takes the incoming Favorite flag
        /// instead of the Name.
        /// </summary>
        public void InsertFavorite(ServerEntry se)
        {
            lock (mServers)
            {
                ServerEntry existingEntry = mServers.Find(item => item.IP == se.IP);

                if (existingEntry == null)
                {
                    mServers.Insert(0, se);
                }
                else
                {
                    existingEntry.Favorite = se.Favorite;
                }
            }

            if (se.Favorite)
            {
                SaveFavorites();
            }
        }
        /// <summary>
        /// List.Remove matches using ServerEntry's Equals; the file is rewritten only when the
        /// removed entry is a favorite.
        /// </summary>
        public void Remove(ServerEntry se)
        {
            lock (mServers)
            {
                mServers.Remove(se);
            }
            if (se.Favorite)
            {
                SaveFavorites();
            }
        }
        /// <summary>
        /// The lock covers the whole switch, as it is the single statement that follows. Default
        /// and unknown modes leave the order unchanged but still store the mode. String.Compare
        /// puts null names first, and the numeric cases compare by subtraction, so a positive
        /// result puts a after b.
        /// </summary>
        public void Sort(ServerListSortMode mode)
        {
            mSortMode = mode;
            lock (mServers)
            switch (mode)
            {
                case ServerListSortMode.NameAsc:
                    mServers.Sort((a, b) =>
                        String.Compare(a.Name, b.Name));
                    break;
                case ServerListSortMode.NameDesc:
                    mServers.Sort((a, b) =>
                        -String.Compare(a.Name, b.Name));
                    break;
                case ServerListSortMode.IPAsc:
                    mServers.Sort((a, b) =>
                        IPSortKey(a.IP).CompareTo(
                            IPSortKey(b.IP)));
                    break;
                case ServerListSortMode.IPDesc:
                    mServers.Sort((a, b) =>
                        -IPSortKey(a.IP).CompareTo(
                            IPSortKey(b.IP)));
                    break;
                case ServerListSortMode.MapAsc:
                    mServers.Sort((a, b) =>
                        String.Compare(a.MapName, b.MapName));
                    break;
                case ServerListSortMode.MapDesc:
                    mServers.Sort((a, b) =>
                        -String.Compare(a.MapName, b.MapName));
                    break;
                case ServerListSortMode.PlayersAsc:
                    mServers.Sort((a, b) =>
                        a.NumPlayers - b.NumPlayers);
                    break;
                case ServerListSortMode.PlayersDesc:
                    mServers.Sort((a, b) =>
                        -(a.NumPlayers - b.NumPlayers));
                    break;
                case ServerListSortMode.HumansAsc:
                    mServers.Sort((a, b) =>
                        a.Humans - b.Humans);
                    break;
                case ServerListSortMode.HumansDesc:
                    mServers.Sort((a, b) =>
                        -(a.Humans - b.Humans));
                    break;
                case ServerListSortMode.CapAsc:
                    mServers.Sort((a, b) =>
                        a.Cap - b.Cap);
                    break;
                case ServerListSortMode.CapDesc:
                    mServers.Sort((a, b) =>
                        -(a.Cap - b.Cap));
                    break;
                case ServerListSortMode.PingAsc:
                    mServers.Sort((a, b) =>
                        a.PingInMS - b.PingInMS);
                    break;
                case ServerListSortMode.PingDesc:
                    mServers.Sort((a, b) =>
                        -(a.PingInMS - b.PingInMS));
                    break;
                case ServerListSortMode.Default:
                    break;
                default:
                    break;
            }
        }
        private static long IPSortKey(String ip)
        {
            long key = 0;
            foreach (String part in ip.Split('.'))
            {
                key = key * 256 + long.Parse(part);
            }
            return key;
        }
        /// <summary>
        /// Returns a new list on each call, so callers can enumerate it while jobs change mServers;
        /// the favorites filter touches only the copy.
        /// </summary>
        public List<ServerEntry> Servers
        {
            get
            {
                List<ServerEntry> finalList;
                lock (mServers)
                {
                    finalList = new List<ServerEntry>(mServers);
                }
                if (mFilterFavorites)
                {
                    finalList.RemoveAll(item => item.Favorite == false);
                }
                return finalList;
            }
        }
        /// <summary>
        /// Drops favorite entries, clears the flag on those left, and always rewrites the file,
        /// which then holds an empty list.
        /// </summary>
        internal void ClearFavorites()
        {
            lock (mServers)
            {
                mServers.RemoveAll(item => item.Favorite == true);
                foreach (ServerEntry se in mServers)
                {
                    se.Favorite = false;
                }
            }
            SaveFavorites();
        }

        /// <summary>
        /// Takes the entry out of the list and always rewrites the file without it.
        /// </summary>
        internal void RemoveFavorite(ServerEntry entry)
        {
            lock (mServers)
            {
                mServers.Remove(entry);
                foreach (ServerEntry se in mServers)
                {
                    if (entry == se)
                    {
                        entry.Favorite = false;
                    }
                }
            }
            SaveFavorites();
        }
    } // class
} // namespace
