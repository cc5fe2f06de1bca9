/*
 * Keeps one outgoing TCP connection to the host and port in TcpClientSettings, sends raw bytes on
 * it and raises each received chunk as BytesReceived. Connect creates a fresh socket under the
 * sync lock and starts an asynchronous connect, and the connect and receive callbacks then chain
 * one BeginReceive after another. Every failure path goes through ConnectionLost, which acts only
 * for the socket that is still current and, while the reconnect flag is set, arms a one-shot timer
 * that calls Connect(false). TcpClientSettings holds the endpoint and keepalive timings and
 * rewrites short host forms, and TcpClientSettingsConverter gives a property grid an expandable
 * entry with a one-line summary.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Net.Sockets;
using System.Windows.Forms;
using evdaro.Assorted;
using evdaro.NetworkCommunication;
using evdaro.Properties;

namespace evdaro.Communication.Tcp
{
    /// <summary>
    /// TCP client layer: connects to TcpClientSettings.RemoteHost:RemotePort, sends bytes and raises the
    /// bytes it receives (Communication decodes them). From Connect(true) until Disconnect(true) it
    /// connects again whenever the connection is lost or cannot be made.
    /// </summary>
    public class TcpClient
    {
        /// <summary>
        /// Wait before the next connection attempt, in ms.
        /// </summary>
        public static int ReconnectDelay = 1000;

        /// <summary>
        /// Read by Connect for the endpoint and by ConnectCallback for the keepalive timings; the
        /// instance is held, so later edits take effect on the next Connect.
        /// </summary>
        protected TcpClientSettings settings;
        protected ISynchronizeInvoke synchronizationObject;
        protected Communication communication;

        /// <summary>
        /// The current socket; callbacks compare their own socket against it, and a mismatch means
        /// it was replaced or closed on purpose. Written only under sync, read without the lock by
        /// Send and ConnectCallback.
        /// </summary>
        private Socket socket;
        /// <summary>
        /// One receive buffer of 327680 bytes (320 × 1024), reused because the next BeginReceive
        /// starts only after ReceiveCallback has copied the previous chunk out.
        /// </summary>
        private byte[] buffer = new byte[327680];
        /// <summary>
        /// True from Connect(true) until Disconnect(true); Connect(false) returns at once and
        /// ConnectionLost arms no timer while it is false.
        /// </summary>
        private bool reconnect;
        /// <summary>
        /// One-shot retry timer; Connect and Disconnect dispose and clear it before they change the
        /// socket.
        /// </summary>
        private System.Threading.Timer reconnectTimer;
        /// <summary>
        /// Guards socket, reconnect and reconnectTimer; closing sockets and raising events happen
        /// outside it.
        /// </summary>
        private readonly object sync = new object();

        public TcpClient(ISynchronizeInvoke synchronizationObject, Communication communication, TcpClientSettings settings)
        {
            this.synchronizationObject = synchronizationObject;
            this.communication = communication;
            this.settings = settings;
        }

        public enumConnectionState ConnectionState { get; private set; } = enumConnectionState.Disconnected;

        public event EventHandler<PortConnectionStateChangedEventArgs> ConnectionStateChanged;
        public event EventHandler<DebugOccuredEventArgs> DebugOccured;
        public event EventHandler<BytesReceivedEventArgs> BytesReceived;

        /// <summary>
        /// Not raised here: Communication deserializes the received bytes itself.
        /// </summary>
        public event EventHandler<ObjectReceivedEventArgs> ObjectReceived;

        protected void OnConnectionStateChanged(enumConnectionState connectionState)
        {
            // Repeated reports of the same state are dropped, so a retry's Connecting after a
            // failed Connecting raises nothing.
            if (ConnectionState == connectionState) return;
            ConnectionState = connectionState;
            Events.OnEvent(ConnectionStateChanged, this, new PortConnectionStateChangedEventArgs { ConnectionState = connectionState }, synchronizationObject);
        }

        protected void OnDebugOccured(string debug, Exception ex)
        {
            // The exception message is appended to the resource text, so ex is dereferenced;
            // ConnectionLost calls this only when it has an exception.
            Events.OnEvent(DebugOccured, this, new DebugOccuredEventArgs { Message = debug + ex.Message, Exception = ex }, synchronizationObject);
        }

        /// <summary>
        /// Connect; isNotReconnect = true: a connection that the user asks for, kept until Disconnect(true).
        /// </summary>
        public virtual void Connect(bool isNotReconnect)
        {
            Socket old, s;
            lock (sync)
            {
                // A user call sets the flag; a timer call after Disconnect(true) finds it false
                // and returns before touching the socket.
                if (isNotReconnect) reconnect = true;
                if (!reconnect) return;
                if (reconnectTimer != null) reconnectTimer.Dispose();
                reconnectTimer = null;
                // The new socket is published before the old one is closed, so the old socket's
                // failing callbacks see a mismatch in ConnectionLost and schedule nothing.
                old = socket;
                s = socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            }
            if (old != null) old.Close();

            // Raised before the host check, so with no remote configured the state stays
            // Connecting and no retry is armed.
            OnConnectionStateChanged(enumConnectionState.Connecting);

            // no remote yet (a BroadcastClient waits for an advertisement)
            if (string.IsNullOrEmpty(settings.RemoteHost) || settings.RemotePort == 0) return;

            try
            {
                // The socket travels as the async state so ConnectCallback acts on the attempt it
                // belongs to, not on whatever socket is current.
                s.BeginConnect(settings.RemoteHost, settings.RemotePort, ConnectCallback, s);
            }
            catch (Exception ex)
            {
                // A failure thrown while starting the connect takes the same path as an
                // asynchronous one, including the retry.
                ConnectionLost(s, Resources.TcpConnectionError, ex);
            }
        }

        /// <summary>
        /// Disconnect; isDisconnectNotReconnect = true: the user ends the connection, no more attempts.
        /// </summary>
        public virtual void Disconnect(bool isDisconnectNotReconnect)
        {
            Socket s;
            lock (sync)
            {
                // Disconnect(false) keeps the flag but nulls the socket, so callbacks of the
                // closed socket return early in ConnectionLost and no retry follows until Connect
                // is called again.
                if (isDisconnectNotReconnect) reconnect = false;
                if (reconnectTimer != null) reconnectTimer.Dispose();
                reconnectTimer = null;
                s = socket;
                socket = null;
            }
            try
            {
                if (s != null) s.Close();
            }
            catch (Exception ex)
            {
                OnDebugOccured(Resources.TcpConnectionCloseError, ex);
            }
            // Raised even when already disconnected; OnConnectionStateChanged drops it if nothing
            // changed.
            OnConnectionStateChanged(enumConnectionState.Disconnected);
        }

        public void Send(byte[] bytes)
        {
            // Snapshot taken without the lock; if Disconnect runs afterwards, the send fails on a
            // closed socket and ConnectionLost ignores it because that socket is no longer
            // current.
            Socket s = socket;
            if (s == null) return;
            try
            {
                // Completion is checked in SendCallback; the caller is not told whether the bytes
                // went out.
                s.BeginSend(bytes, 0, bytes.Length, SocketFlags.None, SendCallback, s);
            }
            catch (Exception ex)
            {
                ConnectionLost(s, Resources.TcpSendError, ex);
            }
        }

        public void SendSynchronous(byte[] bytes)
        {
            Socket s = socket;
            if (s == null) return;
            try
            {
                // Blocks the caller until Socket.Send returns; failures take the same loss and
                // retry path as Send.
                s.Send(bytes);
            }
            catch (Exception ex)
            {
                ConnectionLost(s, Resources.TcpSendError, ex);
            }
        }

        private void ConnectCallback(IAsyncResult ar)
        {
            Socket s = (Socket)ar.AsyncState;
            try
            {
                s.EndConnect(ar);
                s.NoDelay = true;
                s.SetKeepAlive(settings.KeepAliveInterval, settings.KeepAliveFailureInterval);
                // A socket replaced or closed during the connect stops here, without reporting
                // Connected or starting a receive.
                if (s != socket) return;
                OnConnectionStateChanged(enumConnectionState.Connected);
                // Starts the receive chain; each ReceiveCallback starts the next receive.
                s.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, ReceiveCallback, s);
            }
            catch (Exception ex)
            {
                ConnectionLost(s, Resources.TcpConnectionError, ex);
            }
        }

        private void ReceiveCallback(IAsyncResult ar)
        {
            Socket s = (Socket)ar.AsyncState;
            int count;
            try
            {
                count = s.EndReceive(ar);
            }
            catch (Exception ex)
            {
                ConnectionLost(s, Resources.TcpReadError, ex);
                return;
            }
            // Zero bytes means the remote shut the connection down; it counts as a loss with no
            // debug message, so a retry still follows.
            if (count == 0)
            {
                ConnectionLost(s, null, null);
                return;
            }

            byte[] bytes = new byte[count];
            // Copied because buffer is overwritten by the next receive; a 5-byte read yields a
            // 5-byte array.
            Array.Copy(buffer, bytes, count);
            Events.OnEvent(BytesReceived, this, new BytesReceivedEventArgs { Bytes = bytes }, synchronizationObject);

            try
            {
                s.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, ReceiveCallback, s);
            }
            catch (Exception ex)
            {
                ConnectionLost(s, Resources.TcpReadError, ex);
            }
        }

        private void SendCallback(IAsyncResult ar)
        {
            Socket s = (Socket)ar.AsyncState;
            try
            {
                // EndSend failures, such as a reset connection, go through the same loss handling.
                s.EndSend(ar);
            }
            catch (Exception ex)
            {
                ConnectionLost(s, Resources.TcpSendCallBackError, ex);
            }
        }

        /// <summary>
        /// The socket failed or the remote closed it: report, and try again after ReconnectDelay.
        /// </summary>
        private void ConnectionLost(Socket s, string text, Exception ex)
        {
            // Only the first caller for the current socket gets past this lock, so overlapping
            // failures from connect, send and receive close and report once.
            lock (sync)
            {
                // a socket closed by Disconnect or replaced by Connect
                if (s != socket) return;
                socket = null;
            }
            s.Close();
            if (ex != null) OnDebugOccured(text, ex);
            // Only Connected turns into Disconnected; a failed connect leaves the state at
            // Connecting across retries.
            if (ConnectionState == enumConnectionState.Connected) OnConnectionStateChanged(enumConnectionState.Disconnected);

            lock (sync)
            {
                // Checked again under the lock so a Disconnect(true) that ran meanwhile stops the
                // retry; the timer fires once after ReconnectDelay ms (period Infinite) and
                // Connect disposes it.
                if (reconnect)
                    reconnectTimer = new System.Threading.Timer(_ => Connect(false), null, ReconnectDelay, System.Threading.Timeout.Infinite);
            }
        }
    }

    #region TcpClientSettings class
    /// <summary>
    /// TCP Client Settings.
    /// this class is nested into the CommunicationSettings,
    /// which hold common settings between client and server.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(TcpClientSettingsConverter))]
    public class TcpClientSettings : INotifyPropertyChanged
    {
        #region Properties (persistent)


        /// <summary>
        /// Host name/address
        /// </summary>
        private string remoteHost = "";
        [Wpf.LocalizedDisplayName("RemoteHost")]
        public string RemoteHost
        {
            get
            {
                return remoteHost;
            }
            set
            {
                remoteHost = GetHostFromFuzzyHost(value);
                this.OnPropertyChanged("RemoteHost");
            }
        }

        /// <summary>
        /// TCP Remote port
        /// </summary>
        private int remotePort = 4445;
        /// <summary>
        /// Connect treats 0 as no remote and stops at Connecting.
        /// </summary>
        [Wpf.LocalizedDisplayName("RemotePort")]
        public int RemotePort
        {
            get
            {
                return remotePort;
            }
            set
            {
                remotePort = value;
                this.OnPropertyChanged("RemotePort");
            }
        }

        /// <summary>
        /// Passed with KeepAliveFailureInterval to SetKeepAlive once a connection is made; changes
        /// apply to the next connection.
        /// </summary>
        [Description("Default 5000")]
        [Wpf.LocalizedDisplayName("KeepAliveInterval")]
        // How long to wait before keepalive starts to send in ms (if active)
        public ulong KeepAliveInterval { get; set; }

        [Description("Default 2000")]
        [Wpf.LocalizedDisplayName("KeepAliveFailureInterval")]
        // How long to wait before keepalive sends again in ms
        public ulong KeepAliveFailureInterval { get; set; }

        #endregion Properties (persistent)

        #region constructors

		/// <summary>
		/// Sets the keepalive defaults named in the Description attributes; host starts empty and
		/// port at 4445 through the field initializers.
		/// </summary>
		public TcpClientSettings()
		{
            this.KeepAliveInterval = 5000;
            this.KeepAliveFailureInterval = 2000;
        }
        #endregion constructors

        #region ToString and ToShortString functions
        public override string ToString()
        {
            return (this.RemoteHost!="" ? remoteHost+", " : "")+ "Port " + this.remotePort;
        }


        public virtual string ToShortString()
        {
            // Always includes the colon, so an empty host gives ":4445".
            return remoteHost + ":" + this.remotePort.ToString();
        }

        /// <summary>
        /// Fuzzyhosts like 100001 or 19216801 are converted to 10.0.0.1 and 192.168.0.1;
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetHostFromFuzzyHost(string value)
        {
            // Null and empty are returned unchanged.
            if (string.IsNullOrEmpty(value))
                return value;

            if (value.Length > 4 && value.StartsWith("1000"))
            {
                value = "10.0.0." + value.Substring(4, value.Length - 4);
            }
            if (value.Length > 7 && value.StartsWith("1921680"))
            {
                value = "192.168.0." + value.Substring(7, value.Length - 7);
            }
            return value;
        }


        #endregion ToString and ToShortString functions

        /// <summary>
        /// Raised by the RemoteHost and RemotePort setters only; the keepalive properties change
        /// without notice.
        /// </summary>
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
    public class TcpClientSettingsConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(TcpClientSettings))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Gives the property grid the ToString summary as the collapsed text.
            if (destinationType == typeof(string) && value is TcpClientSettings)
            {
                return ((TcpClientSettings)value).ToString();
            }
            // Converting to its own type returns the same instance.
            if (destinationType == typeof(TcpClientSettings) && value is TcpClientSettings)
                return value;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Conversion from other types is left to the base converter; this type adds no parsing of
        /// the summary string.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            return base.ConvertFrom(context, culture, value);
        }
    }

    #endregion

}
