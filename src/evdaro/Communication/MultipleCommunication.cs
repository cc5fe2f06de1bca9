/*
 * Groups several communication ports of type T, each built from one settings object of type S, so
 * they can be driven and watched as one. The settings constructor creates the ports in settings
 * order, passing each the shared SynchronizationObject, then subscribes to their events. Connect,
 * send and disconnect calls fan out to every port in list order. Port events are re-raised through
 * this object's own events with the original port as sender, and the counters and ConnectionState
 * summarise the ports' states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using evdaro.NetworkCommunication;

namespace evdaro.Communication
{
	public class MultipleCommunication<T, S> where T : Communication where S : CommunicationSettings
	{
		public List<T> Ports { get; set; }

		public IList<S> PortSettings { get; set; }

		/// <summary>
		/// Handed to each port at construction and passed along with every re-raised event.
		/// </summary>
		public ISynchronizeInvoke SynchronizationObject;

		public MultipleCommunication()
		{
			Ports = new List<T>();
		}

		/// <summary>
		/// The array is used as the IList&lt;S&gt;, with no synchronization object.
		/// </summary>
		public MultipleCommunication(S[] settings) : this(null, settings) { }

		public MultipleCommunication(ISynchronizeInvoke synchronizationObject, IList<S> settings) : this()
		{
			SynchronizationObject = synchronizationObject;
			PortSettings = settings;

			foreach (S s in settings)
			{
				// T needs a public constructor taking the synchronization object and one S;
				// otherwise CreateInstance throws and no instance is built.
				T port = (T)Activator.CreateInstance(typeof(T), SynchronizationObject, s);
				Ports.Add(port);
			}

			RegisterEvents();
		}

		/// <summary>
		/// Only the settings constructor calls this, so ports added after the parameterless
		/// constructor get no handlers until it is called. Calling it twice without
		/// UnregisterEvents subscribes each handler twice, and each event is then raised twice.
		/// </summary>
		public virtual void RegisterEvents()
		{
			foreach (T p in Ports)
			{
				p.PortConnectionStateChanged += HandlePortConnectionStateChanged;
				p.ClientConnectionStateChanged += HandleClientConnectionStateChanged;
				p.LineReceived += HandleLineReceived;
				p.ObjectReceived += HandleObjectReceived;
				p.LineSent += HandleLineSent;
			}
		}

		public virtual void UnregisterEvents()
		{
			foreach (T p in Ports)
			{
				p.PortConnectionStateChanged -= HandlePortConnectionStateChanged;
				p.ClientConnectionStateChanged -= HandleClientConnectionStateChanged;
				p.LineReceived -= HandleLineReceived;
				p.ObjectReceived -= HandleObjectReceived;
				p.LineSent -= HandleLineSent;
			}
		}

		public void Connect()
		{
			foreach (T p in Ports) p.Connect();
		}

		public void Disconnect()
		{
			foreach (T p in Ports) p.Disconnect();
		}

		public void Reconnect()
		{
			foreach (T p in Ports) p.Reconnect();
		}

		/// <summary>
		/// If one port's Send throws, the ports after it in the list are not sent to.
		/// </summary>
		public virtual void Send(object obj)
		{
			foreach (T p in Ports) p.Send(obj);
		}

		public void SendEncapsulated(string line)
		{
			foreach (T p in Ports) p.SendEncapsulated(line);
		}

		public void SendPlain(string line)
		{
			foreach (T p in Ports) p.SendPlain(line);
		}

		public enumConnectionState ConnectionState
		{
			get
			{
				// With no ports, CountConnected equals Ports.Count at 0, so the group reports
				// Connected. Any mix, for example 2 of 3 connected, falls through to Connecting.
				if (CountConnected == Ports.Count) return enumConnectionState.Connected;
				else if (CountDisconnected == Ports.Count) return enumConnectionState.Disconnected;
				else return enumConnectionState.Connecting;
			}
		}

		/// <summary>
		/// Each counter walks all ports on every read, so the three counts can disagree if a port
		/// changes state between reads.
		/// </summary>
		public int CountConnected
		{
			get
			{
				int result = 0;
				foreach (T p in Ports)
				{
					if (p.ConnectionState == enumConnectionState.Connected) result++;
				}
				return result;
			}
		}

		public int CountConnecting
		{
			get
			{
				int result = 0;
				foreach (T p in Ports)
				{
					if (p.ConnectionState == enumConnectionState.Connecting) result++;
				}
				return result;
			}
		}

		public int CountDisconnected
		{
			get
			{
				int result = 0;
				foreach (T p in Ports)
				{
					if (p.ConnectionState == enumConnectionState.Disconnected) result++;
				}
				return result;
			}
		}

		/// <summary>
		/// The forwarders keep the original port as sender, so subscribers can tell which port
		/// raised the event.
		/// </summary>
		private void HandlePortConnectionStateChanged(object sender, PortConnectionStateChangedEventArgs e)
		{
			OnConnectionStateChanged(sender, e);
		}

		private void HandleClientConnectionStateChanged(object sender, ClientConnectionStateChangedEventArgs e)
		{
			OnClientConnectionStateChanged(sender, e);
		}

		private void HandleLineReceived(object sender, LineReceivedEventArgs e)
		{
			OnLineReceived(sender, e);
		}

		private void HandleObjectReceived(object sender, ObjectReceivedEventArgs e)
		{
			OnObjectReceived(sender, e);
		}

		private void HandleLineSent(object sender, LineSentEventArgs e)
		{
			OnLineSent(sender, e);
		}

		public event EventHandler<PortConnectionStateChangedEventArgs> PortConnectionStateChanged;

		protected virtual void OnConnectionStateChanged(object sender, PortConnectionStateChangedEventArgs e)
		{
			evdaro.Assorted.Events.OnEvent(PortConnectionStateChanged, sender, e, SynchronizationObject);
		}

		public event EventHandler<ClientConnectionStateChangedEventArgs> ClientConnectionStateChanged;

		protected virtual void OnClientConnectionStateChanged(object sender, ClientConnectionStateChangedEventArgs e)
		{
			evdaro.Assorted.Events.OnEvent(ClientConnectionStateChanged, sender, e, SynchronizationObject);
		}

		public event EventHandler<ObjectReceivedEventArgs> ObjectReceived;

		protected virtual void OnObjectReceived(object sender, ObjectReceivedEventArgs e)
		{
			evdaro.Assorted.Events.OnEvent(ObjectReceived, sender, e, SynchronizationObject);
		}

		public event EventHandler<LineReceivedEventArgs> LineReceived;

		protected virtual void OnLineReceived(object sender, LineReceivedEventArgs e)
		{
			evdaro.Assorted.Events.OnEvent(LineReceived, sender, e, SynchronizationObject);
		}

		public event EventHandler<LineSentEventArgs> LineSent;

		private void OnLineSent(object sender, LineSentEventArgs e)
		{
			evdaro.Assorted.Events.OnEvent(LineSent, sender, e, SynchronizationObject);
		}

		public MultipleCommunicationSettings GetSettings()
		{
			// Collects each port's current Settings in Ports order into a new array.
			return new MultipleCommunicationSettings { Ports = Ports.Select(x => { return x.Settings; }).ToArray() };
		}
	}

	public class MultipleCommunicationSettings
	{
		public CommunicationSettings[] Ports { get; set; }
	}
}
