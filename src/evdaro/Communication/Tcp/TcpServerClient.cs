using evdaro.Assorted;
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using evdaro.Properties;
using evdaro.NetworkCommunication;

namespace evdaro.Communication.Tcp
{
    /// <summary>
    /// Stores a remote client linked to a TcpServer
    /// Reads and writes bytes
    /// Reads CR LF terminated lines
    /// Reads and writes objects serialized and, optionally, encapsulated in string markers
    /// Reads and writes parameters encapsulated in string markers
    /// </summary>
    public class TcpServerClient
    {
        #region variablen

        /// <summary>
        /// Remote host name
        /// </summary>
        private string hostName = "";
        
        /// <summary>
        /// LocalIPEndPoint and remote RemoteIPEndPoint port:
        /// </summary>
        private Socket handlerSocket;
        public IPEndPoint RemoteEndpoint;
        public Communication communication; // reference to the Control that created this TcpServerClient

        /// <summary>
        /// Form that owns this socketclient.
        /// </summary>
        private ISynchronizeInvoke objSync;

        /// <summary>
        /// DateTime of last time the last package was received
        /// </summary>
        public DateTime LastTimeBytesReceived = DateTime.MinValue;

        /// <summary>
        /// Received datagram buffer
        /// </summary>
        private byte[] buffer = new byte[327680];

        /// <summary>
        /// Object that identifies this client
        /// </summary>
        public object Identity;

        /// <summary>
        /// Binary and Json serialization objects
        /// </summary>
        protected BinaryStreamSerializationProcessor binaryStreamSerialization = null;
        protected JsonStreamSerializationProcessor jsonStreamSerialization = null;

        // The processors are made on first use, by the receive path or by Send(object), and report corrupt data.
        BinaryStreamSerializationProcessor BinaryStreamSerialization
        {
            get
            {
                if (binaryStreamSerialization == null)
                {
                    binaryStreamSerialization = new BinaryStreamSerializationProcessor(settings);
                    // The handler is attached once, when the processor is created, so each report
                    // reaches DeserializationException once.
                    binaryStreamSerialization.DeserializationException += DeserializationExceptionEventHandler;
                }
                return binaryStreamSerialization;
            }
        }

        JsonStreamSerializationProcessor JsonStreamSerialization
        {
            get
            {
                if (jsonStreamSerialization == null)
                {
                    jsonStreamSerialization = new JsonStreamSerializationProcessor(settings);
                    jsonStreamSerialization.DeserializationException += DeserializationExceptionEventHandler;
                }
                return jsonStreamSerialization;
            }
        }
        private LineDecoder lineSerialization = null;

        /// <summary>
        /// Settings, sockets mode etc.
        /// </summary>
        private CommunicationSettings settings;

        #endregion

        #region Properties

        /// <summary>
        /// Returns a string that describes this client
        /// </summary>
        public string Name
        {
            get
            {
                // With hostName "pc" and Identity 7 the result is "pc (address:port)  (7) ", with
                // two spaces between the parts.
                string _name = RemoteEndpoint.Address.ToString() + ":" + RemoteEndpoint.Port.ToString();
                if (hostName != "" || Identity != null)
                {
                    if (hostName != "")
                        _name = hostName + " (" + _name + ") ";
                    if (Identity != null)
                        _name += " (" + Identity.ToString() + ") ";
                }
                return _name;
            }
        }

        #endregion


        #region Constructor Destructor

        internal TcpServerClient(ISynchronizeInvoke objForm, Socket handlerSocket, CommunicationSettings settings, Communication communication)
        {
            objSync = objForm;
            this.settings = settings;
            this.handlerSocket = handlerSocket;
            this.communication = communication;
            // The endpoint is stored once, so Name and ToString keep working after the socket is
            // closed. Until the reverse lookup below completes, hostName is "" and Name shows only
            // address:port.
            this.RemoteEndpoint = (IPEndPoint)this.handlerSocket.RemoteEndPoint;
            //Retrieve the hostName from the IP address.  
            System.Net.Dns.BeginGetHostEntry(this.RemoteEndpoint.Address, new AsyncCallback(BeginGetHostEntryCallback), null);
        }

        public override string ToString()
        {
            return Name;
        }

        #endregion Constructor Destructor

        #region Events

        /// <summary>
        /// Socket is seen as connected
        /// </summary>
        public event EventHandler<ClientConnectionStateChangedEventArgs> ClientConnectionStateChanged;

