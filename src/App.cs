using QuariRex.Localization;
using System.Windows;
using System.Windows.Shell;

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

        public DLN dln = new DLN();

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
    }

}
