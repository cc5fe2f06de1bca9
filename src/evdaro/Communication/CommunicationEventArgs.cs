using System;
using System.Windows;
using evdaro.Communication;
using evdaro.Communication.Serial;
using evdaro.Communication.Tcp;
using evdaro.Communication.Udp;
using evdaro.Communication.Broadcast;
using evdaro.Communication.Packets;
using evdaro.NetworkCommunication;
using System.Security.Policy;

namespace evdaro.Communication
{
    /// <summary>
    /// Raised when the connection state changed
    /// </summary>
    public class PortConnectionStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// New state of the connection of Port.
        /// </summary>
        public enumConnectionState ConnectionState { get; set; }

        public Communication Port { get; set; }
    }

    /// <summary>
    /// Raised when an additional TCP client connects or disconnects.
    /// </summary>
    public class ClientConnectionStateChangedEventArgs : EventArgs
    {
        public enumConnectionState ConnectionState { get; set; }

        public int ConnectedClients { get; set; }

        /// <summary>
        /// The server-side client whose connection changed; ConnectedClients carries the client
        /// count alongside it.
        /// </summary>
        public TcpServerClient Client { get; set; }

        public Communication Port { get; set; }

    }

    /// <summary>
    /// Raised when a new line has been received.
    /// </summary>
    public class LineReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// The bytes of the line
        /// </summary>
        public byte[] Bytes { get; set; }

        /// <summary>
        /// The line as a string
        /// </summary>
        public string Line { get; set; }

        /// <summary>
        /// The server-side client this line came from, for ports that serve several TCP clients.
        /// </summary>
        public TcpServerClient TcpServerClient { get; set; }

    }

    /// <summary>
    /// Raised when data has been received.
    /// </summary>
    public class BytesReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// The bytes received
        /// </summary>
        public byte[] Bytes { get; set; }

        /// <summary>
        /// The server-side client these bytes came from, for ports that serve several TCP clients.
        /// </summary>
        public TcpServerClient TcpServerClient { get; set; }

        /// <summary>
        /// The sender of that packet.
        /// </summary>
        public System.Net.IPEndPoint UdpReceiverIpEndpoint { get; set; }

    }

    /// <summary>
    /// Raised when a complete object e.g. StreamObject has been received..
    /// </summary>
    public class ObjectReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// The object received e.g. StreamObject.
        /// </summary>
        public Object Object { get; set; }

        /// <summary>
        /// The server-side client this object came from, for ports that serve several TCP clients.
        /// </summary>
        public TcpServerClient TcpServerClient { get; set; }

        /// <summary>
        /// The sender of that packet.
        /// </summary>
        public System.Net.IPEndPoint UdpRemoteSender { get; set; }

    }
    /// <summary>
    /// Raised for debugging information.
    /// </summary>
    public class DebugOccuredEventArgs : EventArgs
    {
        /// <summary>
        /// The debug message.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// The exception that occured.
        /// </summary>
        public Exception Exception { get; set; }
        /// <summary>
        /// The server-side client the message relates to, for ports that serve several TCP clients.
        /// </summary>
        public TcpServerClient TcpServerClient { get; set; }
    }

    /// <summary>
    /// When a BroadcastClient receives an advertisement.
    /// </summary>
    public class BroadcastAdvertisementReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// The received advertising packet
        /// </summary>
        public BroadcastServerInformation BroadcastInformation;

        /// <summary>
        /// The remote host address
        /// </summary>
        public string RemoteHost;

        /// <summary>
        /// The remote communication port
        /// </summary>
        public int RemotePort;
    }

    /// <summary>
    /// Raised when a new line has been sent.
    /// </summary>
    public class LineSentEventArgs : EventArgs
    {
        public string Line { get; set; }

        /// <summary>
        /// The line that was sent, and the server-side client it went to.
        /// </summary>
        public TcpServerClient TcpServerClient { get; set; }
    }


    /// <summary>
    /// Will be raised when there was an exception while deserializing a StreamObject.
    /// </summary>
    public class DeserializationExceptionEventArgs : EventArgs
    {
        /// <summary>
        /// The exception thrown while deserializing, and the client whose data caused it.
        /// </summary>
        public Exception Exception { get; set; }

        public TcpServerClient TcpServerClient { get; set; }
    }

}
