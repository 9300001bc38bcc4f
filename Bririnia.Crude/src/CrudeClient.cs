/*
 * Wraps a Lidgren NetClient so a caller can connect to a CrudeServer, exchange CrudeDataMessage
 * objects and turn incoming traffic into events. The constructor builds the shared default
 * configuration and starts the client, and Connect must then succeed before sends reach a server.
 * Update drains the receive queue each frame, routing Data messages to HandleDataEvent and
 * everything else through HandleNonData. SendBlockingRequest and Connect poll that same queue
 * themselves until a match, a disconnect or a timeout. The mDatas list is shared: Connect parks
 * early Data messages in it, and Update dispatches them and empties it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lidgren.Network;

namespace Bririnia.Crude
{
    /// <summary>
    /// Shared by CrudeClient and CrudeServer for their connection and disconnection events.
    /// </summary>
    public delegate void HandleConectionCallback(NetConnection connection);

    public class CrudeClient
    {
        public event HandleConectionCallback HandleConnectionEvent;
        public event HandleConectionCallback HandleDisconnectionEvent;
        public event HandleDataCallback HandleDataEvent;
        public event HandleErrorCallback HandleErrorEvent;
        public event HandleErrorCallback HandleWarningEvent;
        /// <summary>
        /// Scratch buffer for Update; it may also hold Data messages that Connect received before
        /// the handshake finished, which the next Update then dispatches.
        /// </summary>
        public List<NetIncomingMessage> mDatas;
        /// <summary>
        /// Remote port that Connect dials; the client does not bind to it, because config.Port is
        /// never set here.
        /// </summary>
        public int Port { get; private set; }

        public CrudeClient(string applicationName, int port)
        {
            mDatas = new List<NetIncomingMessage>();
            Port = port;
            NetPeerConfiguration config = CrudeClient.GetDefaultConfig(applicationName);
            Client = new NetClient(config);
            // Starting in the constructor means Connect or DiscoverLANServers-style polling can
            // follow construction directly.
            Client.Start();
        }

        /// <summary>
        /// Builds the configuration shared by the client, the server and DiscoverLANServers, so all
        /// of them agree on the application name, a fixed 1200-byte MTU, a 3 s ping and a 15 s
        /// timeout. Debug, verbose and warning messages are disabled, so the library does not queue
        /// them and HandleWarningEvent stays silent unless a caller re-enables that type.
        /// </summary>
        public static NetPeerConfiguration GetDefaultConfig(string appName)
        {
            NetPeerConfiguration config = new NetPeerConfiguration(appName);
            config.AutoFlushSendQueue = true;
            config.MaximumConnections = 128;
            config.AutoExpandMTU = false;
            config.MaximumTransmissionUnit = 1200;
            config.PingInterval = 3.0f;
            config.ConnectionTimeout = 15.0f;
            config.AcceptIncomingConnections = true;
            config.EnableUPnP = true;
            config.DisableMessageType(NetIncomingMessageType.DebugMessage);
            config.DisableMessageType(NetIncomingMessageType.VerboseDebugMessage);
            config.DisableMessageType(NetIncomingMessageType.WarningMessage);
            return config;
        }

        /// <summary>
        /// Fire-and-forget send on the message's own delivery method and channel;
        /// AutoFlushSendQueue in the default config sends it without an explicit flush.
        /// </summary>
        public void SendMessage(CrudeDataMessage message)
        {
            NetOutgoingMessage crudeMsg = Client.CreateMessage();
            message.Serialize(crudeMsg);
            Client.SendMessage(crudeMsg, message.DeliveryMethod, message.Channel);
        }

        /// <summary>
        /// Broadcasts a discovery request to port with a throwaway client and collects the sender
        /// address of each DiscoveryResponse, which CrudeServer.Update produces. Addresses are not
        /// deduplicated, so two replies from one host give two entries.
        /// </summary>
        public static List<string> DiscoverLANServers(string applicationName, int port)
        {
            List<string> servers = new List<string>();

            NetClient client = new NetClient(GetDefaultConfig(applicationName));
            client.Start();
            client.DiscoverLocalPeers(port);
            client.FlushSendQueue();
            System.Threading.Thread.Sleep(50);

            NetIncomingMessage inMsg;
            // The loop spins without sleeping, and the one-second deadline is checked only when
            // the queue is empty, so a steady stream of messages keeps it reading. The temporary
            // client is shut down before the list is returned.
            int secondsToWait = 1;
            DateTime requestBegan = DateTime.Now;
            while (true)
            {
                if ((inMsg = client.ReadMessage()) != null)
                {
                    if (inMsg.MessageType == NetIncomingMessageType.DiscoveryResponse)
                    {
                        servers.Add(inMsg.SenderEndpoint.Address.ToString());
                    }
                }
                else if (DateTime.Now.Subtract(new TimeSpan(0, 0, secondsToWait)) > requestBegan)
                { client.Shutdown("We are cleaning up stray Lidgren client threads."); return servers; }
            }
        }

        /// <summary>
        /// Sends request, then polls until a Data message whose first two bytes equal the response
        /// type's MessageID and the request's SequenceNumber; for example, an ExampleTwoWayRequest
        /// with sequence 7 matches an incoming message starting 101, 7. GetResponseInstance must
        /// return a message, since it is dereferenced for every Data message. Returns the
        /// deserialized payload, or null on disconnect or timeout. Messages read here are not seen
        /// by Update.
        /// </summary>
        public object SendBlockingRequest(CrudeDataMessage request, int timeoutInSeconds)
        {
            NetOutgoingMessage crudeMsg = Client.CreateMessage();
            request.Serialize(crudeMsg);
            // Sent on the default channel rather than request.Channel, then flushed so the wait
            // starts after the bytes are out.
            Client.SendMessage(crudeMsg, request.DeliveryMethod);
            Client.FlushSendQueue();

            NetIncomingMessage inMsg;
            DateTime requestBegan = DateTime.Now;

            while (true)
            {
                if ((inMsg = Client.ReadMessage()) != null)
                {
                    if (inMsg.MessageType == NetIncomingMessageType.Data)
                    {
                        CrudeDataMessage response = request.GetResponseInstance();
                        byte actualID = inMsg.PeekByte();
                        // PeekBytes does not advance the read position, so Deserialize and any
                        // HandleDataEvent subscriber still read from the first byte; unmatched
                        // data goes to subscribers as Update would pass it.
                        byte actualSeq = inMsg.PeekBytes(2)[1];
                        if (response.MessageID == actualID && request.SequenceNumber == actualSeq)
                        {
                            object result = response.Deserialize(inMsg);
                            Client.Recycle(inMsg);
                            return result;
                        }
                        else if(HandleDataEvent != null)
                        { HandleDataEvent(inMsg, Client); }
                    }
                    else
                    {
                        // The first byte of a StatusChanged message is the new status; on
                        // Disconnected the event is raised through HandleNonData and the wait ends
                        // with null instead of running to the timeout.
                        if (inMsg.MessageType == NetIncomingMessageType.StatusChanged)
                        {
                            // Was it a dissconnect? If so quit the request.
                            if ((inMsg.PeekByte() == (byte)NetConnectionStatus.Disconnected))
                            {
                                // Try to handle the message, sending connection dead message if it is one.
                                HandleNonData(inMsg);
                                return null;
                            }
                        }
                        // Any other non-data type goes to HandleNonData, which throws for types it
                        // has no case for.
                        HandleNonData(inMsg);
                    }
                    Client.Recycle(inMsg);
                }
                else if (DateTime.Now.Subtract(new TimeSpan(0, 0, timeoutInSeconds)) > requestBegan)
                { return null; }
                // The deadline is checked only on an empty poll: with timeoutInSeconds 5, null
                // comes back on the first empty poll more than 5 s after the send.
                System.Threading.Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Error and warning text goes to the matching event; StatusChanged is read as a status
        /// byte followed by a reason string. A Connected status throws, since Connect reads that
        /// status itself before Update runs; Disconnected logs and raises HandleDisconnectionEvent.
        /// Every other message type throws.
        /// </summary>
        public void HandleNonData(NetIncomingMessage inMsg)
        {
            /* We got some message that wasn't data. Handle it! */
            switch (inMsg.MessageType)
            {
                case NetIncomingMessageType.ErrorMessage:
                    {
                        if (HandleErrorEvent != null)
                        { HandleErrorEvent(inMsg.ReadString()); }
                    } break;
                case NetIncomingMessageType.WarningMessage:
                    {
                        if (HandleWarningEvent != null)
                        { HandleWarningEvent(inMsg.ReadString()); }
                    } break;
                case NetIncomingMessageType.StatusChanged:
                    {
                        NetConnectionStatus status = (NetConnectionStatus)inMsg.ReadByte();
                        string reason = inMsg.ReadString();
                        if (status == NetConnectionStatus.Connected)
                        {
                            throw new Exception();
                        }
                        if (status == NetConnectionStatus.Disconnected)
                        {
                            System.Console.WriteLine("Remotely Disconnected.");
                            if (HandleDisconnectionEvent != null)
                            { HandleDisconnectionEvent(inMsg.SenderConnection); }
                        }                        
                    }break;
                default:
                    throw new Exception("Unhandled message type in CrudeClient");
            }
        }

        /// <summary>
        /// Per-frame pump: reads every queued message into mDatas, which may already hold Data
        /// parked by Connect, dispatches each, then recycles it. Subscribers must not keep inMsg
        /// after returning, because it goes straight back to the library's pool.
        /// </summary>
        public void Update()
        {
            Client.ReadMessages(mDatas);
            
            foreach (NetIncomingMessage inMsg in mDatas)
            {
                if (inMsg.MessageType == NetIncomingMessageType.Data)
                {
                    if (HandleDataEvent != null)
                    { HandleDataEvent(inMsg, Client); }
                }
                else
                {
                    HandleNonData(inMsg);
                }
                Client.Recycle(inMsg);
            }
            // Cleared so the recycled messages are not dispatched again on the next call.
            mDatas.Clear();
        }

        /// <summary>
        /// Dials host on Port and polls until the status becomes Connected (true), or until
        /// Disconnected, an Error, a warning or error message, or timeoutInSeconds passing with an
        /// empty queue (all false). HandleConnectionEvent is raised here, not by Update.
        /// </summary>
        public bool Connect(string host, int timeoutInSeconds)
        {
            Client.Connect(host, Port);

            NetIncomingMessage inMsg;
            DateTime requestBegan = DateTime.Now;
            bool failed = false;
            bool success = false;

            while (!failed && !success)
            {
                if ((inMsg = Client.ReadMessage()) != null)
                {
                    if (inMsg.MessageType == NetIncomingMessageType.StatusChanged)
                    {
                        NetConnectionStatus status = (NetConnectionStatus)inMsg.ReadByte();
                        if (status == NetConnectionStatus.Connected)
                        {
                            if (HandleConnectionEvent != null)
                            { HandleConnectionEvent(inMsg.SenderConnection); }
                            System.Console.WriteLine("Connected to " + host);
                            failed = false;
                            success = true;
                            break;
                        }
                        else if (status == NetConnectionStatus.Disconnected)
                        {
                            return false;
                        }
                    }
                    else if(inMsg.MessageType == NetIncomingMessageType.Error)
                    {
                        return false;
                    }
                    else if ((inMsg.MessageType == NetIncomingMessageType.WarningMessage) || (inMsg.MessageType == NetIncomingMessageType.ErrorMessage))
                    {
                        return false;
                    }
                    else if (inMsg.MessageType == NetIncomingMessageType.Data)
                    {
                        // Data arriving before the handshake completes is kept unrecycled in
                        // mDatas for the next Update to dispatch.
                        mDatas.Add(inMsg);
                    }
                    else
                    {
                        // Other types, such as intermediate status messages, are returned to the
                        // pool and otherwise ignored.
                        Client.Recycle(inMsg);
                    }
                }
                else if (DateTime.Now.Subtract(new TimeSpan(0, 0, timeoutInSeconds)) > requestBegan)
                { return false; }
                
                System.Threading.Thread.Sleep(1);
            }

            return true;
        }

        /// <summary>
        /// Logs the peer address only while connected, when Connections[0] exists. It then sends
        /// the disconnect, flushes, and waits 100 ms so the packet can leave before Shutdown stops
        /// the client.
        /// </summary>
        public void Disconnect()
        {
            if (Client.ConnectionStatus == NetConnectionStatus.Connected)
            {
                System.Console.WriteLine("Disconnected from " + Client.Connections[0].RemoteEndpoint.Address.ToString());
            }
            Client.Disconnect("Disconnect");
            Client.FlushSendQueue();
            System.Threading.Thread.Sleep(100);

            Client.Shutdown("We are cleaning up stray Lidgren client threads.");
        }

        public NetClient Client { get; set; }
    }
}
