using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using evdaro.Logging;
using Xunit;

namespace QuariRex.Tests
{
    // LogEventArgs builds WPF brushes, so LogOccured is never raised here (no subscriber is added): the files are tested.
    public class LoggingTests
    {
        /// <summary>
        /// FileShare.ReadWrite lets the file be read while another handle still has it open for
        /// writing, as log.txt may be.
        /// </summary>
        static string Read(string file)
        {
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }

        [Fact]
        public void LogFileHoldsHeaderLinesAndExceptionsAndGoesOnAfterRestart()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "qrlog" + Guid.NewGuid().ToString("N"))).FullName;
            var log = new evdaro.Logging.Logging(dir, "run");
            log.Log(LogTypes.Warning, "Serial", "port lost");
            log.Log("send failed", "TCP", new Exception("outer", new InvalidOperationException("inner")));
            log.Restart();
            log.Log(LogTypes.Success, "after restart");
            log.Log("plain text");
            log.Close();

            // Restart goes on writing into the same file, so the fresh directory holds exactly one
            // file after two sessions.
            var file = Directory.GetFiles(dir).Single();
            // The file name is an eight-digit and a six-digit group, then the name passed to the
            // constructor and ".log".
            Assert.Matches(@"^\d{8}_\d{6}_run\.log$", Path.GetFileName(file));
            var text = Read(file);
            // Restart ends one session and opens the next in the same file, so each marker appears
            // twice.
            Assert.Equal(2, Regex.Matches(text, "== Logging started on ").Count);
            Assert.Contains("Assembly Name: ", text);
            Assert.Contains("Warning/Serial: port lost", text);
            Assert.Contains("Exception/TCP: send failed", text);
            // Inner exceptions are numbered from the outermost one at <0>.
            Assert.Contains("<0> outer", text);
            Assert.Contains("<1> inner", text);
            // Without a source the field after the slash stays empty.
            Assert.Contains("Success/: after restart", text);
            Assert.Contains("Information/: plain text", text);
            Assert.Equal(2, Regex.Matches(text, "== Logging ended on ").Count);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void DebugLogLinesReachLogTxt()
        {
            var line = "probe " + Guid.NewGuid();
            DebugLog.Write(line);
            Assert.Contains(line, Read("log.txt"));
        }

        [Fact]
        public void LogFormShowsPersistedLinesAndClearsThem()
        {
            var file = Path.GetTempFileName();
            File.WriteAllLines(file, new[] { "first line", "second line" });
            using (var form = new LogForm(new evdaro.Logging.Logging(), file))
            {
                form.Show();
                var list = form.Controls.OfType<ListBox>().Single();
                var toolStrip = form.Controls.OfType<ToolStrip>().Single();
                Assert.Equal("Log", form.Text);
                Assert.Equal(new object[] { "first line", "second line" }, list.Items.Cast<object>().ToArray());

                toolStrip.Items[0].PerformClick();
                Assert.Empty(list.Items);
                form.Close();
            }
            // Clearing the list also empties the file it was loaded from.
            Assert.Equal(0, new FileInfo(file).Length);
            File.Delete(file);
        }
    }
}
