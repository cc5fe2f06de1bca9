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
    public class UDPSocket
    {
        /// <summary>
        /// Returns Line or lines received (end of line is CR)
        /// </summary>
        public event LineReceivedEventHandler LineReceived;

        public delegate void LineReceivedEventHandler(string line);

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


        private string recData = "";
        /// <summary>
        /// Shared by all receives. Only one receive is outstanding at a time, and the part of a
        /// datagram beyond 1024 bytes is not received.
        /// </summary>
        private byte[] buffer = new byte[1024];
        private Form owner;
        private Socket udpSocket;
        private EndPoint groupEP;
        private EndPoint epFrom;
        private bool isListening = false;
        /// <summary>
        /// Line separator character, ASCII 13 by default
        /// </summary>
        private byte LineSeparator = 13;

        /// <summary>
        /// Encoding used to transmit or receive chars, ASCII by default
        /// </summary>
        private Encoding Encoding = Encoding.ASCII;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">The window to be invoked</param>
        public UDPSocket(Form parent)
        {
            this.owner = parent;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public UDPSocket(Form parent, int portListen)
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
            if (udpSocket != null)
                StopListening(false);
            try
            {
                udpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                if (portListen == 0)
                {
                    // Set in both branches because sending to the broadcast address needs the
                    // broadcast option on the socket.
                    udpSocket.EnableBroadcast = true;
                    this.isListening = false;
                }
                else
                {
                    groupEP = new IPEndPoint(IPAddress.Any, portListen);
                    epFrom = new IPEndPoint(IPAddress.Any, 0);
                    udpSocket.Bind(groupEP);
                    udpSocket.EnableBroadcast = true;
                    udpSocket.BeginReceiveFrom(buffer, 0, buffer.Length, SocketFlags.None, ref groupEP, new
                        AsyncCallback(DataReceived), null);
                    this.isListening = true;
                }
            }
            catch (System.Exception ex)
            {
                RaiseExceptionThrownEvent(new System.Exception(gb.dic(42960), ex));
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
            if (udpSocket == null)
                return;
            this.isListening = false;
            try
            {
                // Closing ends the pending receive; its callback fails in EndReceiveFrom and
                // returns without starting a new one.
                udpSocket.Close();
                if (!allowSending)
                    udpSocket = null;
                else
                    StartListening(0);
            }
            catch (System.Exception ex)
            {
                RaiseExceptionThrownEvent(new System.Exception(gb.dic(42923), ex));
            }
        }

        /// <summary>
        /// Returns true if communicator is listening
        /// </summary>
        public bool IsListening { get { return isListening; } }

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
                destinationIpAddress = Dns.GetHostEntry(destinationHost).AddressList.First(a => a.AddressFamily == AddressFamily.InterNetwork); // the socket is IPv4
            }
            catch (System.Exception ex)
            {
                RaiseExceptionThrownEvent(new System.Exception(gb.dic(42943), ex));
                return;
            }
            this.SendLine(line, new IPEndPoint(destinationIpAddress, port));
        }

        private void SendLine(string line, IPEndPoint destination)
        {
            if (udpSocket == null) return;

            // Example: "Hi" becomes the 3 bytes 48 69 0D.
            byte[] sendData = this.Encoding.GetBytes(line + this.Encoding.GetString(new byte[] { LineSeparator }));
            udpSocket.BeginSendTo(sendData, 0, sendData.Length, SocketFlags.None, destination,
                new AsyncCallback(SendCompleted), new SendInfo(sendData.Length, line, destination));
        }

        private void SendCompleted(System.IAsyncResult ar)
        {
            SendInfo info = (SendInfo)ar.AsyncState;
            try
            {
                if (udpSocket.EndSend(ar) < info.bytes)
                {
                    RaiseExceptionThrownEvent(new System.Exception(gb.dic(42904) + info.line, null));
                }
            }
            catch (System.Exception ex)
            {
                RaiseExceptionThrownEvent(ex);
                return;
            }
            RaiseLineSentEvent(info.line);
        }

        private void DataReceived(System.IAsyncResult ar)
        {
            int recBytes;
            // Receives the sender's address. Handlers get only the text, not the sender.
            EndPoint epFrom = new IPEndPoint(0, 0);
            try
            {
                recBytes = udpSocket.EndReceiveFrom(ar, ref epFrom);
            }
            catch (SocketException ex)
            {
                RaiseExceptionThrownEvent(ex);
                recBytes = 0; // receive again below
            }
            catch (System.Exception)
            {
                return; // closed by StopListening
            }

            // Datagrams are dropped without buffering while LineReceived has no handler.
            if (recBytes > 0 && LineReceived != null)
            {
                int start = 0;
                for (int i = start; i < recBytes; i++)
                {
                    if (buffer[i] == LineSeparator)
                    {
                        // When i equals start, the text so far consists only of recData, as
                        // happens with two CRs in a row.
                        if (i > start)
                        {
                            this.RaiseLineReceivedEvent(recData + this.Encoding.GetString(buffer, start, i - start));
                        }
                        else
                        {
                            this.RaiseLineReceivedEvent(recData);
                        }
                        recData = "";
                        start = i + 1;
                    }
                }
                if (start < recBytes)
                    recData += this.Encoding.GetString(buffer, start, recBytes - start);
            }
            // Re-arms the receive, so only one receive is outstanding at a time.
            udpSocket.BeginReceiveFrom(buffer, 0, buffer.Length, SocketFlags.None, ref groupEP, new
                AsyncCallback(DataReceived), null);
        }

        private void RaiseLineReceivedEvent(string line)
        {
            if (LineReceived == null) return;

            // Invoke waits until the UI thread has run the handler, which stalls the receive loop
            // for that long.
            if (owner.InvokeRequired) //if is not the main thread, invokes the main thread
            {
                owner.Invoke(LineReceived, new object[] { line });
                return;
            }
            LineReceived(line); //Invokes directly if it is in the main thread
        }

        private void RaiseLineSentEvent(string line)
        {
            if (LineSent == null) return;

            if (owner.InvokeRequired) //if is not the main thread, invokes the main thread
            {
                owner.Invoke(LineSent, new object[] { line });
                return;
            }
            LineSent(line); //Invokes directly if it is in the main thread
        }

        private void RaiseExceptionThrownEvent(System.Exception ex)
        {
            if (ExceptionThrown == null) return;

            if (owner.InvokeRequired) //if is not the main thread, invokes the main thread
            {
                owner.Invoke(ExceptionThrown, new object[] { ex });
                return;
            }
            ExceptionThrown(ex); //Invokes directly if it is in the main thread
        }
    }
}
