using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using evdaro.Assorted;
using evdaro.Communication;
using evdaro.Communication.Wpf;
using evdaro.Competition;


namespace QuariRex
{
    public partial class GeneralUserControl : UserControl
    {
        private App _App;
        /// <summary>
        /// This holds the most recently constructed instance.
        /// </summary>
        internal static GeneralUserControl Instance;

        #region Fields

        private List<StatusProgram> _StatusPrograms = new List<StatusProgram>();
        private List<StatusCountdown> _StatusCountdowns = new List<StatusCountdown>();

        private DateTime _WaitForLive = DateTime.MinValue;
        private bool _IsLiveMode;

        #endregion Fields

        #region Constructors

        public GeneralUserControl()
        {
            InitializeComponent();
            Instance = this;
        }

        #endregion Constructors

        #region Properties

        public bool IsLiveMode
        {
            get { return _IsLiveMode; }
            set
            {
                _IsLiveMode = value;
            }
        }

        #endregion Properties

        #region Methods

        private void This_Initialized(object sender, EventArgs e)
        {
            _App = Application.Current as App;
            if (_App != null)
            {
                PortControl.DataContext = _App.startClock;
                _App.startClock.LineReceived += new EventHandler<LineReceivedEventArgs>(Communicator_LineReceived);

                // Builds 0-4, 5, 51, 52, 60-64 and 7-9. Programs 5 and 6 get two-digit variants
                // whose tens digit is the start-clock program, so 52 and 63 map to 5 and 6.
                for (int n = 0; n < 10; n++)
                {
                    StatusProgram prog = null;
                    if (n == 5)
                    {
                        prog = new StatusProgram { Number = n };
                        _StatusPrograms.Add(prog);

                        for (int m = 1; m <= 2; m++)
                        {
                            prog = new StatusProgram { Number = n * 10 + m };
                            _StatusPrograms.Add(prog);
                        }
                    }
                    else if (n == 6)
                    {
                        for (int m = 0; m <= 4; m++)
                        {
                            prog = new StatusProgram { Number = n * 10 + m };
                            _StatusPrograms.Add(prog);
                        }
                    }
                    else
                    {
                        prog = new StatusProgram { Number = n };
                        _StatusPrograms.Add(prog);
                    }
                }
                ProgramsComboBox.ItemsSource = _StatusPrograms;

                for (int n = 0; n < 9; n++)
                {
                    StatusCountdown countdown = new StatusCountdown { Number = n };
                    _StatusCountdowns.Add(countdown);
                }
                CountdownComboBox.ItemsSource = _StatusCountdowns;

                // This is a background thread so its endless loop never keeps the process alive.
                Thread counterSampler = new Thread(CounterSamplerFunction) { IsBackground = true };
                counterSampler.Start();

                // "Alle" sits at index 0, so SelectedIndex equals the address number 1-9 and 0
                // stands for all. SetAddress_Click sends SelectedIndex as is.
                AddressComboBox.Items.Add("Alle");
				for( int n = 1; n <= 9; n++ ) 
				{
					AddressComboBox.Items.Add( n.ToString() );
				}

                AddressComboBox.SelectedIndex = 0;
            }
        }

        private void CounterSamplerFunction()
        {
            while (true)
            {
                try
                {
                    DateTime now = DateTime.Now;
                    // Live mode ends once no live line has refreshed _WaitForLive for more than
                    // one second. With the 500 ms sleep, this is noticed within about 1.5 s.
                    if (now.Subtract(_WaitForLive).TotalSeconds > 1.0)
                    {
                        // Invoke blocks this thread until the UI thread has run the update, so the
                        // UI controls are never touched from here.
                        Application.Current.Dispatcher.Invoke(new Action(RawShowLive));
                    }
                    Thread.Sleep(500);
                }
                catch (ThreadAbortException)
                {
                    // Only a thread abort ends the loop. Every other exception is swallowed so
                    // that sampling keeps running.
                    break;
                }
                catch (Exception)
                {
                }
            }
        }

        private void Communicator_LineReceived(object sender, LineReceivedEventArgs e)
        {
            string line = e.Line;
            // Every line goes through all parsers. Each one ignores lines whose prefix or length
            // does not match.
            RawShowLive(line);
            ExecuteAsyncPacket(line);
            LogTimes(line);
            ShowAddress(line);
            DisplayRelay(line);
        }

