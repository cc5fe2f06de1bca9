namespace evdaro.Communication.Wpf
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using evdaro.Communication.Tcp;
    using evdaro.NetworkCommunication;

    /// <summary>
    /// A user control for the smart <see cref="Communication"/> type.
    /// </summary>
    public partial class CommunicationUserControl : UserControl
    {
        /// <summary>
        /// The <see cref="Communication"/> instance assigned to this
        /// user control.
        /// </summary>
        private Communication port;

        private Storyboard receiveBytesStoryBoard; // Storyboard for the receive activity indicator.
        private Storyboard sendBytesStoryBoard; // Storyboard for the send activity indicator.
        private Storyboard clientConnectedStoryBoard; // Storyboard for the client connected indicator.
        private Storyboard clientDisconnectedStoryBoard; // Storyboard for the client disconnected indicator.

        /// <summary>
        /// Determines whether this user controls buttons are collapsed.
        /// </summary>
        public bool IsCollapsed = true;

        private string debugSocketMessage = "";

        /// <summary>
        /// Summary description for CommunicationUserControl.
        /// </summary>
        public CommunicationUserControl()
        {
            // Required to initialize variables
            this.InitializeComponent();

            // Initialize storyboards of status rectangles.
            this.receiveBytesStoryBoard = this.Resources["ReceiveBytesStoryBoard"] as Storyboard;
            // Resources are fetched with "as", so a missing key leaves the field null. The
            // matching Begin call later throws.
            this.sendBytesStoryBoard = this.Resources["SendBytesStoryBoard"] as Storyboard;
            this.clientConnectedStoryBoard = this.Resources["ClientConnectedStoryBoard"] as Storyboard;
            this.clientDisconnectedStoryBoard = this.Resources["ClientDisconnectedStoryBoard"] as Storyboard;
        }

        /// <summary>
        /// The user control was loaded;
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommunicationUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Assign the port.
            this.port = this.DataContext as Communication;
            // Without a Communication in DataContext, no handlers are attached and no indicators
            // change.
            if (this.port == null) return;

            // Assign event handlers.
            this.port.BytesReceived += this.OnBytesReceived;
            this.port.LineReceived += this.OnLineReceived;
            this.port.PortConnectionStateChanged += this.port_PortConnectionStateChanged;
            this.port.ClientConnectionStateChanged += this.OnClientConnectionStateChanged;
            this.port.LineSent += this.OnLineSent;
            this.port.ObjectReceived += this.OnObjectReceived;
            // Raw bytes and lines are shown only when SerializationMode is None; otherwise only
            // received objects are shown. The client panel appears only for the TcpServer and
            // BroadcastServer layers.
            this.BytesReceivedTextBlock.Visibility = this.port.Settings.SerializationMode == StreamSerializationModes.None ? Visibility.Visible : Visibility.Collapsed;
            this.BytesReceivedListBox.Visibility = this.port.Settings.SerializationMode == StreamSerializationModes.None ? Visibility.Visible : Visibility.Collapsed;
            this.LineReceivedTextBlock.Visibility = this.port.Settings.SerializationMode == StreamSerializationModes.None ? Visibility.Visible : Visibility.Collapsed;
            this.LineReceivedListBox.Visibility = this.port.Settings.SerializationMode == StreamSerializationModes.None ? Visibility.Visible : Visibility.Collapsed;
            this.ObjectReceivedTextBlock.Visibility = this.port.Settings.SerializationMode != StreamSerializationModes.None ? Visibility.Visible : Visibility.Collapsed;
            this.ObjectReceivedListBox.Visibility = this.port.Settings.SerializationMode != StreamSerializationModes.None ? Visibility.Visible : Visibility.Collapsed;
            this.ClientConnectionBorder.Visibility = this.port.Settings.Layer == CommunicationSettings.enumLayer.TcpServer || this.port.Settings.Layer == CommunicationSettings.enumLayer.BroadcastServer ? Visibility.Visible : Visibility.Collapsed;

            this.UpdateClientsList();
            this.SetStates();
        }

        /// <summary>
        /// Any state other than these three leaves the visual state where it was.
        /// </summary>
        private void SetStates()
        {
            switch (this.port.ConnectionState)
            {
                case enumConnectionState.Connected:
                    VisualStateManager.GoToState(this, "ConnectedState", true);
                    break;
                case enumConnectionState.Connecting:
                    VisualStateManager.GoToState(this, "ConnectingState", true);
                    break;
                case enumConnectionState.Disconnected:
                    VisualStateManager.GoToState(this, "DisconnectedState", true);
                    break;
            }
        }

        /// <summary>
        /// The user control was unloaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommunicationUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Remove event handlers.
            if (this.port != null)
            {
                // Mirrors the subscriptions made in Loaded, so an unloaded control is not kept
                // alive by the port and does not receive its events.
                this.port.BytesReceived -= this.OnBytesReceived;
                this.port.LineReceived -= this.OnLineReceived;
                this.port.PortConnectionStateChanged -= this.port_PortConnectionStateChanged;
                this.port.ClientConnectionStateChanged -= this.OnClientConnectionStateChanged;
                this.port.LineSent -= this.OnLineSent;
                this.port.ObjectReceived -= this.OnObjectReceived;
            }
        }

        private void UpdateClientsList()
        {
            // Every port event is marshalled to the UI through the port's synchronization object.
            // When no UI object is found, the event is dropped. ISynchronizeInvoke.Invoke blocks
            // the raising thread until the delegate has run.
            var ui = evdaro.Assorted.Threading.GetUIObject(this.port.synchronizationObject);
            if (ui == null) return;
            ui.Invoke(new Action(() =>
            {
                var clients = this.port.ConnectedClients;
                this.ClientsConnectedTextBlock.Text = clients.Count.ToString();

                this.ClientsListBox.Items.Clear();

                foreach (var client in clients)
                {
                    this.ClientsListBox.Items.Add(client.ToString());
                }

            }), null);
        }

        private void port_PortConnectionStateChanged(object sender, PortConnectionStateChangedEventArgs e)
        {
            var ui = evdaro.Assorted.Threading.GetUIObject(this.port.synchronizationObject);
            if (ui == null) return;
            ui.Invoke(new Action(() => this.SetStates()), null);
        }

        /// <summary>
        /// A client connection state has changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClientConnectionStateChanged(object sender, ClientConnectionStateChangedEventArgs e)
        {
            var ui = evdaro.Assorted.Threading.GetUIObject(this.port.synchronizationObject);
            if (ui == null) return;
            ui.Invoke(new Action(() =>
            {
                this.AddToListBox(this.ClientsHistoryListBox, (e.ConnectionState == enumConnectionState.Connected ? "Conn from " : "Disc from ") + e.Client.ToString());
                this.UpdateClientsList();
                // Any state other than Connected counts as a disconnect here and plays the
                // disconnect animation.
                if (e.ConnectionState == enumConnectionState.Connected) this.clientConnectedStoryBoard.Begin();
                else this.clientDisconnectedStoryBoard.Begin();
            }), null);
        }

        /// <summary>
        /// An object was received on he TcpPort instance assigned to the port property.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnObjectReceived(object sender, ObjectReceivedEventArgs e)
        {
            var ui = evdaro.Assorted.Threading.GetUIObject(this.port.synchronizationObject);
            if (ui == null) return;
            ui.Invoke(new Action(() =>
            {
                if (this.ShowListBoxItemsCheckBox.IsChecked == true)
                {
                    this.AddToListBox(this.ObjectReceivedListBox, e.Object.ToString() + " | Type:" + e.Object.GetType().Name + "");
                }

            }), null);
        }

        /// <summary>
        /// A line was received on the TcpPort instance assigned to the port property.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLineReceived(object sender, LineReceivedEventArgs e)
        {
            var ui = evdaro.Assorted.Threading.GetUIObject(this.port.synchronizationObject);
            if (ui == null) return;
            ui.Invoke(new Action(() =>
            {
                if (this.ShowListBoxItemsCheckBox.IsChecked == true)
                {
                    this.AddToListBox(this.LineReceivedListBox, e.Line);
                }

            }), null);
        }

        /// <summary>
        /// Adds a string to the specified listbox.
        /// </summary>
        /// <param name="listBox"></param>
        /// <param name="s"></param>
        private void AddToListBox(ListBox listBox, string s)
        {
            // The newest entry goes on top. Once the list holds more than 200 items it is cleared
            // completely rather than trimmed. It can reach 201 items, and the next add drops it
            // back to 1.
            int count = listBox.Items.Count;
            int maxLines = 200;

            if (count > maxLines)
            {
                listBox.Items.Clear();
            }

            listBox.Items.Insert(0, s);
        }

        /// <summary>
        /// Bytes were received on the TcpPort instance assigned to the port property.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBytesReceived(object sender, BytesReceivedEventArgs e)
        {
            var ui = evdaro.Assorted.Threading.GetUIObject(this.port.synchronizationObject);
            if (ui == null) return;
            ui.Invoke(new Action(() =>
            {
                // The activity indicator plays for every receive, even when list display is
                // switched off.
                this.receiveBytesStoryBoard.Begin();
                if (this.ShowListBoxItemsCheckBox.IsChecked == true)
                {
                    // The full byte count is shown, but at most the first 500 bytes are decoded as
                    // UTF-8. A multi-byte character cut at that boundary appears as a replacement
                    // character.
                    this.AddToListBox(this.BytesReceivedListBox, e.Bytes.Length.ToString() + " | " + System.Text.Encoding.UTF8.GetString(e.Bytes, 0, Math.Min(500, e.Bytes.Length)).Trim());
                }

            }), null);
        }

        /// <summary>
        /// A line was sent using the TcpPort instance assigned to the port property.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLineSent(object sender, LineSentEventArgs e)
        {
            var ui = evdaro.Assorted.Threading.GetUIObject(this.port.synchronizationObject);
            if (ui == null) return;
            ui.Invoke(new Action(() =>
            {
                this.sendBytesStoryBoard.Begin();
                if (this.ShowListBoxItemsCheckBox.IsChecked == true)
                {
                    this.AddToListBox(this.SentListBox, e.Line);
                }

            }), null);
        }

        /// <summary>
        /// The connect menu item was clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConnectMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.port.Connect();
        }

        /// <summary>
        /// The reconnect menu item was clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReconnectMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.port.Reconnect();
        }

        /// <summary>
        /// The disconnect menu item was clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DisconnectMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.port.Disconnect();
        }

        /// <summary>
        /// The Settings menu item was clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var w = new evdaro.UserInterface.EditSettings(this.port.Settings);
            w.ShowDialog();
        }

        /// <summary>
        /// A key was pressed on the LineToSendTextBox.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LineToSendTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                // The text box keeps its text after sending, so pressing Enter again sends the
                // same line.
                this.port.SendEncapsulated(this.LineToSendTextBox.Text);
            }
        }

        /// <summary>
        /// The send socket message menu item was clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendSockMsgMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The port comes from the menu item's DataContext and not from the field. This local
            // variable hides this.port.
            var port = (sender as FrameworkElement).DataContext as Communication;
            this.debugSocketMessage = Microsoft.VisualBasic.Interaction.InputBox("Message:", "", "");

            port.OnDebugLineReceived(this.debugSocketMessage);

        }

        private void ShowListBoxItemsCheckBox_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void ShowListBoxItemsCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {

        }
    }
}
