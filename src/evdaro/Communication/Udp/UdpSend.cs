/*
 * Sends UDP datagrams, either to one resolved remote endpoint or as a broadcast to every IPv4
 * subnet of each active network interface, and reports connection state and errors through events
 * raised with the supplied synchronization object. Connect resolves the target from the settings
 * and binds the instance socket; Send then uses that socket, and Disconnect closes it. Static Send
 * overloads skip that socket and use a new UdpClient per call. UdpSendSettings holds host, port
 * and broadcast mode, and UdpSendSettingsConverter lets it be shown and expanded as a "host:port"
 * property.
 */
using System;
using System.Net;
using System.ComponentModel;
using System.Net.Sockets;
using evdaro.Assorted;
using evdaro.Communication.Tcp;
using evdaro.NetworkCommunication;

namespace evdaro.Communication.Udp
{
	public class UdpSend
	{
		#region "declare_variables"
		/// <summary>
		/// Handed, with each event delegate, to Events.OnEvent when events are raised.
		/// </summary>
		protected System.ComponentModel.ISynchronizeInvoke synchronizationObject;
		private static System.Runtime.Serialization.Formatters.Binary.BinaryFormatter BinFormater = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		/// <summary>
		/// Replaced by a fresh socket in Connect once it has been bound, so later Connect calls
		/// never reuse a closed socket.
		/// </summary>
		private System.Net.Sockets.Socket handle;
		/// <summary>
		/// Set only by Connect; the non-broadcast Send path sends to it.
		/// </summary>
		private System.Net.EndPoint endpoint;
		private System.EventHandler<PortConnectionStateChangedEventArgs> ConnectionStateChangedEvent;
		private System.EventHandler<DebugOccuredEventArgs> DebugOccuredEvent;
		private CommunicationSettings settings;
		#endregion
		#region "constructor"
		public UdpSend(System.ComponentModel.ISynchronizeInvoke synchronizationObject, CommunicationSettings settings)
		{
			this.synchronizationObject = synchronizationObject;
			this.settings = settings;
			
			handle = NewSocket();
		}

		private static System.Net.Sockets.Socket NewSocket()
		{
			return new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp) { EnableBroadcast = true };
		}
		#endregion
		#region "declare events"
		/// <summary>
		/// Handlers are kept in a private delegate field so OnConnectionStateChanged can pass the
		/// combined delegate on.
		/// </summary>
		public event System.EventHandler<PortConnectionStateChangedEventArgs> ConnectionStateChanged
		{add {ConnectionStateChangedEvent = (System.EventHandler<PortConnectionStateChangedEventArgs>) System.Delegate.Combine(ConnectionStateChangedEvent, value);}
			remove {ConnectionStateChangedEvent = (System.EventHandler<PortConnectionStateChangedEventArgs>) System.Delegate.Remove(ConnectionStateChangedEvent, value);}
		}
		public event System.EventHandler<DebugOccuredEventArgs> DebugOccured
		{add {DebugOccuredEvent = (System.EventHandler<DebugOccuredEventArgs>) System.Delegate.Combine(DebugOccuredEvent, value);}
			remove {DebugOccuredEvent = (System.EventHandler<DebugOccuredEventArgs>) System.Delegate.Remove(DebugOccuredEvent, value);}
		}
		#endregion
		#region "event_handlers"
		protected void OnConnectionStateChanged(enumConnectionState connectionState)
		{
			Events.OnEvent(this.ConnectionStateChangedEvent, this, new PortConnectionStateChangedEventArgs() { ConnectionState = connectionState}, this.synchronizationObject);
		}

		protected void OnDebugOccured(string debug)
		{
			Events.OnEvent(this.DebugOccuredEvent, this, new DebugOccuredEventArgs() { Message = debug }, this.synchronizationObject);
		}
		#endregion