        private void DisplayRelay(string line)
        {
            // The three characters after the prefix are hundredths, so "150" shows as 1.50.
            if (!line.StartsWith(">y" + '\u00a2'))
                return;
            // At least 6 characters are needed for Substring(3, 3).
            if (line.Length < 6)
                return;
            var val = (decimal)(int.Parse(line.Substring(3, 3))) / 100;
            RelaisTextBox.Text = val.ToString("0.00");
        }

        private void ShowAddress(string line) 
        {
            if( !line.StartsWith( ">G§" ) )
				return;

			if (line.Length < 4)
				return;

			var addr = line.Substring(3, 1);
			int index = 0;

			// A non-digit leaves index 0, which selects "Alle". Digits 1-9 select the matching
			// address entry.
			int.TryParse( addr, out index );
			AddressComboBox.SelectedIndex = index;
        }
        
        private void LogTimes(string line)
        {
            int length = line.Length;
            // Start lines need 20 characters: bib at 0-3, the "S<" marker at 5-6 and the time at
            // 8-19.
            if (length >= 20)
            {
                bool bStart = line.Substring(5, 2) == "S<";

                if (bStart)
                {
                    string bib = line.Substring(0, 4);

                    string time = line.Substring(8, 12);
                    LastStartedBibTextBlock.Text = bib;
                    LastStartedTimeTextBlock.Text = time;
                }
            }
        }

