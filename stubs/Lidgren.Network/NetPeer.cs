// Stand-in for Lidgren.Network's peers (NetPeer, NetClient, NetServer, NetConnection,
// NetPeerConfiguration): one UDP socket per peer and a background thread that receives, pings,
// retries connects and times out connections. One datagram per message, sent at once; no resend.
// LAN discovery asks 127.0.0.1 only, never a broadcast: this workplace forbids traffic to any
// non-loopback address. UPnP finds no router.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Lidgren.Network
{
    public enum NetIncomingMessageType
    {
        Error, StatusChanged, Data, DiscoveryRequest, DiscoveryResponse,
        DebugMessage, VerboseDebugMessage, WarningMessage, ErrorMessage
    }

    /// <summary>
    /// Lidgren also has intermediate states such as RespondedConnect and Disconnecting. Here a
    /// connection goes from InitiatedConnect straight to Connected, and from Connected straight to
    /// Disconnected.
    /// </summary>
    public enum NetConnectionStatus : byte { None, InitiatedConnect, Connected, Disconnected }

    public enum NetDeliveryMethod : byte
    {
        Unreliable, UnreliableSequenced, ReliableUnordered, ReliableSequenced, ReliableOrdered
    }

    public class NetPeerConfiguration
    {
        /// <summary>
        /// Every type starts enabled here and nothing re-enables a type. Lidgren's configuration
        /// instead starts with some types, such as VerboseDebugMessage, disabled.
        /// </summary>
        HashSet<NetIncomingMessageType> m_disabled = new HashSet<NetIncomingMessageType>();

        public NetPeerConfiguration(string appIdentifier)
        {
            AppIdentifier = appIdentifier;
            MaximumConnections = 32;
            // Stored but never read here: SendMessage splits by its own 60000-byte FragmentSize,
            // whereas Lidgren sizes packets by the MTU.
            MaximumTransmissionUnit = 1408;
            PingInterval = 4.0f;
            ConnectionTimeout = 25.0f;
            AcceptIncomingConnections = true;
        }

        public string AppIdentifier { get; private set; }
        /// <summary>
        /// These setters work at any time here, even after Start, whereas Lidgren throws once the
        /// configuration has been used to start a peer.
        /// </summary>
        public int Port { get; set; }
        public bool AutoFlushSendQueue { get; set; }
        public int MaximumConnections { get; set; }
        public bool AutoExpandMTU { get; set; }
        public int MaximumTransmissionUnit { get; set; }
        public float PingInterval { get; set; }
        public float ConnectionTimeout { get; set; }
        public bool AcceptIncomingConnections { get; set; }
        public bool EnableUPnP { get; set; }

        public void DisableMessageType(NetIncomingMessageType type)
        {
            lock (m_disabled) m_disabled.Add(type);
        }

        internal bool IsMessageTypeEnabled(NetIncomingMessageType type)
        {
            lock (m_disabled) return !m_disabled.Contains(type);
        }
    }

    public class NetPeerStatistics
    {
        internal int m_sent, m_received;
        public int SentBytes { get { return m_sent; } }
        public int ReceivedBytes { get { return m_received; } }
    }

    public class NetUPnP
    {
        public bool ForwardPort(int port, string description) { return false; }
    }

    public class NetConnection
    {
        internal NetPeer m_peer;
        internal double m_started, m_lastConnectSent, m_lastHeard, m_lastPing;
        internal bool m_hasRtt;
        internal Dictionary<int, int> m_sendSeq = new Dictionary<int, int>();
        internal Dictionary<int, int> m_recvSeq = new Dictionary<int, int>();
        internal Dictionary<int, byte[]> m_fragments = new Dictionary<int, byte[]>();

        internal NetConnection(NetPeer peer, IPEndPoint remote, NetConnectionStatus status)
        {
            m_peer = peer;
            RemoteEndpoint = remote;
            Status = status;
            m_started = m_lastHeard = m_lastPing = NetPeer.Now;
            m_lastConnectSent = double.MinValue;
        }

        public IPEndPoint RemoteEndpoint { get; private set; }
        public NetConnectionStatus Status { get; internal set; }
        public float AverageRoundtripTime { get; internal set; }

        public void Disconnect(string byeMessage)
        {
            if (Status == NetConnectionStatus.Disconnected)
                return;
            NetOutgoingMessage p = new NetOutgoingMessage();
            p.Write(NetPeer.PacketDisconnect);
            p.Write(byeMessage);
            m_peer.SendPacket(p, RemoteEndpoint);
            m_peer.Drop(this, byeMessage);
        }
    }

    public class NetPeer
    {
        internal const byte PacketConnect = 1, PacketAccept = 2, PacketDisconnect = 3, PacketPing = 4,
            PacketPong = 5, PacketData = 6, PacketDiscoveryRequest = 7, PacketDiscoveryResponse = 8, PacketFragment = 9;
        const int FragmentSize = 60000;
        int m_fragmentId;
        static readonly Stopwatch s_clock = Stopwatch.StartNew();
        internal static double Now { get { return s_clock.Elapsed.TotalSeconds; } }

        Socket m_socket;
        Thread m_thread;
        volatile bool m_running;
        readonly object m_lock = new object();
        readonly Queue<NetIncomingMessage> m_queue = new Queue<NetIncomingMessage>();
        internal readonly List<NetConnection> m_connections = new List<NetConnection>();

        public NetPeer(NetPeerConfiguration config)
        {
            Configuration = config;
            Statistics = new NetPeerStatistics();
            UPnP = new NetUPnP();
        }

        public NetPeerConfiguration Configuration { get; private set; }
        public NetPeerStatistics Statistics { get; private set; }
        public NetUPnP UPnP { get; private set; }
        public int Port { get; private set; }

        public List<NetConnection> Connections
        {
            get { lock (m_lock) return new List<NetConnection>(m_connections); }
        }

        public void Start()
        {
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                socket.ReceiveBufferSize = 4 * 1024 * 1024;
                socket.SendBufferSize = 4 * 1024 * 1024;
                socket.Bind(new IPEndPoint(IPAddress.Any, Configuration.Port));
            }
            catch
            {
                socket.Close();
                throw;
            }
            m_socket = socket;
            Port = ((IPEndPoint)socket.LocalEndPoint).Port;
            m_running = true;
            m_thread = new Thread(Run);
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        public void Shutdown(string bye)
        {
            foreach (NetConnection conn in Connections)
                conn.Disconnect(bye);
            m_running = false;
            if (m_thread != null && m_thread != Thread.CurrentThread)
                m_thread.Join(1000);
            if (m_socket != null)
                m_socket.Close();
        }

        public NetOutgoingMessage CreateMessage() { return new NetOutgoingMessage(); }

        public NetIncomingMessage ReadMessage()
        {
            lock (m_lock) return m_queue.Count > 0 ? m_queue.Dequeue() : null;
        }

        public int ReadMessages(IList<NetIncomingMessage> addTo)
        {
            lock (m_lock)
            {
                int count = m_queue.Count;
                while (m_queue.Count > 0)
                    addTo.Add(m_queue.Dequeue());
                return count;
            }
        }

        /// <summary>
        /// Empty, because messages are not pooled here, while Lidgren returns the message to a pool
        /// for reuse.
        /// </summary>
        public void Recycle(NetIncomingMessage msg) { }

        /// <summary>
        /// Empty, because SendMessage already sends each packet at once, so AutoFlushSendQueue has
        /// no effect here. In Lidgren, a false AutoFlushSendQueue holds messages until this call.
        /// </summary>
        public void FlushSendQueue() { }

        public void SendMessage(NetOutgoingMessage msg, NetConnection recipient, NetDeliveryMethod method)
        {
            SendMessage(msg, recipient, method, 0);
        }

        public void SendMessage(NetOutgoingMessage msg, NetConnection recipient, NetDeliveryMethod method, int sequenceChannel)
        {
            if (recipient == null)
                throw new ArgumentNullException("recipient");
            // A recipient that is not connected silently drops the message. Lidgren's SendMessage
            // instead returns a NetSendResult that reports this, while this one returns nothing.
            if (recipient.Status != NetConnectionStatus.Connected)
                return;
            int key = (int)method * 256 + sequenceChannel, seq;
            lock (m_lock)
            {
                recipient.m_sendSeq.TryGetValue(key, out seq);
                recipient.m_sendSeq[key] = ++seq;
            }
            NetOutgoingMessage p = new NetOutgoingMessage();
            p.Write(PacketData);
            p.Write((byte)method);
            p.Write((byte)sequenceChannel);
            p.Write(seq);
            p.Write(msg.LengthBits);
            p.Write(msg.ToArray());
            if (p.LengthBytes <= FragmentSize)
            {
                SendPacket(p, recipient.RemoteEndpoint);
                return;
            }
            // Too big for one datagram: sent in pieces, joined again by the receiver.
            byte[] whole = p.ToArray();
            int id = Interlocked.Increment(ref m_fragmentId);
            for (int offset = 0; offset < whole.Length; offset += FragmentSize)
            {
                byte[] chunk = new byte[Math.Min(FragmentSize, whole.Length - offset)];
                Buffer.BlockCopy(whole, offset, chunk, 0, chunk.Length);
                NetOutgoingMessage f = new NetOutgoingMessage();
                f.Write(PacketFragment);
                f.Write(id);
                f.Write(whole.Length);
                f.Write(offset);
                f.Write(chunk);
                SendPacket(f, recipient.RemoteEndpoint);
            }
        }

        public void DiscoverLocalPeers(int serverPort)
        {
            NetOutgoingMessage p = new NetOutgoingMessage();
            p.Write(PacketDiscoveryRequest);
            p.Write(Configuration.AppIdentifier);
            SendPacket(p, new IPEndPoint(IPAddress.Loopback, serverPort));
        }

        public void SendDiscoveryResponse(NetOutgoingMessage msg, IPEndPoint recipient)
        {
            NetOutgoingMessage p = new NetOutgoingMessage();
            p.Write(PacketDiscoveryResponse);
            p.Write(msg.LengthBits);
            p.Write(msg.ToArray());
            SendPacket(p, recipient);
        }

        internal NetConnection StartConnect(string host, int port)
        {
            IPAddress address;
            if (!IPAddress.TryParse(host, out address))
                address = Array.Find(Dns.GetHostAddresses(host), a => a.AddressFamily == AddressFamily.InterNetwork);
            IPEndPoint remote = new IPEndPoint(address, port);
            NetConnection conn = new NetConnection(this, remote, NetConnectionStatus.InitiatedConnect);
            lock (m_lock)
            {
                m_connections.RemoveAll(c => c.RemoteEndpoint.Equals(remote));
                m_connections.Add(conn);
            }
            return conn;
        }

        internal void SendPacket(NetOutgoingMessage packet, IPEndPoint target)
        {
            byte[] data = packet.ToArray();
            try
            {
                m_socket.SendTo(data, target);
                Interlocked.Add(ref Statistics.m_sent, data.Length);
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        void Enqueue(NetIncomingMessage msg)
        {
            if (!Configuration.IsMessageTypeEnabled(msg.MessageType))
                return;
            lock (m_lock) m_queue.Enqueue(msg);
        }

        void EnqueueStatus(NetConnection conn, NetConnectionStatus status, string reason)
        {
            NetOutgoingMessage payload = new NetOutgoingMessage();
            payload.Write((byte)status);
            payload.Write(reason);
            NetIncomingMessage msg = new NetIncomingMessage(NetIncomingMessageType.StatusChanged, payload.ToArray(), payload.LengthBits);
            msg.SenderConnection = conn;
            msg.SenderEndpoint = conn.RemoteEndpoint;
            Enqueue(msg);
        }

        internal void Drop(NetConnection conn, string reason)
        {
            lock (m_lock)
            {
                if (conn.Status == NetConnectionStatus.Disconnected)
                    return;
                conn.Status = NetConnectionStatus.Disconnected;
                m_connections.Remove(conn);
            }
            EnqueueStatus(conn, NetConnectionStatus.Disconnected, reason);
        }

        NetConnection Find(IPEndPoint remote)
        {
            lock (m_lock) return m_connections.Find(c => c.RemoteEndpoint.Equals(remote));
        }

        void Run()
        {
            byte[] buffer = new byte[65536];
            while (m_running)
            {
                try
                {
                    Heartbeat();
                    if (!m_socket.Poll(20000, SelectMode.SelectRead))
                        continue;
                    EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                    int length = m_socket.ReceiveFrom(buffer, ref sender);
                    Interlocked.Add(ref Statistics.m_received, length);
                    byte[] data = new byte[length];
                    Buffer.BlockCopy(buffer, 0, data, 0, length);
                    Receive(new NetIncomingMessage(NetIncomingMessageType.Data, data, length * 8), (IPEndPoint)sender);
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { return; }
                catch (NetException) { }
            }
        }

        void Heartbeat()
        {
            double now = Now;
            foreach (NetConnection conn in Connections)
            {
                if (conn.Status == NetConnectionStatus.InitiatedConnect)
                {
                    if (now - conn.m_started > Configuration.ConnectionTimeout)
                        Drop(conn, "Failed to establish connection - no response from remote host");
                    else if (now - conn.m_lastConnectSent >= 1.0)
                    {
                        conn.m_lastConnectSent = now;
                        NetOutgoingMessage p = new NetOutgoingMessage();
                        p.Write(PacketConnect);
                        p.Write(Configuration.AppIdentifier);
                        SendPacket(p, conn.RemoteEndpoint);
                    }
                }
                else if (now - conn.m_lastHeard > Configuration.ConnectionTimeout)
                    Drop(conn, "Connection timed out");
                else if (now - conn.m_lastPing >= Configuration.PingInterval)
                {
                    conn.m_lastPing = now;
                    NetOutgoingMessage p = new NetOutgoingMessage();
                    p.Write(PacketPing);
                    p.WriteBits((ulong)BitConverter.DoubleToInt64Bits(now), 64);
                    SendPacket(p, conn.RemoteEndpoint);
                }
            }
        }

        void Receive(NetIncomingMessage packet, IPEndPoint sender)
        {
            byte type = packet.ReadByte();
            NetConnection conn = Find(sender);
            if (conn != null)
                conn.m_lastHeard = Now;
            switch (type)
            {
                case PacketConnect:
                    {
                        string appId = packet.ReadString();
                        if (conn != null && conn.Status == NetConnectionStatus.Connected)
                        {
                            SendSimple(PacketAccept, sender);
                            break;
                        }
                        string refusal = null;
                        if (appId != Configuration.AppIdentifier)
                            refusal = "Wrong application identifier!";
                        else if (!Configuration.AcceptIncomingConnections)
                            refusal = "Connections not accepted";
                        else if (Connections.Count >= Configuration.MaximumConnections)
                            refusal = "Server full";
                        if (refusal != null)
                        {
                            NetOutgoingMessage p = new NetOutgoingMessage();
                            p.Write(PacketDisconnect);
                            p.Write(refusal);
                            SendPacket(p, sender);
                            break;
                        }
                        conn = new NetConnection(this, sender, NetConnectionStatus.Connected);
                        lock (m_lock) m_connections.Add(conn);
                        SendSimple(PacketAccept, sender);
                        EnqueueStatus(conn, NetConnectionStatus.Connected, "");
                    }
                    break;
                case PacketAccept:
                    if (conn != null && conn.Status == NetConnectionStatus.InitiatedConnect)
                    {
                        conn.Status = NetConnectionStatus.Connected;
                        conn.m_lastPing = Now;
                        EnqueueStatus(conn, NetConnectionStatus.Connected, "Connected");
                    }
                    break;
                case PacketDisconnect:
                    if (conn != null)
                        Drop(conn, packet.ReadString());
                    break;
                case PacketPing:
                    if (conn != null)
                    {
                        NetOutgoingMessage p = new NetOutgoingMessage();
                        p.Write(PacketPong);
                        p.WriteBits(packet.ReadBits(64), 64);
                        SendPacket(p, sender);
                    }
                    break;
                case PacketPong:
                    if (conn != null)
                    {
                        float rtt = (float)(Now - BitConverter.Int64BitsToDouble((long)packet.ReadBits(64)));
                        conn.AverageRoundtripTime = conn.m_hasRtt ? conn.AverageRoundtripTime * 0.7f + rtt * 0.3f : rtt;
                        conn.m_hasRtt = true;
                    }
                    break;
                case PacketData:
                    {
                        if (conn == null || conn.Status != NetConnectionStatus.Connected)
                            break;
                        NetDeliveryMethod method = (NetDeliveryMethod)packet.ReadByte();
                        int key = (int)method * 256 + packet.ReadByte();
                        int seq = packet.ReadInt32();
                        // Only the two Sequenced methods drop stale packets. ReliableOrdered and
                        // the other methods reach the queue in arrival order, with early packets
                        // never held back as Lidgren's ordered delivery does.
                        if (method == NetDeliveryMethod.UnreliableSequenced || method == NetDeliveryMethod.ReliableSequenced)
                        {
                            int last;
                            if (conn.m_recvSeq.TryGetValue(key, out last) && seq <= last)
                                break;
                            conn.m_recvSeq[key] = seq;
                        }
                        NetIncomingMessage msg = ReadPayload(packet, NetIncomingMessageType.Data, sender);
                        msg.SenderConnection = conn;
                        Enqueue(msg);
                    }
                    break;
                case PacketFragment:
                    {
                        if (conn == null)
                            break;
                        int id = packet.ReadInt32(), total = packet.ReadInt32(), offset = packet.ReadInt32();
                        byte[] chunk = packet.ReadBytes(packet.LengthBytes - packet.PositionInBytes);
                        byte[] whole;
                        if (!conn.m_fragments.TryGetValue(id, out whole))
                            conn.m_fragments[id] = whole = new byte[total];
                        Buffer.BlockCopy(chunk, 0, whole, offset, chunk.Length);
                        if (offset + chunk.Length == total)
                        {
                            conn.m_fragments.Remove(id);
                            Receive(new NetIncomingMessage(NetIncomingMessageType.Data, whole, total * 8), sender);
                        }
                    }
                    break;
                case PacketDiscoveryRequest:
                    if (packet.ReadString() == Configuration.AppIdentifier)
                        Enqueue(new NetIncomingMessage(NetIncomingMessageType.DiscoveryRequest, new byte[0], 0) { SenderEndpoint = sender });
                    break;
                case PacketDiscoveryResponse:
                    Enqueue(ReadPayload(packet, NetIncomingMessageType.DiscoveryResponse, sender));
                    break;
            }
        }

        static NetIncomingMessage ReadPayload(NetIncomingMessage packet, NetIncomingMessageType type, IPEndPoint sender)
        {
            int bits = packet.ReadInt32();
            NetIncomingMessage msg = new NetIncomingMessage(type, packet.ReadBytes((bits + 7) / 8), bits);
            msg.SenderEndpoint = sender;
            return msg;
        }

        void SendSimple(byte type, IPEndPoint target)
        {
            NetOutgoingMessage p = new NetOutgoingMessage();
            p.Write(type);
            SendPacket(p, target);
        }
    }

    public class NetServer : NetPeer
    {
        public NetServer(NetPeerConfiguration config) : base(config) { }
    }

    public class NetClient : NetPeer
    {
        public NetClient(NetPeerConfiguration config) : base(config) { }

        public NetConnectionStatus ConnectionStatus
        {
            get
            {
                List<NetConnection> list = Connections;
                return list.Count > 0 ? list[0].Status : NetConnectionStatus.Disconnected;
            }
        }

        public NetConnection Connect(string host, int port)
        {
            return StartConnect(host, port);
        }

        public void Disconnect(string byeMessage)
        {
            foreach (NetConnection conn in Connections)
                conn.Disconnect(byeMessage);
        }

        public void SendMessage(NetOutgoingMessage msg, NetDeliveryMethod method)
        {
            SendMessage(msg, method, 0);
        }

        public void SendMessage(NetOutgoingMessage msg, NetDeliveryMethod method, int sequenceChannel)
        {
            List<NetConnection> list = Connections;
            if (list.Count > 0)
                SendMessage(msg, list[0], method, sequenceChannel);
        }
    }
}
