using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using evdaro.Assorted;
using evdaro.Printouts;
using evdaro.UserInterface;
using Xunit;

namespace QuariRex.Tests
{
    public class AssortedTests
    {
        [Fact]
        public void StringExtensionsTrimFormatCleanCompareParseShuffle()
        {
            // Right alignment keeps the last characters: "abcdef" cut to 3 gives "def".
            Assert.Equal("def", "abcdef".Trim(3, StringExtensions.enumAlignment.Right));
            // Shorter input is padded with spaces up to the width, so "ab" to 4 gives "ab" plus
            // two spaces.
            Assert.Equal("ab  ", "ab".Trim(4));
            // Centering "ab" in 5 leaves 3 pad characters: one goes left and two go right.
            Assert.Equal("*ab**", "ab".Trim(5, StringExtensions.enumAlignment.Center, "*"));
            Assert.Equal("1-x", "%a%-%b%".Format(new KeyValuePair<string, object>("a", 1), new KeyValuePair<string, object>("b", "x")));
            Assert.Equal("1+2", "{0}+{1}".Format(1, 2));
            // A bad placeholder does not throw; the template comes back with an error marker.
            Assert.Equal("{1} - (Error in String.Format)", "{1}".Format(1));
            // Umlauts become two letters (ü to ue), other accents are dropped and ß becomes ss.
            Assert.Equal("Mueller-Ebene ss", "Müller-Ébène ß".RemoveSpecialCharacters());
            // A swap of neighbours counts as one edit here, where plain Levenshtein would count
            // two.
            Assert.Equal(1, "ca".CalculateDamerauLevenshteinDistanceTo("ac"));
            Assert.Equal(3, "kitten".CalculateDamerauLevenshteinDistanceTo("sitting"));
            StringExtensions.ParseLastnameFirstname("Muster,Max", out var last, out var first);
            Assert.Equal(("Muster", "Max"), (last, first));
            StringExtensions.ParseFirstnameLastname("Max Muster", out first, out last);
            Assert.Equal(("Max", "Muster"), (first, last));
            StringExtensions.ParseLastnameFirstnameWithComma("Brönnimann, Renée", out first, out last);
            Assert.Equal(("Brönnimann", "Renée"), (last, first));
            // The order is random, so the test sorts the result back to check that no character
            // was lost or added.
            Assert.Equal("abcdefgh", new string("abcdefgh".Shuffle().OrderBy(c => c).ToArray()));
            Assert.Equal("", "".Shuffle());
            // Replace writes from the index onwards and may grow the string: "a" plus "XYZ".
            Assert.Equal("aXYZ", "abc".Replace(1, "XYZ"));
        }

        [Fact]
        public void NamedStopwatchesReportTheirTimeAndFinish()
        {
            evdaro.Assorted.Stopwatch.Start("t");
            Assert.True(evdaro.Assorted.Stopwatch.Elapsed("t") >= 0);
            // %1 is replaced by the seconds with three decimals and a "sec" suffix.
            Assert.Matches(@"^took \d+\.\d{3}sec$", evdaro.Assorted.Stopwatch.GetElapsedTime("took %1", "t"));
            Assert.Matches(@"^done \d+\.\d{3}sec$", evdaro.Assorted.Stopwatch.GetFinishTime("done %1", "t"));
            // Finishing removes the name, so a second finish gives "" and Elapsed gives 0.
            Assert.Equal("", evdaro.Assorted.Stopwatch.GetFinishTime("done %1", "t"));
            Assert.Equal(0, evdaro.Assorted.Stopwatch.Elapsed("t"));
        }

