/*
 * Defines packets that a line-based connection sends and tracks until they are acknowledged, plus
 * settings with a five-second default reply timeout. The base packet raises a change notification
 * whenever State, LineReceived or TimestampSent is set, so a bound view updates as a sender moves
 * the packet through its states. Subclasses decide through IsSuccess whether a received reply
 * counts as an acknowledgement.
 */
using System;
using System.ComponentModel;
using QuariRex.Communication;

namespace QuariRex.Communication {

	public class StateMachineCommunicationSettings : evdaro.Communication.CommunicationSettings {
		public evdaro.Competition.Time DefaultTimeout {
			get;
			set;
		}

		public StateMachineCommunicationSettings() {
			DefaultTimeout = evdaro.Competition.Time.FromSeconds(5);
		}
	}

	internal class AcknowledgablePacketBase : INotifyPropertyChanged {

		#region Variablen

		PacketStates state;
		string lineReceived;
		DateTime timestampSent;

		#endregion

		public PacketStates State {
			get {
				return state;
			}
			set {
				state = value;
				OnPropertyChanged(gb.dic(34028));
			}
		}

		public string LineToSend {
			get;
			set;
		}

		public string LineReceived {
			get {
				return lineReceived;
			}
			set {
				lineReceived = value;
				OnPropertyChanged(gb.dic(34038));
			}
		}

		/// <summary>
		/// Null means the sender falls back to the settings' DefaultTimeout.
		/// </summary>
		public TimeSpan? Timeout {
			get;
			set;
		}

		public DateTime TimestampSent {
			get {
				return timestampSent;
			}
			set {
				timestampSent = value;
				OnPropertyChanged(gb.dic(33985));
			}
		}

		public DateTime TimestampReceived {
			get;
			set;
		}

		/// <summary>
		/// Any reply counts as success here; only the known-success subclass inspects the reply
		/// text.
		/// </summary>
		internal virtual bool IsSuccess() {
			return true;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName) {
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}

class AcknowledgablePacketUnknownSuccess : AcknowledgablePacketBase {
}

// a line sent without an acknowledgement (AssassinMachine.GetSendReceive)
class MachineReceivePacket : AcknowledgablePacketBase {
}

class AcknowledgablePacketKnownSuccess : AcknowledgablePacketBase {
	public string SuccessResponse {
		get;
		set;
	}

	internal override bool IsSuccess() {
		// A null reply fails; otherwise this is a case-sensitive substring test, e.g.
		// SuccessResponse "OK" accepts the reply "OK 42".
		return LineReceived != null && LineReceived.Contains(SuccessResponse);
	}
}
