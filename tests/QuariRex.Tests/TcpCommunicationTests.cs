using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using evdaro.Communication;
using evdaro.NetworkCommunication;
using Xunit;

namespace QuariRex.Tests
{
    using Communication = evdaro.Communication.Communication; // QuariRex.Communication is a namespace too

    // A TcpServer port and a TcpClient port of evdaro.Communication on 127.0.0.1, a free port.
    public class TcpCommunicationTests : IDisposable
    {
        readonly Communication server, client;
        readonly BlockingCollection<enumConnectionState> clientStates = new BlockingCollection<enumConnectionState>();

        public TcpCommunicationTests()
        {
            // Same free-port step as in the other socket tests.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            server = new Communication(Lines(CommunicationSettings.CreateTcpServer(port, false)));
            client = new Communication(Lines(CommunicationSettings.CreateTcpClient("127.0.0.1", port, false)));
            client.PortConnectionStateChanged += (s, e) => clientStates.Add(e.ConnectionState);
        }

        static CommunicationSettings Lines(CommunicationSettings s)
        {
            // Lines are framed by byte 2 at the start and 13,10 at the end; the bytes on the wire
            // are checked below.
            s.LineBeginDelimiter = new[] { 2 };
            s.LineEndDelimiter = new[] { 13, 10 };
            return s;
        }

        static T Take<T>(BlockingCollection<T> c)
        {
            Assert.True(c.TryTake(out T item, 5000), "nothing arrived");
            return item;
        }

        void ConnectBoth()
        {
            server.Connect();
            client.Connect();
            // The client reports Connecting and then Connected. The server's count can lag behind,
            // hence the wait.
            Assert.Equal(enumConnectionState.Connecting, Take(clientStates));
            Assert.Equal(enumConnectionState.Connected, Take(clientStates));
            Assert.True(System.Threading.SpinWait.SpinUntil(() => server.ConnectedClientsCount == 1, 5000));
        }

        public void Dispose()
        {
            client.Disconnect();
            server.Disconnect();
        }

        [Fact]
        public void ClientConnectsAndServerFollowsItsClients()
        {
            var clients = new BlockingCollection<ClientConnectionStateChangedEventArgs>();
            server.ClientConnectionStateChanged += (s, e) => clients.Add(e);

            ConnectBoth();
            Assert.True(server.IsConnected);
            var e1 = Take(clients);
            Assert.Equal(enumConnectionState.Connected, e1.ConnectionState);
            Assert.Equal(1, e1.ConnectedClients);
            Assert.Equal(1, server.ConnectedClientsCount);

            client.Disconnect();
            Assert.Equal(enumConnectionState.Disconnected, Take(clientStates));
            var e2 = Take(clients);
            Assert.Equal(enumConnectionState.Disconnected, e2.ConnectionState);
            // The server's disconnect event carries the same client object as its connect event.
            Assert.Same(e1.Client, e2.Client);
            Assert.Empty(server.ConnectedClients);
        }

        [Fact]
        public void EncapsulatedLinesGoBothWaysAndASplitLineArrivesWhole()
        {
            var atServer = new BlockingCollection<string>();
            var atClient = new BlockingCollection<string>();
            var wire = new BlockingCollection<byte[]>();
            var sent = new BlockingCollection<string>();
            server.LineReceived += (s, e) => atServer.Add(e.Line);
            server.BytesReceived += (s, e) => wire.Add(e.Bytes);
            client.LineReceived += (s, e) => atClient.Add(e.Line);
            client.LineSent += (s, e) => sent.Add(e.Line);
            ConnectBoth();

            client.SendEncapsulated("Start 7 Ä");
            // BytesReceived gives the whole frame with its delimiters, and "Ä" takes two bytes in
            // UTF-8. LineReceived strips the frame off.
            Assert.Equal(Encoding.UTF8.GetBytes("\u0002Start 7 Ä\r\n"), Take(wire));
            Assert.Equal("Start 7 Ä", Take(atServer));
            // LineSent reports the frame including its delimiters, unlike LineReceived.
            Assert.Equal("\u0002Start 7 Ä\r\n", Take(sent));

            server.SendEncapsulated("Ziel 7");
            Assert.Equal("Ziel 7", Take(atClient));

            // One line is split over two plain sends. Each Take(wire) waits until that part has
            // arrived, so the server reads it in two pieces and still gives one line.
            client.SendPlain("\u0002Zwischen");
            Take(wire);
            client.SendPlain("zeit 3\r\n");
            Take(wire);
            Assert.Equal("Zwischenzeit 3", Take(atServer));
        }

        [Fact]
        public void RawBytesArriveAsBytesReceived()
        {
            var atClient = new BlockingCollection<byte[]>();
            client.BytesReceived += (s, e) => atClient.Add(e.Bytes);
            ConnectBoth();

            server.SendBytes(new byte[] { 0, 1, 254, 255 });
            Assert.Equal(new byte[] { 0, 1, 254, 255 }, Take(atClient));
        }

        [Fact]
        public void ClientReconnectsAfterTheServerRestarts()
        {
            var atServer = new BlockingCollection<string>();
            var debug = new BlockingCollection<string>();
            server.LineReceived += (s, e) => atServer.Add(e.Line);
            client.Debug += (s, e) => debug.Add(e.Message);
            ConnectBoth();

            server.Disconnect();
            // Once the server is gone, the client moves to Disconnected and then starts Connecting
            // on its own.
            Assert.Equal(enumConnectionState.Disconnected, Take(clientStates));
            Assert.Equal(enumConnectionState.Connecting, Take(clientStates));
            Take(debug); // an attempt while the server is down fails

            server.Connect();
            Assert.Equal(enumConnectionState.Connected, Take(clientStates));
            client.SendEncapsulated("again");
            Assert.Equal("again", Take(atServer));
        }

        [Fact]
        public void ServerOnAPortInUseReportsAndStaysDisconnected()
        {
            var debug = new BlockingCollection<string>();
            server.Debug += (s, e) => debug.Add(e.Message);
            // Another listener on the same port, on all addresses, makes the server's bind fail.
            var other = new TcpListener(IPAddress.Any, server.Settings.TcpServerSettings.LocalPort);
            other.Start();
            try
            {
                server.Connect();
                // The failure arrives as a Debug message.
                Take(debug);
                Assert.True(server.IsDisconnected);
            }
            finally
            {
                // The listener is stopped in finally so the port is freed even when an assert
                // fails.
                other.Stop();
            }
        }
    }
}
