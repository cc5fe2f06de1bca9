/*
 * Holds the configuration of one communication link: a selected Layer plus one settings object per
 * layer kind, of which the text members read only the object matching Layer. Every layer settings
 * object exists from construction, and the static Create helpers fill one of them in place, so the
 * others keep their defaults. XmlIgnore marks the runtime-only fields that stay out of XML
 * serialization. PropertyChanged lets WPF bindings and the property grid refresh.
 * LayerInformation, ToShortString, ToCompactString and GetOverview each switch on the layer to
 * build a text summary, and ToString returns InfoString for CommunicationSettingsConverter.
 */
using evdaro.Communication.Udp;
using evdaro.Communication.Serial;
using evdaro.Communication.Tcp;
using evdaro.Communication.Broadcast;
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using evdaro.Communication.Wpf;
using System.ComponentModel;

namespace evdaro.Communication
{
    /// <summary>
    /// This class allows to store the different communication layer parameters e.g. <see cref="TcpClient"/>, <see cref="UdpSender"/>, <see cref="UdpReceiver"/>, <see cref="SerialPort"/>
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(CommunicationSettingsConverter))]
    public class CommunicationSettings : INotifyPropertyChanged
    {
        // localized categories (WPF PropertyGrid)
        const string catSerial = "SerialSettings";
        const string catUdp = "UdpSettings";
        const string catTcp = "TcpSettings";
        const string catBroadcast = "BroadcastSettings";
        const string catGeneral = "GeneralSettings";

        /// <summary>
        /// Member order fixes the integers exposed by LayerIndex, from Serial as 0 to
        /// BroadcastClient as 6. Serial, as the zero value, is also the layer of an instance built
        /// with the parameterless constructor.
        /// </summary>
        public enum enumLayer
        {
            [LocalizedEnumDisplayName("Serial")]
            Serial,
            [LocalizedEnumDisplayName("TcpClient")]
            TcpClient,
            [LocalizedEnumDisplayName("TcpServer")]
            TcpServer,
            [LocalizedEnumDisplayName("UdpSender")]
            UdpSender,
            [LocalizedEnumDisplayName("UdpReceiver")]
            UdpReceiver,
            [LocalizedEnumDisplayName("BroadcastServer")]
            BroadcastServer,
            [LocalizedEnumDisplayName("BroadcastClient")]
            BroadcastClient
        }

        /// <summary>
        /// When false, InfoString prefixes the text with "DISABLED ".
        /// </summary>
        bool enabled = true;
        /// <summary>
        /// Each layer's settings object is created up front, so the factory initializers can assign
        /// into it and the switches can read it without checks, unless a setter later assigns null.
        /// </summary>
        SerialSettings serialSettings = new SerialSettings();
        UdpReceiveSettings udpReceiveSettings = new UdpReceiveSettings();
        UdpSendSettings udpSendSettings = new UdpSendSettings();
        TcpServerSettings tcpServerSettings = new TcpServerSettings();
        TcpClientSettings tcpClientSettings = new TcpClientSettings();
        BroadcastServerSettings broadcastServerSettings = new BroadcastServerSettings();
        BroadcastClientSettings broadcastClientSettings = new BroadcastClientSettings();

        /// <summary>
        /// Only the encoding name is stored; EncodingConverter offers the suggested names, and
        /// encodingParsed below is excluded from XML.
        /// </summary>
        string encoding = "UTF8";
        /// <summary>
        /// These XmlIgnore fields are left out of XML serialization, and this class never assigns
        /// them after their initializers.
        /// </summary>
        [XmlIgnore]
        public Encoding encodingParsed;
        [XmlIgnore]
        public string lineBeginParsed = "";
        [XmlIgnore]
        public string lineEndParsed = "";






        [LocalizedCategory(catGeneral)]
        [TypeConverter(typeof(LocalizableEnumDisplayNameTypeConverter))]
        public enumLayer Layer
        {
            get { return layer; }
            // Raises PropertyChanged("Layer") on every assignment, even when the value is
            // unchanged.
            set { layer = value; OnPropertyChanged("Layer"); }
        }

        /// <summary>
        /// Integer form of Layer that goes through the Layer setter, so it also raises
        /// PropertyChanged("Layer"). The cast is unchecked: a value such as 7 gives an undefined
        /// layer, for which LayerInformation and ToShortString throw NotImplementedException and
        /// ToCompactString returns an empty string.
        /// </summary>
        [Browsable(false)]
        public int LayerIndex
        {
            get { return (int)this.Layer; }
            set { this.Layer = (enumLayer)value; }
        }

        [LocalizedCategory(catGeneral)]
        [LocalizedDisplayName("Enabled")]
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; OnPropertyChanged("Enabled"); }
        }
        [LocalizedCategory("Serial")]
        [LocalizedDisplayName("SerialSettings")]
        public SerialSettings SerialSettings
        {
            get { return serialSettings; }
            // Raises PropertyChanged with catSerial, whose value "SerialSettings" equals this
            // property's name.
            set { serialSettings = value; OnPropertyChanged(catSerial); }
        }



        [LocalizedCategory(catUdp)]
        [LocalizedDisplayName("UdpReceiveSettings")]
        public UdpReceiveSettings UdpReceiveSettings
        {
            get { return udpReceiveSettings; }
            set { udpReceiveSettings = value; OnPropertyChanged("UdpReceiveSettings"); }
        }

        [LocalizedCategory(catUdp)]
        [LocalizedDisplayName("UdpSendSettings")]
        public UdpSendSettings UdpSendSettings
        {
            get { return udpSendSettings; }
            set { udpSendSettings = value; OnPropertyChanged("UdpSendSettings"); }
        }

        [LocalizedCategory(catTcp)]
        [LocalizedDisplayName("TcpServerSettings")]
        public TcpServerSettings TcpServerSettings
        {
            get { return tcpServerSettings; }
            set { tcpServerSettings = value; OnPropertyChanged("TcpServerSettings"); }
        }

        [LocalizedCategory(catTcp)]
        [LocalizedDisplayName("TcpClientSettings")]
        public TcpClientSettings TcpClientSettings
        {
            get { return tcpClientSettings; }
            set { tcpClientSettings = value; OnPropertyChanged("TcpClientSettings"); }
        }

        [LocalizedCategory(catBroadcast)]
        [LocalizedDisplayName("BroadcastServerSettings")]
        public BroadcastServerSettings BroadcastServerSettings
        {
            get { return broadcastServerSettings; }
            set
            {
                broadcastServerSettings = value;
                OnPropertyChanged("BroadcastServerSettings");
            }
        }

        [LocalizedCategory(catBroadcast)]
        [LocalizedDisplayName("BroadcastClientSettings")]
        public BroadcastClientSettings BroadcastClientSettings
        {
            get { return broadcastClientSettings; }
            set
            {
                broadcastClientSettings = value;
                OnPropertyChanged("BroadcastClientSettings");
            }
        }


        [TypeConverter(typeof(EncodingConverter))]
        [LocalizedCategory(catGeneral)]
        [LocalizedDisplayName("Encoding")]
        public string Encoding
        {
            get { return encoding; }
            // Unlike Layer and the layer settings, this setter raises no PropertyChanged;
            // Description behaves the same way.
            set { encoding = value; }
        }


        string description = "";

        /// <summary>
        /// Any user defined description for convenience
        /// </summary>
        [LocalizedCategory(catGeneral)]
        [LocalizedDisplayName("Description")]
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Byte form of the begin delimiter; it is not serialized, and only the int array below is
        /// persisted.
        /// </summary>
        [XmlIgnore]
        public byte[] lineByteBegins = new byte[0];

        /// <summary>
        /// Empty by default, unlike the end delimiter.
        /// </summary>
        int[] lineBegins = new int[0];
        [LocalizedCategory(catGeneral)]
        [LocalizedDisplayName("LineBeginDelimiter")]
        public int[] LineBeginDelimiter
        {
            get { return lineBegins; }
            set { lineBegins = value; }
        }

        [XmlIgnore]
        public byte[] lineByteEnds = new byte[0];
        /// <summary>
        /// By default the end delimiter is the single value 13, carriage return.
        /// </summary>
        int[] lineEnds = new int[] { 13 };
        [LocalizedCategory(catGeneral)]
        [LocalizedDisplayName("LineEndDelimiter")]
        public int[] LineEndDelimiter
        {
            get { return lineEnds; }
            set { lineEnds = value; }
        }

        /// <summary>
        /// Useful to show settings in UI in a user friendly way.
        /// </summary>
        /// <returns></returns>
        public string GetOverview()
        {
            // Starts as "Layer (Encoding, ". For example, Serial with encoding "UTF8", port "COM3"
            // and baud rate 9600 gives "Serial (UTF8, COM3, 9600)".
            StringBuilder overview = new StringBuilder(Layer.ToString() + " (" + Encoding + ", ");
            // Only Serial and UdpReceiver add details; any other layer ends as, for example,
            // "TcpClient (UTF8, )".
            switch (Layer)
            {
                case enumLayer.Serial:
                    overview.Append(this.SerialSettings.Port + ", " + this.SerialSettings.Baudrate.ToString());
                    break;
                case enumLayer.UdpReceiver:
                    // The host filter and its comma are omitted when RemoteHostOnly is null,
                    // giving for example "UdpReceiver (UTF8, Port 5000)".
                    overview.Append((this.UdpReceiveSettings.RemoteHostOnly != null ? this.UdpReceiveSettings.RemoteHostOnly + ", " : "") + "Port " + this.UdpReceiveSettings.ListeningPort.ToString());
                    break;
            }
            overview.Append(")");
            return overview.ToString();

        }

        /// <summary>
        /// CommunicationSettingsConverter uses this text as the collapsed display in a property
        /// grid.
        /// </summary>
        public override string ToString()
        {
            return InfoString;
        }
        [Browsable(false)]
        public string LayerInformation
        {
            get
            {
                string s = "";
                s += Layer.ToString() + " (";
                // Embeds the full ToString of the settings object that matches Layer.
                switch (Layer)
                {
                    case enumLayer.Serial:
                        s += this.SerialSettings.ToString();
                        break;
                    case enumLayer.UdpReceiver:
                        s += this.UdpReceiveSettings.ToString();
                        break;
                    case enumLayer.UdpSender:
                        s += this.UdpSendSettings.ToString();
                        break;
                    case enumLayer.TcpClient:
                        s += this.TcpClientSettings.ToString();
                        break;
                    case enumLayer.TcpServer:
                        s += this.TcpServerSettings.ToString();
                        break;
                    case enumLayer.BroadcastClient:
                        s += this.BroadcastClientSettings.ToString();
                        break;
                    case enumLayer.BroadcastServer:
                        s += broadcastServerSettings.ToString();
                        break;
                    default:
                        // Reached only for an integer outside the enum, for example one set
                        // through LayerIndex.
                        throw new NotImplementedException();

                }
                // The suffix appears unless the mode is None; for example, TcpServer in Binary
                // mode gives "TcpServer (<server settings> / Binary serialized)".
                return s + (SerializationMode == StreamSerializationModes.None ? "" : string.Format(" / {0} serialized", SerializationMode)) + ")";
            }
        }

        public string ToShortString()
        {
            string s;
            s = Layer.ToString() + " (";

            // The comparison is against "" only, so a null Description still adds " - ".
            if (this.Description != "")
            {
                s += this.Description + " - ";
            }
            switch (Layer)
            {
                case enumLayer.Serial:
                    s += this.SerialSettings.ToShortString();
                    break;
                case enumLayer.UdpReceiver:
                    s += this.UdpReceiveSettings.ToShortString();
                    break;
                case enumLayer.UdpSender:
                    s += this.UdpSendSettings.ToShortString();
                    break;
                case enumLayer.TcpClient:
                    s += this.TcpClientSettings.ToShortString();
                    break;
                case enumLayer.TcpServer:
                    s += this.TcpServerSettings.ToShortString();
                    break;
                case enumLayer.BroadcastClient:
                    s += this.BroadcastClientSettings.ToShortString();
                    break;
                case enumLayer.BroadcastServer:
                    s += this.BroadcastServerSettings.ToShortString();
                    break;
                default:
                    throw new NotImplementedException();

            }
            // Same serialization suffix as LayerInformation, but built around the shorter
            // per-layer ToShortString text.
            return s + (SerializationMode == StreamSerializationModes.None ? "" : string.Format(" / {0} serialized", SerializationMode)) + ")";
        }


        /// <summary>
        /// Keeps all field defaults, so Layer is Serial and Enabled is true.
        /// </summary>
        public CommunicationSettings()
        {
        }

        public CommunicationSettings(enumLayer layer, bool useSerialization)
        {
            this.Layer = layer;
            // The boolean maps true to Binary and false to None.
            this.SerializationMode = useSerialization ? StreamSerializationModes.Binary : StreamSerializationModes.None;
        }

        public static CommunicationSettings CreateBroadcastClient(int broadcastPort)
        {
            // A nested initializer such as BroadcastClientSettings = { ... } sets members on the
            // existing object returned by the getter. It does not call the setter, so no
            // PropertyChanged is raised for it. Broadcast settings always use Binary
            // serialization.
            CommunicationSettings c = new CommunicationSettings(enumLayer.BroadcastClient, true)
            {
                BroadcastClientSettings = { BroadcastUdpPort = broadcastPort }
            };
            return c;

        }

        public static CommunicationSettings CreateBroadcastServer(string broadcastHost, int broadcastPort, int localPort)
        {
            // Sets the three broadcast server values on the pre-created BroadcastServerSettings
            // instance; Binary serialization is always on.
            CommunicationSettings c = new CommunicationSettings(enumLayer.BroadcastServer, true)
            {
                BroadcastServerSettings = { BroadcastUdpPort = broadcastPort, BroadcastUdpHost = broadcastHost, LocalPort = localPort }
            };
            return c;
        }

        internal static CommunicationSettings CreateUdpReceiver(int listeningPort, bool appendLineEnd, string remoteHostOnly,
                bool useStreamSerialization)
        {
            // The property initializer and the udpReceiveSettings field initializer reach the same
            // instance, so all three values land on one object.
            CommunicationSettings s = new CommunicationSettings(enumLayer.UdpReceiver, useStreamSerialization)
            {
                UdpReceiveSettings =
                    {
                        ListeningPort = listeningPort,

                    },
                udpReceiveSettings =
                    {
                        AppendLineEndOnNewPacket = appendLineEnd,
                        RemoteHostOnly = remoteHostOnly
                    }
                ,

            };
            return s;

        }

        public static CommunicationSettings CreateUdpSender(string remoteHost, int remotePort, bool broadcastOnAllPortsSeperately,
                bool useStreamSerialization)
        {
            // As above, RemoteHost, RemotePort and BroadcastOnAllPortsSeperately all end up on the
            // single udpSendSettings instance.
            CommunicationSettings s = new CommunicationSettings(enumLayer.UdpSender, useStreamSerialization)
            {
                UdpSendSettings =
                    {
                        RemoteHost = remoteHost,
                        RemotePort = remotePort
                    },
                udpSendSettings =
                {
                    BroadcastOnAllPortsSeperately = broadcastOnAllPortsSeperately
                }

            };
            return s;

        }

        public static CommunicationSettings CreateTcpClient(string host, int port, bool useStreamSerialization)
        {
            // Writes into the existing tcpClientSettings field object, so a TcpClient layer read
            // by ToCompactString yields, for example, "localhost:5000".
            CommunicationSettings s = new CommunicationSettings(enumLayer.TcpClient, useStreamSerialization)
            {
                tcpClientSettings =
                    {
                        RemoteHost = host,
                        RemotePort = port
                    }

            };
            return s;

        }

        public static CommunicationSettings CreateTcpServer(int port, bool useStreamSerialization)
        {
            // Only LocalPort is set; the other TcpServerSettings members keep their defaults.
            CommunicationSettings s = new CommunicationSettings(enumLayer.TcpServer, useStreamSerialization)
            {
                tcpServerSettings =
                    {
                        LocalPort = port
                    }

            };
            return s;

        }

        /// <summary>
        /// Unlike the internal overload, this one leaves RemoteHostOnly at its default, so no
        /// sender filter is applied from here.
        /// </summary>
        public static CommunicationSettings CreateUdpReceiver(int port, bool appendLineOnPacket, bool useStreamSerialization)
        {
            CommunicationSettings s = new CommunicationSettings(enumLayer.UdpReceiver, useStreamSerialization)
            {
                udpReceiveSettings =
                    {
                        ListeningPort = port,
                        AppendLineEndOnNewPacket = appendLineOnPacket
                    }

            };
            return s;

        }

        public static CommunicationSettings CreateSerial(string port, int baudrate, bool useStreamSerialization)
        {
            // Port and baud rate go into the pre-created serialSettings instance; the other serial
            // values stay at their defaults.
            CommunicationSettings s = new CommunicationSettings(enumLayer.Serial, useStreamSerialization)
            {
                serialSettings =
                    {
                        Port = port,
                        Baudrate = baudrate
                    }

            };
            return s;

        }

        /// <summary>
        /// Backing field for Layer; ToCompactString reads it directly.
        /// </summary>
        enumLayer layer;



        /// <summary>
        /// An auto-property that raises no PropertyChanged; LayerInformation and ToShortString read
        /// it for their serialization suffix.
        /// </summary>
        [LocalizedCategory(catGeneral)]
        [LocalizedDisplayName("SerializationMode")]
        public StreamSerializationModes SerializationMode { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public so outside code can raise names that are not properties here, such as
        /// "ConnectionOverview" from the WPF control; with no subscribers, nothing is raised.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// A string which only contains the value in plain detail.
        /// </summary>
        /// <returns></returns>
        public string ToCompactString()
        {
            // Gives bare values only, for example "COM3" or "5000"; BroadcastClient,
            // BroadcastServer and undefined layers fall through to an empty string.
            switch (layer)
            {
                case enumLayer.Serial:
                    return serialSettings.Port;
                case enumLayer.TcpClient:
                    return tcpClientSettings.RemoteHost + ":" + tcpClientSettings.RemotePort;
                case enumLayer.TcpServer:
                    return tcpServerSettings.LocalPort.ToString();
                case enumLayer.UdpSender:
                    return udpSendSettings.RemoteHost + ":" + udpSendSettings.RemotePort;
                case enumLayer.UdpReceiver:
                    return udpReceiveSettings.ListeningPort.ToString();
                case enumLayer.BroadcastClient:
                    break;
                default:
                    break;
            }
            return "";
        }

        [Browsable(false)]
        public string InfoString
        {
            // For example, a disabled Serial link described as "Scale" gives "DISABLED Scale -
            // Serial (...)"; an empty description adds no separator.
            get { return (!this.Enabled ? "DISABLED " : "") + (description != "" ? description + " - " : "") + LayerInformation; }
        }
    }
}
