/*
 * Runs one IPv4 UDP socket that listens on a port, receives datagrams asynchronously, and sends to
 * a single remote endpoint or to every local subnet's broadcast address. Connect must run first.
 * It resolves remoteEndpoint, binds the socket and starts the first BeginReceiveFrom.
 * ReceivedCallback handles each datagram and then re-arms the receive, so there is one receive
 * loop per bound socket. Depending on SerializationMode, a datagram is raised as bytes through
 * BytesReceived (filtered by sender, with an optional line end appended) or deserialized into an
 * object for ObjectReceived. The receive buffer, ReceivedRemoteEndpoint and memoryStream are
 * shared across callbacks. Events are raised through Events.OnEvent together with
 * synchronizationObject.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Net.NetworkInformation;
using evdaro.Assorted;
using System.ComponentModel;
using evdaro.NetworkCommunication;

namespace evdaro.Communication.Udp
{
    public class UdpReceive
    {
        public EndPoint ReceivedRemoteEndpoint = new IPEndPoint(0, 0);
        protected ISynchronizeInvoke synchronizationObject;
        private Socket socket;
        private CommunicationSettings settings;
        private EndPoint remoteEndpoint = new IPEndPoint(0, 0);
        private MemoryStream memoryStream = new MemoryStream();
        /// <summary>
        /// Every datagram lands here, so at most 4096 bytes of one datagram are handled. The next
        /// receive reuses the array, which is why the string branch copies out of it.
        /// </summary>
        private byte[] buffer = new byte[0x1000];
        /// <summary>
        /// Used only by parseObject, with ProgramTypesBinder set as its Binder for every
        /// deserialization.
        /// </summary>
        private BinaryFormatter binaryFormatter = new BinaryFormatter { Binder = new ProgramTypesBinder() };

        public UdpReceive(ISynchronizeInvoke synchronizationObject, CommunicationSettings settings)
        {
            this.synchronizationObject = synchronizationObject;
            this.settings = settings;
            this.socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            // Needed because Broadcast and the empty-RemoteHost case of Connect send to broadcast
            // addresses. Without it, those sends fail with a SocketException.
            this.socket.EnableBroadcast = true;
        }

        /// <summary>
        /// For each interface that is Up, takes every IPv4 unicast address that has a mask and
        /// sends the same bytes to the address UdpSend.GetBroadCast returns for it. An interface
        /// with two IPv4 addresses therefore sends twice. No callback is passed, so completion is
        /// not observed here.
        /// </summary>
        public void Broadcast(byte[] bytes, int remotePort)
        {

            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            for (int i = 0; i < networkInterfaces.Length; i++)
            {
                NetworkInterface networkInterface = networkInterfaces[i];
                if (networkInterface.OperationalStatus == OperationalStatus.Up)
                {
                    IPInterfaceProperties iPProperties = networkInterface.GetIPProperties();
                    foreach (UnicastIPAddressInformation unicastIPAddressInformation in iPProperties.UnicastAddresses)
                    {
                        IPAddress address = unicastIPAddressInformation.Address;
                        if (address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            IPAddress iPv4Mask = unicastIPAddressInformation.IPv4Mask;
                            // Addresses without an IPv4 mask are skipped, since no broadcast
                            // address can be derived for them.
                            if (iPv4Mask != null)
                            {
                                IPAddress broadcastAddress = UdpSend.GetBroadCast(address, iPv4Mask);
                                this.socket.BeginSendTo(bytes, 0, bytes.Length, SocketFlags.None, new IPEndPoint(broadcastAddress, remotePort), null, null);
                            }
                        }
                    }
                }
            }
        }

        // Events
        public event EventHandler<PortConnectionStateChangedEventArgs> ConnectionStateChanged;
        public event EventHandler<BytesReceivedEventArgs> BytesReceived;
        public event EventHandler<LineSentEventArgs> LineSent;
        public event EventHandler<DebugOccuredEventArgs> DebugOccured;
        public event EventHandler<ObjectReceivedEventArgs> ObjectReceived;

        protected void OnConnectionStateChanged(enumConnectionState connectionState)
        {
            Events.OnEvent<PortConnectionStateChangedEventArgs>(this.ConnectionStateChanged, this, new PortConnectionStateChangedEventArgs { ConnectionState = connectionState }, this.synchronizationObject);
        }

        protected void OnLineSent(string line)
        {
            Events.OnEvent<LineSentEventArgs>(this.LineSent, this, new LineSentEventArgs { Line = line }, this.synchronizationObject);
        }

        protected void OnBytesReceived(byte[] bytes, IPEndPoint endpoint)
        {
            Events.OnEvent<BytesReceivedEventArgs>(this.BytesReceived, this, new BytesReceivedEventArgs { Bytes = bytes, UdpReceiverIpEndpoint = endpoint }, this.synchronizationObject);
        }

        protected void OnObjectReceived(object obj)
        {
            // The cast holds because EndReceiveFrom fills the field with an IPEndPoint. The sender
            // read here is the one for the datagram just parsed, because the next receive starts
            // only after parseObject returns.
            Events.OnEvent<ObjectReceivedEventArgs>(this.ObjectReceived, this, new ObjectReceivedEventArgs { Object = obj, UdpRemoteSender = (IPEndPoint)this.ReceivedRemoteEndpoint }, this.synchronizationObject);
        }

        protected void OnDebugOccured(string debug)
        {
            Events.OnEvent<DebugOccuredEventArgs>(this.DebugOccured, this, new DebugOccuredEventArgs { Message = debug }, this.synchronizationObject);
        }

        /// <summary>
        /// If EndReceiveFrom throws, count stays 0, so nothing is raised, but the receive is still
        /// re-armed at the end.
        /// </summary>
        private void ReceivedCallback(IAsyncResult asyncResult)
        {
            int count = 0;
            try
            {
                count = this.socket.EndReceiveFrom(asyncResult, ref this.ReceivedRemoteEndpoint);
            }
            catch (Exception exception)
            {
                this.OnDebugOccured(gb.dic(60201) + exception.Message);
            }
            // Zero-length datagrams are dropped.
            if (count > 0)
            {
                switch (this.settings.SerializationMode)
                {
                    case StreamSerializationModes.None: // plain lines, the default of Communication and its factories
                    case StreamSerializationModes.String:
                        IPEndPoint endpoint = (IPEndPoint)this.ReceivedRemoteEndpoint;
                        string hostNameOrAddress = endpoint.Address.ToString();
                        if ((settings.UdpReceiveSettings.RemoteHostOnly == "") || (hostNameOrAddress == settings.UdpReceiveSettings.RemoteHostOnly))
                        {
                            int lineEndLength;
                            // Example: a 10-byte packet with a 2-byte encoded line end gives a
                            // 12-byte array, with the packet in bytes 0–9 and the line end in
                            // 10–11. The same condition is checked again below, so the length and
                            // the copy agree.
                            if (settings.UdpReceiveSettings.AppendLineEndOnNewPacket && (settings.lineEndParsed.Length > 0))
                            {
                                lineEndLength = settings.encodingParsed.GetBytes(settings.lineEndParsed).Length;
                            }
                            else
                            {
                                lineEndLength = 0;
                            }
                            byte[] destinationArray = new byte[count + lineEndLength];
                            Buffer.BlockCopy(this.buffer, 0, destinationArray, 0, count);
                            if (settings.UdpReceiveSettings.AppendLineEndOnNewPacket && (settings.lineEndParsed.Length > 0))
                            {
                                settings.encodingParsed.GetBytes(settings.lineEndParsed).CopyTo(destinationArray, count);
                            }
                            this.OnBytesReceived(destinationArray, endpoint);
                        }
                        break;

                    // Any other serialization mode treats the datagram as one serialized object.
                    default:
                        this.parseObject(count);
                        break;
                }
            }

            // Re-arming keeps the loop alive. Once Disconnect has closed the socket, this throws
            // and the loop ends.
            try
            {
                this.socket.BeginReceiveFrom(this.buffer, 0, this.buffer.Length, SocketFlags.None, ref this.ReceivedRemoteEndpoint, new AsyncCallback(this.ReceivedCallback), null);
            }
            catch (Exception)
            {
            }
        }

        public void Send(byte[] bytes)
        {
            try
            {
                // Asynchronous with no callback, so only errors raised while starting the send
                // reach the catch.
                this.socket.BeginSendTo(bytes, 0, bytes.Length, SocketFlags.None, this.remoteEndpoint, null, null);
            }
            catch (Exception exception)
            {
                OnDebugOccured(exception.Message);
            }
        }

        public void SendSynchronous(byte[] bytes, string host, int port)
        {
            try
            {
                // Uses neither this socket nor remoteEndpoint; host and port come from the caller.
                UdpSend.Send(bytes, host, port);
            }
            catch (Exception exception)
            {
                OnDebugOccured(exception.Message);
            }
        }

        /// <summary>
        /// The order matters. If DNS resolution throws, Bind is skipped, the socket stays unbound,
        /// and Disconnected is reported below.
        /// </summary>
        public void Connect()
        {
            try
            {
                if (settings.UdpSendSettings.RemoteHost != "")
                {
                    // Only the first address that DNS returns is used.
                    this.remoteEndpoint = new IPEndPoint(Dns.GetHostAddresses(settings.UdpSendSettings.RemoteHost)[0], settings.UdpSendSettings.RemotePort);
                }
                else
                {
                    // An empty RemoteHost makes Send go to the limited broadcast address on
                    // RemotePort.
                    this.remoteEndpoint = new IPEndPoint(IPAddress.Broadcast, settings.UdpSendSettings.RemotePort);
                }
                this.socket.Bind(new IPEndPoint(IPAddress.Any, settings.UdpReceiveSettings.ListeningPort));                
                this.socket.BeginReceiveFrom(this.buffer, 0, this.buffer.Length, SocketFlags.None, ref this.ReceivedRemoteEndpoint, new AsyncCallback(this.ReceivedCallback), null);
            }
            catch (Exception exception)
            {
                this.OnDebugOccured(gb.dic(60160) + exception.Message);
            }
            // State comes from IsBound, so a failure after Bind, such as in BeginReceiveFrom,
            // still reports Connected.
            this.OnConnectionStateChanged(this.socket.IsBound ? enumConnectionState.Connected : enumConnectionState.Disconnected);
        }

        public void Disconnect()
        {
            // An unbound socket is left as is and no event is raised.
            if (this.socket.IsBound)
            {
                try
                {
                    this.socket.Close();
                }
                catch (Exception exception)
                {
                    this.OnDebugOccured(gb.dic(60174) + exception.Message);
                }
                this.OnConnectionStateChanged(enumConnectionState.Disconnected);
            }
        }

        /// <summary>
        /// Each datagram must hold one whole serialized object. The shared stream is written,
        /// rewound and read once, then emptied by SetLength(0) whether or not it parsed, so nothing
        /// carries over between datagrams. A failed or null result raises no event.
        /// </summary>
        private void parseObject(int length)
        {
            object obj = null;
            try
            {
                this.memoryStream.Write(this.buffer, 0, length);
                this.memoryStream.Position = 0L;
                obj = this.binaryFormatter.Deserialize(this.memoryStream);
            }
            catch (Exception)
            {
            }
            if (obj != null)
            {
                this.OnObjectReceived(obj);
            }
            this.memoryStream.SetLength(0L);
        }
    }
}