        /// <summary>
        /// When on CRLF mode, raised when a full line has been received from remote host.
        /// The line is not terminated by any CR or LF.
        /// </summary>
        public event EventHandler<LineReceivedEventArgs> LineReceived;

        /// <summary>
        /// When on CRLF mode, raised when a line has been sent.
        /// The line is not terminated by any CR or LF.
        /// </summary>
        public event EventHandler<LineSentEventArgs> LineSent;

        /// <summary>
        /// Miscellaneous messages.
        /// </summary>
        public event EventHandler<DebugOccuredEventArgs> DebugOccured;

        /// <summary>
        /// Raised when a datagram has been received from remote host.
        /// The datagram is a byte array without any length prefix.
        /// The byte array may be larger than the actual amount of data sent by remote host.
        /// </summary>
        public event EventHandler<BytesReceivedEventArgs> BytesReceived;

        /// <summary>
        /// In Binary and JSON mode, raised when an object has been received from the remote host.
        /// </summary>
        public event EventHandler<ObjectReceivedEventArgs> ObjectReceived;


        /// <summary>
        /// In Binary and JSON mode, raised when an object cannot be deserialized
        /// </summary>
        public event EventHandler<DeserializationExceptionEventArgs> DeserializationException;


        protected void OnConnectionStateChanged(enumConnectionState connectionState)
        {
            Events.OnEvent(ClientConnectionStateChanged, this, new ClientConnectionStateChangedEventArgs { ConnectionState = connectionState, Client = this }, objSync);
        }

        protected void OnLineSent(string line)
        {
            Events.OnEvent(LineSent, this, new LineSentEventArgs { Line = line, TcpServerClient = this}, objSync);
        }

        protected void OnLineReceived(LineReceivedEventArgs e)
        {
            e.TcpServerClient = this;
            Events.OnEvent(LineReceived, this, e, objSync);
        }

        protected void OnDebugOccured(string debug)
        {
            Events.OnEvent(DebugOccured, this, new DebugOccuredEventArgs { Message = debug, TcpServerClient = this}, objSync);
        }

        protected void OnBytesReceived(byte[] bytes)
        {
            Events.OnEvent(BytesReceived, this, new BytesReceivedEventArgs { Bytes = bytes, TcpServerClient = this }, objSync);
        }

        protected void OnObjectReceived(object obj)
        {
            Events.OnEvent(ObjectReceived, this, new ObjectReceivedEventArgs { Object = obj, TcpServerClient = this }, objSync);
        }


        #endregion


        #region Event Handlers