		#region "publics"
		public void Send(byte[] bytes)
		{
			// Broadcast mode ignores the endpoint from Connect and sends one datagram per IPv4
			// subnet found.
			if (settings.UdpSendSettings.BroadcastOnAllPortsSeperately)
			{
				foreach (var networkInterface in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
				{
					if (networkInterface.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
					{
						System.Net.NetworkInformation.IPInterfaceProperties ipProps = networkInterface.GetIPProperties();
						foreach (var ipInfo in ipProps.UnicastAddresses)
						{
							System.Net.IPAddress ip = ipInfo.Address;
							if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
							{
								System.Net.IPAddress mask = ipInfo.IPv4Mask;
								// Addresses without a subnet mask are skipped because no broadcast
								// address can be derived from them.
								if (mask != null)
								{
									System.Net.IPAddress addressBroadcast = GetBroadCast(ip, mask);
									// Starts the send without a callback, so completion and send
									// errors are not observed here.
									handle.BeginSendTo(bytes, 0, bytes.Length, System.Net.Sockets.SocketFlags.None, new System.Net.IPEndPoint(addressBroadcast, this.settings.UdpSendSettings.RemotePort), null, null);
								}
							}
						}
					}
				}
			}
			else
			{
				handle.BeginSendTo(bytes, 0, bytes.Length, System.Net.Sockets.SocketFlags.None, endpoint, null, null);
			}
		}

		internal static System.Net.IPAddress GetBroadCast(System.Net.IPAddress address, System.Net.IPAddress netmask)
		{
			byte[] ipAdressBytes = address.GetAddressBytes();
			byte[] subnetMaskBytes = netmask.GetAddressBytes();
			byte[] broadcastAddress = new byte[ipAdressBytes.Length];

			for (int i = 0; i < ipAdressBytes.Length; i = i + 1)
			{
				broadcastAddress[i] = (byte)(ipAdressBytes[i] | (subnetMaskBytes[i] ^ 255));
			}

			// Broadcast = The IP address OR (binary NOT The Subnet mask)

			return new System.Net.IPAddress(broadcastAddress);
		}

		public void Connect()
		{
			try
			{
				if (!string.IsNullOrEmpty(this.settings.UdpSendSettings.RemoteHost))
				{
					// When DNS returns several addresses, the last one in the list becomes the
					// endpoint.
					System.Net.IPAddress[] IPv4Adresses = System.Net.Dns.GetHostAddresses(this.settings.UdpSendSettings.RemoteHost);

					this.endpoint = new System.Net.IPEndPoint(IPv4Adresses[IPv4Adresses.Length - 1], this.settings.UdpSendSettings.RemotePort);
				}
				else
				{
					// An empty host sends to the local machine, and the settings default to an
					// empty host.
					this.endpoint = new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, this.settings.UdpSendSettings.RemotePort);
				}

				if (this.handle.IsBound) // connected before (and maybe closed by Disconnect): start on a new socket
				{
					this.handle.Close();
					this.handle = NewSocket();
				}

				// Port 0 lets the system pick a free local port, and Any accepts every local
				// interface.
				this.handle.Bind(new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0));
			}
			catch (System.Exception ex)
			{
				// Any failure in resolving or binding ends up here, and the state report below
				// still runs.
				OnDebugOccured("Error on Connecting:" + ex.Message);
			}

			// State follows the socket binding rather than the outcome of the try block, so a
			// failure after binding still reports Connected.
			OnConnectionStateChanged(this.handle.IsBound ? enumConnectionState.Connected : enumConnectionState.ConnectionError); // Socket not really connected so report an error if it was not bound
		}

		public void Disconnect()
		{
			// Nothing happens and no event is raised when the socket was never bound.
			if (this.handle.IsBound)
			{
				try
				{
					this.handle.Close();
				}
				catch (System.Exception ex)
				{
					OnDebugOccured("Error during closing" + ex.Message);
				}

				// Reported even when Close threw, because the exception is only passed to the
				// debug event.
				OnConnectionStateChanged(enumConnectionState.Disconnected);
			}
		}

