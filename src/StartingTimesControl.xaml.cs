/*
 * Reads bibs and start times from the first two columns of the first sheet of an Excel file. Each
 * time is stored relative to the first row's time, and the rows are shown through a filtered view.
 * Two text boxes set a group size and a row within each group, so only every n-th row is shown and
 * saved. The save handlers send the bibs, the relative start times, or the first start time typed
 * in the text box through the application's start clock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using Microsoft.Win32;
using QuariRex.Localization;
using Strings = QuariRex.Localization.Strings;
using evdaro.Assorted;
using evdaro.Competition;
using System.IO.Packaging;
using System.Runtime.Remoting.Messaging;
using Microsoft.Win32.SafeHandles;
using C1.WPF.Excel;
using System.Security.Policy;
using evdaro.Wpf;
using System.Runtime.CompilerServices;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Media.Media3D;
using System.Windows.Media.Animation;

namespace QuariRex
{
    /// <summary>
    /// Interaction logic for StartingTimesControl.xaml
    /// </summary>
    public partial class StartingTimesControl : UserControl
    {
        App app;
        ObservableCollection<Starttime> list = new ObservableCollection<Starttime>();
        /// <summary>
        /// The default view over list. Filter() replaces its Filter after each load and whenever
        /// either text box changes.
        /// </summary>
        CollectionView lv;
        #region Constructor
        /// <summary>
        /// Default constructor
        /// </summary>
        public StartingTimesControl()
        {
            this.InitializeComponent();
        }
        #endregion

        private void UserControl_Initialized(object sender, EventArgs e)
        {
            app = Application.Current as App;
            lv = CollectionViewSource.GetDefaultView(list) as CollectionView;
            StartingOrderDataGrid.ItemsSource = lv;
        }
        private void LoadExcelButton_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Arkusz EXCEL| *.xls;*.xlsx;*.xlsm";
            if (openFileDialog.ShowDialog() == true)
            {
                list.Clear();
                try
                {
                    var book = new C1XLBook();
                    book.Load(openFileDialog.FileName);
                    var sheet = book.Sheets[0];

                    LoadStarttimesFromSheet(sheet);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Strings.ErrorLoadingExcelFile.Format(ex.Message), Strings.Warning, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void LoadStarttimesFromSheet(C1.WPF.Excel.XLSheet sheet)
        {
            Time firstStartTime = null;
            int i = 0;
            while (i < sheet.Rows.Count)
            {
                // Rows with an empty first cell are skipped and take no position.
                if (!string.IsNullOrEmpty(sheet[i, 0].Value.GetString()))
                {
                    var bib = sheet[i, 0].Value.GetInt();

                    DateTime dateTime = sheet[i, 1].Value.GetDate();
                    // When the date comes back as 1 January 1900, the cell's text is parsed as a
                    // time instead.
                    if(dateTime == new DateTime(1900, 1, 1))
                    {
                        string timeText = sheet[i, 1].Value?.ToString() ?? "";
                        if (!string.IsNullOrEmpty(timeText))
                        {
                            if(!timeText.Contains(":"))
                            {
                                // A bare number such as "45" becomes "45:0", so it contains a
                                // colon.
                                timeText += ":0";
                            }
                            // The second argument is true only for text with two colons, such as
                            // "1:02:30".
                            var time2 = new Time(timeText, timeText.Count(c => c == ':') == 2);
                            dateTime = time2.ToDateTime();
                        }
                    }

                    var st = Time.FromDateTime(dateTime);

                    // The first kept row sets the base time and itself becomes 0. Every later row
                    // is stored as its difference from the base: 10:00:00 followed by 10:00:30
                    // gives 0 and 30 seconds, while a row at 9:59:50 goes negative and is dropped.
                    // The text box is filled only when the base value is above zero.
                    if (firstStartTime == null)
                    {
                        firstStartTime = st;
                        if (firstStartTime.Value > 0)
                        {
                            FirstStarttimeTextBox.Text = firstStartTime.ToString(Precision.p1_1, true, RoundingMode.Trim);
                        }
                    }
                    
                    st = st.Subtract(firstStartTime);
                    if (st.Value >= 0)
                    {
                        var s = new Starttime();
                        // Taken from the count, so dropped rows leave no gap in positions.
                        s.StartPos = list.Count + 1;
                        s.Bib = bib;
                        s.Time = st;
                        list.Add(s);
                    }
                }
                ++i;
            }
            Filter();
        }

        // Add data to from apps to data base
        private void SaveSender_Click(object sender, RoutedEventArgs e) /*Save startingOrders to DB*/
        {
            var predicate = FilterPredicate();
            SaveStarttimes(sender, list.Where(s => predicate(s)).ToList(), SaveStatusControl);
        }

        // Save starttimes to database
        private void SaveStarttimeSender_Click(object sender, RoutedEventArgs e) 
        {
            Starttime first = list.FirstOrDefault();
            if (first != null)
            {
                // Read before the loop, because the loop replaces first.Time on its first pass.
                // Every row is then reduced by the original first time.
                Time firstTime = first.Time;
                // A list filled by LoadStarttimesFromSheet already starts at 0, so for such a list
                // this branch does nothing.
                if (first.Time.Value > 0)
                {
                    FirstStarttimeTextBox.Text = first.Time.ToString(Precision.p1_1, true, RoundingMode.Trim);
                    foreach(var start in list)
                    {
                        start.Time = start.Time.Subtract(firstTime);
                    }
                }
            }
            var predicate = FilterPredicate();
            var startTimes = list.Where(s => predicate(s)).ToList();
            // The filtered start times are sent first, and then SaveStarttimes sends their bibs;
            // both report to SaveStarttimesStatusControl.
            app.startClock.SendEncapsulated(app.startClock.GetStarttimes(startTimes)
                    , SaveStarttimesStatusControl
                    , sender as Control
                );

            SaveStarttimes(sender, startTimes, SaveStarttimesStatusControl);
        }

        // Save first starttime to database
        private void SaveStarttimeSender2_Click(object sender, RoutedEventArgs e)
        {
            // The text box contents, written by the load, by the rebase above or by hand, are
            // parsed and sent as a time of day.
            Time time = new Time(FirstStarttimeTextBox.Text, true);
            app.startClock.SendEncapsulated(app.startClock.GetTimeTimeOfDay(time)
                    , SaveStarttimeStatusControl
                    , sender as Control
                );
        }

        // Save Starttimes to database
        void SaveStarttimes(object sender, IEnumerable<Starttime> startTimes, ProcessingIconControl statusControl)
        {
            List<int> listBibs = startTimes.Select(s => s.Bib).ToList();
            app.startClock.SendEncapsulated(app.startClock.GetNameMessages(listBibs)
                    , statusControl
                    , sender as Control
                );
        }

        /// <summary>
        /// Builds the row filter from the two text boxes. A group size that is negative or fails to
        /// parse becomes 0. The row number, which TryParse resets to 0 on failure, is clamped
        /// between 1 and the group size. A group size of 0 or 1 keeps every row; otherwise the row
        /// at index i is kept when (i % size) + 1 equals the row number, so size 3 with row 2 keeps
        /// indices 1, 4 and 7.
        /// </summary>
        private Predicate<object> FilterPredicate()
        {
            int.TryParse(CountStartingRowsTextBox.Text, out var lt);
            if (lt < 0)
            {
                lt = 0;
            }
            int lastIndex = 1;
            int.TryParse(CurrentStartingRowTextBox.Text, out lastIndex);
            if (lastIndex < 1)
            {
                lastIndex = 1;
            }
            else
            {
                if (lastIndex > lt)
                {
                    lastIndex = lt;
                }
            }
            if (lt == 1)
            {
                return p => true;
            }
            else
            {
                return o =>
                {
                    var x = o as Starttime;
                    // The index is taken in the full list, not in the filtered view, so the groups
                    // stay fixed as the filter changes.
                    int i = list.IndexOf(x);
                    if (lt == 0)
                    {
                        return true;
                    }
                    return ((i % lt) + 1) == lastIndex;
                };
            }
        }

        private void CountStartingRowsTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            Filter();
        }

        private void CurrentStartingRowTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            Filter();
        }

        private void Filter()
        {
            // lv is only assigned in the Initialized handler, so calls made before initialization
            // return without filtering.
            if (!this.IsInitialized)
                return;
            lv.Filter = FilterPredicate();
        }
    }
    /// <summary>
    /// Starttime
    /// </summary>
    public class Starttime : NotifyPropertyChanged
    {
        int startPos;
        int bib;
        Time time;

        public int StartPos { get => startPos; set => startPos = value; }
        public int Bib { get => bib; set => bib = value; }
        /// <summary>
        /// Only the Time setter raises a change notification; setting StartPos or Bib does not.
        /// </summary>
        public Time Time { get => time; set { 
                time = value; 
                OnPropertyChanged("");
            } }
    }
}
