/*
 * Shows unhandled AppDomain exceptions in a Windows API Code Pack task dialog when ApiCodepack
 * reports Vista. Otherwise, or when the task dialog cannot be shown, it uses the ExceptionDialog
 * form. The exception and whichever dialog was opened are kept in static fields, so the
 * command-link handlers can close the dialog and, for Save, zip the exception through
 * ExceptionHandler.CreateZipFromException. When the runtime reports the exception as terminating,
 * the process exits with code 0 once the dialog call returns.
 */
using System;
using System.Windows.Forms;
using evdaro.Assorted;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace evdaro.ExceptionHandling
{
    /// <summary>
    /// Exception Handling für Vista
    /// </summary>
    public class ExceptionHandlerVista
    {
        private static Exception exception;
        private static Form dialog;
        private static TaskDialog taskDialog;

        /// <summary>
        /// Support for Exception Handling
        /// </summary>
        public static void Attach()
        {
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionEventHandler;
        }

        /// <summary>
        /// Ending Support for Exception Handling
        /// </summary>
        public static void Detach()
        {
            AppDomain.CurrentDomain.UnhandledException -= UnhandledExceptionEventHandler;
        }

        private static void UnhandledExceptionEventHandler(object sender, UnhandledExceptionEventArgs args)
        {
            ShowException(args.ExceptionObject as Exception, args.IsTerminating);
        }

        /// <summary>
        /// Shows the occurred exception
        /// </summary>
        /// <param name="ex">Occured Exception</param>
        /// <param name="isTerminating">is .net terminating</param>
        public static void ShowException(Exception ex, bool isTerminating)
        {
            exception = ex;
            if (ApiCodepack.ApiCodepack.RunningOnVista)
                showNetTaskDialog(ex, isTerminating);
            else
                showNativeTaskDialog(ex, isTerminating);

            // Exit runs only after the dialog call returns; in the terminating case the form is
            // shown modally, so the user sees it before the process ends.
            if (isTerminating)
            {
                System.Environment.Exit(0);
            }
        }

        private static void showNetTaskDialog(Exception ex, bool isTerminating)
        {
            var tsk = new TaskDialog();
            tsk.Caption = "Exception occurred";
            tsk.Cancelable = true;
            tsk.Icon = TaskDialogStandardIcon.Error;
            tsk.InstructionText = "An Exception has occurred";
            tsk.Text = ex.Message;
            tsk.DetailsExpandedLabel = "Hide Details";
            tsk.DetailsCollapsedLabel = "Show Details";
            tsk.DetailsExpandedText = ex.ToCombinedString();
            tsk.ExpansionMode = TaskDialogExpandedDetailsLocation.ExpandFooter;
            // Both links read "Save Application ..." when terminating and "Close Application ..."
            // otherwise; only the label text changes, not what the link does.
            var saveLink = new TaskDialogCommandLink("Save", (isTerminating ? "Save" : "Close") + " Application and save details");
            saveLink.Click += (o, e) => saveException();
            saveLink.Default = true;
            tsk.Controls.Add(saveLink);
            var cancelLink = new TaskDialogCommandLink("Cancel", (isTerminating ? "Save" : "Close") + " Application without saving details");
            cancelLink.Click += (o, a) => cancel();
            tsk.Controls.Add(cancelLink);
            // Abort is offered only when not terminating, because in the terminating case
            // ShowException ends the process itself after the dialog.
            if (!isTerminating)
            {
                var abortLink = new TaskDialogCommandLink("Abort", "Close Application");
                abortLink.Click += (o, e) => Application.Exit();
                tsk.Controls.Add(abortLink);
            }

            if (isTerminating)
                tsk.OwnerWindowHandle = ApiCodepack.ApiCodepack.GetActiveWindow();
            // Stored so that cancel, reached from either link, can close this dialog.
            taskDialog = tsk;

            try
            {
                tsk.Show();
            }
            catch (Exception)
            {
                // Task Dialog not supported
                showNativeTaskDialog(ex, isTerminating);
            }
        }

        private static void showNativeTaskDialog(Exception ex, bool isTerminating)
        {
            var dialog = new evdaro.UserInterface.ExceptionDialog(ex);
            ExceptionHandlerVista.dialog = dialog;
            // Modal when terminating, so ShowException waits before exiting; modeless otherwise,
            // so the application keeps running.
            if (isTerminating)
                dialog.ShowDialog();
            else
                dialog.Show();
        }

        private static void saveException()
        {
            // The error dialog is closed first. The archive is then built from the exception
            // stored by ShowException, and the name shown is relative to the Desktop, where the
            // file was written.
            cancel();
            string filename = ExceptionHandler.CreateZipFromException(exception);
            new TaskDialog()
            {
                Caption = "File Saved",
                Text = "Exception Infos saved in " + filename + "\n\nThanks for your help!",
                Icon = TaskDialogStandardIcon.Information
            }.Show();
        }

        private static void cancel()
        {
            // Closes the stored task dialog if there is one, otherwise the ExceptionDialog form;
            // with neither set it does nothing.
            if (taskDialog != null)
                taskDialog.Close();
            else if (dialog != null)
                dialog.Close();
        }
    }
}
