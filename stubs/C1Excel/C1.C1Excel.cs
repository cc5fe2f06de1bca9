// Stand-in for ComponentOne C1.C1Excel, the WinForms Excel library (not served by any package registry):
// only the members src/ calls (C1XLBook, XLSheet, XLCell, XLStyle; fonts are System.Drawing fonts),
// working on EPPlus 4.5.3.3 (.xlsx files).
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using OfficeOpenXml;
using Stubs.C1Excel;

namespace C1.C1Excel
{
    public class C1XLBook
    {
        readonly ExcelPackage package = XLEngine.NewPackage();

        public C1XLBook() { Sheets = package.Workbook.Worksheets.Select(ws => new XLSheet(this, ws)).ToList(); }

        public IReadOnlyList<XLSheet> Sheets { get; private set; }

        /// <summary>The workbook's font (the Normal style's).</summary>
        public Font DefaultFont
        {
            get
            {
                var font = package.Workbook.Styles.NamedStyles[0].Style.Font;
                return new Font(font.Name, font.Size, font.Bold ? FontStyle.Bold : FontStyle.Regular);
            }
        }

        public void Save(string fileName) { XLEngine.Save(package, fileName); }
    }

    public class XLSheet
    {
        readonly ExcelWorksheet worksheet;
        internal XLSheet(C1XLBook book, ExcelWorksheet worksheet)
        {
            Book = book;
            this.worksheet = worksheet;
            Rows = new XLRowCollection(worksheet);
            Columns = new XLColumnCollection(worksheet);
        }
        public C1XLBook Book { get; private set; }
        public XLRowCollection Rows { get; private set; }
        public XLColumnCollection Columns { get; private set; }
        public XLCell this[int row, int col] { get { return new XLCell(XLEngine.Cell(worksheet, row, col)); } }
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
                    style = new XLStyle(null) { Format = format, Font = new Font(cell.Style.Font.Name, cell.Style.Font.Size, cell.Style.Font.Bold ? FontStyle.Bold : FontStyle.Regular) };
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
        Font font;

        public XLStyle(C1XLBook book) { }

        public string Format
        {
            get { return format; }
            set { format = value ?? ""; foreach (var c in cells) XLEngine.SetFormat(c, format); }
        }

        public Font Font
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
                XLEngine.SetFont(cell, font.Name, font.Size, font.Bold);
        }
    }
}