        /// <summary>
        /// End of asynchronous receive.
        /// Raises the DataReceived event when received.
        /// </summary>
        /// <param name="asyncResult"></param>
        private void ReceiveCallback(IAsyncResult asyncResult)
        {
            int bytesRec = 0;

            try
            {
                bytesRec = handlerSocket.EndReceive(asyncResult);
            }
            catch (Exception ex)
            {
                OnDebugOccured(Resources.TcpReadError + ex.Message);
            }

            // bytesRec stays 0 when EndReceive throws. A read error and an orderly close by the
            // remote both end here, and no further receive is started.
            if (bytesRec == 0)
            {
                Disconnect(true);
                return;
            }

            LastTimeBytesReceived = DateTime.Now;

            // Copy the buffer into an array of the right size
            byte[] bytes;
            // EndReceive never returns more than buffer.Length (327680), so only a read that fills
            // the whole buffer skips the copy.
            if (bytesRec < buffer.Length) // probably always the case
            {
                bytes = new byte[bytesRec];
                Array.Copy(buffer, bytes, bytesRec);
            }
            else // but theoretically, maybe bytesRec can be bigger than that buffer
            {
                bytes = buffer;
            }

            // A datagram has been received, raise the event.
            OnBytesReceived(bytes);

            // serialization mode
            switch (settings.SerializationMode)
            {
                case StreamSerializationModes.None: // CR LF mode
                    // The decoder is created on first use and kept for the life of the client, not
                    // remade for each read.
                    if (lineSerialization == null)
                       lineSerialization = new LineDecoder(settings);

                    foreach (LineReceivedEventArgs eLine in lineSerialization.GetLines(bytes, bytes.Length))
                    {
                        OnLineReceived(eLine);
                    }
                    break;
                case StreamSerializationModes.Binary:
                    // Buffer the bytes received to lookup eventual indicated length of the serialized object.
                    // Returns a list of deserialized objects.
                    foreach (object serializedObject in BinaryStreamSerialization.GetClassesFromBytes(bytes, bytesRec))
                    {
                        OnObjectReceived(serializedObject);
                    }
                    break;
                case StreamSerializationModes.Json:
                    // Buffer the bytes received to lookup eventual indicated length of the serialized object.
                    // Returns a list of deserialized objects.
                    foreach (object serializedObject in JsonStreamSerialization.GetClassesFromBytes(bytes, bytesRec))
                    {
                        OnObjectReceived(serializedObject);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // continue asynchronous bufferring
            try
            {
                // The next read into the shared buffer starts only after this chunk has been
                // copied and decoded, so chunks are handled one at a time and in order.
                handlerSocket.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, ReceiveCallback, null);
            }
            catch (Exception) // can easily crash when socket connection crashed, hence exceptions are advised
            {
                // Re-arming fails once the socket is closed; this also ends the client.
                Disconnect(true);
            }
        }

        private void DeserializationExceptionEventHandler(object sender, DeserializationExceptionEventArgs e)
        {
            // Unlike the other events, this one is invoked directly on the calling thread, not
            // through objSync.
            EventHandler<DeserializationExceptionEventArgs> handler = DeserializationException;
            e.TcpServerClient = this;
            handler?.Invoke(this, e);
        }

        private void BeginGetHostEntryCallback(IAsyncResult ar)
        {
            try
            {
                //Retrieve the hostName from the IP address.  
                IPHostEntry hostEntry = Dns.EndGetHostEntry(ar);
                //set the property  
                hostName = hostEntry.HostName;
            }
            catch (Exception ex)
            {
                OnDebugOccured(Resources.TcpCallBackError + ex.Message);
            }
        }
        #endregion Event Handlers

        #region SendReceiveCloseMethods

        /// <summary>
        /// Sends a line encapsulated in the configured line begin and end markers.
        /// </summary>
        public void SendEncapsulated(string line)
        {
            // The begin and end markers are encoded together with the line. LineSent is raised
            // once the send has been started, even if Send then failed, and carries the line
            // without markers.
            byte[] bytesToSend = settings.encodingParsed.GetBytes(settings.lineBeginParsed + line + settings.lineEndParsed);
            Send(bytesToSend);
            OnLineSent(line);
        }

        /// <summary>
        /// Write data without encapsulation
        /// </summary>
        public void Send(byte[] bytes)
        {
            // A zero-length send makes EndSend return 0, and SendCallback treats that as shutdown.
            // So Send(null) or an empty array closes this connection.
            if (bytes == null) // send an empty packet if no data was given.
                bytes = new byte[0];
            try
            {
                handlerSocket.BeginSend(bytes, 0, bytes.Length, SocketFlags.None, SendCallback, null);
            }
            catch (Exception ex) // can easily crash when socket connection crashed, hence exceptions are advised
            {
                OnDebugOccured(Resources.TcpSendError + ex.Message);
                Disconnect(true);  // otherwise the DataGramReceived does not detect the disconnection and remains pending forever
            }
        }


        /// <summary>
        /// Serializes an object and sends it down the pipe
        /// </summary>
        /// <param name="obj"></param>
        public void Send(object obj)
        {
            // In line mode, objects are dropped without any event or message.
            if (settings.SerializationMode == StreamSerializationModes.None)
                return;

            byte[] bytesToSend = null;

            // serialize
            try
            {
                switch (settings.SerializationMode)
                {
                    case StreamSerializationModes.Binary:

                        bytesToSend = BinaryStreamSerialization.GetSerializedObject(obj);
                        break;
                    case StreamSerializationModes.Json:

                        bytesToSend = JsonStreamSerialization.GetSerializedObject(obj);
                        break;
                }

                // Nothing is sent when the serializer gives null. Passing null to Send(byte[])
                // would send an empty packet and disconnect.
                if (bytesToSend == null)
                    return;
            }
            catch (Exception e)
            {
                OnDebugOccured(Resources.TcpSerializationError + e.Message);
                return;
            }

            // send
            try
            {
                Send(bytesToSend);
            }
            catch (Exception e)
            {
                OnDebugOccured(Resources.TcpSerializationError + e.Message);
            }
        }
        #endregion

        #region Send callback

        /// <summary>
        /// End of asynchronous Send.
        /// </summary>
        /// <param name="asyncResult"></param>
        private void SendCallback(IAsyncResult asyncResult)
        {
            int bytesSent = 0;
            try
            {
                bytesSent = handlerSocket.EndSend(asyncResult);
            }
            catch (Exception ex)
            {
                OnDebugOccured(Resources.TcpSendCallBackError + ex.Message);
            }

            //We cannot know whether the socket is actually dying, so we shutdown communications when we
            //send a 0-length packet. Consequently, whoever uses this function should handle these special
            //packets appropriately.
            if (bytesSent == 0)
            {
                // bytesSent also stays 0 when EndSend throws, so a failed send ends the connection
                // too.
                Disconnect(true);
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Connect client to a connected socket.
        /// </summary>
        public void Connect()
        {
            // get ready to receive connections
            try
            {
                // linger disabled: Close returns immediately.
                handlerSocket.LingerState = new LingerOption(false, 0);
                // NoDelay=true means that small pieces will be sent instead of one packet.
                // This slows things down, but is meant to transmit commands ASAP.
                handlerSocket.NoDelay = true;
                // Keepalive times come from the server settings, in ms; the defaults are 5000 and
                // 2000.
                handlerSocket.SetKeepAlive(settings.TcpServerSettings.KeepAliveInterval,
                    settings.TcpServerSettings.KeepAliveFailureInterval);
                // wait for a message
                handlerSocket.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None,
                    ReceiveCallback, null);
            }
            catch (Exception ex)
            {
                OnDebugOccured(Resources.TcpConnectionError + ex.Message);
            }

            // Connected is raised whether or not the setup above succeeded; a failure there shows
            // only as a DebugOccured message.
            OnConnectionStateChanged(enumConnectionState.Connected);
        }


        /// <summary>
        /// Closes the socket connection and closes all communication.
        /// </summary>
        public void Disconnect(bool announceDisconnect)
        {
            try
            {
                // Disconnect can run several times for one client. Repeated announcements are
                // filtered by TcpServer through clients.Remove.
                this.handlerSocket.Close();
            }
            catch (Exception ex)
            {
                OnDebugOccured(Resources.TcpConnectionCloseError + ex.Message);
            }

            // raise an event
            if (announceDisconnect)
                OnConnectionStateChanged(enumConnectionState.Disconnected);
        }


        #endregion

    }

    /// <summary>
    /// TCP Server settings data type.
    /// this class is nested into the CommunicationSettings,
    /// which hold common settipgs between client and server.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(TcpServerSettingsConverter))]
    public class TcpServerSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// TCP Local port
        /// </summary>
        private int localPort = 4445;
        [Wpf.LocalizedDisplayName("LocalPort")]
        public int LocalPort
        {
            get
            {
                return localPort;
            }
            set
            {
                // There is no range check, and PropertyChanged is raised even when the value does
                // not change.
                localPort = value;
                this.OnPropertyChanged("LocalPort");
            }
        }

        /// <summary>
        /// Unlike LocalPort, the two keepalive properties raise no PropertyChanged.
        /// </summary>
        [Description("Default 5000")]
        [Wpf.LocalizedDisplayName("KeepAliveInterval")]
        // How long to wait before keepalive starts to send in ms (if active)
        public ulong KeepAliveInterval { get; set; }

        [Description("Default 2000")]
        [Wpf.LocalizedDisplayName("KeepAliveFailureInterval")]
        // How long to wait before keepalive sends again in ms
        public ulong KeepAliveFailureInterval { get; set; }

        #region constructors

        public TcpServerSettings()
        {
            // These defaults match the Description attributes; LocalPort defaults to 4445 through
            // its field.
            this.KeepAliveInterval = 5000;
            this.KeepAliveFailureInterval = 2000;
        }
        #endregion constructors

        #region ToString and ToShortString functions
        public override string ToString()
        {
            return "Port " + this.localPort;
        }


        public virtual string ToShortString()
        {
            return this.localPort.ToString();
        }

        #endregion ToString and ToShortString functions

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        
    }

    /// <summary>
    /// Display in the PropertyGrid in a nice way
    /// </summary>
    public class TcpServerSettingsConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(TcpServerSettings))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // The collapsed grid row shows ToString, for example "Port 4445".
            if (destinationType == typeof(string) && value is TcpServerSettings)
            {
                return ((TcpServerSettings)value).ToString();
            }
            if (destinationType == typeof(TcpServerSettings) && value is TcpServerSettings)
                return value;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Base behaviour only: the summary text is not parsed back, so values are edited
            // through the expanded sub-properties.
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            return base.ConvertFrom(context, culture, value);
        }
    }

}
