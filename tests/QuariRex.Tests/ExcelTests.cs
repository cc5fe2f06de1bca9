using System;
using System.IO;
using C1.WPF.Excel;
using evdaro.Assorted;
using evdaro.Competition;
using evdaro.Excel;
using OfficeOpenXml;
using Xunit;
using C1Helper = evdaro.Assorted.ExcelHelper;

namespace QuariRex.Tests
{
    public class ExcelTests
    {
        static string NewFile() { return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx"); }

        // A start list as the program reads it: bib, start time (a time-formatted cell), a decimal, a text.
        static string WriteStartList()
        {
            var file = NewFile();
            using (var package = new ExcelPackage())
            {
                var ws = package.Workbook.Worksheets.Add("Starts");
                package.Workbook.Worksheets.Add("Other");
                ws.Cells[1, 1].Value = 12;
                ws.Cells[1, 2].Value = new DateTime(2024, 5, 1, 10, 30, 15);
                ws.Cells[1, 2].Style.Numberformat.Format = "hh:mm:ss";
                ws.Cells[1, 3].Value = 3.25;
                ws.Cells[1, 4].Value = "1:02.5";
                package.SaveAs(new FileInfo(file));
            }
            return file;
        }

        [Fact]
        public void ReadsCellsAndSheetNamesThroughTheC1AndTheEpplusHelpers()
        {
            var file = WriteStartList();
            var book = new C1XLBook();
            book.Load(file);
            var sheet = book.Sheets[0];
            Assert.Equal("0: Starts; 1: Other", C1Helper.GetSheetNames(book));
            Assert.Equal(1, sheet.Rows.Count);
            Assert.Equal("12", sheet[0, 0].GetString());
            Assert.Equal(12, sheet[0, 0].Value.GetInt());
            Assert.Equal(new DateTime(2024, 5, 1, 10, 30, 15), sheet[0, 1].Value.GetDate());
            Assert.Equal(3.25m, sheet[0, 2].GetDecimal());
            // text that is no date gives the mark the start-times control tests for
            Assert.Equal(new DateTime(1900, 1, 1), sheet[0, 3].GetDate());

            using (var package = new ExcelPackage(new FileInfo(file)))
            {
                var ws = package.Workbook.Worksheets["Starts"];
                Assert.Equal("0: Starts, 1: Other", evdaro.Excel.ExcelHelper.GetSheetNames(package));
                Assert.Equal("12", ws.Cells[1, 1].GetString());
                Assert.Equal(12, ws.Cells[1, 1].GetInt());
                Assert.Equal(new DateTime(2024, 5, 1, 10, 30, 15), ws.Cells[1, 2].GetDate());
                Assert.Equal(3.25m, ws.Cells[1, 3].GetDecimal());
                Assert.Equal(new DateTime(1900, 1, 1), ws.Cells[1, 4].GetDate());
            }
            File.Delete(file);
        }

        [Fact]
        public void WritesADaytimeAndAutoSizesTheColumns()
        {
            // as MemoryTimesControl saves the device memory: bib, a text, the start as an Excel daytime
            var file = NewFile();
            var book = new C1XLBook();
            var sheet = book.Sheets[0];
            sheet[0, 0].Value = 7;
            sheet[0, 1].Value = "10:30:15.2500 start time text";
            C1Helper.WriteDaytime(book, sheet[0, 2], new Time("10:30:15.25", true));
            C1Helper.AutoSizeColumns(sheet);
            book.Save(file);

            using (var package = new ExcelPackage(new FileInfo(file)))
            {
                var ws = package.Workbook.Worksheets[1];
                Assert.Equal(new TimeSpan(0, 10, 30, 15, 250).TotalDays, (double)ws.Cells[1, 3].Value, 9);
                Assert.Equal("[$-x-systime]h:mm:ss.00", ws.Cells[1, 3].Style.Numberformat.Format);
                Assert.True(ws.Column(2).Width > 2 * ws.Column(1).Width);
                Assert.True(ws.Column(1).Width < ws.DefaultColWidth);
            }
            File.Delete(file);
        }
    }
}
