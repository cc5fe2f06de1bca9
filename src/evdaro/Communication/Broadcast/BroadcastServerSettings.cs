/*
 * Holds the settings of a broadcast server: the inherited TCP server settings plus a description
 * and the UDP broadcast host, port and interval in seconds, with defaults set on the fields and in
 * the constructor.
 */
using evdaro.Communication.Tcp;


namespace evdaro.Communication.Broadcast
{
    /// <summary>
    /// Klasse voor instellingen bij een Broadcast-server.
    /// </summary>
    public class BroadcastServerSettings : TcpServerSettings
    {
        #region UP Instellingen
        private string description = "";
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        #endregion

        #region UP Brodcast instellingen
        /// <summary>
        /// Defaults to the IPv4 limited broadcast address, which reaches every host on the local
        /// network segment.
        /// </summary>
        private string broadcastUdpHost = "255.255.255.255";
        public string BroadcastUdpHost
        {
            get { return broadcastUdpHost; }
            set { broadcastUdpHost = value; }
        }

        /// <summary>
        /// Defaults to 10001, next to the TCP default of 10002; nothing here checks the range.
        /// </summary>
        private int broadcastUdpPort = 10001;
        public int BroadcastUdpPort
        {
            get { return broadcastUdpPort; }
            set { broadcastUdpPort = value; }
        }

        /// <summary>
        /// Zero or negative values are accepted as they are.
        /// </summary>
        private int broadcastUdpIntervalSeconds = 5;
        public int BroadcastUdpIntervalSeconds
        {
            get { return broadcastUdpIntervalSeconds; }
            set { broadcastUdpIntervalSeconds = value; }
        }
        #endregion

        public BroadcastServerSettings()
        {
            // Runs after the base constructor, so this default replaces any inherited LocalPort
            // value.
            LocalPort = 10002;
        }

        public override string ToString()
        {
            return "Port " + LocalPort + ", Brodcast-Host " + broadcastUdpHost + ", Brodcast-Port " + BroadcastUdpPort + ", Brodcast-Interval " + BroadcastUdpIntervalSeconds + "s)";
        }

        public override string ToShortString()
        {
            return LocalPort.ToString() + ", " + broadcastUdpHost + ":" + BroadcastUdpPort.ToString();
        }

    } // end of class
} // end of namespace
