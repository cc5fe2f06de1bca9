using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace evdaro.NetworkCommunication
{
    /// <summary>
    /// Returns Line or lines received (end of line is CR)
    /// </summary>
    public class UDP
    {
        /// <summary>
        /// Returns Line or lines received (end of line is CR)
        /// </summary>
        public event LineReceivedEventHandler LineReceived;

        public delegate void LineReceivedEventHandler(string line, IPEndPoint sender);

        /// <summary>
        /// Returns Line or lines received (end of line is CR)
        /// </summary>
        public event LineReceivedEventHandler LineReceivedDirect;

        /// <summary>
        /// Returns Exception thrown
        /// </summary>
        public event ExceptionThrownEventHandler ExceptionThrown;

        public delegate void ExceptionThrownEventHandler(System.Exception ex);

        /// <summary>
        /// Returns the line sent
        /// </summary>
        public event LineSentEventHandler LineSent;

        public delegate void LineSentEventHandler(string line);

        /// <summary>
        /// One buffer for all senders: an unterminated tail from one datagram is prefixed to the
        /// first line of the next datagram, whoever sends it.
        /// </summary>
        private string recData = "";
        private Form owner;
        private UdpClient udpClient;
        private IPEndPoint groupEP;
        private bool isListening = false;
        /// <summary>
        /// Line separator character, ASCII 13 by default
        /// </summary>
        private byte LineSeparator = 13;

        /// <summary>
        /// Encoding used to transmit or receive chars, UTF8 by default
        /// </summary>
        private Encoding Encoding = Encoding.UTF8;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">The window to be invoked</param>
        public UDP(Form parent, int portListen)
        {
            this.owner = parent;
            this.StartListening(portListen);
        }

        /// <summary>
        /// Starts listening for incoming messages.
        /// </summary>
        /// <param name="portListen">Port number to listen on</param>
        /// Only one adapter can listen on a specified port.
        /// To enable clients to send DataMessages without listening for UDP messages, 
        /// set portListen to zero. This is the default.
        /// If this communicator is both a sender and an receiver, 
        /// portListen must be set to a non-zero number.
        public void StartListening(int portListen)
        {
            // Closes the old client first so that its port is freed before binding again.
            if (udpClient != null)
                StopListening(false);
            try
            {
                // Port 0 gives an unbound, send-only client. groupEP keeps any earlier value, so
                // after StopListening(true) the one-argument SendLine still uses the old port.
                if (portListen == 0)
                {
                    udpClient = new UdpClient();
                    this.isListening = false;
                }
                else
                {
                    groupEP = new IPEndPoint(IPAddress.Any, portListen);
                    udpClient = new UdpClient(groupEP);
                    udpClient.BeginReceive(new System.AsyncCallback(DataReceived), null);
                    // Set only after the bind and the first receive both succeeded.
                    this.isListening = true;
                }
            }
            catch (System.Exception ex)
            {
                RaiseExceptionThrownEvent(new System.Exception(gb.dic(42808), ex));
            }
        }

        /// <summary>
        /// Stops the communicator from listening.
        /// </summary>
        /// <param name="allowSending">
        /// True to allow the client to send and receive data.
        /// False if the client should only send data. If false, the underlying 
        /// UDP client object will be destroyed if it exists.
        /// </param>
        /// This method stops the communicator from listening and prevents all
        /// incoming messages (sent events in the base class are not raised).
        public void StopListening(bool allowSending)
        {
            // Closing ends the pending receive; its callback then fails in EndReceive and does not
            // start another receive.
            if (udpClient == null)
                return;
            this.isListening = false;
            try
            {
                udpClient.Close();
                if (!allowSending)
                    udpClient = null;
                else
                    StartListening(0);
            }
            catch (System.Exception ex)
            {
                RaiseExceptionThrownEvent(new System.Exception(gb.dic(42771), ex));
            }
        }

        /// <summary>
        /// Returns true if communicator is listening
        /// </summary>
        public bool IsListening { get { return isListening; } }

        /// <summary>
        /// Sends a line to the destination host. A carriage return character
        /// is appended to the message.
        /// </summary>
        /// <param name="line">Line to send</param>
        public void SendLine(string line)
        {
            if (groupEP == null) // created with portListen zero: no port to send to
            {
                RaiseExceptionThrownEvent(new System.Exception(gb.dic(42944) + line, null));
                return;
            }
            // Broadcasts to the port this instance listens on.
            this.SendLine(line, new IPEndPoint(IPAddress.Broadcast, groupEP.Port));
        }

        /// <summary>
        /// Sends a line broadcast to a port
        /// </summary>
        /// <param name="line">The line to send</param>
        /// <param name="port">UDP port to send</param>
        public void SendLine(string line, int port)
        {
            this.SendLine(line, new IPEndPoint(IPAddress.Broadcast, port));
        }

        /// <summary>
        /// Sends a message to a specified destination
        /// </summary>
        /// <param name="line">The line to send</param>
        /// <param name="destinationHost">The hostname or the IP address</param>
        /// <param name="port">The destination port</param>
        public void SendLine(string line, string destinationHost, int port)
        {
            IPAddress destinationIpAddress;
            try
            {
                // Blocking lookup on the caller's thread. An IP literal resolves to itself. First
                // throws when there is no IPv4 address, and that is caught below.
                destinationIpAddress = Dns.GetHostEntry(destinationHost).AddressList.First(a => a.AddressFamily == AddressFamily.InterNetwork); // the socket is IPv4
            }
            catch (System.Exception ex)
            {
                RaiseExceptionThrownEvent(new System.Exception(gb.dic(42983), ex));
                return;
            }
            this.SendLine(line, new IPEndPoint(destinationIpAddress, port));
        }

        /// <summary>
        /// Does nothing after StopListening(false). Each call sends one datagram holding the line
        /// plus CR.
        /// </summary>
        private void SendLine(string line, IPEndPoint destination)
        {
            if (udpClient == null) return;

            byte[] sendData = this.Encoding.GetBytes(line + this.Encoding.GetString(new byte[] { LineSeparator }));
            // SendInfo carries the encoded length so that the callback can check that the whole
            // datagram went out.
            udpClient.BeginSend(sendData, sendData.Length, destination,
                new AsyncCallback(SendCompleted), new SendInfo(sendData.Length, line, destination));
        }

        private void SendCompleted(System.IAsyncResult ar)
        {
            SendInfo info = (SendInfo)ar.AsyncState;
            try
            {
                // After a short send has been reported, LineSent is still raised below.
                if (udpClient.EndSend(ar) < info.bytes)
                {
                    RaiseExceptionThrownEvent(new System.Exception(gb.dic(42944) + info.line, null));
                }
            }
            catch (System.Exception ex)
            {
                RaiseExceptionThrownEvent(ex);
                // LineSent is not raised when EndSend throws.
                return;
            }
            RaiseLineSentEvent(info.line);
        }

        private void DataReceived(System.IAsyncResult ar)
        {
            IPEndPoint sender = null;
            byte[] recBuffer;
            try
            {
                recBuffer = udpClient.EndReceive(ar, ref sender);
            }
            catch (SocketException ex)
            {
                RaiseExceptionThrownEvent(ex);
                recBuffer = new byte[0]; // receive again below
            }
            catch (System.Exception)
            {
                return; // closed by StopListening
            }
            // Datagrams are dropped without buffering while neither receive event has a handler.
            if (recBuffer.Length > 0 && (LineReceived != null || LineReceivedDirect != null))
            {
                int start = 0;
                for (int i = 0; i < recBuffer.Length; i++)
                {
                    if (recBuffer[i] == LineSeparator)
                    {
                        // Example: the datagram "A\r\rB" raises "A" and then "", and keeps "B" for
                        // later.
                        if (i > 0)
                        {
                            // The direct event runs first, on the receive thread, before the
                            // marshalled one.
                            this.RaiseLineReceivedDirectEvent(recData + this.Encoding.GetString(recBuffer, start, i - start), sender);
                            RaiseLineReceivedEvent(recData + this.Encoding.GetString(recBuffer, start, i - start), sender);
                        }
                        else
                        {
                            this.RaiseLineReceivedDirectEvent(recData, sender);
                            RaiseLineReceivedEvent(recData, sender);
                        }
                        recData = "";
                        start = i + 1;
                    }
                }
                if (start < recBuffer.Length)
                    recData += this.Encoding.GetString(recBuffer, start, recBuffer.Length - start);
            }
            // Re-arms the receive; each callback starts exactly one new receive.
            udpClient.BeginReceive(new System.AsyncCallback(DataReceived), null);
        }

        private void RaiseLineReceivedEvent(string line, IPEndPoint sender)
        {
            if (LineReceived == null) return;

            // With no window handle, or a disposed form, the handler runs on the receive thread,
            // so handlers must tolerate either thread. Invoke blocks the receive loop until the UI
            // thread has run the handler.
            if (owner.InvokeRequired && owner.IsHandleCreated && !owner.IsDisposed) //if is not the main thread, invokes the main thread
            {
                owner.Invoke(LineReceived, new object[] { line, sender });
                return;
            }
            LineReceived(line, sender); //Invokes directly if it is in the main thread
        }


        /// <summary>
        /// Never marshalled; handlers run on the socket callback thread.
        /// </summary>
        private void RaiseLineReceivedDirectEvent(string line, IPEndPoint sender)
        {
            if (LineReceivedDirect == null) return;
            LineReceivedDirect(line, sender);
        }

        private void RaiseLineSentEvent(string line)
        {
            if (LineSent == null) return;

            if (owner.InvokeRequired && owner.IsHandleCreated && !owner.IsDisposed) //if is not the main thread, invokes the main thread
            {
                owner.Invoke(LineSent, new object[] { line });
                return;
            }
            LineSent(line); //Invokes directly if it is in the main thread
        }

        private void RaiseExceptionThrownEvent(System.Exception ex)
        {
            if (ExceptionThrown == null) return;

            if (owner.InvokeRequired && owner.IsHandleCreated && !owner.IsDisposed) //if is not the main thread, invokes the main thread
            {
                owner.Invoke(ExceptionThrown, new object[] { ex });
                return;
            }
            ExceptionThrown(ex); //Invokes directly if it is in the main thread
        }
    }

    /// <summary>
    /// Class used to keep informacion about the messages sent
    /// </summary>
    public struct SendInfo
    {
        public int bytes;
        public string line;
        public IPEndPoint destination;

        /// <summary>
        /// Constructor
        /// </summary>
        public SendInfo(int bytes, string line, IPEndPoint destination)
        {
            this.bytes = bytes;
            // Only the event text is shortened, e.g. a 300-character ASCII line keeps 255
            // characters while bytes stays 301.
            if (line.Length > 255)
                this.line = line.Substring(0, 255);
            else
                this.line = line;
            this.destination = destination;
        }
    }
}
