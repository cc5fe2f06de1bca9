using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using evdaro.Assorted;
using evdaro.NetworkCommunication;
using evdaro.Properties;

namespace evdaro.Communication.Tcp
{
    /// <summary>
    /// TCP server layer: listens on TcpServerSettings.LocalPort and keeps a TcpServerClient for each
    /// accepted socket, whose events it raises as its own (lines and objects already decoded).
    /// </summary>
    public class TcpServer
    {
        protected ISynchronizeInvoke synchronizationObject;
        protected CommunicationSettings settings;
        protected TcpServerSettings serverSettings;
        protected Communication communication;

        private Socket listener;
        private List<TcpServerClient> clients = new List<TcpServerClient>();

        public TcpServer(ISynchronizeInvoke synchronizationObject, CommunicationSettings settings, Communication communication)
        {
            this.synchronizationObject = synchronizationObject;
            this.settings = settings;
            this.serverSettings = settings.TcpServerSettings;
            this.communication = communication;
        }

        public event EventHandler<PortConnectionStateChangedEventArgs> PortConnectionStateChanged;
        public event EventHandler<ClientConnectionStateChangedEventArgs> ClientConnectionStateChanged;
        public event EventHandler<DebugOccuredEventArgs> DebugOccured;
        public event EventHandler<LineSentEventArgs> LineSent;
        public event EventHandler<LineReceivedEventArgs> LineReceived;
        public event EventHandler<BytesReceivedEventArgs> BytesReceived;
        public event EventHandler<ObjectReceivedEventArgs> ObjectReceived;
        public event EventHandler<DeserializationExceptionEventArgs> DeserializationException;

        /// <summary>
        /// The clients connected now.
        /// </summary>
        public List<TcpServerClient> ConnectedClients
        {
            // The copy is taken under the lock, so callers can enumerate it while callbacks add or
            // remove clients.
            get { lock (clients) return new List<TcpServerClient>(clients); }
        }

        public virtual void Open()
        {
            try
            {
                listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                listener.Bind(new IPEndPoint(IPAddress.Any, serverSettings.LocalPort));
                listener.Listen(100);
                listener.BeginAccept(AcceptCallback, listener);
            }
            catch (Exception ex)
            {
                listener.Close();
                listener = null;
                Events.OnEvent(DebugOccured, this, new DebugOccuredEventArgs { Message = Resources.TcpConnectionError + ex.Message, Exception = ex }, synchronizationObject);
                return;
            }

            // Reached only if bind, listen and the first accept all succeeded; a failure raises
            // only DebugOccured.
            Events.OnEvent(PortConnectionStateChanged, this, new PortConnectionStateChangedEventArgs { ConnectionState = enumConnectionState.Connected }, synchronizationObject);
        }

        public virtual void Close()
        {
            // The field is cleared before anything else, so a second Close returns early and
            // Disconnected is raised only once.
            Socket l = listener;
            listener = null;
            if (l == null) return;

            l.Close();
            // Loops over a copy, because each Disconnect(true) leads to removal from clients.
            foreach (TcpServerClient client in ConnectedClients)
                client.Disconnect(true);

            Events.OnEvent(PortConnectionStateChanged, this, new PortConnectionStateChangedEventArgs { ConnectionState = enumConnectionState.Disconnected }, synchronizationObject);
        }

        /// <summary>
        /// Send to all clients.
        /// </summary>
        public void SendBytes(byte[] bytes)
        {
            // A null or empty array makes every client send a zero-length packet, and SendCallback
            // then disconnects each of them.
            foreach (TcpServerClient client in ConnectedClients)
                client.Send(bytes);
        }

        private void AcceptCallback(IAsyncResult ar)
        {
            Socket l = (Socket)ar.AsyncState;
            Socket handler;
            try
            {
                handler = l.EndAccept(ar);
            }
            catch (Exception)
            {
                // EndAccept throws once Close has closed the listener. Returning here, without
                // another BeginAccept, ends the loop.
                return; // closed
            }

            TcpServerClient client = new TcpServerClient(synchronizationObject, handler, settings, communication);
            client.ClientConnectionStateChanged += Client_ClientConnectionStateChanged;
            client.LineReceived += (s, e) => Events.OnEvent(LineReceived, this, e, synchronizationObject);
            client.LineSent += (s, e) => Events.OnEvent(LineSent, this, e, synchronizationObject);
            client.BytesReceived += (s, e) => Events.OnEvent(BytesReceived, this, e, synchronizationObject);
            client.ObjectReceived += (s, e) => Events.OnEvent(ObjectReceived, this, e, synchronizationObject);
            client.DebugOccured += (s, e) => Events.OnEvent(DebugOccured, this, e, synchronizationObject);
            client.DeserializationException += (s, e) => Events.OnEvent(DeserializationException, this, e, synchronizationObject);
            lock (clients) clients.Add(client);
            // The client is added to the list before Connect, so the Connected event counts it in
            // ConnectedClients, and an early Disconnected can find it and remove it.
            client.Connect();

            try
            {
                // The next accept is started only after this client is set up, so accepts are
                // handled one at a time. Once the listener is closed this throws and the accept
                // loop ends.
                l.BeginAccept(AcceptCallback, l);
            }
            catch (Exception)
            {
                // closed
            }
        }

        private void Client_ClientConnectionStateChanged(object sender, ClientConnectionStateChangedEventArgs e)
        {
            lock (clients)
            {
                // a client reports its end once
                if (e.ConnectionState == enumConnectionState.Disconnected && !clients.Remove(e.Client)) return;
                e.ConnectedClients = clients.Count;
            }
            Events.OnEvent(ClientConnectionStateChanged, this, e, synchronizationObject);
        }
    }
}
