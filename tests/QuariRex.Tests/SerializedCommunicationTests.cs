using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using evdaro.Communication;
using evdaro.Competition;
using Xunit;

namespace QuariRex.Tests
{
    using Communication = evdaro.Communication.Communication;

    // Serialized .NET objects between a TcpServer port and a TcpClient port of evdaro.Communication on
    // 127.0.0.1 (a free port), and data fed to a port by hand.
    public class SerializedCommunicationTests : IDisposable
    {
        Communication server, client;
        readonly BlockingCollection<object> objects = new BlockingCollection<object>();

        // the factories' "use stream serialization"; mode null keeps what they set
        void ConnectBoth(StreamSerializationModes? mode = null)
        {
            // Port 0 lets the system pick a free port; the listener is stopped again so the server
            // can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            server = new Communication(CommunicationSettings.CreateTcpServer(port, true));
            client = new Communication(CommunicationSettings.CreateTcpClient("127.0.0.1", port, true));
            // Both ends get the same mode before Connect; the Theory runs each test once per mode.
            if (mode != null) server.Settings.SerializationMode = client.Settings.SerializationMode = mode.Value;
            server.Connect();
            client.Connect();
            // Connecting can finish after Connect returns, so this waits up to 5 s for the client
            // and for the one client the server accepted.
            Assert.True(SpinWait.SpinUntil(() => client.IsConnected && server.ConnectedClientsCount == 1, 5000));
        }

        static T Take<T>(BlockingCollection<T> c)
        {
            // A 5 s timeout makes a lost message fail the test instead of hanging it.
            Assert.True(c.TryTake(out T item, 5000), "nothing arrived");
            return item;
        }

        public void Dispose()
        {
            // The null checks are needed because a test that never calls ConnectBoth leaves both
            // fields null.
            client?.Disconnect();
            server?.Disconnect();
        }

        [Theory]
        [InlineData(StreamSerializationModes.Binary)]
        [InlineData(StreamSerializationModes.Json)]
        public void ObjectsSentBackToBackArriveAsTwoEqualObjects(StreamSerializationModes mode)
        {
            ConnectBoth(mode);
            client.ObjectReceived += (s, e) => objects.Add(e.Object);

            // Two objects go out with nothing between them, so the receiver must cut the stream at
            // the delimiter; the negative value also has to survive.
            server.Send(new Time(123456));
            server.Send(new Time(-7));
            Assert.Equal(123456, ((Time)Take(objects)).Value);
            Assert.Equal(-7, ((Time)Take(objects)).Value);
        }

        [Fact]
        public void CorruptObjectIsReportedAndTheNextOneArrives()
        {
            var errors = new BlockingCollection<Exception>();
            ConnectBoth();
            server.DeserializationException += (s, e) => errors.Add(e.Exception);
            server.ObjectReceived += (s, e) => objects.Add(e.Object);
            client.DeserializationException += (s, e) => errors.Add(e.Exception);
            // Three bytes that form no object, closed by the delimiter so the receiver takes them
            // as one complete frame.
            var garbage = new byte[] { 9, 9, 9 }.Concat(Communication.Delimiter).ToArray();

            client.SendBytes(garbage);
            client.Send(new Time(42));
            // The error for the garbage comes first. The good object after it shows that reading
            // goes on past the next delimiter.
            Assert.NotNull(Take(errors));
            Assert.Equal(42, ((Time)Take(objects)).Value);

            // the client's processor was made when it sent: it reports corrupt data too
            server.SendBytes(garbage);
            Assert.NotNull(Take(errors));
        }

        [Serializable]
        public class Foreign { public int Value; }

        [Theory]
        [InlineData(StreamSerializationModes.Binary)]
        [InlineData(StreamSerializationModes.Json)]
        public void ObjectOfAForeignTypeIsRefusedAndReported(StreamSerializationModes mode)
        {
            var errors = new BlockingCollection<Exception>();
            ConnectBoth(mode);
            server.DeserializationException += (s, e) => errors.Add(e.Exception);
            server.ObjectReceived += (s, e) => objects.Add(e.Object);

            // Foreign belongs to the test assembly. The receiver reports it as an error and still
            // delivers the next object.
            client.Send(new Foreign { Value = 1 });
            client.Send(new Time(2));
            Assert.NotNull(Take(errors));
            Assert.Equal(2, ((Time)Take(objects)).Value);
        }

        [Theory]
        [InlineData(StreamSerializationModes.Binary)]
        [InlineData(StreamSerializationModes.Json)]
        public void ServerSideClientThatSentFirstReportsCorruptData(StreamSerializationModes mode)
        {
            var errors = new BlockingCollection<Exception>();
            ConnectBoth(mode);
            server.DeserializationException += (s, e) => errors.Add(e.Exception);

            // The server-side client sends before it has received anything. The bad frame that
            // follows must still reach the server's DeserializationException.
            server.ConnectedClients[0].Send(new Time(1));
            // An opening brace followed by a stray byte, closed by the delimiter.
            client.SendBytes(new byte[] { (byte)'{', 9 }.Concat(Communication.Delimiter).ToArray());
            Assert.NotNull(Take(errors));
        }

        [Fact]
        public void FedTextGivesLinesAndALoadedFileGivesObjects()
        {
            var lines = new List<string>();
            var port = new Communication(new CommunicationSettings());
            port.LineReceived += (s, e) => lines.Add(e.Line);
            port.Feed("Start 1\rStart");
            port.Feed(" 2\r");
            Assert.Equal(new[] { "Start 1", "Start 2" }, lines);

            string file = Path.GetTempFileName();
            using (var fs = File.Create(file))
                foreach (int value in new[] { 1, 2 })
                {
                    new BinaryFormatter().Serialize(fs, new Time(value));
                    fs.Write(Communication.Delimiter, 0, Communication.Delimiter.Length);
                }
            port = new Communication(new CommunicationSettings { SerializationMode = StreamSerializationModes.Binary });
            port.ObjectReceived += (s, e) => objects.Add(e.Object);
            port.LoadFromFile(file);
            File.Delete(file);
            Assert.Equal(new[] { 1, 2 }, objects.Select(o => ((Time)o).Value));
        }

        [Fact]
        public void ContinuousPingsReachTheOtherSide()
        {
            ConnectBoth();
            server.ObjectReceived += (s, e) => objects.Add(e.Object);

            client.ContinouosPings = true;
            Assert.IsType<evdaro.Communication.Packets.Ping>(Take(objects));
            client.ContinouosPings = false;
            Assert.False(client.ContinouosPings);
        }
    }
}
