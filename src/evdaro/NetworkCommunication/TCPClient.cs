/*
 * Keeps one TCP connection to an IPv4 endpoint and sends and receives text lines that end with a
 * single configurable byte. Connect(host, port) resolves the endpoint. The protected Connect()
 * opens a socket and starts an asynchronous connect, ConnectCallback starts the receive loop, and
 * ReceiveCallback splits incoming bytes into lines and then re-arms itself. The callbacks run on
 * socket threads and share the sock, ep, buffer and linebuffer fields; each one compares its state
 * object with sock, so callbacks of a replaced or closed socket return early. State and line
 * events go through the parent form's Invoke when needed, and AutoReconnect turns failures into a
 * new connect.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System;
using System.Windows.Forms;

namespace evdaro.NetworkCommunication
{
    public class TCPClient
    {

        public delegate void StateChangedEventHandler(enumConnectionState state);
        public delegate void ExceptionThrownEventHandler(Exception ex);
        public delegate void LineProcessedEventHandler(string line);


        /// <summary>
        /// Starts as Disconnected, which is the only state in which Connect(host, port) goes ahead.
        /// </summary>
        private enumConnectionState _State = enumConnectionState.Disconnected;
        private bool _AutoReconnect = true;
        /// <summary>
        /// Holds the decoded text of a line whose terminator has not arrived yet; it is carried
        /// from one receive call to the next.
        /// </summary>
        private StringBuilder linebuffer = new StringBuilder(100);
        /// <summary>
        /// One receive buffer is reused by every BeginReceiveFrom; each chunk is processed before
        /// the next receive is started.
        /// </summary>
        private byte[] buffer = new byte[1024];
        /// <summary>
        /// Default terminator: Send appends this byte and ReceiveCallback splits on it.
        /// </summary>
        private byte _LineEnd = 13;
        private Encoding encoding = Encoding.UTF8;

        private Socket sock;
        /// <summary>
        /// The resolved remote endpoint, reused by every reconnect; receive calls take it by ref
        /// and may overwrite it.
        /// </summary>
        private EndPoint ep;
        /// <summary>
        /// Optional form whose Invoke moves events to its thread; when it is null, events are
        /// raised directly.
        /// </summary>
        private Form parentform;

        public event StateChangedEventHandler StateChanged;
        public event LineProcessedEventHandler LineReceived;
        public event LineProcessedEventHandler LineSent;



        /// <summary>
        /// Creates an unconnected client; call Connect(host, port) afterwards.
        /// </summary>
        public TCPClient(Form parent)
        {
            this.parentform = parent;
        }

        /// <summary>
        /// State changes raised during this constructor reach no handlers, because none can be
        /// attached yet.
        /// </summary>
        public TCPClient(Form parent, string host, int port)
        {
            this.parentform = parent;
            Connect(host, port);
        }

        /// <summary>
        /// Byte which delimits the lines send over TCP/IP
        /// </summary>
        public byte LineEnd
        {
            get { return _LineEnd; }
            set { _LineEnd = value; }
        }

        /// <summary>
        /// Connect to the last resolved endpoint
        /// </summary>
        protected void Connect()
        {
            // Any previous socket is closed first, so its pending callbacks see a different sock
            // and stop.
            if (sock != null)
                Close();

            this.State = enumConnectionState.Connecting;
            sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // Disables Nagle buffering, so short lines go out without waiting to be combined.
            sock.NoDelay = true;
            // The socket itself is passed as the state object, which the callbacks compare against
            // sock.
            sock.BeginConnect(ep, new AsyncCallback(ConnectCallback), sock);
        }

        void ConnectCallback(IAsyncResult iar)
        {
            Console.WriteLine("ConnectCallback error: ");
            if (iar.AsyncState != sock) return; // the socket was closed by Disconnect() or replaced by Connect()
            try
            {
                // EndConnect rethrows the connect failure, which lands in the catch below.
                sock.EndConnect(iar);
                Console.WriteLine("Connection established");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Connect to host failed: " + ex.Message);
                if (this.AutoReconnect)
                {
                    // sock may have been cleared by Close or Disconnect on another thread; in that
                    // case the client falls back to Disconnected instead of retrying.
                    if (sock != null)
                    {
                        this.State = enumConnectionState.Connecting;
                        sock.BeginConnect(ep, new AsyncCallback(ConnectCallback), sock);
                    }
                    else
                        this.State = enumConnectionState.Disconnected;
                    return;
                }
                return;
            }

            if (!sock.Connected)
            {
                Console.WriteLine("Connect to host failed: timed out");
                if (this.AutoReconnect)
                {
                    this.State = enumConnectionState.Connecting;
                    sock.BeginConnect(ep, new AsyncCallback(ConnectCallback), sock);
                }
                return;
            }

            Console.WriteLine("Connected");
            this.State = enumConnectionState.Connected;
            try
            {
                // Starts the receive loop; ReceiveCallback re-arms it after each chunk.
                sock.BeginReceiveFrom(buffer, 0, buffer.Length, SocketFlags.None, ref ep, new AsyncCallback(ReceiveCallback), sock);
            }
            catch (Exception)
            {
                this.State = enumConnectionState.Disconnected;
                if (this.AutoReconnect)
                {
                    this.State = enumConnectionState.Connecting;
                    sock.BeginConnect(ep, new AsyncCallback(ConnectCallback), sock);
                }
            }
        }

        /// <summary>
        /// Open a TCP/IP connection to the specified host and port
        /// </summary>
        public void Connect(string host, int port)
        {
                Console.WriteLine("Connecting to " + host + ":" + port);
            // Calls made while connecting, connected or disconnecting are ignored, so Disconnect
            // must come first to change host.
            if (this.State != enumConnectionState.Disconnected)
                return;

            Console.WriteLine("Parsing IP ");
          
                // Takes the first IPv4 address from DNS; First throws InvalidOperationException
                // when the host has none, and resolution errors also reach the caller.
                ep = new IPEndPoint(Dns.GetHostAddresses(host).First(a => a.AddressFamily == AddressFamily.InterNetwork), port);
            Console.WriteLine("Parsing IP " + ep.ToString());
            // Connect() assigns Connecting again, and the State setter drops that repeat.
            this.State = enumConnectionState.Connecting;

            this.Connect();
        }

        /// <summary>
        /// Closes the current socket without touching AutoReconnect; Connect() uses it to replace a
        /// socket.
        /// </summary>
        void Close()
        {
            Socket closed = sock;
            sock = null; // first, so that the callbacks of the closed socket find it gone
            if (closed != null)
            {
                // The state is left at Disconnecting; the caller sets the next state.
                this.State = enumConnectionState.Disconnecting;
                closed.Close();
            }

        }

        /// <summary>
        /// Disconnect from the connected host
        /// </summary>
        public void Disconnect()
        {
            // Cleared first, so failure callbacks that are still running do not start a new
            // connection.
            this.AutoReconnect = false;

            Socket closed = sock;
            if (closed == null)
                return;
            sock = null; // first, so that the callbacks of the closed socket find it gone
            this.State = enumConnectionState.Disconnected;
            closed.Close();
        }

        /// <summary>
        /// Gets or sets the bool, which  reconnect automaically to the last connected host
        /// after a connection loss/error occured.
        /// </summary>
        public bool AutoReconnect
        {
            get { return _AutoReconnect; }
            set { _AutoReconnect = value; }
        }

        /// <summary>
        /// Gets the current state of the client
        /// </summary>
        public enumConnectionState State
        {
            get { return _State; }
            // Raises StateChanged only when the value actually changes, so assigning the same
            // state again is silent.
            protected set
            {
                if (_State == value)
                    return;

                _State = value;
                OnStateChanged();
            }
        }

        void ReceiveCallback(IAsyncResult iar)
        {
            int rec;
            if (iar.AsyncState != sock) return; // the socket was closed by Disconnect() or replaced by Connect()
            try
            {
                // ep is passed by ref and may be replaced with the sender's address.
                rec = sock.EndReceiveFrom(iar, ref ep);
                if (rec == 0) throw new SocketException((int)SocketError.ConnectionReset); // peer closed the connection
            }
            catch (Exception)
            {
                // A failed or closed receive passes through Disconnecting, then either reconnects
                // to ep or settles at Disconnected.
                this.State = enumConnectionState.Disconnecting;
                if (this.AutoReconnect)
                {
                    this.State = enumConnectionState.Connecting;
                    this.Connect();
                }
                else
                    this.State = enumConnectionState.Disconnected;
                return;
            }

            // Chunks are split only while a LineReceived handler is attached; otherwise their
            // bytes are not kept in linebuffer.
            if (rec > 0 && LineReceived != null)
            {
                // Example with LineEnd 13: a chunk of bytes A, B, 13, C (rec 4) emits "AB" at i =
                // 2, sets start to 3 and keeps "C" in linebuffer; a following chunk D, 13 then
                // emits "CD".
                int start = 0;
                for (int i = 0; i < rec; i++)
                {
                    if (buffer[i] == _LineEnd)
                    {
                        // At i = 0 the line is only the carried text; two terminators in a row
                        // give an empty line, because the byte range between them is empty.
                        if (i > 0)
                            OnLineReceived(linebuffer.ToString() + encoding.GetString(buffer, start, i - start));
                        else
                            OnLineReceived(linebuffer.ToString());
                        linebuffer.Remove(0, linebuffer.Length);
                        start = i + 1;
                    }
                }
                // Bytes after the last terminator wait in linebuffer for the next chunk.
                if (start < rec)
                    linebuffer.Append(encoding.GetString(buffer, start, rec - start));
            }
            try
            {
                // If re-arming throws, no further ReceiveCallback is queued for this socket.
                sock.BeginReceiveFrom(buffer, 0, buffer.Length, SocketFlags.None, ref ep, new AsyncCallback(ReceiveCallback), sock);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Send a string over the TCP/IP connection
        /// </summary>
        /// <param name="line">String to send</param>
        public void Send(string line)
        {
            // Lines are dropped silently when there is no socket or it is not connected.
            if (sock != null)
            {
                if (!(sock.Connected))
                    return;
            }
            else
                return;

            // The terminator byte is decoded to text and appended, so the line and its end are
            // encoded together in one array.
            byte[] data = encoding.GetBytes(line + encoding.GetString(new byte[] { _LineEnd }));
            try
            {
                // SendInfo carries the expected byte count and the original line to SendCallback.
                sock.BeginSend(data, 0, data.Length, SocketFlags.None, new AsyncCallback(SendCallback), new SendInfo(data.Length, line, (IPEndPoint)sock.RemoteEndPoint));
            }
            catch (Exception)
            {
            }
        }

        void SendCallback(IAsyncResult iar)
        {
            SendInfo sentinfo = (SendInfo)iar.AsyncState;
            int sent;
            try
            {
                sent = sock.EndSend(iar);
            }
            catch (Exception)
            {
                return; // socket closed: ReceiveCallback handles the lost connection
            }
            // LineSent is raised only when EndSend reports that the whole encoded line was sent.
            if (sent < sentinfo.bytes)
                return;
            OnLineSent(sentinfo.line);
        }



        /// <summary>
        /// Invoke runs the handler on the form's thread and waits for it to finish; handler
        /// exceptions are swallowed here and in the other On methods.
        /// </summary>
        protected virtual void OnStateChanged()
        {
            if (StateChanged == null)
                return;

            try
            {
                // Calls the handler directly when there is no form, when already on the form's
                // thread, or when the form is disposed.
                if (this.parentform != null && this.parentform.InvokeRequired && !(this.parentform.IsDisposed))
                    this.parentform.Invoke(StateChanged, _State);
                else
                    StateChanged(_State);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs inside ReceiveCallback, which waits for it before re-arming the receive.
        /// </summary>
        protected virtual void OnLineReceived(string line)
        {
            if (LineReceived == null)
                return;

            try
            {
                if (this.parentform != null && this.parentform.InvokeRequired && !(this.parentform.IsDisposed))
                    this.parentform.Invoke(LineReceived, line);
                else
                    LineReceived(line);
            }
            catch (Exception)
            {
            }
        }

        protected virtual void OnLineSent(string line)
        {
            if (LineSent == null)
                return;

            try
            {
                if (this.parentform != null && this.parentform.InvokeRequired && !(this.parentform.IsDisposed))
                    this.parentform.Invoke(LineSent, line);
                else
                    LineSent(line);
            }
            catch (Exception)
            {
            }
        }



    }
}
