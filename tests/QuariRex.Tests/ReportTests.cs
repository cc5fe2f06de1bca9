using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using evdaro.Reports;
using Xunit;

namespace QuariRex.Tests
{
    public class ReportTests
    {
        static string PdfText(string path)
        {
            // Needs pdftotext on the PATH. "-layout" keeps the columns on one line and "-" writes
            // to standard output.
            var p = Process.Start(new ProcessStartInfo("pdftotext", "-layout \"" + path + "\" -") { RedirectStandardOutput = true, UseShellExecute = false });
            // Output is read before WaitForExit so a full pipe cannot block the child.
            string text = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return text;
        }

        [Fact]
        public void ListReportOverSeveralPagesHoldsRowsHeadersAndFooters()
        {
            var report = new Report(new ListSettingsBase());
            new ColumnHeaderRow(report,
                new Column("Name", 60, true, StringAlignment.Near, FontStyle.Regular, Color.Empty, Color.Empty),
                new Column("Time", 30, false, StringAlignment.Far, FontStyle.Regular, Color.Empty, Color.Empty));
            new GroupRow(report, "Group A");
            new Group2Row(report, "Heat 1");
            for (int i = 1; i <= 80; i++)
            {
                // The time cell for i = 13 is "1:03.5".
                var row = new SingleRow(report, new Cell("Runner " + i), new Cell("1:0" + i % 10 + ".5"));
                // A SingleRow whose parent is a row is a sub-row of row 40.
                if (i == 40)
                    new SingleRow(row, new Cell("Protest " + i));
            }
            string file = Path.GetTempFileName();
            report.PrintPdf(file, false);
            string text = PdfText(file);
            File.Delete(file);

            // The trailing space stops "Runner 1" from matching "Runner 10".
            for (int i = 1; i <= 80; i++)
                Assert.Contains("Runner " + i + " ", text);
            Assert.Contains("Protest 40", text);
            Assert.Contains("Group A", text);
            Assert.Contains("Heat 1", text);
            // pdftotext ends every page with a form feed, so the number of pieces minus one is the
            // page count.
            int pages = text.Split('\f').Length - 1;
            Assert.True(pages > 1);
            // The column header is repeated once per page; \b keeps longer words from matching.
            Assert.Equal(pages, Regex.Matches(text, @"\bName\b").Count);
            for (int p = 1; p <= pages; p++)
                Assert.Contains("Page " + p + " of " + pages, text);
            Assert.Contains(DateTime.Now.ToShortDateString(), text);
        }

        static Report OneColumnReport()
        {
            var report = new Report(new ListSettingsBase());
            new ColumnHeaderRow(report, new Column("Name", 60, true, StringAlignment.Near, FontStyle.Regular, Color.Empty, Color.Empty));
            return report;
        }

        [Fact]
        public void SubRowThatNeedsANewPageIsDrawnOnIt()
        {
            var report = OneColumnReport();
            var row = new SingleRow(report, new Cell("Runner 1"));
            new SingleRow(row, new Cell("Protest 1")).RequiresPageBreakBefore = true;
            string file = Path.GetTempFileName();
            report.PrintPdf(file, false);
            string[] pages = PdfText(file).Split('\f');
            File.Delete(file);

            Assert.Contains("Runner 1", pages[0]);
            Assert.DoesNotContain("Protest 1", pages[0]);
            Assert.Contains("Protest 1", pages[1]);
        }

        [Fact]
        public void CellIsDrawnInItsForegroundColour()
        {
            var report = OneColumnReport();
            new SingleRow(report, new Cell("RUNNER ONE", FontStyle.Bold, StringAlignment.Near, Color.Red));
            string file = Path.GetTempFileName();
            report.PrintPdf(file, false);
            // With -singlefile, pdftoppm writes to the given prefix plus ".ppm", with no page
            // number.
            Process.Start(new ProcessStartInfo("pdftoppm", "-r 72 -singlefile \"" + file + "\" \"" + file + "\"") { UseShellExecute = false }).WaitForExit();
            byte[] ppm = File.ReadAllBytes(file + ".ppm");
            File.Delete(file);
            File.Delete(file + ".ppm");

            // Pixel data is a multiple of three bytes, so starting at Length % 3 keeps i on a
            // pixel boundary. The ASCII header bytes before the pixels stay below 200.
            bool red = false;
            for (int i = ppm.Length % 3; i < ppm.Length; i += 3) // P6 pixels are the last bytes, three each
                red |= ppm[i] > 200 && ppm[i + 1] < 80 && ppm[i + 2] < 80;
            Assert.True(red);
        }

        [Fact]
        public void PrintoutFillsHeaderColumnsAndFooterPlaceholders()
        {
            // "<br />" splits the header column into two lines.
            var settings = new evdaro.Printouts.BasicStyle.BasicSettings
            {
                HeaderLine1 = "Club Championship",
                HeaderColumn1 = "Venue<br />Pool",
                FooterBottomMiddle = "{fulldate}",
            };
            var printout = new evdaro.Printouts.Report();
            printout.Prepare(settings);
            RectangleF free = printout.Print(1);
            Assert.True(free.Height > 0);
            var oneLine = new evdaro.Printouts.Report();
            oneLine.Prepare(new evdaro.Printouts.BasicStyle.BasicSettings { HeaderLine1 = "Club Championship", HeaderColumn1 = "Venue" });
            Assert.Equal(oneLine.Print(1).Top, free.Top); // a header column is HeaderColumnHeight high, whatever its lines
            printout.Print(2);
            string file = Path.GetTempFileName();
            printout.Finish(file, false);
            string text = PdfText(file);
            File.Delete(file);

            Assert.Contains("Club Championship", text);
            Assert.Contains("Venue", text);
            Assert.Contains("Pool", text);
            Assert.Contains("Page 1 of 2", text);
            Assert.Contains("Page 2 of 2", text);
            Assert.Contains(DateTime.Now.ToLongDateString(), text);
            // No placeholder braces are left unreplaced.
            Assert.DoesNotContain("{", text);
        }
    }
}
