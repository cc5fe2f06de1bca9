/*
 * Adds a repeating one-second timer to TCPServer that sends gb.dic(42788) to every connected
 * client, and creates TCPServerClient2 objects so each connection has its own receive timeout.
 */
using System.Timers;

namespace evdaro.NetworkCommunication
{
    public class TCPServer2 : TCPServer
    {
        private System.Timers.Timer timerCpt = new Timer(1000);
        public TCPServer2(System.Windows.Forms.Form parent, int port, bool startNow) : base(parent,  port,  startNow)
        {
            InitTimer();
        }

        private void InitTimer()
        {
            timerCpt.AutoReset = true;
            timerCpt.Elapsed += new ElapsedEventHandler(timerCpt_Elapsed);
            timerCpt.Start();
        }



        private void timerCpt_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread alongside accepts and disconnects; with no clients,
            // Send does nothing.
            Send(gb.dic(42788));
        }

        protected override void OnLineReceived(TCPServerClient client, string line)
        {
            base.OnLineReceived(client, line);
        }

        protected override TCPServerClient GetNewClient(System.Net.Sockets.Socket socket)
        {
            return new TCPServerClient2(socket);
        }

    }
}
