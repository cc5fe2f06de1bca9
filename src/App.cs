/*
 * Starts the WPF application. It attaches the exception handler, loads the settings and applies
 * their language, creates the start clock and the clock communication objects, and then builds and
 * shows the main window. On exit it saves the settings and disconnects both objects. The public
 * fields hold application-wide objects that controls reach by casting Application.Current to App.
 */
using QuariRex.Localization;
using System.Linq;
using System.Windows;
using System.Windows.Shell;
using evdaro.Settings;
using QuariRex.Communication;

namespace QuariRex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        public bool isOpen = false;

        public QuariRexData data;

        public Data daldemexClockData;

        internal AssassinMachine startClock;

        public No_AS_Control no_AS ;

        public CompetitionSettingControl competitionSetting;

        public Control10kRaceSettingControl control10KRaceSetting;

        public ControlRecordControl controlRecord;

        public ControlTeamcompetitionSettingControl controlTeamcompetitionSetting;

        public StartingOrderControl startingOrderControl;

        public StartingTimesControl startingTimesControl;

        public MainWindow mainWindow;

        public FinishPhotoRoom finishPhotoRoom = null;

        public FinishPhotoRoom finishPhotoHelperRoom = null;

        public FileFolders fileFolders = null;

        public bool IsAdvanceMode
        {
            get;set;
        }

        public bool IsLoaded { get; set; } = false;

        public Settings Settings { get; private set; }

        ClockCommunication exchangePort;

        SoftwareCountdown softwareCountdown;

        protected override void OnStartup(StartupEventArgs e)
        {
            // Attached before every other startup step, including base.OnStartup and the loading
            // of settings.
            evdaro.ExceptionHandling.ExceptionHandler.Attach();
            base.OnStartup(e);

            // The first command-line argument, if any, is passed along; with no arguments
            // FirstOrDefault yields null.
            Settings = XMLSettings.LoadFromMyDocuments<Settings>("QuariRex", e.Args.FirstOrDefault());
            evdaro.Assorted.Environment.SetLanguage(Settings.Language);

            startClock = new AssassinMachine();

            exchangePort = new ClockCommunication();
            exchangePort.Connect();

            softwareCountdown = new SoftwareCountdown();

            // The window is built after SetLanguage and after both clock objects exist. startClock
            // connects after the window is built but before it is shown.
            MainWindow = mainWindow = new MainWindow();
            startClock.Connect();
            mainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Settings.Save();
            // The ?. checks skip the disconnect for an object that was never assigned.
            exchangePort?.Disconnect();
            startClock?.Disconnect();
            base.OnExit(e);
        }
    }

}
