/*
 * Routes unhandled exceptions from three sources into one path: the AppDomain, Windows Forms
 * threads, and the WPF dispatcher when a WPF application exists. That path logs the exception,
 * copies its full text to the clipboard and shows a modal ExceptionDialog. Attach and Detach add
 * and remove the same handlers, so calling Attach twice makes each exception show two dialogs
 * until Detach has run twice. CreateZipFromException packs a details text and a screenshot into an
 * archive on the Desktop, and ExceptionHandlerVista also uses it to save its report.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Threading;
using evdaro.Assorted;
using evdaro.Logging;
using C1.C1Zip;

namespace evdaro.ExceptionHandling
{
    /// <summary>
    /// Exception Handling to catch all not handled Exceptions and show a Dialog to inform the user.
    /// </summary>
    public static class ExceptionHandler
    {

        private static Exception exception;
        private static Form form;

        /// <summary> Attach Exception Handling </summary>
        public static void Attach()
        {
            AppDomain.CurrentDomain.UnhandledException += AppDomainUnhandledExceptionHandler;
            Application.ThreadException += ThreadUnhandledExceptionHandler;
            // The WPF dispatcher hook is added only if a WPF Application already exists when
            // Attach runs; one created later is not covered.
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.DispatcherUnhandledException += DispatcherUnhandledExceptionHandler;
            }
        }

        private static void DispatcherUnhandledExceptionHandler(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            ExceptionHandler.ShowException(e.Exception);
            // Marking the exception handled stops WPF from passing it on as unhandled, so the
            // application keeps running after the dialog closes.
            e.Handled = true;
        }
        /// <summary> Detaches Exception Handling </summary>
        public static void Detach()
        {
            AppDomain.CurrentDomain.UnhandledException -= AppDomainUnhandledExceptionHandler;
            Application.ThreadException -= ThreadUnhandledExceptionHandler;
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.DispatcherUnhandledException -= DispatcherUnhandledExceptionHandler;
            }
        }

        private static void ThreadUnhandledExceptionHandler(object sender, ThreadExceptionEventArgs e)
        {
            ExceptionHandler.ShowException(e.Exception);
        }

        private static void AppDomainUnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object; a thrown value that is not an Exception arrives
            // here as null.
            ExceptionHandler.ShowException(e.ExceptionObject as Exception);
        }

        /// <summary>Shows the exception to the user</summary>
        /// <param name="ex">Exception, that needs to be handled</param>
        public static void ShowException(Exception ex)
        {
            exception = ex;
            // Logging comes before the dialog, so the exception is recorded even if building or
            // showing the dialog fails. Nothing is logged when no DefaultLogging is set.
            Log(ex);

            var dialog = new evdaro.UserInterface.ExceptionDialog(ex);
            form = dialog;
            Assorted.Environment.CopyToClipboard(ex.ToFullExceptionString());
            // ShowDialog blocks the calling thread until the user closes the dialog.
            dialog.ShowDialog();
        }

        /// <summary>Log</summary>
        /// <param name="ex">Exception for log</param>
        private static void Log(Exception ex)
        {
            Logging.Logging logger = Logging.Logging.DefaultLogging;
            if (logger != null)
                logger.Log("Application Unhandled Exception Occurred", ex, null, true);
        }


        /// <summary>
        /// creates a file with infos
        /// </summary>
        /// <param name="ex">exception</param>
        /// <returns>filename</returns>
        public static string CreateZipFromException(Exception ex)
        {
            DateTime now = DateTime.Now;
            // The name is the local time down to milliseconds, joined by dashes, plus ".sent", so
            // two calls within the same millisecond produce the same name.
            string filename = now.ToString("yyyy-MM-dd-HH-mm-ss-fff") + ".sent";
            C1ZipFile zip = new C1ZipFile(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop), filename), true);
            zip.CompressionLevel = CompressionLevelEnum.BestCompression;
            //write text file

            string file = Path.GetTempFileName();
            // The writer is closed before the file is added to the archive, so its text is flushed
            // to disk first.
            StreamWriter streamWriter = new StreamWriter(file);
            streamWriter.WriteLine(Assembly.GetEntryAssembly().FullName);
            streamWriter.WriteLine(ex.ToCombinedString());
            streamWriter.Close();

            //write screenshot
            string screen = Path.GetTempFileName();
            Screenshot.SaveScrenshot(screen);

            //compress
            zip.Entries.Add(file, "details.txt");
            zip.Entries.Add(screen, "Screenshot.png");
            zip.Close();

            // Only the bare file name is returned, not the Desktop path where the archive was
            // written.
            return filename;

        }
    }
}
