/*
 * Decides which of several program instances on a network acts as Main and which as Backup by
 * exchanging tab-separated UTF-8 messages by UDP broadcast on one fixed port.
 * MainBackupCommunication binds the port when enabled, keeps a receive loop running, ignores
 * datagrams from its own machine and raises DataReceived on the owner thread. Whenever an instance
 * becomes Main it broadcasts "@Point". An instance that is Main and hears "@Point" from another
 * machine drops to Backup, so the latest claimant keeps the role. MainBackupCommunicationElement
 * shows the role and connection state in a WPF status bar item and offers menu commands to change
 * the role.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using evdaro.Assorted;
using evdaro.Competition;
using evdaro.Settings;
using Environment = System.Environment;

namespace evdaro.Communication.MainBackup
{
    /// <summary>
    /// This is the main backup communication class.
    /// </summary>
    public class MainBackupCommunication
    {
        /// <summary>
        /// The same port is used for listening and for broadcasting, so every instance both hears
        /// the others and reaches them on it.
        /// </summary>
        private const int Port = 9999;

        /// <summary>
        /// The synchronization object. E.g. pass the main window.
        /// </summary>
        private readonly System.ComponentModel.ISynchronizeInvoke synchronizationObject;

        private MainBackupCommunicationSettings settings;
        private UdpClient udpClient;
        private byte[] receiveBuffer = new byte[4096];
        private bool isUdpConnected = false;
        private MainBackupTypes currentType;

        /// <summary>
        /// Gets or sets the settings.
        /// </summary>
        public MainBackupCommunicationSettings Settings
        {
            get => settings;
            set => settings = value;
        }

        public bool IsUdpConnected
        {
            get => isUdpConnected;
            set => isUdpConnected = value;
        }

        public MainBackupTypes CurrentType
        {
            get => currentType;
            set => currentType = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MainBackupCommunication"/> class.
        /// </summary>
        /// <param name="synchronizationObject">The synchronization object.</param>
        /// <param name="settings">The settings.</param>
        public MainBackupCommunication(System.ComponentModel.ISynchronizeInvoke synchronizationObject, MainBackupCommunicationSettings settings)
        {
            this.synchronizationObject = synchronizationObject;
            Settings = settings;
            // The role starts from the stored settings, and ChangeType writes it back to them on
            // every change.
            currentType = settings.Type;
            // Binding happens inside the constructor, so handlers attached afterwards miss the
            // first ConnectionStateChanged and TypeChanged events.
            Connect();
        }

        private void Connect()
        {
            // When disabled, no socket is bound, IsUdpConnected stays false and no event is
            // raised.
            if (Settings.Enabled)
            {
                try
                {
                    // Binding fails when, for example, another process holds the port; the failure
                    // is reported as disconnected instead of being thrown.
                    udpClient = new UdpClient(Port);
                    udpClient.BeginReceive(new AsyncCallback(ReceiveCallback), null);
                    OnConnectionStateChanged(true);
                }
                catch (Exception)
                {
                    OnConnectionStateChanged(false);
                }
            }
        }

        internal void SwitchType()
        {
            // Swaps Main and Backup; None is left unchanged.
            switch (CurrentType)
            {
                case MainBackupTypes.Main:
                    ChangeType(MainBackupTypes.Backup);
                    break;

                case MainBackupTypes.Backup:
                    ChangeType(MainBackupTypes.Main);
                    break;
            }
        }

        internal void DeactivateBackupMode()
        {
            // Toggles between None and Backup; from Main it goes to None.
            if (CurrentType == MainBackupTypes.None)
                ChangeType(MainBackupTypes.Backup);
            else
                ChangeType(MainBackupTypes.None);
        }

        private void Disconnect()
        {
            try
            {
                // Errors from Close are swallowed so that the disconnected state is always
                // reported.
                udpClient.Close();
            }
            catch (Exception)
            {
            }

            OnConnectionStateChanged(false);
        }

        public void Send(string text, string header = "")
        {
            try
            {
                // MachineName\tInstanceName\tType\tTime\tMessageHeader\tMessage
                text = string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}",
                    Environment.MachineName,
                    Settings.InstanceName,
                    CurrentType,
                    Time.FromDateTime(DateTime.Now),
                    header,
                    text);
                // Example: machine PC1, instance A, role Main, the current time, an empty header
                // and text "@Point" are joined by tabs into six fields, which ReceiveCallback
                // splits back apart.
                byte[] sendBytes = System.Text.Encoding.UTF8.GetBytes(text);
                IPEndPoint remoteEndpoint = new IPEndPoint(System.Net.IPAddress.Broadcast, Port);
                // Sent without a completion callback; any exception, including one from a missing
                // socket after a failed bind, is swallowed.
                udpClient.BeginSend(sendBytes, sendBytes.Length, remoteEndpoint, null, null);
            }
            catch (Exception)
            {
            }
        }

        private void ReceiveCallback(IAsyncResult ar)
        {
            IPEndPoint remoteEndpoint = null;
            byte[] receiveBytes = null;
            try
            {
                // Runs on a thread-pool thread; a failed receive leaves receiveBytes null, so the
                // datagram is skipped but the loop below is still re-armed.
                receiveBytes = udpClient.EndReceive(ar, ref remoteEndpoint);
            }
            catch (Exception)
            {
            }
            if (receiveBytes != null && receiveBytes.Length > 0)
            {
                // Enabled is checked for each datagram, so turning it off after connecting stops
                // the handling while the socket stays bound.
                if (Settings.Enabled)
                {
                    string message = System.Text.Encoding.UTF8.GetString(receiveBytes);
                    
                    string[] split = message.Split(new string[] { "\t" }, StringSplitOptions.None);
                    
                    // At least five fields and a role name that parses as MainBackupTypes are
                    // required; anything else is dropped.
                    if (split.Length >= 5 && Enum.TryParse(split[2], out MainBackupTypes type))
                    {
                        var dre = new DataReceivedEventArgs()
                        {
                            MachineName = split[0],
                            InstanceName = split[1],
                            Type = type,
                            Timestamp = new Time(split[3], true)
                        };

                        // Drops datagrams whose machine name equals this machine's, which includes
                        // this instance's own broadcasts.
                        if (dre.MachineName != Environment.MachineName)
                        {
                            // Rebuilds the prefix only to find where the message text starts in
                            // the original string, so tabs inside the text survive in Line.
                            string messageHeaderItems = string.Join("\t", new string[] { split[0], split[1], split[2], split[3] });

                            // Example: PC1, A, Main, a time, an empty field and @Point joined by
                            // tabs give six fields, so the header is null, the prefix ends with
                            // the tab after the empty field, and Line is "@Point"; with only five
                            // fields, field four is not a header and becomes Line itself.
                            dre.MessageHeader = (split.Length >= 6 && split[4] != "") ? split[4] : null;
                            if (split.Length >= 6)
                                messageHeaderItems += "\t" + split[4];
                            string messageLine = message.Substring(messageHeaderItems.Length + 1);
                            string[] messageArray = messageLine.Split(new string[] { "\t" }, StringSplitOptions.None);

                            dre.Line = messageLine;
                            dre.Array = messageArray;

                            OnDataReceived(dre);
                        }
                    }
                }
            }
            try
            {
                // Re-armed after every datagram, whether or not it succeeded; once the client is
                // closed this call throws and the loop ends.
                udpClient.BeginReceive(new AsyncCallback(ReceiveCallback), null);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Occurs when data has been received.
        /// </summary>
        public event EventHandler<DataReceivedEventArgs> DataReceived;

        /// <summary>
        /// Raises the <see cref="E:DataReceived" /> event.
        /// </summary>
        private void OnDataReceived(DataReceivedEventArgs e)
        {
            // Gets the event (thread safety)
            EventHandler<DataReceivedEventArgs> d = DataReceived;
            // Marshals the internal handling down to the owner thread if necessary
            if (synchronizationObject != null && synchronizationObject.InvokeRequired)
                synchronizationObject.Invoke((Action)delegate { OnDataReceived_Intern(e); }, null);
            // This is a direct invocation so just invoke the delegate
            else
                OnDataReceived_Intern(e);
            // The public event is raised after the internal role handling, so subscribers already
            // see any role change that a "@Point" caused.
            Events.OnEvent(d, this, e, synchronizationObject);
        }

        private void OnDataReceived_Intern(DataReceivedEventArgs e)
        {
            // Another instance claiming Main demotes this one; Backup and None ignore the claim.
            if (e.Array.Length >= 1 && e.Array[0] == "@Point")
            {
                if (CurrentType == MainBackupTypes.Main)
                    ChangeType(MainBackupTypes.Backup);
            }
        }

        /// <summary>
        /// Occurs when the UDP connection state has changed.
        /// </summary>
        public event EventHandler<ConnectionStateChanged> ConnectionStateChanged;

        /// <summary>
        /// Raises the <see cref="E:ConnectionStateChanged" /> event.
        /// </summary>
        public void OnConnectionStateChanged(bool isUdpConnected)
        {
            IsUdpConnected = isUdpConnected;
            Events.OnEvent(ConnectionStateChanged, this, new ConnectionStateChanged() { IsUdpConnected = isUdpConnected });

            // Re-applying the current role raises TypeChanged again and, if the role is Main,
            // broadcasts "@Point" again, so an instance that starts as Main announces itself at
            // once.
            ChangeType(CurrentType);
        }

        /// <summary>
        /// Occurs when the type has changed.
        /// </summary>
        public event EventHandler<TypeChangedEventArgs> TypeChanged;

        public void ChangeType(MainBackupTypes t)
        {
            CurrentType = t;
            // Copies the role into the settings object, so Settings.Type matches CurrentType after
            // every ChangeType.
            this.Settings.Type = t;
            Events.OnEvent(TypeChanged, this, new TypeChangedEventArgs() { Type = t });

            // Only becoming Main is announced; becoming Backup or None sends nothing.
            if (t == MainBackupTypes.Main)
            {
                Send("@Point");
            }
        }
    }

    /// <summary>
    /// Represents the main backup communication settings.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(ExpandableConverter<MainBackupCommunicationSettings>))]
    public class MainBackupCommunicationSettings
    {
        /// <summary>
        /// With these defaults a fresh instance is enabled and starts as Backup until it is
        /// switched.
        /// </summary>
        public bool Enabled { get; set; } = true;
        public MainBackupTypes Type { get; set; } = MainBackupTypes.Backup;
        public string InstanceName { get; set; } = "";
    }

    public class TypeChangedEventArgs : EventArgs
    {
        private MainBackupTypes type;

        public MainBackupTypes Type
        {
            get => type;
            set => type = value;
        }
    }

    public class ConnectionStateChanged : EventArgs
    {
        private bool isUdpConnected;

        public bool IsUdpConnected
        {
            get => isUdpConnected;
            set => isUdpConnected = value;
        }
    }

    public class DataReceivedEventArgs : EventArgs
    {
        private string machineName;
        private string instance;
        private MainBackupTypes type;
        private Time timestamp;
        private string line;
        private string[] array;
        /// <summary>
        /// Null when the fifth field is missing or empty.
        /// </summary>
        private string messageHeader;

        public string MachineName
        {
            get => machineName;
            set => machineName = value;
        }

        public string InstanceName
        {
            get => instance;
            set => instance = value;
        }

        public MainBackupTypes Type
        {
            get => type;
            set => type = value;
        }

        public Time Timestamp
        {
            get => timestamp;
            set => timestamp = value;
        }

        public string Line
        {
            get => line;
            set => line = value;
        }

        public string[] Array
        {
            get => array;
            set => array = value;
        }

        public string MessageHeader
        {
            get => messageHeader;
            set => messageHeader = value;
        }
    }

    /// <summary>
    /// Binds one MainBackupCommunication to a status bar item: it shows the role and connection
    /// state, colours the item to match, and offers Switch and Deactivate Backup in a context menu.
    /// </summary>
    public class MainBackupCommunicationElement
    {
        private MainBackupCommunication sender;
        private StatusBarItem statusBarItem;
        private Brush okBrush;
        private Brush noneBrush;
        private Brush errorBrush;

        /// <summary>
        /// Creates its own item and adds it to the end of the status bar.
        /// </summary>
        public MainBackupCommunicationElement(MainBackupCommunication comm, StatusBar statusBar)
        {
            this.sender = comm;
            statusBarItem = new StatusBarItem();
            statusBar.Items.Add(statusBarItem);
            InitManager();
            InitItem();
        }

        /// <summary>
        /// Uses an item that the caller has already placed.
        /// </summary>
        public MainBackupCommunicationElement(MainBackupCommunication comm, StatusBarItem statusBarItem)
        {
            this.sender = comm;
            this.statusBarItem = statusBarItem;
            InitManager();
            InitItem();
        }

        private void InitManager()
        {
            // Brushes come from resources reachable from the item, with fixed colours as a
            // fallback when a key is missing or does not hold a Brush.
            okBrush = statusBarItem.TryFindResource("ListBoxBackgroundPressed") as Brush ?? new SolidColorBrush(Colors.LightGreen);
            noneBrush = statusBarItem.TryFindResource("Warn") as Brush ?? new SolidColorBrush(Colors.Orange);
            errorBrush = statusBarItem.TryFindResource("Error") as Brush ?? new SolidColorBrush(Colors.Red);
        }

        private void InitItem()
        {
            statusBarItem.Content = "Backup";
            statusBarItem.MouseDown += statusBarItem_MouseDoubleClick;

            var cm = new System.Windows.Controls.ContextMenu();
            var mi = new System.Windows.Controls.MenuItem();
            cm.Items.Add(mi);
            mi.Header = "Switch";
            mi.Click += ModeSwitch_Click;
            mi = new System.Windows.Controls.MenuItem();
            cm.Items.Add(mi);
            mi.Header = "Deactivate Backup";
            mi.Click += ModeDeactivate_Click;
            statusBarItem.ContextMenu = cm;

            // SetData runs on every role or connection change; it touches WPF objects, which WPF
            // allows only from the thread that owns them.
            sender.ConnectionStateChanged += Manager_ConnectionStateChanged;
            sender.TypeChanged += Sender_TypeChanged;

            // Shows the state at the time of attaching, since the events raised in the
            // communication's constructor have already fired.
            SetData();
        }

        private void ModeDeactivate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.sender.DeactivateBackupMode();
        }

        private void ModeSwitch_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.sender.SwitchType();
        }

        private void statusBarItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }

        private void Sender_TypeChanged(object sender, TypeChangedEventArgs e)
        {
            SetData();
        }

        private void Manager_ConnectionStateChanged(object sender, ConnectionStateChanged e)
        {
            SetData();
        }

        private void SetData()
        {
            // Connection state takes priority over role: while the port is not bound, the item
            // shows the off text and the error brush whatever the role.
            if (sender.IsUdpConnected)
            {
                switch (sender.CurrentType)
                {
                    case MainBackupTypes.Main:
                        statusBarItem.Content = "Main";
                        statusBarItem.Background = okBrush;
                        break;

                    case MainBackupTypes.Backup:
                        statusBarItem.Content = "Backup";
                        statusBarItem.Background = noneBrush;
                        break;

                    case MainBackupTypes.None:
                        statusBarItem.Content = "None";
                        // None clears the locally set background so the item falls back to its
                        // style's default.
                        statusBarItem.ClearValue(System.Windows.Controls.Control.BackgroundProperty);
                        break;

                    default:
                        // Any role outside the three known values throws.
                        throw new NotSupportedException();
                }
            }
            else
            {
                statusBarItem.Content = "Backup flow aus";
                statusBarItem.Background = errorBrush;
            }
        }
    }
}
