namespace evdaro.Communication.Wpf
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for CommunicationSettingsWindow.xaml
    /// </summary>
    public partial class CommunicationSettingsWindow : Window
    {
        /// <summary>
        /// The <see cref="Communication"/> instance assigned to this
        /// windo.
        /// </summary>
        private Communication port;

        /// <summary>
        /// Initializes a new instance of <see cref="evdaro.Communication.Wpf.CommunicationSettingsWindow"/>
        /// </summary>
        /// <param name="port"></param>
        /// <param name="title"></param>
        public CommunicationSettingsWindow(Communication port, string title)
        {
            this.InitializeComponent();
            this.Title = title;
            this.port = port;
            this.DataContext = port;
            // The settings control binds to the port's Settings object, not the port itself. A
            // null port therefore throws here, after the window DataContext has already been set.
            this.SettingsControl.DataContext = port.Settings;
        }
    }
}
