using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using evdaro.NetworkCommunication;
using Xunit;

namespace QuariRex.Tests
{
    // evdaro.NetworkCommunication line classes on 127.0.0.1; their events are marshalled to a Form,
    // so the test thread owns the Form's handle and pumps its messages while it waits.
    public class NetworkCommunicationTests : IDisposable
    {
        readonly Form form = new Form();

        /// <summary>
        /// Reading Handle creates the window on the test thread, so events marshalled to the form
        /// are queued here and run only while Pump calls DoEvents.
        /// </summary>
        public NetworkCommunicationTests() { var h = form.Handle; }

        /// <summary>
        /// Events still queued from the test run before the form is disposed.
        /// </summary>
        public void Dispose() { Pump(() => false, 100); form.Dispose(); }

        /// <summary>
        /// Checks done once more after the loop, so a condition met during the last DoEvents still
        /// counts. The 10 ms sleep keeps the loop from spinning.
        /// </summary>
        static bool Pump(Func<bool> done, int ms = 3000)
        {
            var sw = Stopwatch.StartNew();
            while (!done() && sw.ElapsedMilliseconds < ms) { Application.DoEvents(); Thread.Sleep(10); }
            return done();
        }

        /// <summary>
        /// Port 0 lets the system choose a port. The listener is stopped before returning, so the
        /// port is free again but not reserved.
        /// </summary>
        static int FreeTcpPort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        static int FreeUdpPort()
        {
            using (var u = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                return ((IPEndPoint)u.Client.LocalEndPoint).Port;
        }

        [Fact]
        public void ServerAndClientExchangeLinesAndReportTheClient()
        {
            int port = FreeTcpPort();
            var server = new TCPServer(form, port, true);
            var connected = new List<TCPServerClient>();
            var disconnected = new List<TCPServerClient>();
            var atServer = new List<string>();
            var atClient = new List<string>();
            server.ClientConnected += c => connected.Add(c);
            server.ClientDisconnected += c => disconnected.Add(c);
            server.LineReceived += (c, l) => atServer.Add(l);
            var client = new TCPClient(form);
            client.LineReceived += l => atClient.Add(l);
            try
            {
                client.Connect("127.0.0.1", port);
                Assert.True(Pump(() => connected.Count == 1 && client.State == enumConnectionState.Connected));
                Assert.EndsWith(" (" + connected[0].RemotePort + ")", Assert.Single(server.GetClientNames()));

                client.Send("hello");
                server.Send("wörld");
                Assert.True(Pump(() => atServer.Count == 1 && atClient.Count == 1));
                Assert.Equal("hello", atServer[0]);
                Assert.Equal("wörld", atClient[0]);

                client.Disconnect();
                Assert.True(Pump(() => disconnected.Count == 1));
                Assert.Same(connected[0], disconnected[0]);
                Assert.Equal(0, server.CountClients);
            }
            finally { client.Disconnect(); server.StopListening(); }
        }

        // a derived server that does its own work on each new client before the server handles the client's events
        class SlowTCPServer : TCPServer
        {
            public SlowTCPServer(Form parent, int port) : base(parent, port, true) { }

            /// <summary>
            /// The 300 ms pause comes after the client object is made and before the server handles
            /// its events. A line written right after connecting is already waiting by then.
            /// </summary>
            protected override TCPServerClient GetNewClient(Socket socket)
            {
                var client = base.GetNewClient(socket);
                Thread.Sleep(300);
                return client;
            }
        }

        [Fact]
        public void ServerReadsALineSentRightAfterConnecting()
        {
            int port = FreeTcpPort();
            var server = new SlowTCPServer(form, port);
            var lines = new List<string>();
            server.LineReceived += (c, l) => lines.Add(l);
            var peer = new TcpClient();
            try
            {
                peer.Connect(IPAddress.Loopback, port);
                // "start\r" is six bytes; the carriage return ends the line.
                peer.GetStream().Write(Encoding.UTF8.GetBytes("start\r"), 0, 6);
                Assert.True(Pump(() => lines.Count == 1));
                Assert.Equal("start", lines[0]);
            }
            finally { peer.Close(); server.StopListening(); }
        }

        [Fact]
        public void ServerSendDropsAResetClientAndReportsTheLineSentToTheOther()
        {
            int port = FreeTcpPort();
            var server = new TCPServer(form, port, true);
            var connected = new List<TCPServerClient>();
            var sent = new List<string>();
            server.ClientConnected += c => connected.Add(c);
            server.LineReceived += (c, l) => { };
            server.LineSent += (c, l) => sent.Add(l);
            var reset = new TcpClient();
            var alive = new TcpClient { ReceiveTimeout = 3000 };
            try
            {
                reset.Connect(IPAddress.Loopback, port);
                Assert.True(Pump(() => connected.Count == 1));
                alive.Connect(IPAddress.Loopback, port);
                Assert.True(Pump(() => connected.Count == 2));
                // the server's receive of this line waits for the form, so only the Send meets the reset
                reset.GetStream().Write(Encoding.UTF8.GetBytes("bye\r"), 0, 4);
                // Gives the line time to reach the server before the reset.
                Thread.Sleep(200);
                // A linger time of zero makes Close send a reset instead of a normal shutdown.
                reset.Client.LingerState = new LingerOption(true, 0);
                reset.Close();
                Thread.Sleep(200);

                server.Send("start");
                Assert.Equal(1, server.CountClients);
                // The reset client is dropped during Send, so LineSent is raised once, for the
                // live client only.
                Assert.Equal(new[] { "start" }, sent);
                var buffer = new byte[6];
                Assert.Equal("start\r", Encoding.UTF8.GetString(buffer, 0, alive.GetStream().Read(buffer, 0, 6)));
            }
            finally { alive.Close(); server.StopListening(); }
        }

        [Fact]
        public void TCPClientConnectsByNameAndAgainAfterADisconnect()
        {
            int port = FreeTcpPort();
            var server = new TCPServer(form, port, true);
            var client = new TCPClient(form);
            try
            {
                client.Connect("localhost", port);
                Assert.True(Pump(() => client.State == enumConnectionState.Connected));
                client.Disconnect();
                Pump(() => false, 300); // the pending receive ends
                client.Connect("localhost", port);
                Assert.True(Pump(() => client.State == enumConnectionState.Connected));
                server.StopListening(); // the peer closes; Disconnect() turned AutoReconnect off
                Assert.True(Pump(() => client.State == enumConnectionState.Disconnected));
            }
            finally { client.Disconnect(); server.StopListening(); }
        }

        [Fact]
        public void TCPClient2ConnectsAgainWhenThePongsStop()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var client2 = new TCPClient2(form);
            TcpClient peer = null;
            try
            {
                client2.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
                peer = listener.AcceptTcpClient();
                peer.GetStream().Write(Encoding.ASCII.GetBytes("PONG\r"), 0, 5); // one PONG, then silence
                Assert.True(Pump(() => listener.Pending(), 7000)); // 4 s on, the client gives up the link and connects again
            }
            finally { client2.Disconnect(); peer?.Close(); listener.Stop(); }
        }

