/*
 * Turns a WPF element into a connection indicator for a single Communication, a
 * MultipleCommunication, or a list of Communication objects. The three source constructors chain
 * to the element-only one, which captures the element's starting text, loads the brushes and hooks
 * right-click. Each then stores its source in port, ports or lstPorts, subscribes to the
 * connection-state events and paints the element once. Every state event reruns
 * SetStatusBarItemSource, which moves onto the element's dispatcher and colors the background by
 * state. The right-click menu offers connect, disconnect, settings editing and a communication
 * window, each routed to the first non-null source in the order port, ports, lstPorts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using evdaro.NetworkCommunication;

namespace evdaro.Communication.Wpf
{
    public partial class StatusBarItem
    {
        /// <summary>
        /// Starting text of the element, captured once in the constructor; the TcpServer branch
        /// always builds from this, so repeated updates replace the client count instead of
        /// appending to it.
        /// </summary>
        string text;
        /// <summary>
        /// A source constructor sets one of port, ports and lstPorts and leaves the other two null;
        /// every handler checks them in this order and acts on the first one that is set.
        /// </summary>
        Communication port;
        MultipleCommunication<Communication, CommunicationSettings> ports;
        List<Communication> lstPorts;
        FrameworkElement element;
        Brush brushConnected;
        Brush brushConnecting;
        Brush brushDisconnected;
        /// <summary>
        /// Built on the first right-click by CreateContextMenu and reused on every later one.
        /// </summary>
        ContextMenu ctx;

        public StatusBarItem(MultipleCommunication<Communication, CommunicationSettings> port, FrameworkElement element)
            : this(element)
        {
            // After the source is stored, the element is collapsed when no port in ports.Ports has
            // Settings.Enabled set, e.g. three ports that are all disabled count 0 and give
            // Collapsed.
            ports = port;
            // 如果都是Is Enabled ==false (No Use), Then this element visiblity should be set collapsed.
            element.Visibility = ports.Ports.Count(x => x.Settings.Enabled) > 0 ? Visibility.Visible : Visibility.Collapsed;
            InitializeBrush();
            // Subscribing before the first paint means a state change arriving in between still
            // causes a repaint.
            port.PortConnectionStateChanged += this.Port_PortConnectionStateChanged;
            port.ClientConnectionStateChanged += this.Server_ClientConnectionStateChanged;
            SetStatusBarItemSource();
        }

        private void InitializeBrush()
        {
            // TryFindResource looks through the element's resource tree and the application
            // resources and returns null when the key is missing; the as-cast also yields null for
            // a resource that is not a Brush, so either case falls back to a fixed color.
            brushConnected = this.element.TryFindResource("Brush_Connected") as Brush ?? new SolidColorBrush(Colors.LightGreen);
            brushConnecting = this.element.TryFindResource("Brush_Connecting") as Brush ?? new SolidColorBrush(Colors.Orange);
            brushDisconnected = this.element.TryFindResource("Brush_Disconnected") as Brush ?? new SolidColorBrush(Colors.Red);
        }

        /// <summary>
        /// Same as calling the MultipleCommunication constructor directly.
        /// </summary>
        public static StatusBarItem FromMultiple(MultipleCommunication<Communication, CommunicationSettings> port, FrameworkElement element)
        {
            return new StatusBarItem(port, element);
        }

        /// <summary>
        /// Visibility is not changed for a single port; a disabled port is shown by the WhiteSmoke
        /// background and Silver text set in SetStatusBarItemSource.
        /// </summary>
        public StatusBarItem(Communication port, FrameworkElement element)
            : this(element)
        {
            this.port = port;
            InitializeBrush();
            port.PortConnectionStateChanged += this.Port_PortConnectionStateChanged;
            port.ClientConnectionStateChanged += this.Server_ClientConnectionStateChanged;
            SetStatusBarItemSource();
        }

        public StatusBarItem(List<Communication> ports, FrameworkElement element)
            : this(element)
        {
            lstPorts = ports;
            // 如果都是Is Enabled ==false (No Use), Then this element visiblity should be set collapsed.
            element.Visibility = ports.Count(x => x.Settings.Enabled) > 0 ? Visibility.Visible : Visibility.Collapsed;
            InitializeBrush();
            // Each port in the list gets both handlers, so a change on any one repaints the
            // combined state; ports added to the list afterwards are not subscribed.
            foreach (var p in ports)
            {
                p.PortConnectionStateChanged += this.Port_PortConnectionStateChanged;
                p.ClientConnectionStateChanged += this.Server_ClientConnectionStateChanged;
            }
            SetStatusBarItemSource();
        }

        /// <summary>
        /// Runs before the body of every other constructor because element must be set before
        /// GetText, InitializeBrush and painting read it. Used on its own, it sets no source, so
        /// the menu actions do nothing and the element is never painted.
        /// </summary>
        public StatusBarItem(FrameworkElement element)
        {
            this.element = element;
            text = GetText();
            InitializeBrush();
            element.MouseDown += ShowContextMenu;
        }


        private string GetText()
        {
            if ((this.element as TextBlock) != null)
            {
                return (this.element as TextBlock).Text;
            }

            // A null Content on a primitives StatusBarItem or a Label throws
            // NullReferenceException in ToString, and any other element type throws
            // NotSupportedException, so construction fails for those elements.
            if (this.element is System.Windows.Controls.Primitives.StatusBarItem)
            {
                return (this.element as System.Windows.Controls.Primitives.StatusBarItem).Content.ToString();
            }

            if (this.element is Label)
            {
                return (this.element as Label).Content.ToString();
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Show ContextMenu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowContextMenu(object sender, MouseButtonEventArgs e)
        {
            // Only a MouseDown with the right button pressed opens the menu; the cached menu is
            // attached to the element and then opened explicitly.
            if (e.RightButton == MouseButtonState.Pressed)
            {
                ContextMenu ctx = CreateContextMenu();
                element.ContextMenu = ctx;
                ctx.IsOpen = true;
            }
        }

        /// <summary>
        /// Create ContextMenu, and use old forms menu items
        /// </summary>
        /// <returns></returns>
        private ContextMenu CreateContextMenu()
        {
            // Since the ContextMenu bind Resource, therefore, use singleton pattern
            if (this.ctx == null)
            {
                // On the first call, every item of the element's existing menu moves into the new
                // one, leaving the old menu empty and placing the element's own items above the
                // added ones.
                this.ctx = new ContextMenu();
                ContextMenu oldctx = this.element.ContextMenu;
                if (oldctx != null)
                {
                    // Items are copied to a list first because removing from oldctx.Items while
                    // enumerating it would break the enumeration, and each item must leave the old
                    // menu before joining the new one because a WPF element can have only one
                    // logical parent.
                    List<object> lstItems = new List<object>();
                    // 移动Items
                    foreach (var item in oldctx.Items)
                    {
                        lstItems.Add(item);
                    }

                    foreach (var item in lstItems)
                    {
                        oldctx.Items.Remove(item);
                        this.ctx.Items.Add(item);
                    }

                    // 增加分隔符
                    this.ctx.Items.Add(new Separator());
                }

                // 打开
                MenuItem menuItem = new MenuItem() { Header = dic["040d7fa7_0"] };
                // The icon URIs come from dic, and new Uri throws UriFormatException for a string
                // that is not an absolute URI, which would fail while the menu is being built.
                menuItem.Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri(dic["040d7fb4_0"])) };
                menuItem.Click += mnuConn_Click;
                this.ctx.Items.Add(menuItem);

                // 断签
                menuItem = new MenuItem() { Header = dic["040d7fb0_0"] };
                menuItem.Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri(dic["040d7fa9_0"])) };
                menuItem.Click += mnuDisconn_Click;
                this.ctx.Items.Add(menuItem);

                this.ctx.Items.Add(new Separator());

                menuItem = new MenuItem() { Header = dic["040d701a_0"] };
                menuItem.Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri(dic["040d6ff0_0"])) };
                menuItem.Click += mnuEdit_Click;
                this.ctx.Items.Add(menuItem);

                menuItem = new MenuItem() { Header = dic["040d7056_0"] };
                menuItem.Icon = new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri(dic["040d702f_0"])) };
                // Opens a CommunicationWindow for the first source that is set, with the captured
                // starting text; the MultipleCommunication case passes its Ports collection.
                menuItem.Click += (a, b) =>
                {
                    if (this.port != null)
                    {
                        var form = new CommunicationWindow(this.port, this.text);
                        form.Show();
                        return;
                    }
                    if (this.ports != null)
                    {
                        var form = new CommunicationWindow(this.ports.Ports, this.text);
                        form.Show();
                        return;
                    }
                    if (this.lstPorts != null)
                    {
                        var form = new CommunicationWindow(this.lstPorts, this.text);
                        form.Show();
                    }
                };
                this.ctx.Items.Add(menuItem);
            }

            return this.ctx;
        }

        /// <summary>
        /// Same order of checks; for ports the settings come from GetSettings, and for lstPorts
        /// from a deferred Select over each port's Settings.
        /// </summary>
        private void mnuEdit_Click(object sender, RoutedEventArgs e)
        {
            if (this.port != null)
            {
                var form = new UserInterface.EditSettings(this.text, this.port.Settings);
                form.Show();
                return;
            }

            if (this.ports != null)
            {
                var form = new UserInterface.EditSettings(this.text, this.ports.GetSettings());
                form.Show();
                return;
            }

            if (this.lstPorts != null)
            {
                var form = new UserInterface.EditSettings(this.text, this.lstPorts.Select(x => x.Settings));
                form.Show();
            }
        }

        /// <summary>
        /// For a list, every port is disconnected in order, and an exception from one port stops
        /// the ports after it.
        /// </summary>
        private void mnuDisconn_Click(object sender, RoutedEventArgs e)
        {
            if (this.port != null)
            {
                this.port.Disconnect();
                return;
            }

            if (this.ports != null)
            {
                this.ports.Disconnect();
                return;
            }

            if (this.lstPorts != null)
            {
                this.lstPorts.ForEach(p => p.Disconnect());
            }
        }

        /// <summary>
        /// For a list, every port is connected in order, and an exception from one port stops the
        /// ports after it.
        /// </summary>
        private void mnuConn_Click(object sender, RoutedEventArgs e)
        {
            if (this.port != null)
            {
                this.port.Connect();
                return;
            }

            if (this.ports != null)
            {
                this.ports.Connect();
                return;
            }

            if (this.lstPorts != null)
            {
                this.lstPorts.ForEach(q => q.Connect());
            }
        }

        /// <summary>
        /// Port Connection Change Event Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Port_PortConnectionStateChanged(object sender, PortConnectionStateChangedEventArgs e)
        {
            // The event arguments are ignored; the repaint reads the current state, and
            // SetStatusBarItemSource handles whichever thread raises the event.
            this.SetStatusBarItemSource();
        }
        /// <summary>
        /// Server/Client Connnection Change Event Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Server_ClientConnectionStateChanged(object sender, ClientConnectionStateChangedEventArgs e)
        {
            this.SetStatusBarItemSource();
        }

        /// <summary>
        /// Set StatusBarItem, to local or master thread<br />
        /// Data Bding may not support cross threading access owner control property.
        /// </summary>
        private void SetStatusBarItemSource()
        {
            // CheckAccess is true only on the thread that owns the element's dispatcher; on any
            // other thread the method re-runs itself there through Dispatcher.Invoke below.
            bool isInMasterThread = this.element.Dispatcher.CheckAccess();
            if (isInMasterThread)
            {
                if (this.port != null)
                {
                    // A disabled port skips the layer switch, gets a WhiteSmoke background, and
                    // receives Silver text from SetStatusBarTextSourceIsEnabled.
                    bool enabled = this.port.Settings.Enabled;
                    if (this.port.Settings.Enabled)
                    {
                        // A layer not listed in either case leaves the background as it was.
                        switch (this.port.Settings.Layer)
                        {
                            case CommunicationSettings.enumLayer.Serial:
                            case CommunicationSettings.enumLayer.TcpClient:
                            case CommunicationSettings.enumLayer.UdpSender:
                            case CommunicationSettings.enumLayer.UdpReceiver:
                            case CommunicationSettings.enumLayer.BroadcastServer:
                            case CommunicationSettings.enumLayer.BroadcastClient:
                                // A connection state other than these three leaves the previous
                                // background.
                                switch (this.port.ConnectionState)
                                {
                                    case enumConnectionState.Connected:
                                        SetStatusBarItemSourceForeground(this.brushConnected);
                                        break;
                                    case enumConnectionState.Connecting:
                                        SetStatusBarItemSourceForeground(this.brushConnecting);

                                        break;
                                    case enumConnectionState.Disconnected:
                                        SetStatusBarItemSourceForeground(this.brushDisconnected);
                                        break;
                                }

                                break;
                            // Only the TcpServer layer rewrites the text. When connected, the
                            // client count is placed between two dic strings after the starting
                            // text, e.g. a count of 3 gives text + prefix + "3" + suffix; in any
                            // other state clientCount is empty and the text goes back to the
                            // starting text.
                            case CommunicationSettings.enumLayer.TcpServer:
                                string clientCount = "";
                                switch (this.port.ConnectionState)
                                {
                                    case enumConnectionState.Connected:
                                        SetStatusBarItemSourceForeground(this.brushConnected);
                                        clientCount = this.port.ConnectedClientsCount.ToString();

                                        break;
                                    case enumConnectionState.Connecting:
                                        SetStatusBarItemSourceForeground(this.brushConnecting);
                                        clientCount = "";
                                        break;
                                    case enumConnectionState.Disconnected:
                                        SetStatusBarItemSourceForeground(this.brushDisconnected);
                                        clientCount = "";
                                        break;
                                }

                                SetStatusBarItemSourceText(text + (!string.IsNullOrEmpty(clientCount) ? dic["040d7846_0"] + clientCount + dic["040d7969_0"] : ""));
                                break;
                        }
                    }

                    if (!enabled)
                    {
                        SetStatusBarItemSourceForeground(new SolidColorBrush(Colors.WhiteSmoke));
                    }

                    // The tooltip shows port.ToString() in every state, whether the port is
                    // enabled or not.
                    SetStatusBarItemSourceTooltip(this.port.ToString());
                    SetStatusBarTextSourceIsEnabled(enabled);
                    return;
                }

                if (this.ports != null)
                {
                    // The combined state comes from MultipleCommunication itself; this branch sets
                    // no tooltip, text or enabled styling.
                    switch (this.ports.ConnectionState)
                    {
                        case enumConnectionState.Connected:
                            SetStatusBarItemSourceForeground(this.brushConnected);
                            break;
                        case enumConnectionState.Connecting:
                            SetStatusBarItemSourceForeground(this.brushConnecting);
                            break;
                        case enumConnectionState.Disconnected:
                            SetStatusBarItemSourceForeground(this.brushDisconnected);
                            break;
                    }
                    return;
                }

                if (this.lstPorts != null)
                {
                    // Mixed states keep the Connecting default, e.g. one Connected and one
                    // Disconnected port pass neither All test and, with no port Connecting, stay
                    // Connecting.
                    var state = enumConnectionState.Connecting; // some connected, some not: as MultipleCommunication.ConnectionState
                    // All returns true for an empty sequence, so an empty list is shown as
                    // Connected.
                    if (this.lstPorts.All(x => x.ConnectionState == enumConnectionState.Connected))
                    {
                        state = enumConnectionState.Connected;
                    }
                    else if (this.lstPorts.All(x => x.ConnectionState == enumConnectionState.Disconnected))
                    {
                        state = enumConnectionState.Disconnected;
                    }
                    else if (this.lstPorts.Any(x => x.ConnectionState == enumConnectionState.Connecting))
                    {
                        state = enumConnectionState.Connecting;
                    }

                    switch (state)
                    {
                        case enumConnectionState.Connected:
                            SetStatusBarItemSourceForeground(this.brushConnected);

                            break;
                        case enumConnectionState.Connecting:
                            SetStatusBarItemSourceForeground(this.brushConnecting);

                            break;
                        case enumConnectionState.Disconnected:
                            SetStatusBarItemSourceForeground(this.brushDisconnected);

                            break;
                    }
                }

                return;
            }
            // Invoke blocks until the UI thread has run the repaint; any exception from the
            // dispatch or from the repaint itself is swallowed here.
            try
            {
                this.element.Dispatcher.Invoke(new Action(this.SetStatusBarItemSource));
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Set StatusBarItem.ToolTip
        /// </summary>
        /// <param name="tooltip"></param>
        private void SetStatusBarItemSourceTooltip(string tooltip)
        {
            this.element.ToolTip = tooltip;
        }

        /// <summary>
        /// Set StatusBarItem.Foreground , when port is not enabled.
        /// </summary>
        /// <param name="isEnabled"></param>
        private void SetStatusBarTextSourceIsEnabled(bool isEnabled)
        {
            // Disabled shows Silver text; enabled clears the local Foreground so that the
            // inherited or styled value applies again.
            TextBlock tb = this.element as TextBlock;
            if (tb != null)
            {
                if (isEnabled)
                {
                    tb.ClearValue(TextBlock.ForegroundProperty);
                    return;
                }

                tb.Foreground = new SolidColorBrush(Colors.Silver);
                return;
            }

            if (this.element is Control)
            {
                var c = this.element as Control;
                if (isEnabled)
                {
                    // Control.ForegroundProperty and TextBlock.ForegroundProperty are the same
                    // dependency property, shared through AddOwner, so this clears the Control's
                    // own Foreground.
                    c.ClearValue(TextBlock.ForegroundProperty);
                    return;
                }

                c.Foreground = new SolidColorBrush(Colors.Silver);
            }
        }

        /// <summary>
        /// Set StatusBarItem.Background by Arguments of Brush
        /// </summary>
        /// <param name="brush"></param>
        private void SetStatusBarItemSourceForeground(Brush brush)
        {
            // Colors the background. TextBlock is checked first because it is not a
            // ContentControl, while Label and the primitives StatusBarItem are; other elements are
            // left unchanged.
            TextBlock tb = this.element as TextBlock;
            if (tb != null)
            {
                tb.Background = brush;
                return;
            }

            if (this.element is ContentControl)
            {
                (this.element as ContentControl).Background =brush;
            }
        }

        /// <summary>
        /// Set StatusBarItem.Text by Arguments of System.String
        /// </summary>
        /// <param name="text"></param>
        private void SetStatusBarItemSourceText(string text)
        {
            // Elements that are neither a TextBlock nor a ContentControl throw
            // NotSupportedException, which the element types accepted by GetText never reach.
            TextBlock tb = this.element as TextBlock;
            if (tb != null)
            {
                tb.Text =text;
                return;
            }

            if (this.element is ContentControl)
            {
                (this.element as ContentControl).Content =text;
                return;
            }

            throw new NotSupportedException();
        }
    }
}
