/*
 * Shows a simple message through one call that picks its backend from the running Windows version:
 * a Task Dialog owned by the calling thread's active window when the code pack reports Vista,
 * otherwise the Windows Forms message box. The Buttons and Icons enums are what callers pass. Four
 * private switch helpers translate them into the matching type of whichever backend is used. The
 * ApiCodepack class supplies the version check and the GetActiveWindow import that Show relies on.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using MS.WindowsAPICodePack.Internal;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace evdaro.ApiCodepack
{
    public class ApiCodepack
    {
        #region Internal API
        /// <summary>
        /// Delegates to the code pack's version check, which Show reads on every call to choose the
        /// dialog kind.
        /// </summary>
        public static bool RunningOnVista
        {
            get { return CoreHelpers.RunningOnVista; }
        }

        public static bool RunningOnWin7
        {
            get { return CoreHelpers.RunningOnWin7; }
        }

        /// <summary>
        /// Win32 GetActiveWindow returns the active window attached to the calling thread's message
        /// queue, or a zero handle when there is none, so it only finds an owner when called from
        /// the UI thread.
        /// </summary>
        [DllImportAttribute("user32.dll", EntryPoint = "GetActiveWindow",
            CharSet = CharSet.Auto, ExactSpelling = true,
            CallingConvention = CallingConvention.Winapi
            )]
        public static extern IntPtr GetActiveWindow();
        #endregion
    }
    public class MessageBox
    {
        public enum Buttons
        {
            Ok,
            OkCancel,
            YesNo,
        }
        public enum Icons
        {
            None,
            Information,
            Warning,
            Error
        }

        /// <summary>
        /// Shortest overload: an empty caption, a single OK button and no icon.
        /// </summary>
        public static void Show(string text)
        {
            Show(text, "", "", MessageBox.Buttons.Ok, MessageBox.Icons.None);
        }
        public static void Show(string text, string caption, Buttons buttons, Icons icon)
        {
            Show(text, caption, "", buttons, icon);
        }
        /// <summary>
        /// A Buttons or Icons value outside the declared members makes the matching helper throw
        /// NotSupportedException before any dialog appears.
        /// </summary>
        public static void Show(string text, string caption, string footer, Buttons buttons, Icons icon)
        {
            if (ApiCodepack.RunningOnVista)
            {
                TaskDialog dialog = new TaskDialog();
                // Ties the dialog to whichever window is active on this thread at the moment of
                // the call.
                dialog.OwnerWindowHandle = ApiCodepack.GetActiveWindow();

                dialog.Caption = caption;
                dialog.Text = text;
                dialog.StandardButtons = GetTaskDialogButton(buttons);
                dialog.Icon = GetTaskDialogIcon(icon);

                dialog.Show();
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(text, caption, GetMessageBoxButton(buttons), GetMessageBoxIcon(icon));
            }
        }
        private static System.Windows.Forms.MessageBoxIcon GetMessageBoxIcon(Icons i)
        {
            switch (i)
            {
                case Icons.None:
                    return System.Windows.Forms.MessageBoxIcon.None;
                case Icons.Information:
                    // Windows Forms names the information icon Asterisk, and both MessageBoxIcon
                    // members share the same value.
                    return System.Windows.Forms.MessageBoxIcon.Asterisk;
                case Icons.Warning:
                    return System.Windows.Forms.MessageBoxIcon.Exclamation;
                case Icons.Error:
                    return System.Windows.Forms.MessageBoxIcon.Error;
                default:
                    throw new NotSupportedException();
            }
        }
        private static TaskDialogStandardIcon GetTaskDialogIcon(Icons i)
        {
            switch (i)
            {
                case Icons.None:
                    return TaskDialogStandardIcon.None;
                case Icons.Information:
                    return TaskDialogStandardIcon.Information;
                case Icons.Warning:
                    return TaskDialogStandardIcon.Warning;
                case Icons.Error:
                    return TaskDialogStandardIcon.Error;
                default:
                    throw new NotSupportedException();
            }
        }
        private static System.Windows.Forms.MessageBoxButtons GetMessageBoxButton(Buttons b)
        {
            switch (b)
            {
                case Buttons.Ok:
                    return System.Windows.Forms.MessageBoxButtons.OK;
                case Buttons.OkCancel:
                    return System.Windows.Forms.MessageBoxButtons.OKCancel;
                case Buttons.YesNo:
                    return System.Windows.Forms.MessageBoxButtons.YesNo;
                default:
                    throw new NotSupportedException();
            }
        }
        private static TaskDialogStandardButtons GetTaskDialogButton(Buttons b)
        {
            switch (b)
            {
                case Buttons.Ok:
                    return TaskDialogStandardButtons.Ok;
                case Buttons.OkCancel:
                    // TaskDialogStandardButtons is a flags enum, so multi-button sets are built by
                    // OR-ing single buttons; for example, Yes | No gives a two-button dialog.
                    return TaskDialogStandardButtons.Ok | TaskDialogStandardButtons.Cancel;
                case Buttons.YesNo:
                    return TaskDialogStandardButtons.Yes | TaskDialogStandardButtons.No;
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