        [Fact]
        public void ListTableAgeAndHash()
        {
            var list = new ConcurrentList<int> { 1, 3 };
            list.Insert(1, 2);
            // Remove takes the value 1, not index 1. {1,2,3} becomes {2,3}.
            list.Remove(1);
            Assert.Equal(new[] { 2, 3 }, list.ToArray());
            // Adding while enumerating does not throw, and the loop sees only the two items
            // present when it started.
            foreach (var i in list)
                list.Add(i);
            Assert.Equal(new[] { 2, 3, 2, 3 }, list.ToArray());

            var table = new DataTable();
            table.Columns.AddNullable("n", typeof(int));
            table.Rows.Add(DBNull.Value);
            Assert.True(table.Columns["n"].AllowDBNull);

            var birthday = new DateTime(2000, 5, 10);
            // One day before the birthday the age is still 19.
            Assert.Equal(19, birthday.GetAge(new DateTime(2020, 5, 9)));
            Assert.Equal(20, birthday.GetAge(new DateTime(2020, 5, 10)));
            // A date before birth gives 0, not a negative age.
            Assert.Equal(0, birthday.GetAge(new DateTime(1999, 1, 1)));

            // GetFNV is not public, so it is reached by reflection.
            var fnv = typeof(Events).Assembly.GetType("evdaro.Assorted.StringHash").GetMethod("GetFNV", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.Equal(0xe40c292cu, fnv.Invoke(null, new object[] { "a" }));
        }

        class Marshaller : ISynchronizeInvoke
        {
            public int Invoked;
            /// <summary>
            /// Always true, so every call that is given this synchronizer has to go through Invoke.
            /// </summary>
            public bool InvokeRequired => true;
            public IAsyncResult BeginInvoke(Delegate method, object[] args) => throw new NotSupportedException();
            public object EndInvoke(IAsyncResult result) => throw new NotSupportedException();
            public object Invoke(Delegate method, object[] args) { Invoked++; return method.DynamicInvoke(args); }
        }

        [Fact]
        public void OnEventRaisesThroughTheSynchronizer()
        {
            var seen = new List<object>();
            EventHandler<EventArgs> handler = (s, e) => seen.Add(s);
            var marshaller = new Marshaller();
            Events.OnEvent(handler, "direct", EventArgs.Empty);
            Events.OnEvent(handler, "marshalled", EventArgs.Empty, marshaller);
            Events.OnEvent((EventHandler<EventArgs>)null, "none", EventArgs.Empty, marshaller);
            Assert.Equal(new object[] { "direct", "marshalled" }, seen);
            // Only the marshalled call counts; a null handler never reaches the synchronizer.
            Assert.Equal(1, marshaller.Invoked);
        }

        [Fact]
        public void CombinedStringListsInnerExceptionsAndStackTrace()
        {
            Exception ex;
            try { throw new InvalidOperationException("outer", new ArgumentException("inner")); }
            catch (Exception e) { ex = e; }
            var nl = System.Environment.NewLine;
            // Outer message first, then each inner one on its own line, each with its type name.
            Assert.Equal("outer [Exception Type: InvalidOperationException]" + nl + "inner [Exception Type: ArgumentException]", ex.ToCombinedString());
            // The stack trace is appended after a blank line.
            Assert.EndsWith(nl + nl + ex.StackTrace, ex.ToCombinedString(includeStackTrace: true));
            Assert.Equal("No Exception.", ((Exception)null).ToCombinedString());
        }

        [Fact]
        public void FormHeaderDrawsItsTitleBand()
        {
            using (var form = new Form { Text = "Window title", Width = 400, Height = 200 })
            {
                var header = new FormHeader { Title = "About", ForeColorTitle = Color.Black };
                form.Controls.Add(header);
                using (var bmp = new Bitmap(header.Width, header.Height))
                {
                    header.DrawToBitmap(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));
                    // The header keeps a fixed height of 40, whatever the size of the form.
                    Assert.Equal(40, header.Height);
                    Assert.Equal(Color.Silver.ToArgb(), bmp.GetPixel(bmp.Width / 2, header.Height - 2).ToArgb());
                    var dark = 0;
                    // Counting dark pixels in the title area checks that text was drawn without
                    // depending on exact glyph rendering.
                    for (int x = 20; x < 120; x++)
                        for (int y = 0; y < 36; y++)
                            if (bmp.GetPixel(x, y).GetBrightness() < 0.5f) dark++;
                    Assert.True(dark > 20, "title text drawn");
                }
            }
        }

