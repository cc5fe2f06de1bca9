// Stand-in for ComponentOne C1.WPF.Excel (not served by any package registry): only the members src/ calls
// (C1XLBook, XLSheet, XLCell, XLStyle, XLFont and their collections), working on EPPlus 4.5.3.3 (.xlsx files).
using System.Collections.Generic;
using System.Linq;
using OfficeOpenXml;
using Stubs.C1Excel;

namespace C1.WPF.Excel
{
    public class C1XLBook
    {
        ExcelPackage package;

        public C1XLBook() { Open(XLEngine.NewPackage()); }

        void Open(ExcelPackage package)
        {
            this.package = package;
            Sheets = package.Workbook.Worksheets.Select(ws => new XLSheet(this, ws)).ToList();
        }

        public IReadOnlyList<XLSheet> Sheets { get; private set; }

        /// <summary>The workbook's font (the Normal style's).</summary>
        public XLFont DefaultFont
        {
            get
            {
                var font = package.Workbook.Styles.NamedStyles[0].Style.Font;
                return new XLFont(font.Name, font.Size) { Bold = font.Bold };
            }
        }

        public void Load(string fileName)
        {
            Open(XLEngine.Load(fileName));
        }

        public void Save(string fileName) { XLEngine.Save(package, fileName); }

        public static int PixelsToTwips(double pixels) { return (int)System.Math.Round(pixels * 15); }
    }

    public class XLSheet
    {
        readonly ExcelWorksheet Worksheet;
        internal XLSheet(C1XLBook book, ExcelWorksheet worksheet)
        {
            Book = book;
            Worksheet = worksheet;
            Rows = new XLRowCollection(worksheet);
            Columns = new XLColumnCollection(worksheet);
        }
        public C1XLBook Book { get; private set; }
        public string Name { get { return Worksheet.Name; } }
        public XLRowCollection Rows { get; private set; }
        public XLColumnCollection Columns { get; private set; }
        public XLCell this[int row, int col] { get { return new XLCell(XLEngine.Cell(Worksheet, row, col)); } }
    }

    public class XLCell
    {
        readonly ExcelRange cell;
        XLStyle style;
        internal XLCell(ExcelRange cell) { this.cell = cell; }

        public object Value { get { return XLEngine.GetValue(cell); } set { cell.Value = value; } }

        /// <summary>The cell's style, null when it has none; a style set here follows later changes to it.</summary>
        public XLStyle Style
        {
            get
            {
                var format = XLEngine.GetFormat(cell);
                if (style == null && format != null)
                    style = new XLStyle(null) { Format = format, Font = new XLFont(cell.Style.Font.Name, cell.Style.Font.Size) { Bold = cell.Style.Font.Bold } };
                return style;
            }
            set
            {
                style = value;
                if (value != null)
                    value.Attach(cell);
            }
        }
    }

    public class XLStyle
    {
        readonly List<ExcelRange> cells = new List<ExcelRange>();
        string format = "";
        XLFont font;

        public XLStyle(C1XLBook book) { }

        public string Format
        {
            get { return format; }
            set { format = value ?? ""; foreach (var c in cells) XLEngine.SetFormat(c, format); }
        }

        public XLFont Font
        {
            get { return font; }
            set { font = value; foreach (var c in cells) Apply(c); }
        }

        internal void Attach(ExcelRange cell)
        {
            cells.Add(cell);
            XLEngine.SetFormat(cell, format);
            Apply(cell);
        }

        void Apply(ExcelRange cell)
        {
            if (font != null)
                XLEngine.SetFont(cell, font.FontName, font.FontSize, font.Bold);
        }

        public static string FormatXLToDotNet(string format) { return XLEngine.FormatXLToDotNet(format); }
    }

    public class XLFont
    {
        public XLFont(string fontName, float fontSize) { FontName = fontName; FontSize = fontSize; }
        public string FontName { get; set; }
        public float FontSize { get; set; }
        public bool Bold { get; set; }
    }
}
