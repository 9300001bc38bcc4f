/*
 * Console demo of the framework: empty input runs a server on Port, and anything else is taken as
 * a host for a client to connect to. Both roles route data through one ExampleNetHandler and log
 * connects and disconnects. The server loop calls Update about every 10 ms and, every two seconds
 * while a client is connected, sends the first connection a pair of random numbers, which the
 * client prints through HandleOneWayMessage. Both loops run while keepRunning is true.
 */
using Lidgren.Network;
using System;
using System.Linq;

namespace Bririnia.Crude
{
    class ExampleDriver
    {
        /// <summary>
        /// Both ends must use the same name, because Lidgren refuses connections from a different
        /// application identifier.
        /// </summary>
        const string AppName = "bigBLOck";
        const int Port = 11116;
        static System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
        static ExampleNetHandler NetHandler;
        static void Main(string[] args)
        {
            Console.WriteLine("Welcome to Crude Framework Test");
            Console.WriteLine("Enter an IP to send to, or just press ENTER to serve.");
            string address = Console.ReadLine();

            // Handlers are wired before either role starts, so incoming messages have subscribers;
            // ExampleNetHandler invokes them without a null check.
            NetHandler = new ExampleNetHandler();
            NetHandler.HandleOneWayMessage += HandleOneWayMessage;
            NetHandler.HandleTwoWayRequest += HandleTwoWayRequest;

            if (string.IsNullOrEmpty(address))
            { RunServer(); }
            else
            { RunClient(address); }

            Console.WriteLine("Done. Press any key.");
            Console.ReadKey();
        }

        static void RunServer()
        {
            CrudeServer server = new CrudeServer(AppName, Port);
            server.HandleConnectionEvent += HandleConnection;
            server.HandleDisconnectionEvent += HandleDisconnection;
            server.HandleDataEvent += NetHandler.HandleNetData;
            server.Start();
            Console.WriteLine("I AM SERVER");
            Console.WriteLine("Now listening on port " + Port);
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            while (keepRunning)
            {
                server.Update();
                // Two-second cadence; the connection count check guards the Connections[0] access
                // in SendOneWayMessage.
                if (sw.Elapsed.TotalSeconds > 2)
                {
                    if (server.Server.Connections.Count > 0)
                    {
                        SendOneWayMessage(server);
                    }
                    // Reset also stops the stopwatch, so Start is needed to resume timing.
                    sw.Reset();
                    sw.Start();
                }
                System.Threading.Thread.Sleep(10);
            }
        }

        static bool keepRunning = true;

        static void RunClient(string address)
        {
            CrudeClient client = new CrudeClient(AppName, Port);
            client.HandleConnectionEvent += HandleConnection;
            client.HandleDisconnectionEvent += HandleDisconnection;
            client.HandleDataEvent += NetHandler.HandleNetData;
            // Gives the handshake 5 seconds; on failure the method returns and Main prints its
            // closing prompt.
            if (!client.Connect(address, 5))
            {
                Console.WriteLine("Failed connection to " + address);
                return;
            }
            Console.WriteLine("I AM CLIENT");
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            while (keepRunning)
            {
                client.Update();
                if (sw.Elapsed.TotalSeconds > 2)
                {
                    sw.Reset();
                    sw.Start();
                }
                System.Threading.Thread.Sleep(10);
            }

            return;
        }

        /// <summary>
        /// r.Next(99) yields 0 to 98. The message is sent unreliably, so it may be lost without
        /// notice.
        /// </summary>
        static void SendOneWayMessage(CrudeClient client)
        {
            System.Random r = new Random();
            ExampleOneWayMessageData data = new ExampleOneWayMessageData();
            data.A = r.Next(99);
            data.B = r.Next(99);
            ExampleOneWayMessage msg = new ExampleOneWayMessage(data);
            Console.WriteLine("Sending numbers " + data.A + " " + data.B);
            client.SendMessage(msg);
        }

        static void SendOneWayMessage(CrudeServer server)
        {
            System.Random r = new Random();
            ExampleOneWayMessageData data = new ExampleOneWayMessageData();
            data.A = r.Next(99);
            data.B = r.Next(99);
            ExampleOneWayMessage msg = new ExampleOneWayMessage(data);
            Console.WriteLine("Sending numbers " + data.A + " " + data.B);
            server.SendMessage(msg, server.Server.Connections[0]);
        }

        static void HandleOneWayMessage(ExampleOneWayMessageData data)
        {
            Console.WriteLine("Received numbers " + data.A + " " + data.B);
        }

        /// <summary>
        /// Blocks up to 5 s; on timeout or disconnect result is null, and unboxing it to the struct
        /// throws a NullReferenceException.
        /// </summary>
        static void SendTwoWayMessage(CrudeClient client)
        {
            ExampleTwoWayRequest request = new ExampleTwoWayRequest();
            object result = client.SendBlockingRequest(request, 5);
            ExampleTwoWayResponseData response = (ExampleTwoWayResponseData)result;
            Console.WriteLine("The other computer's name is " + response.ComputerName);
        }

        static void SendTwoWayMessage(CrudeServer server)
        {
            ExampleTwoWayRequest request = new ExampleTwoWayRequest();
            object result = server.SendBlockingRequest(request, server.Server.Connections[0], 5);
            ExampleTwoWayResponseData response = (ExampleTwoWayResponseData)result;
            Console.WriteLine("The other computer's name is " + response.ComputerName);
        }

        /// <summary>
        /// Supplies the payload that ExampleNetHandler sends back for a two-way request.
        /// </summary>
        static ExampleTwoWayResponseData HandleTwoWayRequest()
        {
            Console.WriteLine("Replying with computer name");
            return new ExampleTwoWayResponseData() { ComputerName = Environment.MachineName };
        }

        static void HandleConnection(NetConnection connection)
        {
            Console.WriteLine("We're now connected to " + connection.RemoteEndpoint.Address.ToString());
        }
        static void HandleDisconnection(NetConnection connection)
        {
            Console.WriteLine("We're now disconnected from " + connection.RemoteEndpoint.Address.ToString());
        }
    }
}
