/*
 * Shows a report's fixed document in a viewer and offers print, PDF, XPS and Excel output through
 * the report's own methods. The two-argument constructor chains to the parameterless one so
 * InitializeComponent runs before the report and threading flag are stored, and Window_Loaded
 * later reads the stored report to fill the viewer and decide whether the Excel button appears. On
 * close, the threading flag decides whether this window's dispatcher is shut down.
 */
using C1.C1Excel;
using evdaro.Assorted;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace evdaro.ReportsWpf
{
    /// <summary>
    /// Interaction logic for PreviewWindow.xaml
    /// </summary>
    public partial class PreviewWindow : Window
    {
        private DocumentBase _report;
        private bool _isExecutedOnSeperateThread;

        public PreviewWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The Excel button is shown only when the report carries an ExportToExcel delegate,
            // the same one btnExcel_Click calls with a new workbook and the report.
            btnExcel.Visibility = _report.ExportToExcel == null ? Visibility.Collapsed : Visibility.Visible;

            documentViewer1.Document = _report.Document;
            // Scales the viewer so one page fills the available width.
            documentViewer1.FitToMaxPagesAcross(1);
        }

        public PreviewWindow(DocumentBase report, bool isExecutedOnSeperateThread) : this()
        {
            _report = report;
            _isExecutedOnSeperateThread = isExecutedOnSeperateThread;
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            _report.PrintDocument();
        }

        private void btnPdf_Click(object sender, RoutedEventArgs e)
        {
            _report.PrintDocumentToPdf();
        }

        private void btnXps_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog()
            {
                FileName = _report.ReportSettings.FileName.ToSafeFilename("report", '_'),
                Filter = "XPS Files (*.xps)|*.xps"
            };
            // ShowDialog returns a nullable bool, so comparing with true treats both cancel
            // (false) and null as no save.
            if (sfd.ShowDialog() == true)
            {
                _report.PrintDocumentToXps(sfd.FileName);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (_isExecutedOnSeperateThread)
            {
                // When the preview runs on its own thread, shutting down that thread's dispatcher
                // ends its message loop once the window closes; the flag keeps a window on the
                // main UI thread from stopping the application's dispatcher.
                Dispatcher.InvokeShutdown();
            }
        }

        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog()
            {
                FileName = _report.ReportSettings.FileName.ToSafeFilename("report", '_'),
                Filter = "Excel Files (*.xlsx)|*.xlsx"
            };
            if (sfd.ShowDialog() == true)
            {
                var xl = new C1XLBook();
                // The delegate fills the workbook first and it is saved before launch, so if
                // opening the file with its associated application fails the saved file remains
                // and the user only gets an information message.
                _report.ExportToExcel(xl, _report);
                xl.Save(sfd.FileName);
                try
                {
                    Process.Start(sfd.FileName);
                }
                catch (Exception)
                {
                    MessageBox.Show("Could not open application to view file.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }
    }
}
