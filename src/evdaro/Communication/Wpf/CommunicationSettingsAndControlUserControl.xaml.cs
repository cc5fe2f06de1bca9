/*
 * The connect, disconnect and settings buttons act on the Communication in DataContext, and the
 * connection label is colored from that port's state events. The DataContextChanged handler moves
 * the event subscription from the old port to the new one, so only the current port drives the
 * label.
 */
using evdaro.Communication;
using evdaro.NetworkCommunication;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace evdaro.Communication.Wpf
{
    /// <summary>
    /// Interaction logic for CommunicationSettingsAndControlUserControl.xaml
    /// </summary>
    public partial class CommunicationSettingsAndControlUserControl : System.Windows.Controls.UserControl
    {
        public CommunicationSettingsAndControlUserControl()
        {
            InitializeComponent();
        }
        public Communication Port
        {
            // This is null when DataContext is not a Communication, and the click handlers use it
            // unchecked, so a Communication must be set first.
            get { return DataContext as Communication; }
        }

        private void ButtonConnect_Click(object sender, RoutedEventArgs e)
        {
            Port.Connect();
        }

        private void ButtonDisconnect_Click(object sender, RoutedEventArgs e)
        {
            Port.Disconnect();
        }

        private void ButtonSettings_Click(object sender, RoutedEventArgs e)
        {
            var settingsWindow = new CommunicationSettingsWindow(Port, "");
            // ShowDialog blocks until the window closes. The port is then disconnected and
            // reconnected whatever the dialog result, so edited settings take effect.
            settingsWindow.ShowDialog();
            Port.Disconnect();
            Port.Connect();
        }

        private void ConnectionInfoLabel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the label opens the same settings dialog, including the reconnect that
            // follows it.
            ButtonSettings_Click(null, null);
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing the previous port stops it from recoloring this control; Port already
            // returns the new DataContext here.
            if (e.OldValue is Communication oldPort)
                oldPort.PortConnectionStateChanged -= portConnectionStateChanged;

            if (Port != null)
                Port.PortConnectionStateChanged += portConnectionStateChanged;


        }

        private void UserControl_Initialized(object sender, EventArgs e)
        {

        }

        private void portConnectionStateChanged(object sender, PortConnectionStateChangedEventArgs e)
        {

            switch (e.ConnectionState)
            {
                case enumConnectionState.Connected:
                    ConnectionInfoLabel.Background = new SolidColorBrush(Colors.LightGreen);
                    break;

                case enumConnectionState.Connecting:
                    ConnectionInfoLabel.Background = new SolidColorBrush(Colors.Orange);
                    break;
                case enumConnectionState.Disconnected:
                    ConnectionInfoLabel.Background = new SolidColorBrush(Colors.Salmon);
                    break;

                default:
                    throw new ArgumentOutOfRangeException("ConnectionState", e.ConnectionState, null);
            }
            // Raised on the settings object so bindings on the name ConnectionOverview refresh; an
            // unknown state throws before reaching this line.
            Port.Settings.OnPropertyChanged("ConnectionOverview");

        }

        private void MenuItemCommunicationWindow_Click(object sender, RoutedEventArgs e)
        {
            new CommunicationWindow(Port, "").ShowDialog();
        }
    }
}
