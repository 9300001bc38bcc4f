/*
 * Wraps a Lidgren NetServer that listens on a fixed port with the same defaults as CrudeClient.
 * Start must run first: it binds the port with retries and asks UPnP to forward it. Update then
 * drains the queue each frame, raising HandleDataEvent for data, replying to LAN discovery
 * requests and passing everything else to HandleNonData, which turns status changes into
 * connection and disconnection events. SendBlockingRequest polls the same queue itself for one
 * response, and Disconnect closes every connection.
 */
using System;
using System.Collections.Generic;
using Lidgren.Network;
using System.Threading;

namespace Bririnia.Crude
{
    /// <summary>
    /// Receives the raw message, still positioned at its ID byte, and the peer that read it, so a
    /// handler can reply on inMsg.SenderConnection.
    /// </summary>
    public delegate void HandleDataCallback(NetIncomingMessage inMsg, NetPeer peer);
    public delegate void HandleErrorCallback(string errorMessage);

    public class CrudeServer
    {
        public event HandleConectionCallback HandleConnectionEvent;
        public event HandleConectionCallback HandleDisconnectionEvent;
        public event HandleDataCallback HandleDataEvent;
        public event HandleErrorCallback HandleErrorEvent;
        public event HandleErrorCallback HandleWarningEvent;
        /// <summary>
        /// Scratch buffer for Update, emptied at the end of every call.
        /// </summary>
        public List<NetIncomingMessage> mDatas;

        public CrudeServer(string applicationName, int port)
        {
            mDatas = new List<NetIncomingMessage>();
            NetPeerConfiguration config = CrudeClient.GetDefaultConfig(applicationName);
            config.Port = port;
            // Constructed but not started; the socket is bound only in Start.
            Server = new NetServer(config);
        }

