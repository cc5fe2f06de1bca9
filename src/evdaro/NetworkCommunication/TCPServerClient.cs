using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;

namespace evdaro.NetworkCommunication
{
    /// <summary>
    /// Wraps one accepted TCP socket. Received bytes are split into lines ended by CR, and events
    /// are raised from the socket's completion callbacks.
    /// </summary>
    public class TCPServerClient
    {
        #region Member Declarations
        #region Public variables
        public string RemoteAddress = "";
        public string RemoteName = "";
        public int RemotePort;
        #endregion

        #region Private class members
        /// <summary>
        /// Holds the start of a line whose CR has not arrived yet. It is carried across receive
        /// callbacks and emptied each time a line is raised.
        /// </summary>
        private StringBuilder RxData = new StringBuilder();

        /// <summary>
        /// One receive reads at most 1024 bytes. A longer line arrives over several callbacks and
        /// is assembled in RxData.
        /// </summary>
        private byte[] RxBuffer = new byte[1024];
        /// <summary>
        /// CR (13) ends a line in both directions. LF is not treated specially.
        /// </summary>
        private byte rxNL = 13;

        #endregion

        #region delegate Declarations
        public delegate void ConnectionClosedEventHandler(TCPServerClient sender);
        public event ConnectionClosedEventHandler ConnectionClosed;

        public delegate void LineProcessedEventHandler(TCPServerClient sender, string line);
        public event LineProcessedEventHandler LineReceived;

        public event LineProcessedEventHandler LineSent;
        #endregion

        #region Private variables
        private System.Text.Encoding codePage = System.Text.Encoding.UTF8;

        private System.Net.Sockets.Socket socket;
        private System.Net.EndPoint remoteEP;
        #endregion
        #endregion

        #region Connection Handling

        /// <summary>
        /// The socket must already be connected to an IP peer, because RemoteEndPoint is cast to
        /// IPEndPoint. The host name is looked up in the background, so RemoteName stays empty
        /// until that lookup succeeds.
        /// </summary>
        public TCPServerClient (Socket socket)
		{
            this.socket = socket;
            // Turns off Nagle coalescing so that each short line is transmitted at once instead of
            // waiting to be combined with later data.
            socket.NoDelay = true;
            RemotePort = ((System.Net.IPEndPoint)socket.RemoteEndPoint).Port;
            RemoteAddress = ((System.Net.IPEndPoint)socket.RemoteEndPoint).Address.ToString();

            System.Net.Dns.BeginGetHostEntry(((System.Net.IPEndPoint)socket.RemoteEndPoint).Address, DnsCallback, null);

            
            // Any endpoint serves as the ref argument here. EndReceiveFrom overwrites it with the
            // sender's address.
            remoteEP = new IPEndPoint(0, 0);
		}

        /// <summary>
        /// Call this once, after the handlers are attached. Bytes that arrive while no LineReceived
        /// handler is attached are discarded, not buffered.
        /// </summary>
        public void StartReceiving() // called by the server once it handles the client's events
        {
            // Ask for first Receive (rest is done by callbacks)
            try
            {
                socket.BeginReceiveFrom(RxBuffer, 0, RxBuffer.Length,SocketFlags.None, ref remoteEP, ClientDataReceived, null);
            }
            catch (Exception)
            {
                Disconnect();

            }
        }
        /// <summary>
        /// A failed lookup is ignored and RemoteName stays empty, so Name keeps showing the numeric
        /// address.
        /// </summary>
        void DnsCallback(IAsyncResult iar)
        {
            try
            {
                System.Net.IPHostEntry host = System.Net.Dns.EndGetHostEntry(iar);
                RemoteName = host.HostName;
            }
            catch (Exception)
            {
            }
        }



        /// <summary>
        /// The field is cleared before Close, so a second call finds null and returns without
        /// raising ConnectionClosed again.
        /// </summary>
        public void Disconnect()
        {
            Socket mySocket = socket;
            socket = null;
            if (mySocket == null) return;
            mySocket.Close();
            OnConnectionClosed();
        }

        #endregion



        #region Send 

