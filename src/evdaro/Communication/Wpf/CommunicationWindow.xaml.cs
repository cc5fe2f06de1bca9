namespace evdaro.Communication.Wpf
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Interaction logic for CommunicationWindow.xaml
    /// </summary>
    public partial class CommunicationWindow : Window
    {
        /// <summary>
        /// Container for the port instances assigned to this window.
        /// </summary>
        private Communication[] ports;

        /// <summary>
        /// Initializes a new <see cref="evdaro.Communication.Wpf.CommunicationWindow"/> instance.
        /// </summary>
        /// <param name="ports"></param>
        /// <param name="title"></param>
        public CommunicationWindow(List<Communication> ports, string title)
            : this(ports.ToArray(), title)
        {
        }

        /// <summary>
        /// Initializes a new <see cref="evdaro.Communication.Wpf.CommunicationWindow"/> instance.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="title"></param>
        public CommunicationWindow(Communication port, string title)
            : this(new Communication[] { port }, title)
        {
        }

        /// <summary>
        /// Initializes a new <see cref="evdaro.Communication.Wpf.CommunicationWindow"/> instance.
        /// </summary>
        /// <param name="ports"></param>
        /// <param name="title"></param>
        public CommunicationWindow(Communication[] ports, string title)
        {
            this.InitializeComponent();
            this.Title = title;
            // Kept so UniformGrid_Loaded can give the grid one row per port; that handler runs
            // after construction, so the field is set by then.
            this.ports = ports;
            // Bindings see the array itself. The List overload passes a ToArray copy, so later
            // changes to that list never reach the window.
            this.DataContext = ports;
        }

        /// <summary>
        /// The uniform grid that arranges the user controls was loaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UniformGrid_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as UniformGrid).Rows = this.ports.Length;
        }
    }
}
