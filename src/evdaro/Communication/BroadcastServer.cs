using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using evdaro.Assorted;
using evdaro.Communication.Packets;
using evdaro.Communication.Tcp;

namespace evdaro.Communication
{
    /// <summary>
    /// A TCP server on BroadcastServerSettings.LocalPort that advertises its port by UDP
    /// (a BroadcastServerInformation) every BroadcastUdpIntervalSeconds to BroadcastUdpHost:BroadcastUdpPort.
    /// It raises the received bytes as its own: Communication decodes them (it does so for all but a TcpServer).
    /// </summary>
    internal class BroadcastServer
    {
        /// <summary>
        /// The UDP sender of the advertisements.
        /// </summary>
        public Communication udp;

        private ISynchronizeInvoke synchronizationObject;
        private CommunicationSettings settings;
        private Server server;
        private Timer timer;

        private class Server : TcpServer
        {
            public Server(ISynchronizeInvoke synchronizationObject, CommunicationSettings settings)
                : base(synchronizationObject, settings, null)
            {
                // The base server then runs on BroadcastServerSettings, so it listens on the
                // LocalPort being advertised.
                serverSettings = settings.BroadcastServerSettings;
            }
        }

        public BroadcastServer(ISynchronizeInvoke synchronizationObject, CommunicationSettings settings)
        {
            this.synchronizationObject = synchronizationObject;
            this.settings = settings;
            server = new Server(synchronizationObject, settings);
            // Every event is re-raised with this as sender, so Communication does not see a
            // TcpServer and still decodes the received bytes itself.
            server.PortConnectionStateChanged += (s, e) => Events.OnEvent(PortConnectionStateChanged, this, e, synchronizationObject);
            server.ClientConnectionStateChanged += (s, e) => Events.OnEvent(ClientConnectionStateChanged, this, e, synchronizationObject);
            server.DebugOccured += (s, e) => Events.OnEvent(DebugOccured, this, e, synchronizationObject);
            server.LineSent += (s, e) => Events.OnEvent(LineSent, this, e, synchronizationObject);
            server.BytesReceived += (s, e) => Events.OnEvent(BytesReceived, this, e, synchronizationObject);
        }

        public event EventHandler<PortConnectionStateChangedEventArgs> PortConnectionStateChanged;
        public event EventHandler<ClientConnectionStateChangedEventArgs> ClientConnectionStateChanged;
        public event EventHandler<DebugOccuredEventArgs> DebugOccured;
        public event EventHandler<LineSentEventArgs> LineSent;
        public event EventHandler<BytesReceivedEventArgs> BytesReceived;

        /// <summary>
        /// Not raised here: Communication deserializes the received bytes itself.
        /// </summary>
        public event EventHandler<ObjectReceivedEventArgs> ObjectReceived;

        public List<TcpServerClient> ConnectedClients
        {
            get { return server.ConnectedClients; }
        }

        public void Open()
        {
            // The TCP listener opens before the first advertisement, so the advertised port
            // already accepts connections.
            server.Open();

            var s = settings.BroadcastServerSettings;
            udp = new Communication(synchronizationObject, CommunicationSettings.CreateUdpSender(s.BroadcastUdpHost, s.BroadcastUdpPort, false, false));
            // Communication.Send drops objects in None mode, so Binary is needed for
            // advertisements to go out at all.
            udp.Settings.SerializationMode = StreamSerializationModes.Binary;
            udp.Connect();
            // Due time 0 sends the first advertisement at once; the period is in milliseconds,
            // e.g. 5 seconds gives 5000. The callback runs on a thread-pool thread.
            timer = new Timer(_ => udp.Send(new BroadcastServerInformation { RemotePort = s.LocalPort }), null, 0, s.BroadcastUdpIntervalSeconds * 1000);
        }

        public void Close()
        {
            // The timer stops first, so no advertisement is sent on a disconnected UDP sender.
            if (timer != null) timer.Dispose();
            if (udp != null) udp.Disconnect();
            server.Close();
        }

        public void SendBytes(byte[] bytes)
        {
            server.SendBytes(bytes);
        }
    }
}
