/*
 * A WinForms control that edits a CommunicationSettings object in place. SetCommunicationSettings
 * copies every section of the settings into the fields. The layer combo box then shows only the
 * panel for the chosen layer. Each combo box change, check box toggle or text box leave goes
 * through OnPropertyChanged, which writes the selected layer's fields back with
 * SaveCommunicationSettings and then raises PropertyChanged. The suppressPropertyChanged flag
 * keeps this chain from running while values are being loaded. Until SetCommunicationSettings
 * receives a non-null object, nothing is saved.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;
using evdaro.Communication;

namespace evdaro.UserInterfaces
{
	public partial class CommunicationSettingsControl : UserControl
	{
		public CommunicationSettingsControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Held by reference, so SaveCommunicationSettings changes the caller's own instance rather
		/// than a copy.
		/// </summary>
		private CommunicationSettings communicationSettings;

		public void SetCommunicationSettings(CommunicationSettings settings)
		{
			communicationSettings = settings;

			// A null argument also clears the stored reference, so any later save returns at once.
			if (settings is null)
			{
				Enabled = false;
				return;
			}

			// first comBoxLayer than the other CBoxes are set because they are not available before it is set
			// if text is set the text changed event is fired that can cause a failer if comBoxLayer is not set yet
			Enabled = true;
			// Raised before any control is set, so the SelectedIndexChanged and CheckedChanged
			// handlers fired by loading do not save half-loaded field values back into the
			// settings. It is lowered again once every field has been filled.
			suppressPropertyChanged = true;
			// This relies on the numeric values of enumLayer following the order of comBoxLayer's
			// items. Setting the index also runs comBoxLayer_SelectedIndexChanged, which picks the
			// visible panel.
			comBoxLayer.SelectedIndex = (int)settings.Layer;

			// fill the combobox serial settings with Port names
			comboBoxSerialPort.Items.Clear();
			comboBoxSerialPort.Items.AddRange(SerialPort.GetPortNames());
			if (comboBoxSerialPort.Items.Count > 0)
			{
				// A stored port that is not among the system's ports falls back to the first one.
				// For example, stored "COM3" with ports {COM1, COM4} gives IndexOf -1, so COM1 is
				// selected. With no ports at all, nothing is selected.
				int index = comboBoxSerialPort.Items.IndexOf(settings.SerialSettings.Port);
				comboBoxSerialPort.SelectedIndex = index < 0 ? 0 : index;
			}
			// The baud rate is matched as text against the fixed list. A value outside it, such as
			// 115200, selects index 0, which is "2400".
			var indexBaudrate = comboBoxBaudrate.Items.IndexOf(settings.SerialSettings.Baudrate.ToString());
			comboBoxBaudrate.SelectedIndex = indexBaudrate < 0 ? 0 : indexBaudrate;
			// The handshake items are listed in the order of System.IO.Ports.Handshake (None 0,
			// XOnXOff 1, RequestToSend 2, RequestToSendXOnXOff 3), so the enum value serves
			// directly as the index.
			comboBoxHandshake.SelectedIndex = (int)settings.SerialSettings.Handshake;

			txtTcpClientRemoteIP.Text = settings.TcpClientSettings.RemoteHost;
			txtTcpClientPort.Text = settings.TcpClientSettings.RemotePort.ToString();
			txtTcpServerPort.Text = settings.TcpServerSettings.LocalPort.ToString();

			txtUdpSendIP.Text = settings.UdpSendSettings.RemoteHost;
			txtUdpSendPort.Text = settings.UdpSendSettings.RemotePort.ToString();

			txtUdpReceiveListeningPort.Text = settings.UdpReceiveSettings.ListeningPort.ToString();
			txtUdpReceiveRemoteHost.Text = settings.UdpReceiveSettings.RemoteHostOnly;
			chkUdpReceiveAppendLineEndOnNewPacket.Checked = settings.UdpReceiveSettings.AppendLineEndOnNewPacket;

			txtBroadcastServerPort.Text = settings.BroadcastServerSettings.LocalPort.ToString();
			txtBroadcastServerSendPort.Text = settings.BroadcastServerSettings.BroadcastUdpHost;
			txtBroadcastServerSendPortUdp.Text = settings.BroadcastServerSettings.BroadcastUdpPort.ToString();

			txtBroadcastClientReceiveSendPortUdp.Text = settings.BroadcastClientSettings.BroadcastUdpPort.ToString();

			suppressPropertyChanged = false;
		}

		/// <summary>
		/// Saves first so the returned object matches what is on screen. It returns the same
		/// instance given to SetCommunicationSettings, or null if none was given.
		/// </summary>
		public CommunicationSettings GetCommunicationSettings()
		{
			SaveCommunicationSettings();
			return communicationSettings;
		}

		public void SaveCommunicationSettings()
		{
			if (communicationSettings is null)
				return;

			// The layer is always written, but only the section for that layer is copied below.
			// The other sections keep their earlier values.
			communicationSettings.Layer = (global::evdaro.Communication.CommunicationSettings.enumLayer)comBoxLayer.SelectedIndex;

			if (communicationSettings.Layer == CommunicationSettings.enumLayer.Serial)
			{
				// With no serial ports listed, the stored port name stays unchanged.
				if (comboBoxSerialPort.Items.Count > 0)
				{
					communicationSettings.SerialSettings.Port = comboBoxSerialPort.SelectedItem.ToString();
				}
				// Every baud rate item is a numeric string, so this parse succeeds whenever an
				// item is selected.
				communicationSettings.SerialSettings.Baudrate = int.Parse(comboBoxBaudrate.SelectedItem.ToString());
				communicationSettings.SerialSettings.Handshake = (global::System.IO.Ports.Handshake)comboBoxHandshake.SelectedIndex;
			}

			// Shared by all the TryParse calls below. When a port field holds text that does not
			// parse, such as "abc", the stored number is left as it was.
			int intValue;
			if (communicationSettings.Layer == CommunicationSettings.enumLayer.TcpClient)
			{
				communicationSettings.TcpClientSettings.RemoteHost = txtTcpClientRemoteIP.Text;
				if (int.TryParse(txtTcpClientPort.Text, out intValue))
					communicationSettings.TcpClientSettings.RemotePort = intValue;
			}

			if (communicationSettings.Layer == CommunicationSettings.enumLayer.TcpServer)
				if (int.TryParse(txtTcpServerPort.Text, out intValue))
					communicationSettings.TcpServerSettings.LocalPort = intValue;

			if (communicationSettings.Layer == CommunicationSettings.enumLayer.UdpSender)
			{
				communicationSettings.UdpSendSettings.RemoteHost = txtUdpSendIP.Text;
				if (int.TryParse(txtUdpSendPort.Text, out intValue))
					communicationSettings.UdpSendSettings.RemotePort = intValue;
			}

			if (communicationSettings.Layer == CommunicationSettings.enumLayer.UdpReceiver)
			{
				if (int.TryParse(txtUdpReceiveListeningPort.Text, out intValue))
					communicationSettings.UdpReceiveSettings.ListeningPort = intValue;
				communicationSettings.UdpReceiveSettings.RemoteHostOnly = txtUdpReceiveRemoteHost.Text;
				communicationSettings.UdpReceiveSettings.AppendLineEndOnNewPacket = chkUdpReceiveAppendLineEndOnNewPacket.Checked;
			}

			if (communicationSettings.Layer == CommunicationSettings.enumLayer.BroadcastServer)
			{
				if (int.TryParse(txtBroadcastServerPort.Text, out intValue))
					communicationSettings.BroadcastServerSettings.LocalPort = intValue;
				// This text box carries the broadcast host text shown next to the "Broadcast
				// host:" label, not a port number.
				communicationSettings.BroadcastServerSettings.BroadcastUdpHost = txtBroadcastServerSendPort.Text;
				if (int.TryParse(txtBroadcastServerSendPortUdp.Text, out intValue))
					communicationSettings.BroadcastServerSettings.BroadcastUdpPort = intValue;
			}

			if (communicationSettings.Layer == CommunicationSettings.enumLayer.BroadcastClient)
				if (int.TryParse(txtBroadcastClientReceiveSendPortUdp.Text, out intValue))
					communicationSettings.BroadcastClientSettings.BroadcastUdpPort = intValue;
		}

		/// <summary>
		/// All seven panels sit at the same spot (0, 24) and overlap, so visibility alone decides
		/// which one the user sees. Exactly one is shown for each known layer.
		/// </summary>
		private void comBoxLayer_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			switch (comBoxLayer.SelectedIndex)
			{
				case (int)CommunicationSettings.enumLayer.Serial:
					{
						tlpSerial.Visible = true;
						tlpTcpClient.Visible = false;
						tlpTcpServer.Visible = false;
						tlpUdpSend.Visible = false;
						tlpUdpReceive.Visible = false;
						tlpBroadcastClient.Visible = false;
						tlpBroadcastServer.Visible = false;
						break;
					}

				case (int)CommunicationSettings.enumLayer.TcpClient:
					{
						tlpSerial.Visible = false;
						tlpTcpClient.Visible = true;
						tlpTcpServer.Visible = false;
						tlpUdpSend.Visible = false;
						tlpUdpReceive.Visible = false;
						tlpBroadcastClient.Visible = false;
						tlpBroadcastServer.Visible = false;
						break;
					}

				case (int)CommunicationSettings.enumLayer.TcpServer:
					{
						tlpSerial.Visible = false;
						tlpTcpClient.Visible = false;
						tlpTcpServer.Visible = true;
						tlpUdpSend.Visible = false;
						tlpUdpReceive.Visible = false;
						tlpBroadcastClient.Visible = false;
						tlpBroadcastServer.Visible = false;
						break;
					}

				case (int)CommunicationSettings.enumLayer.UdpSender:
					{
						tlpSerial.Visible = false;
						tlpTcpClient.Visible = false;
						tlpTcpServer.Visible = false;
						tlpUdpSend.Visible = true;
						tlpUdpReceive.Visible = false;
						tlpBroadcastClient.Visible = false;
						tlpBroadcastServer.Visible = false;
						break;
					}

				case (int)CommunicationSettings.enumLayer.UdpReceiver:
					{
						tlpSerial.Visible = false;
						tlpTcpClient.Visible = false;
						tlpTcpServer.Visible = false;
						tlpUdpSend.Visible = false;
						tlpUdpReceive.Visible = true;
						tlpBroadcastClient.Visible = false;
						tlpBroadcastServer.Visible = false;
						break;
					}

				case (int)CommunicationSettings.enumLayer.BroadcastClient:
					{
						tlpSerial.Visible = false;
						tlpTcpClient.Visible = false;
						tlpTcpServer.Visible = false;
						tlpUdpSend.Visible = false;
						tlpUdpReceive.Visible = false;
						tlpBroadcastClient.Visible = true;
						tlpBroadcastServer.Visible = false;
						break;
					}

				case (int)CommunicationSettings.enumLayer.BroadcastServer:
					{
						tlpSerial.Visible = false;
						tlpTcpClient.Visible = false;
						tlpTcpServer.Visible = false;
						tlpUdpSend.Visible = false;
						tlpUdpReceive.Visible = false;
						tlpBroadcastClient.Visible = false;
						tlpBroadcastServer.Visible = true;
						break;
					}

				// An index with no matching layer, such as -1, hides every panel and throws before
				// any save.
				default:
					{
						tlpSerial.Visible = false;
						tlpTcpClient.Visible = false;
						tlpTcpServer.Visible = false;
						tlpUdpSend.Visible = false;
						tlpUdpReceive.Visible = false;
						tlpBroadcastClient.Visible = false;
						tlpBroadcastServer.Visible = false;
						throw new NotSupportedException();
					}
			}

			// During SetCommunicationSettings this returns early because of the flag, while the
			// panel switch above still takes effect.
			OnPropertyChanged();
		}

		/// <summary>
		/// True only while SetCommunicationSettings is copying values into the controls.
		/// </summary>
		bool suppressPropertyChanged = false;

		public delegate void PropertyChangedEventHandler();

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Saves before raising the event, so subscribers reading the shared settings object see
		/// the new values. The null check covers the case of no subscribers.
		/// </summary>
		public void OnPropertyChanged()
		{
			if (suppressPropertyChanged)
				return;

			SaveCommunicationSettings();

			if (PropertyChanged is object)
				PropertyChanged();
		}

		private void comboBoxSerialPort_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			OnPropertyChanged();
		}

		private void comboBoxBaudrate_SelectedIndexChanged(System.Object sender, System.EventArgs e)
		{
			OnPropertyChanged();
		}

		private void comboBoxHandshake_SelectedIndexChanged(System.Object sender, System.EventArgs e)
		{
			OnPropertyChanged();
		}

		/// <summary>
		/// Text boxes report on Leave rather than on every keystroke. Typed text reaches the
		/// settings only when focus moves away or GetCommunicationSettings is called.
		/// </summary>
		private void txtTcpClientRemoteIP_Leave(System.Object sender, System.EventArgs e)
		{
			OnPropertyChanged();
		}

		private void txtTcpClientPort_Leave(System.Object sender, System.EventArgs e)
		{
			OnPropertyChanged();
		}

		private void txtTcpServerPort_Leave(System.Object sender, System.EventArgs e)
		{
			OnPropertyChanged();
		}

		private void txtUdpSendIP_Leave(System.Object sender, System.EventArgs e)
		{
			OnPropertyChanged();
		}

		private void txtUdpSendPort_Leave(System.Object sender, System.EventArgs e)
		{
			OnPropertyChanged();
		}

		private void txtUdpReceiveListeningPort_Leave(System.Object sender, System.EventArgs e)
		{
			OnPropertyChanged();
		}

		private void txtUdpReceiveRemoteHost_Leave(System.Object sender, System.EventArgs e)
		{
			OnPropertyChanged();
		}

		/// <summary>
		/// Fires on every toggle, including the one made by SetCommunicationSettings, which the
		/// flag silences.
		/// </summary>
		private void chkUdpReceiveAppendLineEndOnNewPacket_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			OnPropertyChanged();
		}

		private void txtBroadcastServerSendPortUdp_Leave(System.Object sender, System.EventArgs e)
		{
			OnPropertyChanged();
		}

		private void txtBroadcastServerSendPort_Leave(System.Object sender, System.EventArgs e)
		{
			OnPropertyChanged();
		}

		private void txtBroadcastServerPort_Leave(System.Object sender, System.EventArgs e)
		{
			OnPropertyChanged();
		}

		private void txtBroadcastClientReceiveSendPortUdp_Leave(System.Object sender, System.EventArgs e)
		{
			OnPropertyChanged();
		}
	}
}
