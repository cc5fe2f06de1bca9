using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using evdaro.Assorted;
using evdaro.ExceptionHandling;
using evdaro.UserInterface;
using Xunit;

namespace QuariRex.Tests
{
    public class ExceptionReportingTests
    {
        static Exception Thrown()
        {
            try { throw new InvalidOperationException("outer fault", new ArgumentException("inner cause")); }
            catch (Exception e) { return e; }
        }

        static Control Find(Control parent, string name) => parent.Controls.Find(name, true).Single();

        // Shows a modal dialog, lets inspect see the form that opened, then closes it.
        static void ShowAndClose(Action show, Action<Form> inspect)
        {
            Form seen = null;
            using (var timer = new Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    seen = Application.OpenForms.Cast<Form>().LastOrDefault();
                    if (seen == null) return;
                    timer.Stop();
                    try { inspect(seen); }
                    finally { seen.Close(); }
                };
                timer.Start();
                show();
            }
            Assert.NotNull(seen);
        }

        static string Texts(Control c) => c.Text + "|" + string.Concat(c.Controls.Cast<Control>().Select(Texts));

        [Fact]
        public void ExceptionDialogShowsMessageDetailsAndInnerException()
        {
            var ex = Thrown();
            using (var dialog = new ExceptionDialog("Crash", ex))
            {
                dialog.Show();
                Assert.Equal("Crash", dialog.Text);
                Assert.StartsWith("outer fault\r\n\r\nInvalidOperationException captured.", Find(dialog, "tbMessage").Text);
                Assert.Equal(ex.ToCombinedString(), Find(dialog, "tbDetail").Text);
                Assert.Equal("Copy", Find(dialog, "btnCopy").Text);
                var inner = (Button)Find(dialog, "btnGotoInner");
                Assert.True(inner.Enabled);
                inner.PerformClick();
                Assert.StartsWith("inner cause", Find(dialog, "tbMessage").Text);
                Assert.False(inner.Enabled);
                dialog.Close();
            }
        }

        [Fact]
        public void CreateZipFromExceptionWritesDetailsAndScreenshot()
        {
            var desktop = Path.Combine(Path.GetTempPath(), "qr-desktop-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(desktop);
            System.Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", desktop);
            try
            {
                var name = ExceptionHandler.CreateZipFromException(Thrown());
                Assert.EndsWith(".sent", name);
                using (var zip = ZipFile.OpenRead(Path.Combine(desktop, name)))
                {
                    Assert.Equal(new[] { "details.txt", "Screenshot.png" }, zip.Entries.Select(e => e.FullName));
                    using (var details = new StreamReader(zip.GetEntry("details.txt").Open()))
                        Assert.Contains("outer fault [Exception Type: InvalidOperationException]", details.ReadToEnd());
                    using (var png = zip.GetEntry("Screenshot.png").Open())
                    using (var image = System.Drawing.Image.FromStream(png))
                        Assert.Equal(Screen.PrimaryScreen.Bounds.Size, image.Size);
                }
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", null);
                Directory.Delete(desktop, true);
            }
        }

        [Fact]
        public void CodepackMessageBoxAndVistaHandlerShowTheirDialogs()
        {
            Assert.False(evdaro.ApiCodepack.ApiCodepack.RunningOnVista);
            string texts = null;
            ShowAndClose(() => evdaro.ApiCodepack.MessageBox.Show("Disk full", "Backup", evdaro.ApiCodepack.MessageBox.Buttons.OkCancel, evdaro.ApiCodepack.MessageBox.Icons.Warning),
                form => texts = Texts(form));
            Assert.Equal("Backup|OK|Cancel|", texts);

            ExceptionHandlerVista.ShowException(Thrown(), false);
            var dialog = Application.OpenForms.OfType<ExceptionDialog>().Single();
            Assert.StartsWith("outer fault", Find(dialog, "tbMessage").Text);
            dialog.Close();
        }

        [Fact]
        public void AboutScreenShowsNameVersionAndLicences()
        {
            var entry = Assembly.GetEntryAssembly().GetName();
            Assert.Equal(entry.Version.ToString(), AboutScreenDALDEMEX.GetDaldemexVersionInfo());
            ShowAndClose(() => new AboutScreenDALDEMEX("QuariRex", "support@example.org", "EPPlus (LGPL)").ShowDialog(), form =>
            {
                Assert.Equal("QuariRex", ((FormHeader)Find(form, "header")).Title);
                Assert.Equal("Version: " + typeof(ExceptionReportingTests).Assembly.GetName().Version, Find(form, "labelVersion").Text);
                Assert.Equal("EPPlus (LGPL)", Find(form, "editorLicenses").Text);
                Assert.Equal("support@example.org", Find(form, "linkMail").Text);
            });
            ShowAndClose(() => new AssemblyInformation().ShowDialog(),
                form =>
                {
                    var item = All(form).OfType<ListView>().Single().Items[0];
                    Assert.Equal(entry.Name, item.Text);
                    Assert.Equal(Assembly.GetEntryAssembly().Location, item.SubItems[3].Text);
                });
        }

        static System.Collections.Generic.IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
    }
}
