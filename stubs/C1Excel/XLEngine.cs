// Stand-in for ComponentOne C1 Excel (C1.C1Excel and C1.WPF.Excel), which no package registry serves:
// the shared part of both stand-ins. It does the work on the served package EPPlus 4.5.3.3 (.xlsx files);
// rows and columns count from 0 as in C1, from 1 in EPPlus.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using OfficeOpenXml;

namespace Stubs.C1Excel
{
    internal static class XLEngine
    {
        public static ExcelPackage NewPackage()
        {
            var package = new ExcelPackage();
            package.Workbook.Worksheets.Add("Sheet1");
            return package;
        }

        public static ExcelPackage Load(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
                return new ExcelPackage(stream);
        }

        public static void Save(ExcelPackage package, string fileName)
        {
            package.SaveAs(new FileInfo(fileName));
        }

        public static int RowCount(ExcelWorksheet ws) { return ws.Dimension == null ? 0 : ws.Dimension.End.Row; }
        public static int ColumnCount(ExcelWorksheet ws) { return ws.Dimension == null ? 0 : ws.Dimension.End.Column; }

        public static ExcelRange Cell(ExcelWorksheet ws, int row, int col) { return ws.Cells[row + 1, col + 1]; }

        /// <summary>The cell's value; a number in a date or time format comes as a DateTime, as C1 gives it.</summary>
        public static object GetValue(ExcelRange cell)
        {
            var value = cell.Value;
            if (value is double && IsDateFormat(cell.Style.Numberformat.Format))
                return DateTime.FromOADate((double)value);
            return value;
        }

        /// <summary>C1 measures column widths in twips; Excel in characters of 7 pixels plus 5 pixels padding.</summary>
        public static int GetWidth(ExcelWorksheet ws, int col)
        {
            return (int)Math.Round((ws.Column(col + 1).Width * 7 + 5) * 15);
        }

        public static void SetWidth(ExcelWorksheet ws, int col, int twips)
        {
            ws.Column(col + 1).Width = Math.Max(0, (twips / 15.0 - 5) / 7);
        }

        /// <summary>The number format of a styled cell ("" for General), null for a cell without a style of its own.</summary>
        public static string GetFormat(ExcelRange cell)
        {
            if (cell.StyleID == 0)
                return null;
            var format = cell.Style.Numberformat.Format;
            return format == "General" ? "" : format;
        }

        public static void SetFormat(ExcelRange cell, string format)
        {
            cell.Style.Numberformat.Format = string.IsNullOrEmpty(format) ? "General" : format;
        }

        public static void SetFont(ExcelRange cell, string name, float size, bool bold)
        {
            cell.Style.Font.Name = name;
            cell.Style.Font.Size = size;
            cell.Style.Font.Bold = bold;
        }

        static string Bare(string format)
        {
            return Regex.Replace(format ?? "", "\\[[^\\]]*\\]|\"[^\"]*\"|\\\\.", "");
        }

        public static bool IsDateFormat(string format)
        {
            var f = Bare(format).ToLowerInvariant();
            return f != "general" && f.IndexOfAny(new[] { 'y', 'd', 'h', 's' }) >= 0;
        }

        /// <summary>Excel number format to a .NET format string: date/time letters to .NET's, brackets dropped.</summary>
        public static string FormatXLToDotNet(string format)
        {
            if (string.IsNullOrEmpty(format) || format == "General" || format == "@")
                return "";
            var f = Regex.Replace(Regex.Replace(format, "\\[([hms]+)\\]", "$1", RegexOptions.IgnoreCase), "\\[[^\\]]*\\]", "");
            if (!IsDateFormat(f))
                return f;
            bool ampm = Regex.IsMatch(f, "AM/PM|A/P", RegexOptions.IgnoreCase);
            f = Regex.Replace(f, "AM/PM|A/P", "tt", RegexOptions.IgnoreCase);
            f = Regex.Replace(f, "(s+)\\.(0+)", m => m.Groups[1].Value.ToLowerInvariant() + "." + new string('f', m.Groups[2].Length), RegexOptions.IgnoreCase);
            // m is minutes right after hours or right before seconds, else month
            f = Regex.Replace(f, "m+", m => Regex.IsMatch(f.Substring(0, m.Index), "h+[^a-zA-Z0-9]*$", RegexOptions.IgnoreCase)
                || Regex.IsMatch(f.Substring(m.Index + m.Length), "^[^a-zA-Z0-9]*s", RegexOptions.IgnoreCase) ? m.Value : m.Value.ToUpperInvariant(), RegexOptions.IgnoreCase);
            f = Regex.Replace(f, "h+", m => ampm ? m.Value.ToLowerInvariant() : m.Value.ToUpperInvariant(), RegexOptions.IgnoreCase);
            f = Regex.Replace(f, "[yds]+", m => m.Value.ToLowerInvariant(), RegexOptions.IgnoreCase);
            return f;
        }
    }

    /// <summary>Rows, columns and column of a sheet, shared by both stand-ins.</summary>
    public class XLRowCollection
    {
        readonly ExcelWorksheet ws;
        internal XLRowCollection(ExcelWorksheet ws) { this.ws = ws; }
        public int Count { get { return XLEngine.RowCount(ws); } }
    }

    public class XLColumnCollection
    {
        readonly ExcelWorksheet ws;
        internal XLColumnCollection(ExcelWorksheet ws) { this.ws = ws; }
        public int Count { get { return XLEngine.ColumnCount(ws); } }
        public XLColumn this[int index] { get { return new XLColumn(ws, index); } }
    }

    public class XLColumn
    {
        readonly ExcelWorksheet ws;
        readonly int index;
        internal XLColumn(ExcelWorksheet ws, int index) { this.ws = ws; this.index = index; }
        /// <summary>Width in twips.</summary>
        public int Width { get { return XLEngine.GetWidth(ws, index); } set { XLEngine.SetWidth(ws, index, value); } }
    }

}
