using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using evdaro.Communication;
using evdaro.NetworkCommunication;
using Xunit;

namespace QuariRex.Tests
{
    using Communication = evdaro.Communication.Communication;

    // The Serial layer of evdaro.Communication on one end of a socat pseudo-terminal pair (the start clock's 2400 baud).
    public class SerialTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "quarirex-serial-" + Guid.NewGuid().ToString("N"));
        readonly string portA, portB;
        readonly Process socat;
        Communication port;

        public SerialTests()
        {
            Directory.CreateDirectory(dir);
            portA = Path.Combine(dir, "ttyA");
            portB = Path.Combine(dir, "ttyB");
            // socat links two pseudo-terminals at these paths. raw,echo=0 passes bytes unchanged
            // and echoes nothing back.
            socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={portA} pty,raw,echo=0,link={portB}") { UseShellExecute = false });
            // socat makes the links after it starts, so the test waits up to 5 s for both.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(portA) && File.Exists(portB), 5000), "socat made no ptys");
        }

        public void Dispose()
        {
            // port stays null if a test failed before creating it.
            port?.Disconnect();
            // socat is stopped and waited for before the directory holding its links is deleted.
            if (!socat.HasExited) socat.Kill();
            socat.WaitForExit(5000);
            Directory.Delete(dir, true);
        }

        static T Take<T>(BlockingCollection<T> c)
        {
            // The 5 s limit turns a missing event into a failure instead of a hang.
            Assert.True(c.TryTake(out T item, 5000), "nothing arrived");
            return item;
        }

        [Fact]
        public void LinesGoBothWaysOverTheSerialLine()
        {
            var states = new BlockingCollection<enumConnectionState>();
            var received = new BlockingCollection<string>();
            var sent = new BlockingCollection<string>();
            // Mono's FileStream would send its read buffer back on a later write: one stream per direction.
            using (var other = new FileStream(portB, FileMode.Open, FileAccess.Read, FileShare.Write))
            using (var otherWrite = new FileStream(portB, FileMode.Open, FileAccess.Write, FileShare.Read))
            {
                port = new Communication(CommunicationSettings.CreateSerial(portA, 2400, false));
                port.PortConnectionStateChanged += (s, e) => states.Add(e.ConnectionState);
                port.LineReceived += (s, e) => received.Add(e.Line);
                port.LineSent += (s, e) => sent.Add(e.Line);

                port.Connect();
                Assert.Equal(enumConnectionState.Connected, Take(states));

                port.SendEncapsulated("Start 7");
                // LineSent reports the line with its "\r" terminator. Received lines come without
                // it.
                Assert.Equal("Start 7\r", Take(sent));
                // "Start 7\r" is eight bytes.
                Assert.Equal("Start 7\r", ReadAtLeast(other, 8));
                port.SendEncapsulatedSynchronous("Ziel 7");
                Assert.Equal("Ziel 7\r", Take(sent));
                Assert.Equal("Ziel 7\r", ReadAtLeast(other, 7));

                otherWrite.Write(Encoding.UTF8.GetBytes("Zeit 12\r"), 0, 8);
                otherWrite.Flush();
                Assert.Equal("Zeit 12", Take(received));

                port.Disconnect();
                Assert.Equal(enumConnectionState.Disconnected, Take(states));
                Assert.False(port.IsConnected);
            }
        }

        static string ReadAtLeast(Stream s, int count)
        {
            var text = new StringBuilder();
            var buffer = new byte[64];
            while (text.Length < count)
            {
                // The read runs on a task so a blocked pty read can time out; that task keeps
                // blocking after a failure. It can return more than count characters.
                var read = Task.Run(() => s.Read(buffer, 0, buffer.Length));
                Assert.True(read.Wait(5000), "the other end got nothing");
                text.Append(Encoding.UTF8.GetString(buffer, 0, read.Result));
            }
            return text.ToString();
        }

        [Fact]
        public void AMissingPortIsReportedAndStaysDisconnected()
        {
            var debug = new BlockingCollection<string>();
            port = new Communication(CommunicationSettings.CreateSerial(Path.Combine(dir, "ttyMissing"), 2400, false));
            port.Debug += (s, e) => debug.Add(e.Message);

            // Connect does not throw for a missing port. It reports through Debug and the state
            // stays Disconnected.
            port.Connect();
            Assert.StartsWith("Error on connecting: ", Take(debug));
            Assert.Equal(enumConnectionState.Disconnected, port.ConnectionState);
        }
    }
}
