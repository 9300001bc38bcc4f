/*
 * Runs the Crude networking layer end to end over the loopback address. CrudePair starts a
 * CrudeServer whose Update runs on a background thread every 5 ms, and a CrudeClient that nothing
 * pumps, so tests waiting for client-side delivery pass Client.Update to WaitFor. Server data goes
 * through the swappable ServerData delegate, which one test redirects and then restores. xUnit's
 * class fixture shares one CrudePair across all the tests, so connection state, handler
 * subscriptions and per-type sequence counters carry over between them. That is why the
 * constructor connects only when needed and the wrap test checks only consecutive steps.
 */
using System;
using System.Threading;
using Bririnia.Crude;
using Lidgren.Network;
using Xunit;

namespace Bririnia.Tests.Crude
{
    /// <summary>A CrudeServer pumped on its own thread and a CrudeClient connected to it on 127.0.0.1.</summary>
    public sealed class CrudePair : IDisposable
    {
        public const string AppName = "crudeTest";
        public const int Port = 14216;
        public readonly CrudeServer Server;
        public readonly CrudeClient Client;
        public readonly ExampleNetHandler ServerHandler = new ExampleNetHandler();
        public readonly ExampleNetHandler ClientHandler = new ExampleNetHandler();
        /// <summary>
        /// Set by the server's connection event on the pump thread and read by test threads, hence
        /// volatile.
        /// </summary>
        public volatile bool Connected;
        public volatile HandleDataCallback ServerData;
        readonly Thread mPump;
        volatile bool mRunning = true;

        public CrudePair()
        {
            Server = new CrudeServer(AppName, Port);
            ServerData = ServerHandler.HandleNetData;
            ServerHandler.HandleOneWayMessage += d => { };
            // The lambda reads ServerData each time a message arrives rather than binding
            // HandleNetData once, which is what lets a test redirect server data mid-run.
            Server.HandleDataEvent += (msg, peer) => ServerData(msg, peer);
            Server.HandleConnectionEvent += c => Connected = true;
            Server.Start();
            // Only the server gets a pump thread; the client is pumped by the tests through
            // Client.Update.
            mPump = new Thread(() => { while (mRunning) { Server.Update(); Thread.Sleep(5); } });
            mPump.IsBackground = true;
            mPump.Start();
            Client = new CrudeClient(AppName, Port);
            Client.HandleDataEvent += ClientHandler.HandleNetData;
        }

        public void Dispose()
        {
            Client.Disconnect();
            // The pump is stopped and joined before the server is torn down, so Server.Update
            // never runs during Disconnect or Shutdown.
            mRunning = false;
            mPump.Join();
            Server.Disconnect();
            Server.Server.Shutdown("test over");
        }
    }

    public class CrudeTests : IClassFixture<CrudePair>
    {
        readonly CrudePair mPair;

        public CrudeTests(CrudePair pair)
        {
            mPair = pair;
            // xUnit makes a new CrudeTests for each test but shares one CrudePair, so only the
            // first test to run makes the connection.
            if (!mPair.Connected)
            { Assert.True(mPair.Client.Connect("127.0.0.1", 5)); }
        }

        /// <summary>
        /// Polls for up to 5 seconds, calling pump between checks. The final check after the loop
        /// means a condition met right at the deadline still counts.
        /// </summary>
        static bool WaitFor(Func<bool> condition, Action pump)
        {
            DateTime end = DateTime.Now.AddSeconds(5);
            while (!condition() && DateTime.Now < end)
            { pump(); Thread.Sleep(5); }
            return condition();
        }

        [Fact]
        public void OneWayMessageAndBlockingRequestCrossTheConnection()
        {
            // The pump is empty because the server has its own thread; exactly one connection must
            // be listed before connection 0 is used below.
            Assert.True(WaitFor(() => mPair.Connected && mPair.Server.Server.Connections.Count == 1, () => { }));

            ExampleOneWayMessageData received = new ExampleOneWayMessageData();
            bool arrived = false;
            mPair.ClientHandler.HandleOneWayMessage += d => { received = d; arrived = true; };
            mPair.Server.SendMessage(new ExampleOneWayMessage(new ExampleOneWayMessageData { A = 17, B = 42 }),
                mPair.Server.Server.Connections[0]);
            Assert.True(WaitFor(() => arrived, mPair.Client.Update));
            Assert.Equal(17, received.A);
            Assert.Equal(42, received.B);

            mPair.ServerHandler.HandleTwoWayRequest += () => new ExampleTwoWayResponseData { ComputerName = "far-side" };
            object result = mPair.Client.SendBlockingRequest(new ExampleTwoWayRequest(), 5);
            Assert.Equal("far-side", ((ExampleTwoWayResponseData)result).ComputerName);
        }

        [Fact]
        public void DeserializeReadsTheSequenceNumberFromTheHeader()
        {
            byte readSeq = 0;
            bool arrived = false;
            HandleDataCallback capture = (msg, peer) =>
            {
                // The shell starts from 0, so a 77 read back can only come from what Deserialize
                // read.
                ExampleOneWayMessage shell = new ExampleOneWayMessage(0);
                shell.Deserialize(msg);
                readSeq = shell.SequenceNumber;
                arrived = true;
            };
            mPair.ServerData = capture;
            try
            {
                mPair.Client.SendMessage(new ExampleOneWayMessage(77));
                Assert.True(WaitFor(() => arrived, () => { }));
                Assert.Equal(77, readSeq);
            }
            finally
            { mPair.ServerData = mPair.ServerHandler.HandleNetData; }
        }

        [Fact]
        public void SequenceNumbersOfOneTypeWrapFrom255To0()
        {
            // The counter is shared with every earlier request of this type, so the starting value
            // is unknown. 300 steps pass 255 at least once; each step must be the previous value
            // plus one, with 255 followed by 0.
            byte previous = new ExampleTwoWayRequest().SequenceNumber;
            for (int i = 0; i < 300; i++)
            {
                byte next = new ExampleTwoWayRequest().SequenceNumber;
                Assert.Equal(previous == 255 ? 0 : previous + 1, next);
                previous = next;
            }
        }

        [Fact]
        public void BlockingRequestWithNoReplyTimesOutWithNull()
        {
            // The server treats a one-way message as such and sends nothing back.
            ExampleOneWayMessage unanswered = new ExampleOneWayMessage(new ExampleOneWayMessageData { A = 3, B = 4 });
            DateTime began = DateTime.Now;
            Assert.Null(mPair.Client.SendBlockingRequest(unanswered, 1));
            // The elapsed check shows that the null came from waiting out the whole one-second
            // limit, not from an early failure.
            Assert.True(DateTime.Now - began >= TimeSpan.FromSeconds(1));
        }

        [Fact]
        public void ConnectFailsWhenNothingListens()
        {
            // Port + 1 has no listener here; the finally shuts this client's peer down whether or
            // not the assertion holds.
            CrudeClient lonely = new CrudeClient(CrudePair.AppName, CrudePair.Port + 1);
            try
            { Assert.False(lonely.Connect("127.0.0.1", 2)); }
            finally
            { lonely.Client.Shutdown("done"); }
        }
    }
}
