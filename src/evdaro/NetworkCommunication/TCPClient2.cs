/*
 * Adds a heartbeat to TCPClient. While connected it sends PING every second and expects a PONG
 * line within four seconds of connecting or of the previous PONG. Each PONG restarts the one-shot
 * response timer; if the timer elapses, the connection is dropped and opened again when
 * AutoReconnect was set. PING and PONG are kept out of the LineSent and LineReceived events. Both
 * timers raise Elapsed on thread-pool threads.
 */
using System.Net.Sockets;
using System.Timers;
using System.Windows.Forms;
using Timer=System.Timers.Timer;

namespace evdaro.NetworkCommunication
{
    public class TCPClient2 : TCPClient
    {
        /// <summary>
        /// Field initializers run before the base constructor, so these timers already exist when
        /// base(parent, host, port) raises state changes.
        /// </summary>
        private System.Timers.Timer pingtimer = new System.Timers.Timer(1000);
        private System.Timers.Timer responsetimer = new System.Timers.Timer(4000);

        public TCPClient2(Form parent)
            : base(parent)
        {
            init();
        }

        public TCPClient2(Form parent, string host, int port)
            : base(parent, host, port)
        {
            init();
        }

        private void init()
        {
            pingtimer.AutoReset = true;
            pingtimer.Elapsed += new ElapsedEventHandler(sendPing);
            if (State == enumConnectionState.Connected) // else OnStateChanged starts it once connected
                pingtimer.Start();
            responsetimer.AutoReset = false;
            responsetimer.Elapsed += new ElapsedEventHandler(responseTimedOut);
        }

       

        protected override void OnStateChanged()
        {
            switch (State)
            {
                case enumConnectionState.Connected:
                    // Stop then Start resets the four-second window from the moment of connecting.
                    responsetimer.Stop();
                    responsetimer.Start();
                    pingtimer.Start();
                    break;
                default:
                    // Any state other than Connected stops both timers, including the Disconnected
                    // state set inside responseTimedOut.
                    responsetimer.Stop();
                    pingtimer.Stop();
                    break;
            }
            base.OnStateChanged();
        }

        protected override void OnLineReceived(string line)
        {
            if (line == "PONG")
            {
                responsetimer.Stop();
                responsetimer.Start(); // the next PONG is due within 4 s
            }
            else
            {
                base.OnLineReceived(line);
            }
        }

        protected override void OnLineSent(string line)
        {
            if (line != "PING")
                base.OnLineSent(line);
        }

        void responseTimedOut(object sender, ElapsedEventArgs e)
        {
            bool reconnect = AutoReconnect;
            Disconnect(); // clears AutoReconnect
            if (reconnect)
            {
                // AutoReconnect is restored, so later failures keep reconnecting.
                AutoReconnect = true;
                State = enumConnectionState.Connecting;
                Connect();
            }
        }

        void sendPing(object sender, ElapsedEventArgs e)
        {
                Send("PING");
        }
    }
}
