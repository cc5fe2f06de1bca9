using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using evdaro.Communication;
using evdaro.NetworkCommunication;
using Xunit;

namespace QuariRex.Tests
{
    using Communication = evdaro.Communication.Communication;

    // A BroadcastServer port advertising by UDP to 127.0.0.1 and a BroadcastClient port that finds it (free ports).
    public class BroadcastCommunicationTests : IDisposable
    {
        Communication server, client;

        static T Take<T>(BlockingCollection<T> c)
        {
            // Waits up to 7 seconds and fails with a message instead of hanging the run.
            Assert.True(c.TryTake(out T item, 7000), "nothing arrived");
            return item;
        }

        /// <summary>
        /// xUnit calls this after the test, so both ports are closed even when an assertion fails.
        /// </summary>
        public void Dispose()
        {
            client?.Disconnect();
            server?.Disconnect();
        }

        [Fact]
        public void ClientFindsTheAdvertisedServerConnectsAndLinesGoBothWays()
        {
            // Binding to port 0 and releasing it yields a port that was free a moment ago.
            var udp = new UdpClient(0);
            int udpPort = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            udp.Close();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int tcpPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var serverSettings = CommunicationSettings.CreateBroadcastServer("127.0.0.1", udpPort, tcpPort);
            var clientSettings = CommunicationSettings.CreateBroadcastClient(udpPort);
            // No serialization, so plain text lines travel between the two ports.
            serverSettings.SerializationMode = clientSettings.SerializationMode = StreamSerializationModes.None;
            server = new Communication(serverSettings);
            client = new Communication(clientSettings);
            var states = new BlockingCollection<enumConnectionState>();
            var adverts = new BlockingCollection<BroadcastAdvertisementReceivedEventArgs>();
            var atServer = new BlockingCollection<string>();
            var atClient = new BlockingCollection<string>();
            client.PortConnectionStateChanged += (s, e) => states.Add(e.ConnectionState);
            client.BroadcastAdvertisementReceived += (s, e) => adverts.Add(e);
            client.LineReceived += (s, e) => atClient.Add(e.Line);
            server.LineReceived += (s, e) => atServer.Add(e.Line);

            client.Connect();
            // The client stays Connecting until some server advertises.
            Assert.Equal(enumConnectionState.Connecting, Take(states));
            server.Connect();
            var advert = Take(adverts);
            Assert.Equal("127.0.0.1", advert.RemoteHost);
            // The advert carries the TCP port the client then connects to, not the UDP port.
            Assert.Equal(tcpPort, advert.RemotePort);
            Assert.Equal(enumConnectionState.Connected, Take(states));
            // The client's Connected state does not show that the server has accepted, so this is
            // polled separately.
            Assert.True(SpinWait.SpinUntil(() => server.ConnectedClientsCount == 1, 5000));

            server.SendEncapsulated("Start 5");
            Assert.Equal("Start 5", Take(atClient));
            client.SendEncapsulated("Ziel 5");
            Assert.Equal("Ziel 5", Take(atServer));
            // Offset 1 and count 8 skip both brackets and send "Start 6\r"; the \r ends the line.
            server.SendBytes(System.Text.Encoding.UTF8.GetBytes("[Start 6\r]"), 1, 8);
            Assert.Equal("Start 6", Take(atClient));
        }
    }
}