        /// <summary>
        /// Synchronous send with CR appended, e.g. "OK" becomes the 3 bytes 4F 4B 0D. Nothing is
        /// sent after Disconnect, and LineSent is raised only when Send does not throw.
        /// </summary>
        public void Send(string line)
        {
            Socket mySocket = socket;
            if (mySocket == null) return;
            if (!mySocket.Connected) return;

            // In UTF-8 the byte 13 decodes to a single CR character and encodes back to a single
            // byte, so exactly one terminator byte is added.
            var send = codePage.GetBytes(line + codePage.GetString(new[] { rxNL }));
            try
            {
                mySocket.Send(send);
            }
            catch (Exception)
            {
                Disconnect(); // the peer reset the connection
                return;
            }
            OnLineSent(line);
        }


        /// <summary>
        /// Callback for sent data to the client. Checks if all data has been sent.
        /// If all is sent, an event is called.
        /// </summary>
        private void SendCallback(IAsyncResult result)
        {
            // AsyncState must be the SendInfo given when the send started. LineSent is raised only
            // if EndSend reports at least that many bytes.
            SendInfo si = (SendInfo)result.AsyncState;

            if (socket.EndSend(result) < si.bytes)
            {
                // remainder not transmitted
            }
            else
            {
                OnLineSent(si.line);
            }

        }



        #endregion


        #region Receive
        /// <summary>
        /// Called when data has been retrieved from the client.
        /// </summary>
        private void ClientDataReceived(IAsyncResult result)
        {
            int i;
            int bytesReceived;
            
            try
            {
                // Complete Receive data
                bytesReceived = socket.EndReceiveFrom(result, ref remoteEP);
            }
            catch (Exception)
            {
                Disconnect(); // after a local Disconnect() the socket is gone and Closed was already raised
                return;
            }

            if (bytesReceived <= 0)
            {
                // remote side closed the connection
                Disconnect();
                return;
            }

            // Generate complete RS232-String
            
            int start = 0;
            // Example: RxData "AB" and received bytes "C\rD" raise "ABC" and keep "D". With
            // "\r\n", the LF becomes the first character of the next line.
            if (LineReceived != null)
            {
                // Terminate each string at occurence of <CR>
                for (i = 0; i < bytesReceived; i++)
                {
                    // test for Line Terminiator Character
                    if (RxBuffer[i] == rxNL)
                    {
                        // if LT found, process entire line
                        if (i > 0)
                            OnLineReceived(RxData.ToString() + codePage.GetString(RxBuffer, start, i - start));
                        else
                            OnLineReceived(RxData.ToString()); // do not append anything extra if LT is first char

                        // clear RxData, continue after LT
                        RxData.Remove(0, RxData.Length);
                        // Skips the CR, so the terminator never appears in a raised line.
                        start = i + 1;
                    }
                }
                // rest of the new character is appended to RxData
                // will be processed completely when LT is received
                if (start < bytesReceived)
                    RxData.Append(codePage.GetString(RxBuffer, start, bytesReceived - start));
            }

            // Exactly one receive is started per callback, so only one receive is ever outstanding
            // and the shared RxBuffer is never written by two reads at once.
            try
            {
                // get the next block of data from the client
                socket.BeginReceiveFrom(RxBuffer, 0, RxBuffer.Length, SocketFlags.None, ref remoteEP, ClientDataReceived, null);
            }
            catch (Exception)
            {
                Disconnect(); // after a local Disconnect() the socket is gone and Closed was already raised
            }


        }


        #endregion

        #region Server Commands and Querys

        /// <summary>
        /// Uses the resolved host name once the lookup has finished, otherwise the numeric address.
        /// The port follows in both cases.
        /// </summary>
        public string Name
        {
            get
            {
                if (RemoteName != "")
                    return RemoteName + gb.dic(42799) + RemotePort.ToString() + gb.dic(42807);
                return RemoteAddress + gb.dic(42799) + RemotePort.ToString() + gb.dic(42807);
            }
        }


        #endregion

        #region Event Raisers

        /// <summary>
        /// Raised on the thread that called Disconnect, which may be a socket callback thread.
        /// </summary>
        protected virtual void OnConnectionClosed()
        {
            if (ConnectionClosed != null)
                ConnectionClosed(this);
        }

        protected virtual void OnLineReceived(string line)
        {
            if (LineReceived == null) return;
            LineReceived(this, line);
        }
        protected virtual void OnLineSent(string line)
        {
            if (LineSent == null) return;
            LineSent(this, line);
        }
        #endregion
    }
}