        private bool TryStart()
        {
            try
            {
                Server.Start();
                return true;
            }
            catch (System.Net.Sockets.SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// Tries once, then up to four more times one second apart, so it throws a SocketException
        /// after five failed attempts and about four seconds. A failed UPnP port forward is
        /// swallowed and does not stop the server.
        /// </summary>
        public void Start()
        {
            bool success = TryStart();
            const int retries = 4;
            int retriesLeft = retries;
            while (!success)
            {
                if (retriesLeft <= 0)
                { throw new System.Net.Sockets.SocketException(); }
                --retriesLeft;
                System.Threading.Thread.Sleep(1000);
                success = TryStart();
            }

            try
            { Server.UPnP.ForwardPort(Port, "Crude Server"); }
            catch (Exception)
            {}
        }

        /// <summary>
        /// Reads the port bound by the underlying peer.
        /// </summary>
        public int Port { get { return ((NetPeer)Server).Port; } }
        /// <summary>
        /// Sends a one-way message to a client
        /// </summary>
        /// <param name="message">Message to send</param>
        /// <param name="connection">Remote connection</param>
        public void SendMessage(CrudeDataMessage message, NetConnection connection)
        {
            NetOutgoingMessage crudeMsg = Server.CreateMessage();
            message.Serialize(crudeMsg);
            Server.SendMessage(crudeMsg, connection, message.DeliveryMethod, message.Channel);
        }

        /// <summary>
        /// Send a request to a client, and blocks the process while awaiting the response.
        /// </summary>
        /// <param name="request">The request message.</param>
        /// <param name="connection">The connection on which the clienthas been connected.</param>
        /// <param name="timeoutInSeconds">The number of seconds to wait until timeout.</param>
        /// <returns>The response object. Cast to the type of request message was expecting a response.</returns>
        public object SendBlockingRequest(CrudeDataMessage request, NetConnection connection, int timeoutInSeconds)
        {
            // Works like CrudeClient.SendBlockingRequest but reads the whole server queue. Data
            // from any client whose first two bytes match the response ID and request sequence
            // ends the wait, and other data goes to HandleDataEvent. A Disconnected status from
            // any connection also ends it with null.
            NetOutgoingMessage crudeMsg = Server.CreateMessage();
            request.Serialize(crudeMsg);
            // Sent on the default channel rather than request.Channel, then flushed before
            // waiting.
            Server.SendMessage(crudeMsg, connection, request.DeliveryMethod);
            Server.FlushSendQueue();

            NetIncomingMessage inMsg;
            DateTime requestBegan = DateTime.Now;

            while (true)
            {
                if ((inMsg = Server.ReadMessage()) != null)
                {
                    if (inMsg.MessageType == NetIncomingMessageType.Data)
                    {
                        CrudeDataMessage response = request.GetResponseInstance();
                        byte actualID = inMsg.PeekByte();
                        byte actualSeq = inMsg.PeekBytes(2)[1];
                        if (response.MessageID == actualID && request.SequenceNumber == actualSeq)
                        {
                            object result = response.Deserialize(inMsg);
                            return result;
                        }
                        else if (HandleDataEvent != null)
                        { HandleDataEvent(inMsg, Server); }
                    }
                    else
                    {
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
                        // Other non-data messages raise their events through HandleNonData while
                        // the request waits.
                        HandleNonData(inMsg);
                    }
                } else if (DateTime.Now.Subtract(new TimeSpan(0, 0, timeoutInSeconds)) > requestBegan)
                { return null; }
                // The timeout is checked only on an empty poll, as in the client.
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Unlike the client version, this never throws: Connected and Disconnected raise their
        /// events with the sender's connection, and other status values and message types are
        /// ignored. The status byte is read before the reason string, matching the layout of a
        /// StatusChanged message.
        /// </summary>
        public void HandleNonData(NetIncomingMessage inMsg)
        {
            /* We got some message that wasn't data. Handle it! */
            switch (inMsg.MessageType)
            {
                case NetIncomingMessageType.ErrorMessage:
                    if (HandleErrorEvent != null)
                    { HandleErrorEvent(inMsg.ReadString()); }
                    break;
                case NetIncomingMessageType.WarningMessage:
                    if (HandleWarningEvent != null)
                    { HandleWarningEvent(inMsg.ReadString()); }
                    break;
                case NetIncomingMessageType.StatusChanged:
                    {
                        NetConnectionStatus status = (NetConnectionStatus)inMsg.ReadByte();
                        string reason = inMsg.ReadString();
                        if (status == NetConnectionStatus.Connected)
                        {
                            if (HandleConnectionEvent != null)
                            { HandleConnectionEvent(inMsg.SenderConnection); }
                        }
                        else if (status == NetConnectionStatus.Disconnected)
                        {
                            if (HandleDisconnectionEvent != null)
                            { HandleDisconnectionEvent(inMsg.SenderConnection); }
                        }
                    } break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Per-frame pump; every message is recycled after dispatch, so handlers must finish with
        /// inMsg before returning.
        /// </summary>
        public void Update()
        {
            Server.ReadMessages(mDatas);
            
            foreach (NetIncomingMessage inMsg in mDatas)
            {
                // Handle it
                switch (inMsg.MessageType)
                {
                    case NetIncomingMessageType.Data:
                        if (HandleDataEvent != null)
                        { HandleDataEvent(inMsg, Server); }
                        break;
                    // Answers a LAN discovery request from CrudeClient.DiscoverLANServers, which
                    // keeps only the sender address of this reply, not its text.
                    case NetIncomingMessageType.DiscoveryRequest:
                        NetOutgoingMessage resp = Server.CreateMessage();
                        resp.Write("You found a Gimbal Server");
                        Server.SendDiscoveryResponse(resp, inMsg.SenderEndpoint);
                        break;
                    default:
                        HandleNonData(inMsg);
                        break;
                }
                
                Server.Recycle(inMsg);
            }
            mDatas.Clear();
        }

        public NetServer Server { get; set; }

        /// <summary>
        /// Starts a graceful disconnect of every connection, flushes, and sleeps 100 ms so the
        /// packets can go out; the server itself stays started.
        /// </summary>
        public void Disconnect()
        {
            foreach (NetConnection conn in Server.Connections)
            {
                conn.Disconnect("");
            }
            Server.FlushSendQueue();
            System.Threading.Thread.Sleep(100);
        }
    }
}
