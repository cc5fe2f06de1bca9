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
        private CommunicationSettings Settings
        {
            get
            {
                return this.DataContext as CommunicationSettings;
            }
        }

        private Boolean _isFirstLoad = false;

        private void UserControl_Initialized(Object sender, EventArgs e)
        {
        }

        private void UserControl_Loaded(Object sender, RoutedEventArgs e)
        {
            if (_isFirstLoad) return;
            CommunicationSettings settings = this.Settings;
            this.DataContext = settings;
            if (settings == null) return;
            // Layers
            String[] layerStrings;
            foreach (String layerString in layerStrings = Enum.GetNames(typeof(CommunicationSettings.enumLayer)))
            {
                this.LayerComboBox.Items.Add(Localization.GetText(layerString));
            }
            String[] serialPortStrings;
            foreach (String serialPortString in serialPortStrings = Serial.SerialPort.AvailablePorts)
            {
                this.SerialPortComboBox.Items.Add(serialPortString);
            }
            Int32[] baudrateValues;
            foreach (Int32 baudrateValue in baudrateValues = Serial.SerialPort.ValidBaudrates)
            {
                this.SerialBaudrateComboBox.Items.Add(baudrateValue);
            }
            String[] handshakeStrings;
            foreach (String handshakeString in handshakeStrings = Enum.GetNames(typeof(Handshake)))
            {
                this.SerialHandshakeComboBox.Items.Add(Localization.GetText(handshakeString));
            }
            foreach (Int32 dataBitValue in baudrateValues = Serial.SerialPort.ValidDatabits)
            {
                this.SerialDataBitsComboBox.Items.Add(dataBitValue);
            }
            String[] parityStrings;
            foreach (String parityString in parityStrings = Enum.GetNames(typeof(Parity)))
            {
                this.SerialParityComboBox.Items.Add(Localization.GetText(parityString));
            }
            String[] stopBitStrings;
            foreach (String stopBitString in stopBitStrings = Enum.GetNames(typeof(StopBits)))
            {
                this.SerialStopBitsComboBox.Items.Add(Localization.GetText(stopBitString));
            }
            this._isFirstLoad = true;
        }

        private void UserControl_Unloaded(Object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region Event Handler
        private void LayerComboBox_SelectionChanged(Object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            CommunicationSettings settings = this.Settings;
            this.SerialGrid.Visibility = (settings.Layer == CommunicationSettings.enumLayer.Serial ? Visibility.Visible : Visibility.Collapsed);
            this.TcpClientGrid.Visibility = (settings.Layer == CommunicationSettings.enumLayer.TcpClient ? Visibility.Visible : Visibility.Collapsed);
            this.TcpServerGrid.Visibility = (settings.Layer == CommunicationSettings.enumLayer.TcpServer ? Visibility.Visible : Visibility.Collapsed);
            this.UdpReceiverGrid.Visibility = (settings.Layer == CommunicationSettings.enumLayer.UdpReceiver ? Visibility.Visible : Visibility.Collapsed);
            this.UdpSenderGrid.Visibility = (settings.Layer == CommunicationSettings.enumLayer.UdpSender ? Visibility.Visible : Visibility.Collapsed);
        }
        #endregion
    }
}
