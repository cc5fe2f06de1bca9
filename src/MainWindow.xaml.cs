using System.Windows;
using evdaro.Settings;

namespace QuariRex
{
    /// <summary>
    /// The program's window: one tab for each of the start clock's controls and the log.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            new WindowPosition((Application.Current as App).Settings.WindowPosition, this);
            LogControl.SetLogging(evdaro.Logging.Logging.DefaultLogging);
        }
    }
}
