/*
 * Settings for a TCP client that also listens for UDP broadcast advertisements; they add the UDP
 * port to the inherited TCP settings and put it first in both string forms.
 */
using evdaro.Communication.Tcp;

namespace evdaro.Communication.Broadcast
{
    /// <summary>
    /// Represents broadcast client settings.
    /// </summary>
    /// <seealso cref="T:evdaro.Communication.Tcp.TcpClientSettings" />
    public class BroadcastClientSettings : TcpClientSettings
    {
        /// <summary>
        /// UDP port that advertisements are received on; 10001 unless it is set.
        /// </summary>
        private int broadcastUdpPort = 10001;

        public int BroadcastUdpPort
        {
            get { return broadcastUdpPort; }
            set { broadcastUdpPort = value; }
        }

        public override string ToString()
        {
            return "Broadcast-Port " + broadcastUdpPort.ToString() + ", " + base.ToString();
        }

        public override string ToShortString()
        {
            return "Broadcast-Port " + broadcastUdpPort.ToString() + ", " + base.ToShortString();
        }
    }
}