		/// <summary>
		/// Serializes obj with the shared formatter and appends Communication.Delimiter so the
		/// receiver can find where the object ends. If serialization fails, nothing is sent and no
		/// error is reported.
		/// </summary>
		public static void Send(object obj, string host, int port)
		{
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			byte[] bytes = new byte[0];

			try
			{
				BinFormater.Serialize(ms, obj);
				ms.Write(Communication.Delimiter, 0, Communication.Delimiter.Length);
				// ToArray copies the buffer, so clearing the stream afterwards leaves bytes
				// unchanged.
				bytes = ms.ToArray();
				ms.SetLength(0);
			}
			catch (System.Exception)
			{
				return;
			}
			// A new client is created for each call, and the host name is resolved by BeginSend.
			new System.Net.Sockets.UdpClient() { EnableBroadcast = true }.BeginSend(bytes, bytes.Length, host, port, null, null);
		}

		/// <summary>
		/// Sends the bytes as given, with no serialization and no delimiter.
		/// </summary>
		public static void Send(byte[] bytes, string host, int port)
		{
			new System.Net.Sockets.UdpClient() { EnableBroadcast = true }.BeginSend(bytes, bytes.Length, host, port, null, null);
		}
		#endregion
	}

	[System.Serializable(), System.ComponentModel.TypeConverter(typeof(UdpSendSettingsConverter))]
	public class UdpSendSettings : System.ComponentModel.INotifyPropertyChanged
	{
		#region "fields"
		private string remoteHost = "";
		/// <summary>
		/// Default port used until RemotePort is assigned.
		/// </summary>
		private int remotePort = 4444;
		private bool broadcastOnAllPortsSeperately = false;
		#endregion "fields"

		#region "publics"
		public string RemoteHost
		{
			get { return this.remoteHost; }
			// The value passes through TcpClientSettings.GetHostFromFuzzyHost before it is stored.
			// Unlike the other setters, this one raises no PropertyChanged.
			set { this.remoteHost = TcpClientSettings.GetHostFromFuzzyHost(value); }
		}
		public int RemotePort
		{
			get { return this.remotePort; }
			set { this.remotePort = value; OnPropertyChanged(nameof(this.RemotePort)); }
		}

		public bool BroadcastOnAllPortsSeperately
		{
			get { return this.broadcastOnAllPortsSeperately; }
			set { this.broadcastOnAllPortsSeperately = value; OnPropertyChanged(nameof(this.BroadcastOnAllPortsSeperately)); }
		}

		/// <summary>
		/// Gives the "host:port" text that UdpSendSettingsConverter shows for string conversion.
		/// </summary>
		public override string ToString()
		{
			return this.RemoteHost + ":" + this.remotePort.ToString();
		}

		public string ToShortString()
		{
			return this.RemoteHost + ":" + this.RemotePort.ToString();
		}
		#endregion "publics"

		#region "events"
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raises nothing when no handler is attached.
		/// </summary>
		private void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion "events"
	}

	/// <summary>
	/// As an ExpandableObjectConverter, it lets property grids show the settings as one "host:port"
	/// line whose members can be expanded.
	/// </summary>
	public class UdpSendSettingsConverter : System.ComponentModel.ExpandableObjectConverter
	{
		#region "public_methods"
		public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Type destinationType)
		{
			if (destinationType == typeof(UdpSendSettings))
			{
				return true;
			}

			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
		{
			// String conversion uses UdpSendSettings.ToString, giving for example
			// "localhost:4444".
			if ((destinationType == typeof(string)) && (value is UdpSendSettings))
			{
				return ((UdpSendSettings)value).ToString();
			}
			// Conversion to the same settings type returns the same instance, not a copy.
			if ((destinationType == typeof(UdpSendSettings)) && (value is UdpSendSettings))
			{
				return value;
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Type sourceType)
		{
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Delegates to the base converter and adds no parsing of "host:port" text.
		/// </summary>
		public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			return base.ConvertFrom(context, culture, value);
		}
		#endregion
	}
}
