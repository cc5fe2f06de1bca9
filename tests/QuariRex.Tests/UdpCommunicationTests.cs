using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using evdaro.Communication;
using evdaro.Communication.Udp;
using evdaro.Competition;
using Xunit;

namespace QuariRex.Tests
{
    using Communication = evdaro.Communication.Communication;

    // A UdpSender port and a UdpReceiver port of evdaro.Communication on 127.0.0.1, a free port.
    public class UdpCommunicationTests : IDisposable
    {
        readonly int port;
        readonly Communication receiver, sender;
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        readonly BlockingCollection<byte[]> bytes = new BlockingCollection<byte[]>();

        public UdpCommunicationTests()
        {
            // Binding to port 0 yields a free UDP port; the client is disposed again before the
            // receiver binds it.
            using (var u = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                port = ((IPEndPoint)u.Client.LocalEndPoint).Port;

            receiver = new Communication(CommunicationSettings.CreateUdpReceiver(port, false, false));
            sender = new Communication(CommunicationSettings.CreateUdpSender("127.0.0.1", port, false, false));
            receiver.LineReceived += (s, e) => lines.Add(e.Line);
            receiver.BytesReceived += (s, e) => bytes.Add(e.Bytes);
        }

        public void Dispose()
        {
            sender.Disconnect();
            receiver.Disconnect();
        }

        static T Take<T>(BlockingCollection<T> c)
        {
            Assert.True(c.TryTake(out T item, 5000), "nothing arrived");
            return item;
        }

        void ConnectBoth()
        {
            receiver.Connect();
            sender.Connect();
            Assert.True(receiver.IsConnected);
            Assert.True(sender.IsConnected);
        }

        [Fact]
        public void SenderLinesAndBytesArriveAtTheReceiverWhichNamesTheSender()
        {
            ConnectBoth();

            sender.SendEncapsulated("Start 7 Ä");
            // With these settings a line goes out with only "\r" at its end and no start byte.
            Assert.Equal(Encoding.UTF8.GetBytes("Start 7 Ä\r"), Take(bytes));
            Assert.Equal("Start 7 Ä", Take(lines));
            var from = (IPEndPoint)receiver.LastReceivedUdpEndpoint;
            Assert.Equal(IPAddress.Loopback, from.Address);
            // The sender uses its own port, not the receiver's listening port.
            Assert.NotEqual(port, from.Port);

            sender.SendBytes(new byte[] { 0, 1, 254, 255 });
            Assert.Equal(new byte[] { 0, 1, 254, 255 }, Take(bytes));
        }

        [Fact]
        public void ReceiverAnswersTheLastSenderOnceOnItsListeningPort()
        {
            var sent = new BlockingCollection<string>();
            receiver.LineSent += (s, e) => sent.Add(e.Line);
            ConnectBoth();
            sender.SendEncapsulated("ping");
            Assert.Equal("ping", Take(lines));
            Take(bytes);

            // the answer goes to the sender's host at the listening port: on this one machine the
            // only socket there is the receiver itself, so the answer comes back to it
            receiver.SendBytes(Encoding.UTF8.GetBytes("pong\r"), ((IPEndPoint)receiver.LastReceivedUdpEndpoint).Address.ToString());
            Assert.Equal("pong", Take(lines));
            Assert.Equal("pong\r", Take(sent));
            Assert.Empty(sent); // Communication raises it; the layer does not raise it again
        }

        [Fact]
        public void ReceiverKeepsOnlyItsRemoteHostAndEndsEachPacketAsALine()
        {
            receiver.Settings.UdpReceiveSettings.RemoteHostOnly = "127.0.0.2";
            receiver.Settings.UdpReceiveSettings.AppendLineEndOnNewPacket = true;
            receiver.Connect();

            foreach (var from in new[] { "127.0.0.1", "127.0.0.2" })
                using (var u = new UdpClient(new IPEndPoint(IPAddress.Parse(from), 0)))
                    u.Send(Encoding.UTF8.GetBytes("Ziel 7"), 6, new IPEndPoint(IPAddress.Loopback, port));
            // The datagram carries no line end; AppendLineEndOnNewPacket is what turns it into a
            // line.
            Assert.Equal("Ziel 7", Take(lines));
            Assert.Equal("127.0.0.2", ((IPEndPoint)receiver.LastReceivedUdpEndpoint).Address.ToString());
            Assert.Empty(lines);
        }

        [Fact]
        public void ReceiverGoesOnAfterAnEmptyPacketAndEndsEachPacketWithTheWholeLineEnd()
        {
            receiver.Settings.LineEndDelimiter = new[] { 13, 10 };
            receiver.Settings.UdpReceiveSettings.AppendLineEndOnNewPacket = true;
            // The new LineEndDelimiter is applied through ApplySettings before Connect.
            receiver.ApplySettings();
            receiver.Connect();

            using (var u = new UdpClient())
            {
                // A zero-length datagram must not stop the receiving.
                u.Send(new byte[0], 0, new IPEndPoint(IPAddress.Loopback, port));
                u.Send(Encoding.UTF8.GetBytes("Ziel 7"), 6, new IPEndPoint(IPAddress.Loopback, port));
            }
            // The appended line end is the whole delimiter, 13 and 10, not just its first byte.
            Assert.Equal(Encoding.UTF8.GetBytes("Ziel 7\r\n"), Take(bytes));
            Assert.Equal("Ziel 7", Take(lines));
        }

        [Fact]
        public void BinaryReceiverTakesOnlyTheProgramsTypes()
        {
            var objects = new BlockingCollection<object>();
            receiver.Settings.SerializationMode = sender.Settings.SerializationMode = StreamSerializationModes.Binary;
            receiver.ObjectReceived += (s, e) => objects.Add(e.Object);
            ConnectBoth();

            // Foreign is dropped and only the Time arrives.
            sender.Send(new SerializedCommunicationTests.Foreign { Value = 1 });
            sender.Send(new Time(2));
            Assert.Equal(2, ((Time)Take(objects)).Value);
        }

        [Fact]
        public void ReceiverSendsPartOfABufferToItsRemoteHost()
        {
            // With a remote host set, SendBytes needs no address. The data goes to that host's
            // listening port, which on this machine is the receiver itself.
            receiver.Settings.UdpReceiveSettings.RemoteHostOnly = "127.0.0.1";
            receiver.Connect();
            // Offset 1 and count 5 send "pong\r" out of "[pong\r]".
            receiver.SendBytes(Encoding.UTF8.GetBytes("[pong\r]"), 1, 5);
            Assert.Equal("pong", Take(lines));
        }

        [Fact]
        public void SenderLayerConnectsAgainAfterADisconnect()
        {
            // The send layer is used on its own, with the sender's settings.
            var layer = new UdpSend(null, sender.Settings);
            receiver.Connect();
            layer.Connect();
            layer.Disconnect();
            // Connect must work again after a Disconnect.
            layer.Connect();
            layer.Send(Encoding.UTF8.GetBytes("again\r"));
            Assert.Equal("again", Take(lines));
            layer.Disconnect();
        }

        [Fact]
        public void ReceiverOnAnImpossiblePortReportsAndStaysDisconnected()
        {
            var debug = new BlockingCollection<string>();
            receiver.Debug += (s, e) => debug.Add(e.Message);
            // 70000 is above 65535, the largest UDP port number, so binding fails.
            receiver.Settings.UdpReceiveSettings.ListeningPort = 70000;
            receiver.Connect();
            Assert.StartsWith("Error on Connecting: ", Take(debug));
            Assert.True(receiver.IsDisconnected);
        }
    }
}