        private void ExecuteAsyncPacket(string line)
        {
            if (line.StartsWith("#A;Start;Getrunken"))
            {
                try
                {
                    // The program digit is at index 19. If index 18 is not ';', it is a tens
                    // digit, so "63" gives 6 * 10 + 3 = 63.
                    int nClockPos = 19;
                    int prog = int.Parse(line.Substring(nClockPos, 1));
                    if (line.Substring(nClockPos - 1, 1) != ";")
                    {
                        prog = int.Parse(line.Substring(nClockPos - 1, 1)) * 10 + prog;
                    }
                    StatusProgram actProgram = _StatusPrograms.FirstOrDefault(p => p.Number == prog);
                    // The handler is detached so that mirroring the device's program into the
                    // combo box does not send a set-program packet back.
                    ProgramsComboBox.SelectionChanged -= AnyProgramComboBoxSelection;
                    ProgramsComboBox.SelectedItem = actProgram;
                    ProgramsComboBox.SelectionChanged += AnyProgramComboBoxSelection;

                    var countdown = new Time();
                    // A '-' at index 23 means no countdown, leaving the default Time. Otherwise,
                    // minute digit 2 and seconds "30" build "002:30".
                    if( line.Substring( 23, 1 ) != "-" )
                        countdown = new Time( ( "0" + int.Parse( line.Substring( 21, 1 ) ).ToString("00") + ":" + int.Parse( line.Substring( 23, 2 ) ).ToString() ), true );

                    CountdownTextBlock.Text = countdown.Minutes.ToString() + ":" + countdown.Seconds.ToString("00");

                    // This stays detached until after the program lookup and any message box, so
                    // selecting the matching countdown sends nothing to the device.
                    CountdownComboBox.SelectionChanged -= AnyCountdownComboBoxSelection;
                    if (actProgram != null)
                    {
                        Program program = _App.Settings.Programs.FirstOrDefault(p => p.Number == actProgram.StartClockNumber);
                        if (program != null)
                        {
                            // The received countdown is matched to a configured countdown by
                            // interval value, not by number.
                            Countdown cd = program.Countdowns.FirstOrDefault(c => c.Interval != null && c.Interval.Value == countdown.Value);
                            if (cd != null)
                            {
                                CountdownComboBox.SelectedItem = _StatusCountdowns.FirstOrDefault(st => st.Number == cd.Number);
                            }
                            else
                            {
                                if (MessageBox.Show("Der Countdown " + line.Substring(21, 4) + " ist nicht im Programm enthalten." + System.Environment.NewLine + System.Environment.NewLine + "Countdowns bearbeiten?", "Warnung", MessageBoxButton.OKCancel, MessageBoxImage.Hand) == MessageBoxResult.OK)
                                {
                                    QuariRex.MainWindow main = _App.MainWindow as QuariRex.MainWindow;
                                    main.TabControl.SelectedItem = main.ProgramsTabItem;
                                    main.ProgramsControl.LoadProgramsButton_Click(null, null);
                                }
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("Das eingestellte Programm " + prog.ToString() + " ist nicht im Startkanal eingestellt" + ".", "Warnung", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    CountdownComboBox.SelectionChanged += AnyCountdownComboBoxSelection;

                    // Brightness is the single digit at index 26. The slider handler is detached
                    // so the value is shown without sending a brightness packet.
                    int brightness = int.Parse(line.Substring(26, 1));
                    BrightnessSlider.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(BrightnessSlider_ValueChanged);
                    BrightnessSlider.Value = brightness;
                    BrightnessSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(BrightnessSlider_ValueChanged);
                }
                catch (Exception)
                {
                    // Any parse failure, such as a short line or a non-digit, lands here. The raw
                    // line is copied to the clipboard for inspection.
                    evdaro.Assorted.Environment.CopyToClipboard(line);
                    System.Windows.MessageBox.Show("Fehler beim Start-Signal" + System.Environment.NewLine + line );
                }
            }
        }

        private void SetIsLive(bool islive)
        {
            IsLiveMode = islive;
            IsLiveCheckBox.IsChecked = islive;
            if (islive)
            {
                // Each live line refreshes the timestamp that the sampler thread compares against.
                _WaitForLive = DateTime.Now; // last signal
            }
            else
            {
                LiveClockTextBlock.Text = "--:--";
                LiveCountdownTextBlock.Text = "-.--";
                LiveBibTextBlock.Text = "----";

                LiveLedBorder.Background = new SolidColorBrush(Colors.Black);
            }
        }

        internal void RawShowLive(string line)
        {
            // Only lines starting with char 0x0F are live frames. Live mode is set before parsing,
            // so a malformed frame still counts as a signal.
            if (line.StartsWith(((char)0x0F).ToString()))
            {
                SetIsLive(true);
            }
            else
            {
                return;
            }

            try
            {
                // Fixed layout: clock at 3-10, countdown at 12-15, status symbol at 17, horn digit
                // at 18. Any shorter line ends in the empty catch.
                string time = line.Substring(3, 8);
                LiveClockTextBlock.Text = time;
                string cd = line.Substring(12, 4);
                LiveCountdownTextBlock.Text = cd;
                string status = line.Substring(17, 1);
                SolidColorBrush brush = null;
                switch (status)
                {
                    case "▬":
                        brush = new SolidColorBrush(Colors.Black);
                        break;
                    case "▲":
                        brush = new SolidColorBrush(Colors.Red);
                        break;
                    case "♥":
                        brush = new SolidColorBrush(Colors.Yellow);
                        break;
                    case "●":
                        brush = new SolidColorBrush(Colors.Green);
                        break;
                }
                // An unrecognised status symbol leaves brush null, which clears the LED
                // background.
                LiveLedBorder.Background = brush;
                Horns horn = (Horns)int.Parse(line.Substring(18, 1));
                HornTextBlock.Text = horn.ToString();
                // Bib (20-22) and relay state (23) are optional trailing fields, read only when
                // the line is long enough.
                if (line.Length >= 23)
                {
                    string bib = line.Substring(20, 3);
                    LiveBibTextBlock.Text = bib;
                }
                if (line.Length >= 24)
                {
                    string relais = line.Substring(23, 1);
                    RelaisTextBlock.Text = relais == "▲" ? "Aktiv" : "Ruhe";
                }
            }
            catch (Exception)
            {
            }
        }

        private void BrightnessSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _App.startClock.SendEncapsulated(_App.startClock.GetBrightnessPacket((int)(sender as Slider).Value), BrightnessStatusControl, null);
        }

        private void MasterMode_Checked(object sender, RoutedEventArgs e)
        {
            // _App is only assigned in This_Initialized, and this handler checks for null in case
            // it runs earlier.
            if (_App != null)
            {
                _App.startClock.SetMasterMode(true);
            }
        }

        private void SlaveMode_Checked(object sender, RoutedEventArgs e)
        {
            _App.startClock.SetMasterMode(false);
        }

        private void SetClock_Click(object sender, RoutedEventArgs e)
        {
            Time t = new Time(ClockTextBox.Text, true);
            // Only a time above zero is sent to the clock.
            if (t.Value > 0)
            {
                _App.startClock.SendEncapsulated(_App.startClock.GetSetClockPacket(t), SetClockStatusControl, new Control[] { SetClockButton });
            }
        }

        private void ReadProgram_Click(object sender, RoutedEventArgs e)
        {
            _App.startClock.SendEncapsulated(_App.startClock.GetReadProgramStatusPacket(), ReadProgramStatusControl, new Control[] { sender as Control });
        }

        private void AnyCountdownComboBoxSelection(object sender, SelectionChangedEventArgs e)
        {
            // After setting the countdown, the program status is read back so the display reflects
            // the device.
            _App.startClock.SendEncapsulated(_App.startClock.GetSetCountdownPacket((((sender as ComboBox).SelectedItem) as StatusCountdown).Number), CountdownStatusControl, new Control[] { sender as Control });
            _App.startClock.SendEncapsulated(_App.startClock.GetReadProgramStatusPacket(), CountdownStatusControl, new Control[] { sender as Control });
        }

        private void AnyProgramComboBoxSelection(object sender, SelectionChangedEventArgs e)
        {
            _App.startClock.SendEncapsulated( _App.startClock.GetSetProgramPacket((((sender as ComboBox).SelectedItem) as StatusProgram).Number), ProgramStatusControl, new Control[] { sender as Control });
            _App.startClock.SendEncapsulated(_App.startClock.GetReadProgramStatusPacket(), ProgramStatusControl, new Control[] { sender as Control });
        }

        private void PcClock_Click(object sender, RoutedEventArgs e)
        {
            _App.startClock.SendEncapsulated(_App.startClock.GetSetClockPacket(Time.FromDateTime(DateTime.Now)), SetPcClockStatusControl, new Control[] { sender as Control });
        }

        private void ClockTextBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                if (sender == RelaisTextBox)
                    SetRelaisDelay_Click(SetRelaisDelayButton, null);
                else
                    SetClock_Click(null, null);
            }
        }

        private void ShowLive_Event(object sender, RoutedEventArgs e)
        {
            _App.startClock.ShowLive();

            // The button stays disabled for one second after a live request. It is re-enabled on
            // the UI thread from a worker task.
            ShowLiveButton.IsEnabled = false;
            Task.Factory.StartNew(() => WaitForShowLiveEnabled());
        }

        private void WaitForShowLiveEnabled()
        {
            System.Threading.Thread.Sleep(1000);
            Application.Current.Dispatcher.Invoke(new Action(() => ShowLiveButton.IsEnabled = true));
        }

        private void RawShowLive()
        {
            SetIsLive(false);
        }


        #endregion Methods

        private void SetAddress_Click( object sender, RoutedEventArgs e )
        {
            // The address is set and slave mode is forced before the master mode is read back, all
            // reported through one status control.
            _App.startClock.SendEncapsulated( _App.startClock.GetSetDeviceAddressPacket(AddressComboBox.SelectedIndex ), SetAddressProcessingControl, new Control[] { sender as Control, AddressComboBox } );
            _App.startClock.SendEncapsulated( _App.startClock.SetMasterMode( false ), SetAddressProcessingControl, new Control[] { sender as Control, AddressComboBox } );
            _App.startClock.SendEncapsulated( _App.startClock.GetMasterModePacket(), SetAddressProcessingControl, new Control[] { sender as Control, AddressComboBox } );
        }

        private void SetRelaisDelay_Click( object sender, RoutedEventArgs e )
        {
            decimal value;
            // Text that does not parse as a decimal sends nothing.
            if( decimal.TryParse( RelaisTextBox.Text, out value ) )
            {
                _App.startClock.SendEncapsulated( _App.startClock.GetSetRelaisPacket( value ), SetRelaisStatusControl, new Control[] { sender as Control, SetRelaisDelayButton } );
            }
        }

        private void ReadRelay_Click( object sender, RoutedEventArgs e )
        {
            _App.startClock.SendEncapsulated( _App.startClock.GetReadRelaisPacket(), ReadRelaisStatusControl, new Control[] { sender as Control } );
        }
    }

    public class StatusProgram
    {
        public int Number { get; set; }
        /// <summary>
        /// Two-digit numbers map to their tens digit (52 -&gt; 5, 63 -&gt; 6). Single-digit numbers
        /// map to themselves.
        /// </summary>
        public int StartClockNumber { get { return Number >= 10 ? Number / 10 : Number; } }

        public override string ToString()
        {
            return "Prog. " + Number.ToString() + (HelpText == null ? "" : " (" + HelpText + ")");
        }

        public string HelpText
        {
            get
            {
                return string.Format("Program{0}Help", Number).Map();
            }
        }
    }

    public class StatusCountdown
    {
        public int Number { get; set; }
        public override string ToString()
        {
            return "CD " + Number.ToString();
        }
    }
}