        [Fact]
        public void TCPClient2ConnectsAgainAfterEachPongTimeout()
        {
            int port = FreeTcpPort();
            var server = new TCPServer(form, port, true); // a peer that never answers PING
            int connects = 0;
            server.ClientConnected += c => connects++;
            var client2 = new TCPClient2(form);
            var states = new List<enumConnectionState>();
            client2.StateChanged += states.Add;
            try
            {
                client2.Connect("127.0.0.1", port);
                // Five links at one every 4 s take about 20 s, which leaves room inside the 30 s
                // limit.
                Assert.True(Pump(() => connects >= 5, 30000)); // a new link after each 4 s without a PONG
                Assert.DoesNotContain(enumConnectionState.Disconnecting, states); // no attempt cut off by another
            }
            finally { client2.Disconnect(); server.StopListening(); }
        }

        [Fact]
        public void KeepAliveKeepsTCPClient2AndDropsAPlainClient()
        {
            int port = FreeTcpPort();
            var server = new TCPServer2(form, port, true);
            var connected = new List<TCPServerClient>();
            var disconnected = new List<TCPServerClient>();
            var lines = new List<string>();
            server.ClientConnected += c => connected.Add(c);
            server.ClientDisconnected += c => disconnected.Add(c);
            server.LineReceived += (c, l) => lines.Add(l);
            var client2 = new TCPClient2(form);
            client2.LineReceived += l => lines.Add(l);
            // AutoReconnect is off so the dropped plain client does not come back as a third
            // connection.
            var plain = new TCPClient(form) { AutoReconnect = false };
            try
            {
                client2.Connect("127.0.0.1", port);
                Assert.True(Pump(() => connected.Count == 1));
                plain.Connect("127.0.0.1", port);
                Assert.True(Pump(() => connected.Count == 2));

                // the plain client sends no PING and is dropped after 4 s; TCPClient2, connected longer, stays
                Assert.True(Pump(() => disconnected.Count > 0, 6000));
                // Waits a little longer so a second, unexpected disconnect would be caught by
                // Single.
                Pump(() => false, 300);
                // connected[1] is the plain client, which connected second.
                Assert.Same(connected[1], Assert.Single(disconnected));
                Assert.Equal(1, server.CountClients);
                Assert.Equal(enumConnectionState.Connected, client2.State);
                Assert.NotEqual(enumConnectionState.Connected, plain.State); // the dropped client notices
                Assert.Empty(lines); // PING and PONG stay hidden from the application
            }
            finally { client2.Disconnect(); plain.Disconnect(); server.StopListening(); }
        }

        [Fact]
        public void UdpAndUdpSocketRaiseTheLineSentToThem()
        {
            int port = FreeUdpPort();
            var udp = new UDP(form, port);
            var udpLines = new List<string>();
            udp.LineReceived += (l, from) => udpLines.Add(l);
            // The senders use port 0 and are only used to send.
            var udpSender = new UDP(form, 0);

            int socketPort = FreeUdpPort();
            var socket = new UDPSocket(form, socketPort);
            var socketLines = new List<string>();
            socket.LineReceived += l => socketLines.Add(l);
            var socketSender = new UDPSocket(form, 0);
            try
            {
                udpSender.SendLine("start 1", "127.0.0.1", port);
                socketSender.SendLine("start 2", "127.0.0.1", socketPort);
                Assert.True(Pump(() => udpLines.Count == 1 && socketLines.Count == 1));
                Assert.Equal("start 1", udpLines[0]);
                Assert.Equal("start 2", socketLines[0]);
            }
            finally
            {
                udp.StopListening(false); udpSender.StopListening(false);
                socket.StopListening(false); socketSender.StopListening(false);
            }
        }

        [Fact]
        public void UdpWithoutListenPortReportsTheLineItCannotSend()
        {
            var udp = new UDP(form, 0);
            Exception error = null;
            udp.ExceptionThrown += ex => error = ex;
            try
            {
                // The error is checked without pumping, so ExceptionThrown must be raised before
                // SendLine returns rather than the call throwing.
                udp.SendLine("start 1");
                Assert.NotNull(error);
            }
            finally { udp.StopListening(false); }
        }
    }
}
