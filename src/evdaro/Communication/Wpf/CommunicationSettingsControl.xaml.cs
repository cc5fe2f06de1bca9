/*
 * Code-behind for a WPF settings panel that edits a CommunicationSettings object taken from its
 * DataContext. The first Loaded event that finds such settings fills the layer combo box and the
 * serial parameter combo boxes, showing enum names through Localization. A flag stops later Loaded
 * events from adding the items again. When the layer selection changes, only the grid for the
 * settings' current layer is shown.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;

namespace evdaro.Communication.Wpf
{
    /// <summary>
    /// Interaktionslogik für CommunicationSettingsControl.xaml
    /// </summary>
    public partial class CommunicationSettingsControl : UserControl
    {
        #region Constructor
        public CommunicationSettingsControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Null when the DataContext is unset or of another type, because the as cast returns null
        /// instead of throwing.
        /// </summary>
        private CommunicationSettings Settings
        {
            get
            {
                return this.DataContext as CommunicationSettings;
            }
        }

        /// <summary>
        /// Set only after the combo boxes are filled, so a Loaded event without settings leaves it
        /// false and a later Loaded event can still fill them.
        /// </summary>
        private Boolean _isLoaded = false;

        private void UserControl_Initialized(Object sender, EventArgs e)
        {
        }

        private void UserControl_Loaded(Object sender, RoutedEventArgs e)
        {
            if (_isLoaded) return;
            CommunicationSettings settings = this.Settings;
            this.DataContext = settings;
            if (settings == null) return;
            // Layers
            foreach (String layerString in Enum.GetNames(typeof(CommunicationSettings.enumLayer)))
            {
                // Enum.GetNames returns names in order of their underlying values, so each item's
                // index follows that order while its text is the localized name.
                this.LayerComboBox.Items.Add(Localization.GetText(layerString));
            }
            // Port names are read once, on first load, so ports that appear later are not listed.
            foreach (String serialPortString in Serial.SerialPort.AvailablePorts)
            {
                this.SerialPortComboBox.Items.Add(serialPortString);
            }
            foreach (Int32 baudrateValue in Serial.SerialPort.ValidBaudrates)
            {
                this.SerialBaudrateComboBox.Items.Add(baudrateValue);
            }
            foreach (String handshakeString in Enum.GetNames(typeof(Handshake)))
            {
                this.SerialHandshakeComboBox.Items.Add(Localization.GetText(handshakeString));
            }
            foreach (Int32 dataBitValue in Serial.SerialPort.ValidDatabits)
            {
                this.SerialDataBitsComboBox.Items.Add(dataBitValue);
            }
            foreach (String parityString in Enum.GetNames(typeof(Parity)))
            {
                this.SerialParityComboBox.Items.Add(Localization.GetText(parityString));
            }
            foreach (String stopBitString in Enum.GetNames(typeof(StopBits)))
            {
                this.SerialStopBitsComboBox.Items.Add(Localization.GetText(stopBitString));
            }
            this._isLoaded = true;
        }

        private void UserControl_Unloaded(Object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region Event Handler
        private void LayerComboBox_SelectionChanged(Object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            CommunicationSettings settings = this.Settings;
            // Uses the Layer value in the settings, not the combo box item, so the grid matching
            // that layer is Visible and the others are Collapsed; a Layer outside these five
            // collapses all of them.
            this.SerialGrid.Visibility = (settings.Layer == CommunicationSettings.enumLayer.Serial ? Visibility.Visible : Visibility.Collapsed);
            this.TcpClientGrid.Visibility = (settings.Layer == CommunicationSettings.enumLayer.TcpClient ? Visibility.Visible : Visibility.Collapsed);
            this.TcpServerGrid.Visibility = (settings.Layer == CommunicationSettings.enumLayer.TcpServer ? Visibility.Visible : Visibility.Collapsed);
            this.UdpReceiverGrid.Visibility = (settings.Layer == CommunicationSettings.enumLayer.UdpReceiver ? Visibility.Visible : Visibility.Collapsed);
            this.UdpSenderGrid.Visibility = (settings.Layer == CommunicationSettings.enumLayer.UdpSender ? Visibility.Visible : Visibility.Collapsed);
        }
        #endregion
    }
}
