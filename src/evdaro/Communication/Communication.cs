/*
 * Wraps one of seven transports (serial port, UDP receiver, UDP sender, TCP client, TCP server,
 * broadcast server, broadcast client) behind a single object, choosing which to build from
 * settings.Layer and re-raising the transport's events as its own. Connect first disconnects, then
 * creates and subscribes only the transport for the current layer, while Disconnect tears down and
 * unsubscribes whichever transport fields are non-null. Incoming bytes all meet in
 * Serial_BytesReceived, which either splits them into lines or deserializes objects according to
 * SerializationMode, using decoders that are created lazily and reused across calls. The send
 * methods return quietly unless ConnectionState is Connected, then dispatch on Layer. Events and
 * property notifications go through the optional ISynchronizeInvoke so handlers can run on its
 * thread, and ApplySettings must have filled encodingParsed and the parsed delimiters before any
 * text is encoded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using evdaro.Assorted;
using evdaro.Communication.Serial;
using evdaro.Communication.Tcp;
using evdaro.Communication.Udp;
using evdaro.Logging;
using evdaro.NetworkCommunication;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace evdaro.Communication
{
    /// <summary>
    /// Implements INotifyPropertyChanged so bindings can follow ConnectionState and the three Is*
    /// properties derived from it.
    /// </summary>
    public class Communication : INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so this one array is shared by every instance and by anything else that reads
        /// it; changing an element changes it everywhere.
        /// </summary>
        public static byte[] Delimiter = new[] { (byte)1, (byte)1, (byte)2, (byte)2, (byte)3, (byte)3, (byte)0, (byte)0 };

        /// <summary>
        /// Transport fields. Connect clears all of them before creating one, so after Connect at
        /// most one is non-null. Serial is internal so other code in the assembly can reach the
        /// serial port directly.
        /// </summary>
        internal SerialPort Serial = null;
        UdpReceive UdpReceive = null;
        UdpSend UdpSender = null;
        TcpClient TcpClient = null;
        TcpServer TcpServer = null;
        BroadcastClient BroadcastClient = null;
        BroadcastServer BroadcastServer = null;

        /// <summary>
        /// When set and InvokeRequired is true, events and property notifications are delivered on
        /// the thread this object belongs to. The field is public, so it can be swapped after
        /// construction.
        /// </summary>
        public System.ComponentModel.ISynchronizeInvoke synchronizationObject;

        /// <summary>
        /// Created on first use by Serial_BytesReceived or Send and then kept. Neither Disconnect
        /// nor ApplySettings recreates them, so they stay built with the settings object that was
        /// current at that moment, even if Settings is later given a new object.
        /// </summary>
        JsonStreamSerializationProcessor jsonStreamSerializationProcessor = null;
        BinaryStreamSerializationProcessor binaryStreamSerializationProcessor = null;
        LineDecoder lineReader = null;

        private Stopwatch clientSilenceTimer = new Stopwatch();


        /// <summary>
        /// Assigning through the Settings property runs ApplySettings at once, so encoding and
        /// delimiters are parsed before any send. The state starts as Disconnected, so no reconnect
        /// is triggered here.
        /// </summary>
        public Communication(CommunicationSettings settings)
        {
            Settings = settings;
        }
        /// <summary>
        /// The chained constructor runs first, so ApplySettings executes before
        /// synchronizationObject is assigned; no connection exists yet at that point.
        /// </summary>
        public Communication(System.ComponentModel.ISynchronizeInvoke synchronizationObject, CommunicationSettings settings)
            : this(settings)
        {
            this.synchronizationObject = synchronizationObject;
        }

        /// <summary>
        /// Tilstandsændring
        /// </summary>
        public event EventHandler<PortConnectionStateChangedEventArgs> PortConnectionStateChanged;

        /// <summary>
        /// Tilstandsændring
        /// </summary>
        public event EventHandler<ClientConnectionStateChangedEventArgs> ClientConnectionStateChanged;

        /// <summary>
        /// Modtagelse af tekstelinje
        /// </summary>
        public event EventHandler<LineReceivedEventArgs> LineReceived;

        /// <summary>
        /// Transmission af tekstelinje
        /// </summary>
        public event EventHandler<LineSentEventArgs> LineSent;

        /// <summary>
        /// Modtagelse af Byte-array med data
        /// </summary>
        public event EventHandler<BytesReceivedEventArgs> BytesReceived;

        /// <summary>
        /// Fejlsøgning
        /// </summary>
        public event EventHandler<DebugOccuredEventArgs> Debug;

        /// <summary>
        /// Modtagelse af objekt i stream (.Net serialiseret objekt via Binary eller json)
        /// </summary>
        public event EventHandler<ObjectReceivedEventArgs> ObjectReceived;

        /// <summary>
        /// Modtagelse af UDP broadcast (annoncering)
        /// </summary>
        public event EventHandler<BroadcastAdvertisementReceivedEventArgs> BroadcastAdvertisementReceived;

        /// <summary>
        /// Deserialisering
        /// </summary>
        public event EventHandler<DeserializationExceptionEventArgs> DeserializationException;

        /// <summary>
        /// Tilstanden for porten har ændret sig
        /// </summary>
        protected virtual void OnPortConnectionStateChanged(object sender, PortConnectionStateChangedEventArgs e)
        {
            // Replaces the port on the transport's own args object with this wrapper, so handlers
            // see the Communication rather than the inner transport.
            e.Port = this;

            Events.OnEvent(PortConnectionStateChanged, this, e, synchronizationObject);
        }

        /// <summary>
        /// Tilstanden for en klient har ændret sig
        /// </summary>
        protected virtual void OnClientConnectionStateChanged(object sender, ClientConnectionStateChangedEventArgs e)
        {
            e.Port = this;

            Events.OnEvent(ClientConnectionStateChanged, this, e, synchronizationObject);
        }

        /// <summary>
        /// Bruges ved modtagelse af data, ASCII + afgrænsertegn
        /// </summary>
        protected virtual void OnLineReceived(object sender, LineReceivedEventArgs e)
        {
            Events.OnEvent(LineReceived, this, e, synchronizationObject);
        }

        /// <summary>
        /// Bruges ved modtagelse af data, som Byte-array
        /// </summary>
        protected virtual void OnBytesReceived(object sender, BytesReceivedEventArgs e)
        {
            Events.OnEvent(BytesReceived, this, e, synchronizationObject);
        }

        /// <summary>
        /// Bruges ved modtagelse af objekt i stream (.Net serialiseret objekt via Binary eller json)
        /// </summary>
        protected virtual void OnObjectReceived(object sender, ObjectReceivedEventArgs e)
        {
            Events.OnEvent(ObjectReceived, this, e, synchronizationObject);
        }

        /// <summary>
        /// Bruges ved afsendelse af data
        /// </summary>
        protected virtual void OnLineSent(object sender, LineSentEventArgs e)
        {
            Events.OnEvent(LineSent, this, e, synchronizationObject);
        }

        /// <summary>
        /// Bruges ved meddelelser
        /// </summary>
        protected virtual void OnDebug(object sender, DebugOccuredEventArgs e)
        {
            Events.OnEvent(Debug, this, e, synchronizationObject);
        }

        /// <summary>
        /// Receives deserialization failures both from TcpServer and from the lazily created
        /// processors, since all of them are routed through TcpServer_DeserializationException.
        /// </summary>
        protected virtual void OnDeserializationException(object sender, DeserializationExceptionEventArgs e)
        {
            Events.OnEvent(DeserializationException, this, e, synchronizationObject);
        }

        /// <summary>
        /// Inside this class, only Serial_ConnectionStateChanged changes the state, by copying it
        /// from transport events. Connect and Disconnect never set it directly.
        /// </summary>
        private enumConnectionState m_ConnectionState = enumConnectionState.Disconnected;
        public enumConnectionState ConnectionState
        {
            get { return m_ConnectionState; }
            // Raises all four notifications on every assignment, even when the value is unchanged,
            // because IsConnected, IsConnecting and IsDisconnected are computed from this field.
            internal set {
                m_ConnectionState = value;
                OnPropertyChanged("ConnectionState");
                OnPropertyChanged("IsConnected");
                OnPropertyChanged("IsConnecting");
                OnPropertyChanged("IsDisconnected");
            }
        }

        /// <summary>
        /// Computed on each read, so it can never disagree with ConnectionState.
        /// </summary>
        public bool IsConnected
        {
            get { return ConnectionState == enumConnectionState.Connected; }
        }
        public bool IsConnecting
        {
            get { return ConnectionState == enumConnectionState.Connecting; }
        }
        public bool IsDisconnected
        {
            get { return ConnectionState == enumConnectionState.Disconnected; }
        }

        /// <summary>
        /// This default instance is replaced by both constructors through the Settings property.
        /// </summary>
        protected CommunicationSettings settings = new CommunicationSettings();

        /// <summary>
        /// Indstillinger
        /// </summary>
        public CommunicationSettings Settings
        {
            get { return settings; }
            // Every assignment runs ApplySettings, even when the same object is reassigned, and
            // that can drop and re-establish a live link.
            set { settings = value; ApplySettings(); }
        }

        /// <summary>
        /// Anvend indstillingerne på alle beregninger og processer i selve communication objektet.
        /// </summary>
        public virtual void ApplySettings()
        {
            // Anything other than Disconnected counts, so a connection that is still Connecting is
            // also torn down and restarted.
            bool wasConnected = false;

            if (this.ConnectionState != enumConnectionState.Disconnected)
            {
                wasConnected = true;
                Disconnect();
            }

            #region Encoding til parsed representation af encoding name
            // Turns the configured name into an Encoding object. The listed names map to the
            // built-in static encodings, and any other name goes to GetEncoding. A name that
            // GetEncoding rejects, or null, throws there, and the code falls back to UTF8.
            switch (settings.Encoding)
            {
                case "ASCII":
                    this.settings.encodingParsed = System.Text.Encoding.ASCII;
                    break;
                case "Default":
                    // Encoding.Default depends on the platform and runtime, so the same setting
                    // can encode differently on different machines.
                    this.settings.encodingParsed = System.Text.Encoding.Default;
                    break;
                case "Unicode":
                    this.settings.encodingParsed = System.Text.Encoding.Unicode;
                    break;
                case "BigEndianUnicode":
                    this.settings.encodingParsed = System.Text.Encoding.BigEndianUnicode;
                    break;
                case "UTF32":
                    this.settings.encodingParsed = System.Text.Encoding.UTF32;
                    break;
                case "UTF8":
                    this.settings.encodingParsed = System.Text.Encoding.UTF8;
                    break;
                case "UTF7":
                    this.settings.encodingParsed = System.Text.Encoding.UTF7;
                    break;
                default:
                    try
                    {
                        settings.encodingParsed = System.Text.Encoding.GetEncoding(settings.Encoding);
                    }
                    catch (Exception)
                    {
                        settings.encodingParsed = System.Text.Encoding.UTF8;
                    }

                    break;
            }
            #endregion

            // Each delimiter element is cast to byte in the default unchecked context, which keeps
            // only the low 8 bits. The strings are then rebuilt from those bytes. For example
            // "\r\n" becomes {13,10} and then "\r\n" again, but a value of 321 becomes byte 65 and
            // then the string "A".
            settings.lineByteBegins = settings.LineBeginDelimiter.Select(_ => (byte)_).ToArray();
            settings.lineByteEnds = settings.LineEndDelimiter.Select(_ => (byte)_).ToArray();
            settings.lineBeginParsed = new string(settings.lineByteBegins.Select(_ => (char)_).ToArray());
            settings.lineEndParsed = new string(settings.lineByteEnds.Select(_ => (char)_).ToArray());

            // The reconnect happens only after parsing, so the new transport is built from the
            // updated encoding and delimiters.
            if (wasConnected)
                Connect();
        }

        /// <summary>
        /// Forbind til specified host
        /// </summary>
        public virtual void Connect()
        {
            // Starting with Disconnect means calling Connect twice never leaves two transports
            // alive. With Enabled false, the object simply ends up disconnected.
            Disconnect();

            if (!settings.Enabled) return;

            // Any layer value without a case here creates nothing, and the object stays
            // disconnected.
            switch (settings.Layer)
            {
                case CommunicationSettings.enumLayer.Serial:

                    // The first constructor argument is null here, unlike the broadcast client,
                    // which is given synchronizationObject. Marshalling to the UI thread for this
                    // wrapper's own events happens in Events.OnEvent.
                    Serial = new SerialPort(null, settings);
                    Serial.ConnectionStateChanged += Serial_ConnectionStateChanged;
                    Serial.BytesReceived += Serial_BytesReceived;
                    Serial.DebugOccured += Port_DebugOccured;
                    Serial.LineSent += Port_LineSent;
                    Serial.ObjectReceived += Serial_ObjectReived;
                    Serial.PinChanged += Serial_PinChanged;
                    Serial.Connect();

                    break;

                case CommunicationSettings.enumLayer.UdpReceiver:

                    UdpReceive = new UdpReceive(null, settings);
                    UdpReceive.ConnectionStateChanged += Serial_ConnectionStateChanged;
                    UdpReceive.LineSent += Port_LineSent;
                    UdpReceive.BytesReceived += Serial_BytesReceived;
                    UdpReceive.DebugOccured += Port_DebugOccured;
                    UdpReceive.ObjectReceived += Serial_ObjectReived;
                    UdpReceive.Connect();

                    break;

                // Only state and debug events are wired, so this layer never delivers received
                // data.
                case CommunicationSettings.enumLayer.UdpSender:

                    UdpSender = new UdpSend(null, settings);
                    UdpSender.ConnectionStateChanged += Serial_ConnectionStateChanged;
                    UdpSender.DebugOccured += Port_DebugOccured;
                    UdpSender.Connect();

                    break;
                case CommunicationSettings.enumLayer.TcpClient:

                    // The TCP client gets this wrapper and the nested TcpClientSettings rather
                    // than the full settings. It has no LineSent subscription, so its sends are
                    // reported only by the LineSent that this class raises itself.
                    TcpClient = new TcpClient(null, this, settings.TcpClientSettings);
                    TcpClient.ConnectionStateChanged += Serial_ConnectionStateChanged;
                    TcpClient.DebugOccured += Port_DebugOccured;
                    TcpClient.BytesReceived += Serial_BytesReceived;
                    TcpClient.ObjectReceived += Serial_ObjectReived;
                    TcpClient.Connect(true);

                    break;

                case CommunicationSettings.enumLayer.TcpServer:

                    // Only this layer subscribes LineReceived and DeserializationException. Lines
                    // arrive from the server already split, which is why Serial_BytesReceived
                    // stops early when the sender is a TcpServer.
                    TcpServer = new TcpServer(null, settings, this);
                    TcpServer.PortConnectionStateChanged += Serial_ConnectionStateChanged;
                    TcpServer.ClientConnectionStateChanged += ControlledTcpClient_ClientConnectionStateChanged;
                    TcpServer.DebugOccured += Port_DebugOccured;
                    TcpServer.LineSent += Port_LineSent;
                    TcpServer.LineReceived += TcpServer_LineReceived;
                    TcpServer.BytesReceived += Serial_BytesReceived;
                    TcpServer.ObjectReceived += Serial_ObjectReived;
                    TcpServer.DeserializationException += TcpServer_DeserializationException;
                    TcpServer.Open();
                    break;

                case CommunicationSettings.enumLayer.BroadcastServer:

                    BroadcastServer = new BroadcastServer(null, settings);
                    BroadcastServer.PortConnectionStateChanged += Serial_ConnectionStateChanged;
                    BroadcastServer.ClientConnectionStateChanged += ControlledTcpClient_ClientConnectionStateChanged;
                    BroadcastServer.DebugOccured += Port_DebugOccured;
                    BroadcastServer.LineSent += Port_LineSent;
                    BroadcastServer.BytesReceived += Serial_BytesReceived;
                    BroadcastServer.ObjectReceived += Serial_ObjectReived;
                    BroadcastServer.Open();

                    break;

                case CommunicationSettings.enumLayer.BroadcastClient:

                    // Unlike the other transports, the broadcast client receives the
                    // synchronization object and this wrapper.
                    BroadcastClient = new BroadcastClient(this.synchronizationObject, this);
                    BroadcastClient.ConnectionStateChanged += Serial_ConnectionStateChanged;
                    BroadcastClient.DebugOccured += Port_DebugOccured;
                    BroadcastClient.BytesReceived += Serial_BytesReceived;
                    BroadcastClient.ObjectReceived += Serial_ObjectReived;
                    BroadcastClient.BroadcastAdvertisementReceived += BroadcastClient_BroadcastAdvertisementReceived;
                    BroadcastClient.Connect(true);

                    break;
            }
        }

        /// <summary>
        /// Luk forbindelsen
        /// </summary>
        public virtual void Disconnect()
        {
            // Every field is checked whatever the current Layer is, so a transport built under an
            // earlier Layer value is still shut down. Each transport is disconnected before its
            // handlers are removed, so any state event it raises while disconnecting still reaches
            // Serial_ConnectionStateChanged.
            if (Serial != null)
            {
                Serial.Disconnect();
                Serial.ConnectionStateChanged -= Serial_ConnectionStateChanged;
                Serial.BytesReceived -= Serial_BytesReceived;
                Serial.DebugOccured -= Port_DebugOccured;
                Serial.LineSent -= Port_LineSent;
                Serial.ObjectReceived -= Serial_ObjectReived;
                Serial.PinChanged -= Serial_PinChanged;
                Serial = null;
            }

            if (UdpReceive != null)
            {
                UdpReceive.Disconnect();
                UdpReceive.ConnectionStateChanged -= Serial_ConnectionStateChanged;
                UdpReceive.LineSent -= Port_LineSent;
                UdpReceive.BytesReceived -= Serial_BytesReceived;
                UdpReceive.DebugOccured -= Port_DebugOccured;
                UdpReceive.ObjectReceived -= Serial_ObjectReived;

                UdpReceive = null;
            }

            if (UdpSender != null)
            {
                UdpSender.Disconnect();
                UdpSender.ConnectionStateChanged -= Serial_ConnectionStateChanged;
                UdpSender.DebugOccured -= Port_DebugOccured;
                UdpSender = null;
            }

            if (TcpClient != null)
            {
                TcpClient.Disconnect(true);
                TcpClient.ConnectionStateChanged -= Serial_ConnectionStateChanged;
                TcpClient.BytesReceived -= Serial_BytesReceived;
                TcpClient.DebugOccured -= Port_DebugOccured;
                TcpClient.ObjectReceived -= Serial_ObjectReived;
                TcpClient = null;
            }

            if (TcpServer != null)
            {
                // The TCP server is stopped with Close rather than Disconnect.
                TcpServer.Close();
                TcpServer.PortConnectionStateChanged -= Serial_ConnectionStateChanged;
                TcpServer.ClientConnectionStateChanged -= ControlledTcpClient_ClientConnectionStateChanged;
                TcpServer.LineSent -= Port_LineSent;
                TcpServer.BytesReceived -= Serial_BytesReceived;
                TcpServer.LineReceived -= TcpServer_LineReceived;
                TcpServer.DebugOccured -= Port_DebugOccured;
                TcpServer.ObjectReceived -= Serial_ObjectReived;

                TcpServer = null;
            }

            if (BroadcastServer != null)
            {
                BroadcastServer.Close();
                BroadcastServer.PortConnectionStateChanged -= Serial_ConnectionStateChanged;
                BroadcastServer.DebugOccured -= Port_DebugOccured;
                BroadcastServer.LineSent -= Port_LineSent;
                BroadcastServer.BytesReceived -= Serial_BytesReceived;
                BroadcastServer.ObjectReceived -= Serial_ObjectReived;
                BroadcastServer = null;
            }

            if (BroadcastClient != null)
            {
                BroadcastClient.Disconnect(true);
                BroadcastClient.ConnectionStateChanged -= Serial_ConnectionStateChanged;
                BroadcastClient.DebugOccured -= Port_DebugOccured;
                BroadcastClient.BytesReceived -= Serial_BytesReceived;
                BroadcastClient.ObjectReceived -= Serial_ObjectReived;
                BroadcastClient.BroadcastAdvertisementReceived -= BroadcastClient_BroadcastAdvertisementReceived;
                BroadcastClient = null;
            }
        }

        /// <summary>
        /// Luk og forbind forbindelsen
        /// </summary>
        public void Reconnect()
        {
            // Connect begins with Disconnect anyway, so this has the same effect as a single
            // Connect; the second Disconnect finds every field already null.
            Disconnect();
            Connect();
        }

        /// <summary>
        /// Serielle port pin har ændret sig
        /// </summary>
        public event EventHandler<SerialPinChangedEventArgs> SerialPinChanged;

        private void Serial_PinChanged(object sender, SerialPinChangedEventArgs e)
        {
            // Forwards serial pin changes with this wrapper as the sender, marshalled like the
            // other events.
            Events.OnEvent(this.SerialPinChanged, this, e, this.synchronizationObject);
        }

        private void Serial_ObjectReived(object sender, ObjectReceivedEventArgs e)
        {
            OnObjectReceived(this, e);
        }

        private void Serial_ConnectionStateChanged(object sender, PortConnectionStateChangedEventArgs e)
        {
            // The state is stored first, which raises the four property notifications, and
            // PortConnectionStateChanged is raised after. Handlers of the event therefore already
            // read the new IsConnected value.
            this.ConnectionState = e.ConnectionState;

            OnPortConnectionStateChanged(this, e);
        }

        private void ControlledTcpClient_ClientConnectionStateChanged(object sender, ClientConnectionStateChangedEventArgs e)
        {
            OnClientConnectionStateChanged(this, e);
        }

        private void TcpServer_DeserializationException(object sender, DeserializationExceptionEventArgs e)
        {
            OnDeserializationException(this, e);
        }

        /// <summary>
        /// Single entry point for received data from every transport, and also from LoadFromFile
        /// and Feed, which pass a null sender. The raw BytesReceived event fires for None and Json
        /// but not Binary, using a new args object that carries only Bytes.
        /// </summary>
        private void Serial_BytesReceived(object sender, BytesReceivedEventArgs e)
        {
            if (settings.SerializationMode == StreamSerializationModes.None || settings.SerializationMode == StreamSerializationModes.Json)
                OnBytesReceived(this, new BytesReceivedEventArgs() { Bytes = e.Bytes });

            // Hvis dataen allerede er fanget af TcpServer, må det ikke ske igen her
            if (sender is TcpServer) return;

            switch (settings.SerializationMode)
            {
                case StreamSerializationModes.None:

                    // One LineDecoder is kept for the life of the object and receives each chunk
                    // in turn, with its full length.
                    if (lineReader == null) lineReader = new LineDecoder(settings);

                    foreach (LineReceivedEventArgs eLine in lineReader.GetLines(e.Bytes, e.Bytes.Length))
                        OnLineReceived(this, eLine);

                    break;

                case StreamSerializationModes.Binary:

                    // This processor is shared with Send. Its deserialization failures are
                    // reported through TcpServer_DeserializationException whichever transport
                    // delivered the bytes.
                    if (binaryStreamSerializationProcessor == null)
                    {
                        binaryStreamSerializationProcessor = new BinaryStreamSerializationProcessor(settings);

                        binaryStreamSerializationProcessor.DeserializationException += TcpServer_DeserializationException;
                    }

                    // A single chunk can produce zero, one or several objects, and each one raises
                    // ObjectReceived separately.
                    foreach (var abject in binaryStreamSerializationProcessor.GetClassesFromBytes(e.Bytes, e.Bytes.Length))
                        OnObjectReceived(this, new ObjectReceivedEventArgs() { Object = abject });

                    break;

                case StreamSerializationModes.Json:

                    if (jsonStreamSerializationProcessor == null)
                    {
                        jsonStreamSerializationProcessor = new JsonStreamSerializationProcessor(settings);

                        jsonStreamSerializationProcessor.DeserializationException += TcpServer_DeserializationException;
                    }

                    foreach (var abject in jsonStreamSerializationProcessor.GetClassesFromBytes(e.Bytes, e.Bytes.Length))
                        OnObjectReceived(this, new ObjectReceivedEventArgs() { Object = abject });

                    break;
            }
        }

        private void Port_DebugOccured(object sender, DebugOccuredEventArgs e)
        {
            // Unlike the other forwarders, this passes the original sender on, so Debug handlers
            // see the transport object and not this wrapper.
            OnDebug(sender, e);
        }

        /// <summary>
        /// Raises LineReceived with a ready-made line, without going through any decoder or
        /// transport.
        /// </summary>
        public void OnDebugLineReceived(string line)
        {
            OnLineReceived(this, new LineReceivedEventArgs() { Line = line });
        }

        private void TcpServer_LineReceived(object sender, LineReceivedEventArgs e)
        {
            OnLineReceived(this, e);
        }

        private void Port_LineSent(object sender, LineSentEventArgs e)
        {
            OnLineSent(this, e);
        }

        /// <summary>
        /// Når UDP-annonceringer (broadcasting) modtages i klienten.
        /// </summary>
        private void BroadcastClient_BroadcastAdvertisementReceived(object sender, BroadcastAdvertisementReceivedEventArgs e)
        {
            Events.OnEvent(this.BroadcastAdvertisementReceived, this, e, synchronizationObject);
        }

        /// <summary>
        /// Send serialiserede data
        /// </summary>
        /// <param name="obj"></param>
        public virtual void Send(object obj)
        {
            // In None mode objects are dropped without any event. In the other modes nothing is
            // sent either unless the state is Connected.
            switch (settings.SerializationMode)
            {
                case StreamSerializationModes.None:
                    return;

                default:

                    // Hvis der ikke er tilsluttet til noget, skal vi ikke sende noget.
                    if (ConnectionState != enumConnectionState.Connected)
                        return;

                    byte[] bytes = null;

                    try
                    {
                        // Only serialization sits inside the try. An exception from the
                        // transport's send below reaches the caller.
                        switch (settings.SerializationMode)
                        {
                            case StreamSerializationModes.Binary:

                                if (binaryStreamSerializationProcessor == null)
                                {
                                    binaryStreamSerializationProcessor = new BinaryStreamSerializationProcessor(settings);

                                    binaryStreamSerializationProcessor.DeserializationException += TcpServer_DeserializationException;
                                }

                                bytes = binaryStreamSerializationProcessor.GetSerializedObject(obj);

                                break;
                            case StreamSerializationModes.Json:

                                if (jsonStreamSerializationProcessor == null)
                                {
                                    jsonStreamSerializationProcessor = new JsonStreamSerializationProcessor(settings);

                                    jsonStreamSerializationProcessor.DeserializationException += TcpServer_DeserializationException;
                                }

                                bytes = jsonStreamSerializationProcessor.GetSerializedObject(obj);

                                break;
                        }

                        // A null result from a processor ends the call silently, without sending
                        // and without raising LineSent.
                        if (bytes == null) return;
                    }
                    catch (Exception e)
                    {
                        // Pauses an attached debugger at the failure, then reports it through
                        // Debug instead of throwing.
                        if (Debugger.IsAttached)
                            Debugger.Break();

                        OnDebug(this, new DebugOccuredEventArgs() { Message = "Fejl under serialisering af objekt i Send: " + e.Message, Exception = e });
                        return;
                    }

                    // The UDP receiver layer has no case here, so in that layer the object is
                    // serialized but not transmitted, and LineSent is still raised below.
                    switch (settings.Layer)
                    {

                        case CommunicationSettings.enumLayer.Serial:

                            if (Serial != null)
                                Serial.Send(bytes);

                            break;
                        case CommunicationSettings.enumLayer.UdpSender:

                            if (UdpSender != null)
                                UdpSender.Send(bytes);

                            break;
                        case CommunicationSettings.enumLayer.TcpClient:

                            if (TcpClient != null)
                                TcpClient.Send(bytes);

                            break;
                        case CommunicationSettings.enumLayer.TcpServer:

                            if (TcpServer != null)
                                TcpServer.SendBytes(bytes);

                            break;
                        case CommunicationSettings.enumLayer.BroadcastClient:

                            if (BroadcastClient != null)
                                BroadcastClient.Send(bytes);

                            break;
                        case CommunicationSettings.enumLayer.BroadcastServer:

                            if (BroadcastServer != null)
                                BroadcastServer.SendBytes(bytes);

                            break;
                    }

                    // The text is ToString() joined directly to the namespace, not the type name.
                    // An object whose ToString returns "X" in namespace "A.B" is logged as
                    // "XObject of type 'A.B'".
                    OnLineSent(this, new LineSentEventArgs() { Line = obj.ToString() + "Object of type '" + obj.GetType().Namespace + "'" });

                    break;

            }
        }

        /// <summary>
        /// Tilføj start og slut-tegn til beskeden, det kunne eksempelvist være <,>
        /// </summary>
        public string GetEncapsulatedLine(string message)
        {
            // Wraps the text in the delimiter strings parsed by ApplySettings. With "<" and ">" as
            // delimiters, "42" becomes "<42>".
            return settings.lineBeginParsed + message + settings.lineEndParsed;
        }

        /// <summary>
        /// Afsend en ascii-tekst inklusiv start og slut-tegn
        /// </summary>
        public virtual void SendEncapsulated(string message)
        {
            // Goes through SendPlain, so the connection check and the LineSent event both happen
            // there.
            SendPlain(GetEncapsulatedLine(message));
        }

        /// <summary>
        /// Afsend synkront en ascii-tekst inklusiv start og slut-tegn
        /// </summary>
        public virtual void SendEncapsulatedSynchronous(string message)
        {
            // The synchronous variants handle only the Serial, UdpSender and TcpClient layers. In
            // other layers the text is encoded and dropped, and neither variant raises LineSent.
            if (ConnectionState != enumConnectionState.Connected)
                return;

            // Builds the same string as GetEncapsulatedLine, inline.
            byte[] bytes = this.settings.encodingParsed.GetBytes(settings.lineBeginParsed + message + settings.lineEndParsed);

            switch (settings.Layer)
            {
                case CommunicationSettings.enumLayer.Serial:
                    if (Serial != null) Serial.SendSynchronous(bytes);
                    break;

                case CommunicationSettings.enumLayer.UdpSender:
                    // The UDP sender has no separate synchronous call here, so it uses its normal
                    // Send.
                    if (UdpSender != null) UdpSender.Send(bytes);
                    break;

                case CommunicationSettings.enumLayer.TcpClient:
                    if (TcpClient != null) TcpClient.SendSynchronous(bytes);
                    break;
            }
        }

        /// <summary>
        /// Afsend synkront en ascii-tekst uden start og slut-tegn
        /// </summary>
        public virtual void SendPlainSynchronous(string message)
        {
            if (ConnectionState != enumConnectionState.Connected)
                return;

            // Sent without delimiters, so any framing the receiver expects has to be in the
            // message already.
            byte[] bytes = this.settings.encodingParsed.GetBytes(message);

            switch (settings.Layer)
            {
                case CommunicationSettings.enumLayer.Serial:
                    if (Serial != null) Serial.SendSynchronous(bytes);
                    break;

                case CommunicationSettings.enumLayer.UdpSender:
                    if (UdpSender != null) UdpSender.Send(bytes);
                    break;

                case CommunicationSettings.enumLayer.TcpClient:
                    if (TcpClient != null) TcpClient.SendSynchronous(bytes);
                   break;
            }
        }

        /// <summary>
        /// Afsend enkellinje via port
        /// </summary>
        public virtual void SendPlain(string line)
        {
            // Hvis der ikke er tilsluttet til noget, skal vi ikke sende noget.
            if (ConnectionState != enumConnectionState.Connected)
                return;

            // Encoded with encodingParsed, which ApplySettings fills and the constructors
            // guarantee has run.
            byte[] bytes = this.settings.encodingParsed.GetBytes(line);

            switch (settings.Layer)
            {
                case CommunicationSettings.enumLayer.Serial:

                    if (Serial != null) Serial.Send(bytes);

                    break;
                case CommunicationSettings.enumLayer.UdpReceiver:

                    // In the UDP receiver layer text goes through UdpReceive.Send, whereas
                    // SendBytes uses SendSynchronous with an explicit host and port.
                    if (UdpReceive != null) UdpReceive.Send(bytes);

                    break;
                case CommunicationSettings.enumLayer.UdpSender:

                    if (UdpSender != null) UdpSender.Send(bytes);

                    break;
                case CommunicationSettings.enumLayer.TcpClient:

                    if (TcpClient != null) TcpClient.Send(bytes);

                    break;
                case CommunicationSettings.enumLayer.TcpServer:

                    if (TcpServer != null) TcpServer.SendBytes(bytes);

                    break;
                case CommunicationSettings.enumLayer.BroadcastClient:

                    if (BroadcastClient != null) BroadcastClient.Send(bytes);

                    break;
                case CommunicationSettings.enumLayer.BroadcastServer:

                    if (BroadcastServer != null) BroadcastServer.SendBytes(bytes);

                    break;
            }

            // Raised with the original string whenever the state is Connected, even if the
            // selected layer's field was null and nothing went out.
            Events.OnEvent(this.LineSent, this, new LineSentEventArgs() { Line = line }, synchronizationObject);
        }

        /// <summary>
        /// Send rå bytes til den fjernstation vi har nu. Hvis det er UDP Receiver, kan vi også specificere destinationIP
        /// </summary>
        /// <param name="bytes"></param>
        public virtual void SendBytes(byte[] bytes, string udpReceiverRemoteHostToSendTo = null)
        {
            // Hvis der ikke er tilsluttet til noget, skal vi ikke sende noget.
            if (ConnectionState != enumConnectionState.Connected)
                return;

            switch (settings.Layer)
            {
                case CommunicationSettings.enumLayer.Serial:

                    if (Serial != null) Serial.Send(bytes);

                    break;
                case CommunicationSettings.enumLayer.UdpReceiver:

                    // When no host is given, RemoteHostOnly from the settings is used. The
                    // destination port is this side's ListeningPort, so the reply goes to the same
                    // port number that is being listened on.
                    if (UdpReceive != null) UdpReceive.SendSynchronous(bytes, udpReceiverRemoteHostToSendTo??this.Settings.UdpReceiveSettings.RemoteHostOnly, settings.UdpReceiveSettings.ListeningPort);

                    break;
                case CommunicationSettings.enumLayer.UdpSender:

                    if (UdpSender != null) UdpSender.Send(bytes);

                    break;
                case CommunicationSettings.enumLayer.TcpClient:

                    if (TcpClient != null) TcpClient.Send(bytes);

                    break;
                case CommunicationSettings.enumLayer.TcpServer:

                    if (TcpServer != null) TcpServer.SendBytes(bytes);

                    break;
                case CommunicationSettings.enumLayer.BroadcastClient:

                    if (BroadcastClient != null) BroadcastClient.Send(bytes);

                    break;
                case CommunicationSettings.enumLayer.BroadcastServer:

                    if (BroadcastServer != null) BroadcastServer.SendBytes(bytes);

                    break;
            }

            // The logged text is always decoded as UTF8, whatever encodingParsed is, so non-UTF8
            // payloads may appear garbled in LineSent.
            Events.OnEvent(this.LineSent, this, new LineSentEventArgs() { Line = System.Text.Encoding.UTF8.GetString(bytes) }, synchronizationObject);
        }

        /// <summary>
        /// Send bytes
        /// </summary>
        public void SendBytes(byte[] bytes, int index, int length)
        {
            // Hvis der ikke er tilsluttet til noget, skal vi ikke sende noget.
            if (ConnectionState != enumConnectionState.Connected)
                return;

            // Copies the requested slice into its own array. For a 10-byte array with index 2 and
            // length 5, elements 2 to 6 are sent. A range past the end makes Array.Copy throw
            // before anything is sent.
            byte[] xbytes = new byte[length];

            Array.Copy(bytes, index, xbytes, 0, length);

            switch (settings.Layer)
            {
                case CommunicationSettings.enumLayer.Serial:

                    if (Serial != null) Serial.Send(xbytes);

                    break;
                case CommunicationSettings.enumLayer.UdpReceiver:

                    // This overload has no host parameter, so in the UDP receiver layer it always
                    // sends to RemoteHostOnly.
                    if (UdpReceive != null) UdpReceive.SendSynchronous(xbytes, this.Settings.UdpReceiveSettings.RemoteHostOnly, settings.UdpReceiveSettings.ListeningPort);

                    break;
                case CommunicationSettings.enumLayer.UdpSender:

                    if (UdpSender != null) UdpSender.Send(xbytes);

                    break;
                case CommunicationSettings.enumLayer.TcpClient:

                    if (TcpClient != null) TcpClient.Send(xbytes);

                    break;
                case CommunicationSettings.enumLayer.TcpServer:

                    if (TcpServer != null) TcpServer.SendBytes(xbytes);

                    break;
                case CommunicationSettings.enumLayer.BroadcastClient:

                    if (BroadcastClient != null) BroadcastClient.Send(xbytes);

                    break;
                case CommunicationSettings.enumLayer.BroadcastServer:

                    if (BroadcastServer != null) BroadcastServer.SendBytes(xbytes);

                    break;
            }

            Events.OnEvent(this.LineSent, this, new LineSentEventArgs() { Line = System.Text.Encoding.UTF8.GetString(xbytes) }, synchronizationObject);
        }

        /// <summary>
        /// De klienter der er forbundet til TcpServer eller BroadcastServer.
        /// </summary>
        public List<TcpServerClient> ConnectedClients
        {
            // With no server layer active, each read returns a new empty list, so adding to it
            // changes nothing.
            get
            {
                if (TcpServer != null) return TcpServer.ConnectedClients;
                if (BroadcastServer != null) return BroadcastServer.ConnectedClients;
                return new List<TcpServerClient>();
            }
        }

        /// <summary>
        /// Counts the same list as ConnectedClients and gives 0 when no server transport exists.
        /// </summary>
        public int ConnectedClientsCount
        {
            get
            {
                if (TcpServer != null) return TcpServer.ConnectedClients.Count;
                if (BroadcastServer != null) return BroadcastServer.ConnectedClients.Count;
                return 0;
            }
        }

        public Communication GetBroadcastUdpPort()
        {
            // Gives the inner Communication that the broadcast transports expose. Every other
            // layer returns null.
            switch (settings.Layer)
            {
                case CommunicationSettings.enumLayer.BroadcastClient:
                    return BroadcastClient.tempCommunication;
                case CommunicationSettings.enumLayer.BroadcastServer:
                    return BroadcastServer.udp;
            }

            return null;
        }

        public void LoadFromFile(string path)
        {
            // FileMode.Open throws if the file is missing. The contents then go through the
            // receive path as one chunk, just like data from a transport.
            FileStream fs = new FileStream(path, FileMode.Open);
            byte[] bytes = new byte[fs.Length];
            fs.Read(bytes, 0, bytes.Length);
            fs.Close();

            Serial_BytesReceived(null, new BytesReceivedEventArgs() { Bytes = bytes });
        }

        /// <summary>
        /// Lets text be injected without a connection. The text is encoded with encodingParsed and
        /// then decoded according to SerializationMode like real received data.
        /// </summary>
        public void Feed(string text)
        {
            // Til kommunikationsvinduet, hvor vi blot ønsker at fodre en linje i stedet for at have en kommunikationsforbindelse
            byte[] bytes = this.Settings.encodingParsed.GetBytes(text);

            Serial_BytesReceived(null, new BytesReceivedEventArgs() { Bytes = bytes });
        }

        /// <summary>
        /// Initialiser en række communications
        /// </summary>
        public static Communication[] Initialize(CommunicationSettings[] communicationSettings, Form form, bool startNow)
        {
            // Creates one instance per settings element, in the same order. The form serves as the
            // synchronization object, since a Form implements ISynchronizeInvoke.
            Communication[] communicationPorts = new Communication[communicationSettings.Length];

            for (int i = 0; i < communicationPorts.Length; i++)
            {
                communicationPorts[i] = new Communication(form, communicationSettings[i]);

                // When startNow is false, the caller must call Connect on each instance.
                if (startNow) communicationPorts[i].Connect();
            }

            return communicationPorts;
        }

        /// <summary>
        /// A non-null thread also serves as the on/off state that ContinouosPings reports.
        /// </summary>
        Thread continouosPingThread = null;

        /// <summary>
        /// Når denne er slået til, sender vi automatisk pings hvert sekund
        /// </summary>
        public bool ContinouosPings
        {
            get { return continouosPingThread != null; }
            set
            {
                if (value == true)
                {
                    StartContinuousPings();
                }
                else
                {
                    StopContinuousPings();
                }
            }
        }

        void StartContinuousPings()
        {
            // Calling it again has no effect while a thread exists. In None mode it refuses,
            // because Send would discard the pings, so setting the property to true leaves it
            // reading false.
            if (continouosPingThread != null) return;
            if (settings.SerializationMode == StreamSerializationModes.None) return;

            continouosPingThread = new Thread(ContinousPingThread);
            continouosPingThread.IsBackground = true;
            continouosPingThread.Start();
        }

        void StopContinuousPings()
        {
            if (continouosPingThread == null) return;

            // Abort raises ThreadAbortException inside the loop, which makes the thread return;
            // Join waits for that before the field is cleared.
            continouosPingThread.Abort();
            continouosPingThread.Join();
            continouosPingThread = null;
        }

        void ContinousPingThread()
        {
            // Starting at MinValue makes the first check pass, so a ping is sent immediately.
            // After that the loop checks every millisecond and sends once at least one second has
            // passed. Send drops pings while the link is not Connected.
            DateTime lastSent = DateTime.MinValue;
            while (true)
            {
                try
                {
                    DateTime now = DateTime.Now;
                    if (now.Subtract(lastSent).TotalSeconds >= 1)
                    {
                        lastSent = now;
                        this.Send(new Packets.Ping());
                    }
                }
                catch (ThreadAbortException) { return; }
                catch (Exception)
                {
                    // Any other exception is swallowed and the loop goes on; continue skips the
                    // one-millisecond sleep for that pass.
                    continue;
                }

                Thread.Sleep(1);
            }
        }

        public override string ToString()
        {
            // Delegates to the settings, so lists of ports show their configuration text.
            return settings.ToString();
        }

        /// <summary>
        /// Vis kommunikationsvinduet
        /// </summary>
        public void ShowWindow(string title)
        {
            // ShowDialog blocks until the window closes. As a WPF window, it has to be created on
            // an STA thread.
            Wpf.CommunicationWindow window = new Wpf.CommunicationWindow(this, title);
            window.ShowDialog();
        }

        public void ShowWindow()
        {
            ShowWindow("");
        }

        /// <summary>
        /// Det seneste endpoint der er modtaget UDP data fra
        /// </summary>
        public EndPoint LastReceivedUdpEndpoint
        {
            // Returns null unless the UDP receiver layer is active and connected.
            get
            {
                if (UdpReceive == null) return null;
                return UdpReceive.ReceivedRemoteEndpoint;
            }
        }

        /// <summary>
        /// Exceptions are swallowed, because an unhandled exception on the finalizer thread would
        /// end the process.
        /// </summary>
        ~Communication()
        {
            try
            {
                this.Disconnect();
            }
            catch (Exception)
            {
            }
        }

        #region Logging

        /// <summary>
        /// Log hændelse
        /// </summary>
        public event EventHandler<LogEventArgs> Log;

        /// <summary>
        /// Udløs en log hændelse
        /// </summary>
        public void OnLog(string text)
        {
            // Wraps the text in LogEventArgs and forwards it to the overload below.
            OnLog(new LogEventArgs { Text = text });
        }

        /// <summary>
        /// Udløs en log hændelse
        /// </summary>
        public void OnLog(LogEventArgs e)
        {
            // Log does not use Events.OnEvent: it checks for subscribers itself and, when
            // InvokeRequired, calls Invoke, which blocks until the owning thread has run the
            // handlers.
            if (Log == null) return;

            if (synchronizationObject != null && synchronizationObject.InvokeRequired == true)
            {
                synchronizationObject.Invoke(Log, new object[] { this, e });
                return;
            }

            Log(this, e);
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Kald ved PropertyChange
        /// </summary>
        /// <param name="propertyName"></param>
        public virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            // Copying the delegate to a local first means a concurrent unsubscribe between the
            // null check and the call cannot turn it into null.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                // Invoke is synchronous, so a state change raised on a transport thread waits
                // until the UI thread has handled the notification.
                if (this.synchronizationObject != null && this.synchronizationObject.InvokeRequired)
                    this.synchronizationObject.Invoke(handler, new object[] { this, new PropertyChangedEventArgs(propertyName) });
                else
                    handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        /// <summary>
        /// Sæt en enkelt pin til det angivne boolsk værdi
        /// </summary>
        public void SetSerialPin(SerialPins pin, bool isSet)
        {
            // Does nothing unless the serial layer has been connected and its port object exists.
            if (Serial != null)
                Serial.SetPin(pin, isSet);
        }

    }
}
