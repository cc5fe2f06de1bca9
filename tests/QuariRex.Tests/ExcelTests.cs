using System;
using System.IO;
using evdaro.Excel;
using OfficeOpenXml;
using Xunit;

namespace QuariRex.Tests
{
    public class ExcelTests
    {
        // A start list as the program reads it: bib, start time (a time-formatted cell), a decimal, a text.
        static string WriteStartList()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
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
        public void ReadsCellsAndSheetNamesThroughTheEpplusHelpers()
        {
            var file = WriteStartList();
            using (var package = new ExcelPackage(new FileInfo(file)))
            {
                var ws = package.Workbook.Worksheets["Starts"];
                Assert.Equal("0: Starts, 1: Other", ExcelHelper.GetSheetNames(package));
                Assert.Equal("12", ws.Cells[1, 1].GetString());
                Assert.Equal(12, ws.Cells[1, 1].GetInt());
                Assert.Equal(new DateTime(2024, 5, 1, 10, 30, 15), ws.Cells[1, 2].GetDate());
                Assert.Equal(3.25m, ws.Cells[1, 3].GetDecimal());
                // text that is no date gives the mark the start-times control tests for
                Assert.Equal(new DateTime(1900, 1, 1), ws.Cells[1, 4].GetDate());
            }
            File.Delete(file);
        }
    }
}
