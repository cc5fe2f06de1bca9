/*
 * Sends lines to the start clock port one at a time on a background thread and matches each reply
 * to the packet in flight. SendPacket records a packet in Packets and enqueues it; the worker
 * dequeues it, sends it synchronously and waits on responseEvent, which OnLineReceived signals
 * after storing the reply on currentPacket. Each wait ends in an acknowledged, not acknowledged or
 * timed-out state. currentPacket and responseEvent are shared between the worker and the receiving
 * side.
 */
using System;
using System.Windows;

using System.Collections.Generic;//Queue
using evdaro.Communication;
using evdaro.Wpf;
using System.Threading;
using System.Collections.ObjectModel;
using QuariRex.Communication;

class StartClockCommunication
: evdaro.Communication.Communication {

	#region Variablen

	Queue<AcknowledgablePacketBase> packetQueue;
	ObservableCollection<AcknowledgablePacketBase> packets;
	AutoResetEvent responseEvent = new AutoResetEvent(false);
	Thread sendThread;
	AcknowledgablePacketBase currentPacket;

	#endregion

	public StartClockCommunication() : base(new SynchronizeInvokeWrapper(Application.Current.Dispatcher), (Application.Current as QuariRex.App).Settings.StartClockPort) {
		PacketQueue = new Queue<AcknowledgablePacketBase>();
		Packets = new ObservableCollection<AcknowledgablePacketBase>();

		sendThread = new Thread(thread_start);
		sendThread.IsBackground = true;
		sendThread.Start();
	}

	public StateMachineCommunicationSettings StartClockCommunicationSettings {
		get {
			return this.Settings as StateMachineCommunicationSettings;
		}
	}

	#region Specific Functionality

	public AcknowledgablePacketBase SendLine(string line, string successResponse = null) {
		var packet = string.IsNullOrEmpty(successResponse) ? (AcknowledgablePacketBase)new AcknowledgablePacketUnknownSuccess() { LineToSend = line } : new AcknowledgablePacketKnownSuccess() { LineToSend = line, SuccessResponse = successResponse };
		return SendPacket(packet);
	}

	public Queue<AcknowledgablePacketBase> PacketQueue {
		get {
			return packetQueue;
		}
		set {
			packetQueue = value;
		}
	}

	public AcknowledgablePacketBase SendPacket(AcknowledgablePacketBase packet) {
		this.Packets.Insert(0, packet);
		lock (this.PacketQueue) {
			this.PacketQueue.Enqueue(packet);

			// Wakes the worker early from its idle wait when this is the only queued packet and
			// nothing is in flight; otherwise the worker reaches the packet after its current
			// wait.
			if (this.PacketQueue.Count == 1 && currentPacket == null) responseEvent.Set();
		}
		return packet;
	}

	public ObservableCollection<AcknowledgablePacketBase> Packets {
		get {
			return packets;
		}
		set {
			packets = value;
		}
	}

	/// <summary>
	/// Sendet das nächste Paket und wartet auf eine Antwort oder das Timeout.
	/// </summary>
	void thread_start() {
		while (true) {
			try {
				var initialCount = this.PacketQueue.Count;
				if (initialCount > 0) {
					lock (this.PacketQueue) currentPacket = this.PacketQueue.Dequeue();
					// Clears a wake-up signal left over from SendPacket, so that only a reply
					// arriving during the wait below ends it as success.
					responseEvent.Reset();
					currentPacket.TimestampSent = DateTime.Now;
					currentPacket.State = PacketStates.Sent_WaitingForResponse;
					SendEncapsulatedSynchronous(currentPacket.LineToSend);
				}
				// With an empty queue this is an idle wait; a packet's own Timeout wins over
				// DefaultTimeout, e.g. a null Timeout waits DefaultTimeout, five seconds unless
				// changed.
				bool success = responseEvent.WaitOne(currentPacket == null || !currentPacket.Timeout.HasValue ? this.StartClockCommunicationSettings.DefaultTimeout.ToTimeSpan() : currentPacket.Timeout.Value);
				if (currentPacket != null)
					if (success)
						if (currentPacket.IsSuccess()) {
							currentPacket.State = PacketStates.ResponseReceived_Acknowledged;
						} else {
							currentPacket.State = PacketStates.ResponseReceived_NotAcknowledged;
						}
					else currentPacket.State = PacketStates.TimeoutEncounered;

				currentPacket = null;
			} catch (ThreadAbortException) {
				break;
			}
		}
	}

	protected override void OnLineReceived(object sender, LineReceivedEventArgs e) {
		// Copied once because the worker may clear currentPacket between the check and the use.
		var t = currentPacket;
		if (t != null) {
			t.LineReceived = e.Line;
			responseEvent.Set();
		}

		base.OnLineReceived(sender, e);
	}
	#endregion
}
