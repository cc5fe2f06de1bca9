using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using evdaro.Communication;
using evdaro.NetworkCommunication;
using evdaro.UserInterface;
using evdaro.UserInterfaces;
using Xunit;

namespace QuariRex.Tests
{
    using Communication = evdaro.Communication.Communication;

    // The settings model of evdaro.Communication, its WinForms editors and MultipleCommunication.
    public class CommunicationSettingsTests
    {
        /// <summary>
        /// Serializing again after a round trip and comparing the text catches any property that is
        /// lost on load.
        /// </summary>
        static string Xml(CommunicationSettings s)
        {
            var w = new StringWriter();
            new XmlSerializer(typeof(CommunicationSettings)).Serialize(w, s);
            return w.ToString();
        }

        [Fact]
        public void EachFactoryDescribesItsSettingsAndSurvivesXml()
        {
            var made = new[]
            {
                CommunicationSettings.CreateSerial("/dev/ttyS0", 2400, false),
                CommunicationSettings.CreateTcpClient("127.0.0.1", 9101, false),
                CommunicationSettings.CreateTcpServer(9101, true),
                CommunicationSettings.CreateUdpSender("127.0.0.1", 4444, false, false),
                CommunicationSettings.CreateUdpReceiver(4444, true, false),
                CommunicationSettings.CreateBroadcastServer("127.0.0.1", 10001, 10002),
                CommunicationSettings.CreateBroadcastClient(10001),
            };
            // Description adds a prefix to the long and short strings; the compact string ignores
            // it.
            made[1].Description = "Exchange";
            // Disabled settings are marked "DISABLED" only in the long string.
            made[3].Enabled = false;
            var expected = new[]
            {
                new[] { "Serial (/dev/ttyS0,2400,None,8,None,One)", "Serial (/dev/ttyS0)", "/dev/ttyS0" },
                new[] { "Exchange - TcpClient (127.0.0.1, Port 9101)", "TcpClient (Exchange - 127.0.0.1:9101)", "127.0.0.1:9101" },
                new[] { "TcpServer (Port 9101 / Binary serialized)", "TcpServer (9101 / Binary serialized)", "9101" },
                new[] { "DISABLED UdpSender (127.0.0.1:4444)", "UdpSender (127.0.0.1:4444)", "127.0.0.1:4444" },
                new[] { "UdpReceiver (All,Port 4444)", "UdpReceiver (4444)", "4444" },
            };
            for (int i = 0; i < made.Length; i++)
            {
                var loaded = (CommunicationSettings)new XmlSerializer(typeof(CommunicationSettings)).Deserialize(new StringReader(Xml(made[i])));
                Assert.Equal(Xml(made[i]), Xml(loaded));
                Assert.Equal(made[i].ToString(), loaded.ToString());
                // The two broadcast factories have no row in the table; only their XML round trip
                // is checked, plus one string below.
                if (i < expected.Length)
                    Assert.Equal(expected[i], new[] { loaded.ToString(), loaded.ToShortString(), loaded.ToCompactString() });
            }
            Assert.Equal("BroadcastClient (Broadcast-Port 10001, :4445 / Binary serialized)", made[6].ToShortString());
            Assert.Equal("Serial (UTF8, /dev/ttyS0, 2400)", made[0].GetOverview());
        }

        [Fact]
        public void EveryEncodingOfferedInThePropertyGridIsTheOneAPortUses()
        {
            // Every other name must parse to a code page other than 65001, so none of them
            // silently ends up as UTF-8.
            foreach (string name in new EncodingConverter().GetStandardValues(null).Cast<string>().Except(new[] { "UTF8", "Default" }))
            {
                var port = new Communication(new CommunicationSettings { Encoding = name });
                Assert.NotEqual(65001, port.Settings.encodingParsed.CodePage);
            }
        }

        static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        [Fact]
        public void WinFormsEditorShowsSettingsAndWritesBackLayerAndField()
        {
            using (var editor = new CommunicationSettingsControl())
            {
                var settings = CommunicationSettings.CreateTcpServer(9101, false);
                editor.SetCommunicationSettings(settings);
                var layer = Find<ComboBox>(editor, "comBoxLayer");
                // TcpServer sits at index 2 of the layer list.
                Assert.Equal(2, layer.SelectedIndex);
                Assert.Equal("9101", Find<TextBox>(editor, "txtTcpServerPort").Text);

                // Setting the same settings twice must not duplicate the serial port entries.
                editor.SetCommunicationSettings(settings);
                Assert.Equal(SerialPort.GetPortNames().Length, Find<ComboBox>(editor, "comboBoxSerialPort").Items.Count);

                // Index 6 is Broadcast Client.
                layer.SelectedIndex = 6;
                Assert.Equal("Broadcast Client", layer.Text);
                Find<TextBox>(editor, "txtBroadcastClientReceiveSendPortUdp").Text = "10005";
                // Edits go straight into the object that was passed in, and the same instance
                // comes back.
                Assert.Same(settings, editor.GetCommunicationSettings());
                Assert.Equal(CommunicationSettings.enumLayer.BroadcastClient, settings.Layer);
                Assert.Equal(10005, settings.BroadcastClientSettings.BroadcastUdpPort);
            }
        }