        class Settings
        {
            [Editor(typeof(PathEditor), typeof(UITypeEditor))] public string Folder { get; set; }
            [Editor(typeof(ImageFileNameEditor), typeof(UITypeEditor))] public string Logo { get; set; }
        }

        [Fact]
        public void PathAndImageEditorsAreModalPropertyGridEditors()
        {
            var props = TypeDescriptor.GetProperties(typeof(Settings));
            Assert.IsType<PathEditor>(props["Folder"].GetEditor(typeof(UITypeEditor)));
            var editor = (UITypeEditor)props["Logo"].GetEditor(typeof(UITypeEditor));
            Assert.Equal(UITypeEditorEditStyle.Modal, editor.GetEditStyle(null));
        }

        [Fact]
        public void SerializableFontRoundTripsAndConverts()
        {
            var family = FontFamily.GenericSansSerif.Name;
            var font = new SerializableFont(new Font(family, 12, FontStyle.Bold)).ToFont();
            Assert.Equal((family, 12f, FontStyle.Bold), (font.FontFamily.Name, font.Size, font.Style));
            var sf = new SerializableFont { FontFamily = family, Size = 9, Style = FontStyle.Italic };
            Assert.Equal(family + ", 9, Italic", new SerializableFontConverter().ConvertTo(sf, typeof(string)));
        }

        [Fact]
        public void EnvironmentFileNamesHashesAndLinkerTimestamp()
        {
            // Surrounding blanks are trimmed and the slash becomes an underscore.
            Assert.Equal("x_y", " x/y ".ToSafeFilename());
            // Empty or blank input gets a fallback name instead of an empty one.
            Assert.Equal("noname", "".ToSafeFilename());
            Assert.Equal("M_llerA", evdaro.Assorted.Environment.GetSaveStringForDatabaseName("Müller/"));
            Assert.Equal("nonamedb", evdaro.Assorted.Environment.GetSaveStringForDatabaseName("  "));
            var file = System.IO.Path.GetTempFileName();
            try
            {
                System.IO.File.WriteAllText(file, "abc");
                // The well-known MD5 of "abc", written as lowercase hex.
                Assert.Equal("900150983cd24fb0d6963f7d28e17f72", evdaro.Assorted.Environment.BytesToString(evdaro.Assorted.Environment.GetMd5Hash(file)));
                var pe = new byte[2048];
                // Offset 60 of a PE file points to the PE header, here placed at 128.
                BitConverter.GetBytes(128).CopyTo(pe, 60);
                // The linker timestamp sits 8 bytes into that header (128 + 8 = 136). 86400
                // seconds after the Unix epoch is 1970-01-02 UTC.
                BitConverter.GetBytes(86400).CopyTo(pe, 136);
                System.IO.File.WriteAllBytes(file, pe);
                Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), evdaro.Assorted.Environment.GetLinkerTimestampUtc(file));
            }
            finally { System.IO.File.Delete(file); }
        }

        [Fact]
        public void ScreenshotOfTheScreenScaledAndSaved()
        {
            var screen = Screen.PrimaryScreen.Bounds.Size;
            using (var full = Screenshot.GetScreenshot())
                Assert.Equal(screen, full.Size);
            using (var small = Screenshot.GetScreenshot(new Size(100, 1000)))
                Assert.Equal(new Size(100, (int)(100f / screen.Width * screen.Height)), small.Size);
            var file = System.IO.Path.GetTempFileName();
            try
            {
                Screenshot.SaveScrenshot(file);
                using (var png = Image.FromFile(file))
                    Assert.Equal((System.Drawing.Imaging.ImageFormat.Png.Guid, screen), (png.RawFormat.Guid, png.Size));
            }
            finally { System.IO.File.Delete(file); }
        }
    }
}
