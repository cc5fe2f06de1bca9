// Stand-in for the Windows API Code Pack (Microsoft.WindowsAPICodePack.Dialogs, MS.WindowsAPICodePack.Internal),
// which no package registry serves. Only the members the program calls (ExceptionHandlerVista, ApiCodepack.MessageBox).
// TaskDialog shows its caption, icon, instruction, text, expandable details, command links and standard buttons
// in a WinForms dialog; CoreHelpers tells whether Windows Vista / Windows 7 or later is running.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace MS.WindowsAPICodePack.Internal
{
    public static class CoreHelpers
    {
        public static bool RunningOnVista =>
            System.Environment.OSVersion.Platform == PlatformID.Win32NT && System.Environment.OSVersion.Version.Major >= 6;

        public static bool RunningOnWin7 =>
            System.Environment.OSVersion.Platform == PlatformID.Win32NT && System.Environment.OSVersion.Version >= new Version(6, 1);
    }
}

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum TaskDialogStandardIcon { None, Warning, Error, Information, Shield }

    [Flags]
    public enum TaskDialogStandardButtons { None = 0, Ok = 1, Yes = 2, No = 4, Cancel = 8, Retry = 16, Close = 32 }

    public enum TaskDialogExpandedDetailsLocation { Hide, ExpandContent, ExpandFooter }

    public abstract class TaskDialogControl
    {
        protected TaskDialogControl(string name) { Name = name; }
        public string Name { get; }
    }

    public class TaskDialogCommandLink : TaskDialogControl
    {
        public TaskDialogCommandLink(string name, string text) : base(name) { Text = text; }
        public string Text { get; set; }
        public bool Default { get; set; }
        public event EventHandler Click;
        internal void RaiseClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class TaskDialog : IDisposable
    {
        private Form form;

        public string Caption { get; set; }
        public string InstructionText { get; set; }
        public string Text { get; set; }
        public bool Cancelable { get; set; }
        public TaskDialogStandardIcon Icon { get; set; }
        public TaskDialogStandardButtons StandardButtons { get; set; }
        public string DetailsExpandedLabel { get; set; }
        public string DetailsCollapsedLabel { get; set; }
        public string DetailsExpandedText { get; set; }
        public TaskDialogExpandedDetailsLocation ExpansionMode { get; set; }
        public IntPtr OwnerWindowHandle { get; set; }
        public Collection<TaskDialogControl> Controls { get; } = new Collection<TaskDialogControl>();

        public void Show()
        {
            using (form = new Form { Text = Caption, FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false,
                       ControlBox = Cancelable, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, StartPosition = FormStartPosition.CenterScreen })
            {
                var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };
                form.Controls.Add(panel);
                var icon = Icon == TaskDialogStandardIcon.Error ? SystemIcons.Error : Icon == TaskDialogStandardIcon.Warning ? SystemIcons.Warning
                    : Icon == TaskDialogStandardIcon.Information ? SystemIcons.Information : Icon == TaskDialogStandardIcon.Shield ? SystemIcons.Shield : null;
                if (icon != null)
                    panel.Controls.Add(new PictureBox { Image = icon.ToBitmap(), SizeMode = PictureBoxSizeMode.AutoSize });
                if (!string.IsNullOrEmpty(InstructionText))
                    panel.Controls.Add(new Label { Text = InstructionText, AutoSize = true, MaximumSize = new Size(450, 0), Font = new Font(form.Font.FontFamily, 11, FontStyle.Bold) });
                panel.Controls.Add(new Label { Text = Text, AutoSize = true, MaximumSize = new Size(450, 0) });
                foreach (var control in Controls)
                {
                    if (!(control is TaskDialogCommandLink link))
                        continue;
                    var button = new Button { Name = link.Name, Text = link.Text, AutoSize = true, MinimumSize = new Size(300, 0), TextAlign = ContentAlignment.MiddleLeft };
                    button.Click += (s, e) => link.RaiseClick();
                    panel.Controls.Add(button);
                    if (link.Default)
                        form.AcceptButton = button;
                }
                if (!string.IsNullOrEmpty(DetailsExpandedText) && ExpansionMode != TaskDialogExpandedDetailsLocation.Hide)
                {
                    var toggle = new Button { Text = DetailsCollapsedLabel ?? "Show Details", AutoSize = true };
                    var details = new TextBox { Text = DetailsExpandedText, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Size = new Size(450, 150), Visible = false };
                    toggle.Click += (s, e) =>
                    {
                        details.Visible = !details.Visible;
                        toggle.Text = details.Visible ? DetailsExpandedLabel ?? "Hide Details" : DetailsCollapsedLabel ?? "Show Details";
                    };
                    panel.Controls.Add(toggle);
                    panel.Controls.Add(details);
                }
                var buttons = StandardButtons == TaskDialogStandardButtons.None && Controls.Count == 0 ? TaskDialogStandardButtons.Ok : StandardButtons;
                var row = new FlowLayoutPanel { AutoSize = true };
                foreach (TaskDialogStandardButtons b in Enum.GetValues(typeof(TaskDialogStandardButtons)))
                    if (b != TaskDialogStandardButtons.None && buttons.HasFlag(b))
                        row.Controls.Add(new Button { Text = b.ToString(), DialogResult = b == TaskDialogStandardButtons.Cancel || b == TaskDialogStandardButtons.Close ? DialogResult.Cancel : DialogResult.OK });
                panel.Controls.Add(row);
                if (OwnerWindowHandle != IntPtr.Zero)
                    form.ShowDialog(new Owner(OwnerWindowHandle));
                else
                    form.ShowDialog();
            }
            form = null;
        }

        public void Close()
        {
            form?.Close();
        }

        public void Dispose()
        {
            Close();
        }

        private class Owner : IWin32Window
        {
            public Owner(IntPtr handle) { Handle = handle; }
            public IntPtr Handle { get; }
        }
    }
}