        [Fact]
        public void WinFormsEditorWithoutSettingsSavesNothing()
        {
            using (var editor = new CommunicationSettingsControl())
            {
                // With no settings, changing the layer must not create any.
                editor.SetCommunicationSettings(null);
                Find<ComboBox>(editor, "comBoxLayer").SelectedIndex = 1;
                Assert.Null(editor.GetCommunicationSettings());
            }
        }

        [Fact]
        public void CollectionDialogFollowsTheSelectionAfterAChangeReportedWithoutOne()
        {
            var first = CommunicationSettings.CreateTcpServer(9101, false);
            var second = CommunicationSettings.CreateSerial("/dev/ttyS0", 2400, false);
            using (var dialog = new CommunicationSettingsCollection(new[] { first, second }))
            {
                dialog.Show();
                var editor = Find<CommunicationSettingsControl>(dialog, "cssc");
                // A change reported while nothing is selected must not stop the editor from
                // following a later selection.
                editor.OnPropertyChanged();
                Find<ListBox>(dialog, "serverListBox").SelectedIndex = 1;
                Assert.Same(second, editor.GetCommunicationSettings());
                dialog.Close();
            }
        }

        [Fact]
        public void CollectionDialogAddsAndRemovesEntries()
        {
            var first = CommunicationSettings.CreateTcpServer(9101, false);
            var second = CommunicationSettings.CreateSerial("/dev/ttyS0", 2400, false);
            using (var dialog = new CommunicationSettingsCollection(new[] { first, second }))
            {
                dialog.Show();
                var list = Find<ListBox>(dialog, "serverListBox");
                Assert.Equal(2, list.Items.Count);

                Find<Button>(dialog, "dsmPlus").PerformClick();
                Assert.Equal(3, list.Items.Count);
                // A new entry is appended and selected.
                Assert.Equal(2, list.SelectedIndex);

                list.SelectedIndex = 0;
                Find<Button>(dialog, "dsmMinus").PerformClick();
                var left = dialog.GetCommunicationSettings();
                Assert.Equal(2, left.Length);
                Assert.Same(second, left[0]);
                // Removing the first entry leaves the second, followed by the added entry, whose
                // layer is Serial.
                Assert.Equal(CommunicationSettings.enumLayer.Serial, left[1].Layer);
                dialog.Close();
            }
        }

        /// <summary>
        /// Same bind-and-release approach as above, so each server gets a port that was free a
        /// moment ago.
        /// </summary>
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void EditSettingsShowsOnePortAndSeveral()
        {
            var group = new MultipleCommunication<Communication, CommunicationSettings>(new[]
                { CommunicationSettings.CreateTcpServer(9101, false), CommunicationSettings.CreateTcpClient("127.0.0.1", 9101, false) });
            // One object gives a grid with SelectedObject; an array gives SelectedObjects.
            using (var one = new EditSettings("Exchange", group.Ports[0].Settings))
            using (var several = new EditSettings("Ports", group.GetSettings()))
            {
                one.Show();
                several.Show();
                Assert.Equal("Exchange", one.Text);
                var grid = one.Controls.OfType<PropertyGrid>().Single();
                Assert.Same(group.Ports[0].Settings, grid.SelectedObject);
                var root = grid.SelectedGridItem;
                while (root.Parent != null) root = root.Parent;
                var items = root.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>()).ToList();
                // A TCP server's grid also lists the serial settings, so every layer's group is
                // shown, not only the chosen one.
                Assert.Contains(items, g => g.Label == "TCP server settings");
                Assert.Contains(items, g => g.Label == "Serial settings");
                Assert.Equal(group.Ports.Select(p => p.Settings), several.Controls.OfType<PropertyGrid>().Single().SelectedObjects);
                one.Close();
                several.Close();
            }
        }

        [Fact]
        public void MultipleCommunicationConnectsAllReportsOneStateAndDisconnectsAll()
        {
            int a = FreePort(), b = FreePort();
            // Two servers, plus one client for each, four ports in all.
            var group = new MultipleCommunication<Communication, CommunicationSettings>(new[]
            {
                CommunicationSettings.CreateTcpServer(a, false), CommunicationSettings.CreateTcpServer(b, false),
                CommunicationSettings.CreateTcpClient("127.0.0.1", a, false), CommunicationSettings.CreateTcpClient("127.0.0.1", b, false),
            });
            int changes = 0;
            group.PortConnectionStateChanged += (s, e) => Interlocked.Increment(ref changes);
            try
            {
                Assert.Equal(enumConnectionState.Disconnected, group.ConnectionState);
                group.Connect();
                Assert.True(SpinWait.SpinUntil(() => group.ConnectionState == enumConnectionState.Connected, 5000));
                Assert.True(SpinWait.SpinUntil(() => group.Ports[0].ConnectedClientsCount == 1 && group.Ports[1].ConnectedClientsCount == 1, 5000));
                // Each port reports its own changes, so four ports connecting give at least four.
                Assert.True(changes >= 4);

                group.Ports[0].Disconnect();
                // One port down takes the group out of Connected, and it reports Connecting rather
                // than Disconnected.
                Assert.Equal(enumConnectionState.Connecting, group.ConnectionState);
            }
            finally
            {
                group.Disconnect();
            }
            Assert.True(SpinWait.SpinUntil(() => group.ConnectionState == enumConnectionState.Disconnected, 5000));
            // All four ports count as disconnected after the group's Disconnect.
            Assert.Equal(4, group.CountDisconnected);
        }
    }
}
