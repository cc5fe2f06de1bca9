using System;

namespace evdaro.Communication.Packets
{
    /// <summary>
    /// Sent every second when Communication.ContinouosPings is on.
    /// </summary>
    [Serializable]
    public class Ping
    {
    }

    /// <summary>
    /// A BroadcastServer's advertisement: the TCP port to connect to.
    /// </summary>
    [Serializable]
    public class BroadcastServerInformation
    {
        public int RemotePort { get; set; }
    }
}
