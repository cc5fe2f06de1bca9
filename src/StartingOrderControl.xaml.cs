/*
 * Reads a starting order of bib numbers from the first column of the first sheet of an Excel file
 * into an observable list bound to the grid, then sends those bibs through the application's start
 * clock. The app field is set in the Initialized handler, so the save handler relies on that
 * handler having run first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using Microsoft.Win32;
using QuariRex.Localization;
using Strings = QuariRex.Localization.Strings;
using evdaro.Assorted;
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
    /// Interaction logic for StartingOrderControl.xaml
    /// </summary>
    public partial class StartingOrderControl : UserControl
    {
        App app;
        ObservableCollection<StartingOrder> list = new ObservableCollection<StartingOrder>();
        #region Constructor
        /// <summary>
        /// Default constructor
        /// </summary>
        public StartingOrderControl()
        {
            this.InitializeComponent();
        }
        #endregion

        /// <summary>
        /// The grid stays bound to this one list instance. Loading clears and refills it rather
        /// than replacing it, so the grid follows through collection change notifications.
        /// </summary>
        private void UserControl_Initialized(object sender, EventArgs e)
        {
            app = Application.Current as App;
            StartingOrderDataGrid.ItemsSource = list;
        }
        private void LoadExcelButton_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Arkusz EXCEL| *.xls;*.xlsx;*.xlsm";
            if (openFileDialog.ShowDialog() == true)
            {
                // The list is cleared before the file is read, so a failed load leaves the grid
                // empty or holding only the rows added before the exception.
                list.Clear();
                try
                {
                    var book = new C1XLBook();
                    book.Load(openFileDialog.FileName);
                    var sheet = book.Sheets[0];

                    LoadStartingOrderFromSheet(sheet);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Strings.ErrorLoadingExcelFile.Format(ex.Message), Strings.Warning, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Walks every row of the sheet and keeps only rows whose first cell gives a bib above
        /// zero. For example, cells 12, 0, 7 give bib 12 at position 1 and bib 7 at position 2.
        /// </summary>
        private void LoadStartingOrderFromSheet(C1.WPF.Excel.XLSheet sheet)
        {
            int i = 0;
            while (i < sheet.Rows.Count)
            {
                var bib = sheet[i, 0].Value.GetInt();

                if (bib > 0)
                {
                    var s = new StartingOrder();
                    s.Bib = bib;
                    s.StartPos = list.Count + 1;
                    list.Add(s);
                }

                ++i;
            }
        }

        // Add data to from apps to data base
        private void SaveSender_Click(object sender, RoutedEventArgs e) /*Save startingOrders to DB*/
        {
            // Save Starting order
            List<int> listBibs = list.Select(s => s.Bib).ToList();
            // Bibs are sent in list order, with SaveStatusControl and the clicked button passed
            // along to SendEncapsulated.
            app.startClock.SendEncapsulated(app.startClock.GetNameMessages(listBibs)
                    , SaveStatusControl
                    , sender as Control
                );
        }

    }

    /// <summary>
    /// A plain data row that raises no change notifications, unlike Starttime.
    /// </summary>
    public class StartingOrder
    {
        private int startPos;
        private int bib;

        public int StartPos { get => startPos; set => startPos = value; }
        public int Bib { get => bib; set => bib = value; }
    }

}
