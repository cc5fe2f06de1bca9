using System.ComponentModel;
using System.Threading;
using evdaro.Communication.Packets;
using evdaro.Communication.Tcp;

namespace evdaro.Communication
{
    /// <summary>
    /// A TCP server on BroadcastServerSettings.LocalPort that advertises its port by UDP
    /// (a BroadcastServerInformation) every BroadcastUdpIntervalSeconds to BroadcastUdpHost:BroadcastUdpPort.
    /// </summary>
    internal class BroadcastServer : TcpServer
    {
        /// <summary>
        /// The UDP sender of the advertisements.
        /// </summary>
        public Communication udp;

        private Timer timer;

        public BroadcastServer(ISynchronizeInvoke synchronizationObject, CommunicationSettings settings)
            : base(synchronizationObject, settings, null)
        {
            serverSettings = settings.BroadcastServerSettings;
        }

        public override void Open()
        {
            base.Open();

            var s = settings.BroadcastServerSettings;
            udp = new Communication(synchronizationObject, CommunicationSettings.CreateUdpSender(s.BroadcastUdpHost, s.BroadcastUdpPort, false, false));
            udp.Settings.SerializationMode = StreamSerializationModes.Binary;
            udp.Connect();
            timer = new Timer(_ => udp.Send(new BroadcastServerInformation { RemotePort = s.LocalPort }), null, 0, s.BroadcastUdpIntervalSeconds * 1000);
        }

        public override void Close()
        {
            if (timer != null) timer.Dispose();
            if (udp != null) udp.Disconnect();
            base.Close();
        }
    }
}
