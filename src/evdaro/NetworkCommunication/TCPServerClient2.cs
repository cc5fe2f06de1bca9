/*
 * Closes a connection when no line equal to gb.dic(42805) arrives within four seconds. A one-shot
 * timer started in the constructor is restarted by each such line, and that line is not raised as
 * LineReceived. When the timer expires it calls Disconnect. Sent lines equal to gb.dic(42788) are
 * not reported either.
 */
using System.Timers;

namespace evdaro.NetworkCommunication
{
    public class TCPServerClient2 : TCPServerClient
    {
        private System.Timers.Timer timerCpt = new Timer(4000);
        public TCPServerClient2(System.Net.Sockets.Socket socket) : base(socket)
        {
            InitTimer();
        }

        private void InitTimer()
        {
            timerCpt.AutoReset = false; // s'arrêtera après la première fois
            timerCpt.Elapsed += new ElapsedEventHandler(timerCpt_Elapsed);
            timerCpt.Start();
        }
        protected override void OnLineReceived(string line)
        {
            if (line!= gb.dic(42805)) 
            base.OnLineReceived(line);
            else
            {
                timerCpt.Stop();
                // Stop followed by Start counts the four seconds again from zero.
                timerCpt.Start(); // reset!
                return;
            }
            
        }

        protected override void OnLineSent(string line)
        {
            if (line != gb.dic(42788)) // the server's PONG stays hidden like the PING
                base.OnLineSent(line);
        }

        /// <summary>
        /// Disconnect raises ConnectionClosed, so the server drops this client and raises
        /// ClientDisconnected.
        /// </summary>
        private void timerCpt_Elapsed(object sender, ElapsedEventArgs e)
        {
            Disconnect();
        }

    }
}
