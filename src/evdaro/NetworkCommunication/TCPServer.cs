/*
 * Accepts TCP connections on a port and wraps each accepted socket in a TCPServerClient, or in the
 * subclass returned by GetNewClient. The clients are kept in a shared list, and their line and
 * connection events are raised again as this server's events on the thread of a Windows Forms
 * form. StartListening binds the socket and posts an asynchronous accept. Each ConnectionAccepted
 * callback registers the new client, raises ClientConnected, starts the client receiving and posts
 * the next accept. The clients list is touched from accept, disconnect and caller threads, so it
 * is changed and copied under lock (clients).
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Timers;

// Instructions:
// derive related server and client classes from TCPServer and TCPServerClient
//       set at least the following overridden methods:
//       void OnLineReceived(TCPServerClient client, string line)
//       - and optionally (see above methods):
//       TCPServerClient GetNewClient(System.Net.Sockets.Socket socket)

namespace evdaro.NetworkCommunication
{
    public class TCPServer
    {

        #region Member Declarations

        #region delegate Declarations
        public delegate void LineProcessedEventHandler(TCPServerClient client, string line);
        public event LineProcessedEventHandler LineReceived;
        public delegate void ExceptionThrownEventHandler(Exception ex);
        public event ExceptionThrownEventHandler ExceptionThrown;
        public event LineProcessedEventHandler LineSent;

        public delegate void ClientConnectionChangedEventHandler(TCPServerClient client);
        public event ClientConnectionChangedEventHandler ClientConnected;
        public event ClientConnectionChangedEventHandler ClientDisconnected;
        #endregion

        #region Private class members
        /// <summary>
        /// The form whose thread receives the events; it must not be null, because every On...
        /// method reads parent.IsDisposed before raising, and once it is disposed no events are
        /// raised.
        /// </summary>
        private Form parent;
        /// <summary>
        /// Clients are added in ConnectionAccepted and removed by client_ConnectionClosed when they
        /// raise ConnectionClosed, so the list holds the connections not yet closed.
        /// </summary>
        private List<TCPServerClient> clients = new List<TCPServerClient>();
        #endregion

        #region Private variables
        /// <summary>
        /// Set after the first accept is posted and cleared by StopListening; StartListening uses
        /// it to ignore repeated calls.
        /// </summary>
        private bool bListen;
        private System.Net.Sockets.Socket serverSocket;
        private System.Net.EndPoint localEP;
        private System.Net.EndPoint remoteDummyEP;
        #endregion

        #endregion

        #region Initialisation

        #region Construction and Destruction
        public TCPServer(Form parent, int port, bool startNow)
        {
            this.parent = parent;
            // With startNow false, no socket exists until the caller calls StartListening.
            if (startNow) StartListening(port);
        }
        #endregion

        #region Start/Stop listening on port
        /// <summary>
        /// Start listening for incoming connections
        /// </summary>
        public void StartListening(int portListen)
        {
            // A second call while listening is ignored even with a different port; call
            // StopListening first to change ports.
            if (bListen) return;
            if (serverSocket != null)
                StopListening();

            serverSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
            localEP = new System.Net.IPEndPoint(System.Net.IPAddress.Any, portListen);
            remoteDummyEP = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);

            serverSocket.Bind(localEP);
            // Up to 10 pending connections can wait in the queue; exactly one accept is
            // outstanding at a time, and ConnectionAccepted posts the next one.
            serverSocket.Listen(10);
            serverSocket.BeginAccept(new AsyncCallback(ConnectionAccepted), null);
            bListen = true;
        }

        public void StopListening()
        {
            if (serverSocket == null)
                return;

            // Cleared before closing, so IsListening already reads false when the pending accept
            // callback fails on the closed socket.
            bListen = false;

            // close the listening socket
            // do not use Shutdown() because this would prevent the socket
            // from being restarted
            try
            {
                serverSocket.Close();
                serverSocket = null;
            }
            catch (Exception)
            { } // bug when try to stop listenning on a not opened socket

            // close all connections with connected clients
            while (clients.Count > 0)
            {
                try
                {
                    // Disconnect raises the client's ConnectionClosed, whose handler
                    // client_ConnectionClosed removes it from clients, so each pass takes the next
                    // client at index 0.
                    clients[0].Disconnect();
                }
                catch (Exception)
                { }
            }
        }

        public bool IsListening
        { get { return bListen; } }

        #endregion

        #region Querying state of server
        public int CountClients
        {
            get { return clients.Count; }
        }

        #endregion

        #region Send
        public void Send(string line)
        {
            // A failing c.Send calls Disconnect, which removes that client from clients mid-loop;
            // looping over the live list would then throw, so the array fixes the set of clients
            // at the time of the call.
            TCPServerClient[] copy;
            lock (clients)
                copy = clients.ToArray(); // a client that fails is removed while the others are sent to
            foreach (var c in copy)
                c.Send(line);
        }
        #endregion

        #endregion

        #region Private Methods
        #region Connection handling
        private void ConnectionAccepted(IAsyncResult result)
        {
            // serverSocket is null after StopListening, so a late callback does nothing and posts
            // no further accept.
            if (serverSocket == null) return;
            System.Net.Sockets.Socket handler = null;
            try
            {
                handler = serverSocket.EndAccept(result);
            }
            catch (Exception)
            {
                return; // EndAccept throws ObjectDisposedException when socket is closed during BeginAccept()
            }

            // Handlers are attached before StartReceiving so the first line already reaches
            // client_LineReceived, and ClientConnected is raised before any line event for this
            // client.
            TCPServerClient client = GetNewClient(handler);
            client.ConnectionClosed += client_ConnectionClosed;
            client.LineReceived += client_LineReceived;
            client.LineSent += client_LineSent;
            lock (clients)
                clients.Add(client);
            OnClientConnected(client);
            client.StartReceiving();

            // Copied to a local because StopListening on another thread can null serverSocket
            // between the check and the call.
            System.Net.Sockets.Socket listener = serverSocket;
            if (listener == null) return;
            // Accept next
            try
            {
                listener.BeginAccept(new AsyncCallback(ConnectionAccepted), null);
            }
            catch (ObjectDisposedException)
            { } // StopListening closed the socket meanwhile
        }

        #region helper for Client Event Handling

        /// <summary>
        /// Override to return a subclass; the client must not start receiving on its own, since
        /// ConnectionAccepted calls StartReceiving only after attaching its handlers.
        /// </summary>
        protected virtual TCPServerClient GetNewClient(System.Net.Sockets.Socket socket)
        {
            return new TCPServerClient(socket);
        }

        void client_LineSent(TCPServerClient sender, string line)
        {
            OnLineSent(sender, line);
        }

        void client_LineReceived(TCPServerClient sender, string line)
        {
            OnLineReceived(sender, line);
        }

        /// <summary>
        /// Runs on the thread that closed the client: a receive callback, a failing Send or
        /// StopListening.
        /// </summary>
        void client_ConnectionClosed(TCPServerClient sender)
        {
            lock (clients)
                clients.Remove(sender);
            OnClientDisconnected(sender);
        }

        #endregion
        #region Remote Client Name

        /// <summary>
        /// The lock keeps the array length and the loop consistent while clients connect or drop on
        /// other threads.
        /// </summary>
        public string[] GetClientNames()
        {
            lock (clients)
            {
                var names = new string[clients.Count];
                for (int i = 0; i < clients.Count; i++)
                    names[i] = clients[i].Name;
                return names;
            }
        }

        #endregion



        #endregion
        #endregion

        #region Event Callers for Derived classes

        protected virtual void ProcessNewClient(System.Net.Sockets.Socket socket)
        {
        }

        /// <summary>
        /// From a socket thread, Invoke blocks until the form's thread has run the handlers, and
        /// TCPServerClient posts its next receive only after that, so a slow handler delays that
        /// client's data. Exceptions from handlers or from Invoke are discarded.
        /// </summary>
        protected virtual void OnLineReceived(TCPServerClient client, string line)
        {
            if ((LineReceived == null) || parent.IsDisposed)
                return;
            try
            {
                if (parent.InvokeRequired)
                    parent.Invoke(LineReceived, client, line);
                else
                    LineReceived(client, line);
            }
            catch { }
        }

        protected virtual void OnLineSent(TCPServerClient client, string line)
        {
            if ((LineSent == null) || parent.IsDisposed)
                return;
            try
            {
                if (parent.InvokeRequired)
                    parent.Invoke(LineSent, client, line);
                else
                    LineSent(client, line);
            }
            catch { }
        }

        protected virtual void OnClientConnected(TCPServerClient client)
        {
            if ((ClientConnected == null) || parent.IsDisposed)
                return;
            try
            {
                if (parent.InvokeRequired)
                    parent.Invoke(ClientConnected, client);
                else
                    ClientConnected(client);
            }
            catch { }
        }
        /// <summary>
        /// Raised after the client has left clients, so CountClients already excludes it.
        /// </summary>
        protected virtual void OnClientDisconnected(TCPServerClient client)
        {
            if ((ClientDisconnected == null) || parent.IsDisposed)
                return;
            try
            {
                if (parent.InvokeRequired)
                    parent.Invoke(ClientDisconnected, client);
                else
                    ClientDisconnected(client);
            }
            catch { }
        }

        /// <summary>
        /// Follows the same pattern as OnLineReceived to report an exception to the form.
        /// </summary>
        protected virtual void OnExceptionThrown(Exception ex)
        {
            if ((ExceptionThrown == null) || parent.IsDisposed)
                return;
            try
            {
                if (parent.InvokeRequired)
                    parent.Invoke(ExceptionThrown, ex);
                else
                    ExceptionThrown(ex);
            }
            catch { }
        }

        #endregion

    }
}
