/*
 * Connects a TCP client to whichever server announces itself by UDP broadcast. Connect first opens
 * a UDP receiver on the configured broadcast port and then connects the base TCP client. Each
 * BroadcastServerInformation received raises BroadcastAdvertisementReceived. While the client is
 * not disconnected, it also points the base client at the advertised host and port and reconnects.
 * The broadcast handler and the base client read and write the same inherited remote host and
 * port. Disconnect closes the receiver only on a real disconnect, not on a reconnect.
 */
using System;
using evdaro.Assorted;
using evdaro.Communication.Broadcast;
using evdaro.Communication.Packets;
using evdaro.Communication.Tcp;
using evdaro.NetworkCommunication;

namespace evdaro.Communication
{
    /// <summary>
	/// A convenient broadcast client.
	/// </summary>
	internal class BroadcastClient : TcpClient
    {
		/// <summary>
		/// Typed view of the inherited settings; the cast holds because the constructor passes the
		/// communication's BroadcastClientSettings to the base class.
		/// </summary>
		protected BroadcastClientSettings Settings
		{
			get
			{
				return (BroadcastClientSettings)base.settings;
			}
		}

        /// <summary>
        /// The main temp communication object.
        /// </summary>
        public Communication tempCommunication;

        /// <summary>
        /// Time of the last retargeting; MinValue lets the first change pass the two-second check.
        /// </summary>
        private DateTime lastChange = DateTime.MinValue;

        /// <summary>
		/// Initializes a new instance of the <see cref="BroadcastClient"/> class.
		/// </summary>
        /// <param name="synchronizationObject">The synchronization object.</param>
        /// <param name="comm">The communication holding the broadcast client settings.</param>
		public BroadcastClient(System.ComponentModel.ISynchronizeInvoke synchronizationObject, Communication comm) : base(synchronizationObject, comm, comm.Settings.BroadcastClientSettings)
        {
            // Cleared so that no target is known until an advertisement arrives, and the first one
            // always differs from these values.
            Settings.RemoteHost = "";
            Settings.RemotePort = 0;
        }

        private void tempCommunication_ObjectReceived(object sender, ObjectReceivedEventArgs e)
        {
            if (e.Object is BroadcastServerInformation)
            {
                // The host comes from the source address of the UDP packet, but the port comes
                // from the advertisement payload, because the TCP port to connect to can differ
                // from the UDP port the packet came from.
                broadcastServerInformationReceived((sender as Communication).LastReceivedUdpEndpoint as System.Net.IPEndPoint, e.Object as BroadcastServerInformation);
            }
        }

        private void broadcastServerInformationReceived(System.Net.IPEndPoint remoteEndpoint, BroadcastServerInformation broadcastInformation)
        {
            bool connect = false;
            string remoteHost = remoteEndpoint.Address.ToString();
            int remotePort = broadcastInformation.RemotePort;
            // A change is any difference in host or port; for example, the same host advertising
            // port 4000 and then 4001 counts as a change.
            connect = settings.RemoteHost != remoteHost || settings.RemotePort != remotePort;
            string log = "BroadcastServerInformation mit IP-RemotePort " + remoteHost + ":" + remotePort.ToString() + ": ";
            OnBroadcastServerInformationReceived(broadcastInformation, remoteHost, remotePort);
            if (ConnectionState != enumConnectionState.Disconnected)
            {
                if (connect)
                {
                    // Retargets at most once every two seconds, so servers advertising in turn
                    // cannot flip the client back and forth; a change inside the window is dropped
                    // until a later advertisement repeats it.
                    if (DateTime.Now.Subtract(lastChange).TotalSeconds < 2)
                    {
                        log += "Ignoriert, weil noch nicht 2 Sekunden vorbei ";
                    }
                    else
                    {
                        lastChange = DateTime.Now;
                        settings.RemoteHost = remoteHost;
                        settings.RemotePort = remotePort;
                        base.Connect(true);
                        log += "";
                    }
                }
                else
                {
                    log += "Bereits verbunden ";
                }
            }
            else
            {
                log += connect ? "Verbinde" : "Verbinde nicht";
                log += "";
            }
            // Just for debugging:
            System.Console.WriteLine(log);
        }

        /// <summary>
        /// Occurs when a broadcast advertisement has been received.
        /// </summary>
        public event EventHandler<BroadcastAdvertisementReceivedEventArgs> BroadcastAdvertisementReceived;

        private void OnBroadcastServerInformationReceived(BroadcastServerInformation broadcastInformation, string remoteHost, int remotePort)
        {
            Events.OnEvent(BroadcastAdvertisementReceived, this, new BroadcastAdvertisementReceivedEventArgs { BroadcastInformation = broadcastInformation, RemoteHost = remoteHost, RemotePort = remotePort }, synchronizationObject);
        }

        public override void Connect(bool isNotReconnect)
        {
            if (tempCommunication == null)
            {
                // Created only once; a reconnect finds the receiver already open and reconnects
                // only the TCP side.
                tempCommunication = new Communication(synchronizationObject, CommunicationSettings.CreateUdpReceiver(Settings.BroadcastUdpPort, false, "", true));
                tempCommunication.ObjectReceived += tempCommunication_ObjectReceived;
                tempCommunication.Connect();
            }

            base.Connect(isNotReconnect);
        }

        public override void Disconnect(bool isDisconnectNotReconnect)
        {
            // Only a real disconnect closes and unsubscribes the receiver; a reconnect keeps it
            // listening so that advertisements can still retarget the client.
            if (tempCommunication != null && isDisconnectNotReconnect)
            {
                tempCommunication.Disconnect();
                tempCommunication.ObjectReceived -= tempCommunication_ObjectReceived;
                tempCommunication = null;
            }
            base.Disconnect(isDisconnectNotReconnect);
        }
    }
}
