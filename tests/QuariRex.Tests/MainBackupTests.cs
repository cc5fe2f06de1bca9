using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using evdaro.Communication.MainBackup;
using evdaro.Competition;
using Xunit;

namespace QuariRex.Tests
{
    public class MainBackupTests
    {
        /// <summary>
        /// Reaches non-public instance methods by name; if one is renamed, GetMethod returns null
        /// and Invoke throws NullReferenceException.
        /// </summary>
        static void Call(MainBackupCommunication comm, string method)
        {
            typeof(MainBackupCommunication).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(comm, null);
        }

        [Fact]
        public void DatagramFromAnotherMachineIsReceivedOwnAndShortOnesIgnored()
        {
            var comm = new MainBackupCommunication(null, new MainBackupCommunicationSettings { InstanceName = "A" });
            var got = new List<DataReceivedEventArgs>();
            var two = new CountdownEvent(2);
            comm.DataReceived += (s, e) => { got.Add(e); two.Signal(); };
            comm.CurrentType = MainBackupTypes.Main;
            var time = Time.FromDateTime(DateTime.Now);
            try
            {
                using (var udp = new UdpClient())
                {
                    // The first datagram carries this machine's name and instance "A" and the
                    // second has too few fields, so both are dropped. Only the last two signal the
                    // countdown of 2.
                    foreach (var text in new[] { Environment.MachineName + "\tA\tMain\t" + time + "\tH\tmine", "short\tdatagram",
                        "OTHER\tB\tMain\t" + time + "\tH\tline\tmore", "OTHER\tB\tMain\t" + time + "\t@Point" })
                    {
                        var bytes = Encoding.UTF8.GetBytes(text);
                        // The datagrams go to the fixed port 9999 on loopback, which the
                        // communication is expected to listen on.
                        udp.Send(bytes, bytes.Length, "127.0.0.1", 9999);
                    }
                    Assert.True(two.Wait(3000));
                }
            }
            finally { Call(comm, "Disconnect"); }

            Assert.Equal(2, got.Count);
            var e0 = got[0];
            // Fields after the fifth stay in Line together with their tabs.
            Assert.Equal(new object[] { "OTHER", "B", MainBackupTypes.Main, time.Value, "H", "line\tmore" },
                new object[] { e0.MachineName, e0.InstanceName, e0.Type, e0.Timestamp.Value, e0.MessageHeader, e0.Line });
            // The "@Point" datagram has no fifth header field, so its header is null.
            Assert.Null(got[1].MessageHeader);
            Assert.Equal(MainBackupTypes.Backup, comm.CurrentType); // another main announced itself
        }

        [Fact]
        public void UnreadableAndEmptyDatagramsAreSkippedAndAMessageWithoutHeaderKeepsItsFields()
        {
            var comm = new MainBackupCommunication(null, new MainBackupCommunicationSettings { InstanceName = "A" });
            var got = new System.Collections.Concurrent.BlockingCollection<DataReceivedEventArgs>();
            comm.DataReceived += (s, e) => got.Add(e);
            var time = Time.FromDateTime(DateTime.Now);
            try
            {
                // The empty datagram and the "Relay" type are skipped. An empty header field gives
                // a null header, not an empty string.
                using (var udp = new UdpClient())
                    foreach (var text in new[] { "", "OTHER\tB\tRelay\t" + time + "\tline", "OTHER\tB\tMain\t" + time + "\t\tline\tmore" })
                    {
                        var bytes = Encoding.UTF8.GetBytes(text);
                        udp.Send(bytes, bytes.Length, "127.0.0.1", 9999);
                    }
                // The first event taken must be the Main datagram, which shows that the two before
                // it raised nothing.
                Assert.True(got.TryTake(out var e, 3000));
                Assert.Equal(new object[] { MainBackupTypes.Main, null, "line\tmore" }, new object[] { e.Type, e.MessageHeader, e.Line });
            }
            finally { Call(comm, "Disconnect"); }
        }

        [Fact]
        public void SwitchAndDeactivateChangeTheType()
        {
            // Type switching is driven by calling the private methods directly, with no datagram
            // involved.
            var settings = new MainBackupCommunicationSettings { Enabled = false };
            var comm = new MainBackupCommunication(null, settings);
            var types = new List<MainBackupTypes>();
            comm.TypeChanged += (s, e) => types.Add(e.Type);
            Call(comm, "SwitchType");
            Call(comm, "SwitchType");
            Call(comm, "DeactivateBackupMode");
            // settings.Type follows the current type.
            Assert.Equal(MainBackupTypes.None, settings.Type);
            Call(comm, "DeactivateBackupMode");
            // From None, DeactivateBackupMode moves to Backup rather than staying at None.
            Assert.Equal(new[] { MainBackupTypes.Main, MainBackupTypes.Backup, MainBackupTypes.None, MainBackupTypes.Backup }, types.ToArray());
            Assert.Equal(MainBackupTypes.Backup, comm.CurrentType);
        }
    }
}
