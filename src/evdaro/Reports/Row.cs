/*
 * Defines report rows: cells drawn under the columns of a column header, plus nested sub-rows.
 * Each constructor registers the new row with its report or its parent row, so creating a row also
 * adds it to the output. SingleRow.RenderRow draws the row's background and cells, then its
 * sub-rows, and starts a new page before any sub-row that needs one. It returns the y position
 * just below the last line drawn.
 */
using System.Collections.Generic;
using System.Drawing;

namespace evdaro.Reports
{
    public abstract class Row
    {
        #region Constructor
        public Row(Report report)
        {
            report.Rows.Add(this);
        }

        /// <summary>
        /// Cells are added before the row registers itself, so the report never holds this row with
        /// an empty cell list.
        /// </summary>
        public Row(Report report, params Cell[] cells)
        {
            this.Cells.AddRange(cells);
            report.Rows.Add(this);
        }

        /// <summary>
        /// A row built this way goes into the parent's SubRows and not into report.Rows, so it is
        /// drawn only when its parent renders.
        /// </summary>
        public Row(Row parent, params Cell[] cells)
        {
            this.Cells.AddRange(cells);
            parent.SubRows.Add(this);
        }
        #endregion

        #region Properties
        //Colors
        private Color _BackgroundColor = Color.Empty;
        public Color BackgroundColor
        {
            get { return _BackgroundColor; }
            set { _BackgroundColor = value; }
        }

        public bool RequiresPageBreakBefore;
        #endregion

        #region Fields
        public List<Cell> Cells = new List<Cell>();
        public List<Row> SubRows = new List<Row>();
        private ColumnHeaderRow _ColumnHeader;
        public ColumnHeaderRow ColumnHeader
        {
            get { return _ColumnHeader; }
            set { _ColumnHeader = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// FontStyle is set to Regular and not cleared to null, so Cell.Draw uses Regular and no
        /// longer falls back to the column's FontStyle. Alignment is left unchanged.
        /// </summary>
        public void DisableStyles()
        {
            foreach (Cell cell in Cells)
            {
                cell.BackgroundColor = Color.Empty;
                cell.Font = null;
                cell.FontStyle = System.Drawing.FontStyle.Regular;
                cell.ForegroundColor = Color.Empty;
            }
        }

        internal abstract float RenderRow(Report report, float y);
        internal abstract bool RowTooTallForPage(Report report, float y);
        #endregion
    }

    public class SingleRow : Row
    {
        public SingleRow(Report report, params Cell[] cells):base(report,cells)
        {
        }

        public SingleRow(Row parent, params Cell[] cells)
            : base(parent, cells)
        {
        }

        internal override float RenderRow(Report report, float y)
        {
            ColumnHeaderRow colHeader = ColumnHeader;
            // Rows without their own header are laid out against the report's first column header.
            if (colHeader == null)
                colHeader = report.ColumnHeaders[0];

            float x = report.Settings.MarginLeft;
            float width = report.PrintableAreaRows.Width;
            float height = report.Settings.RowLineHeight;

            //Background color
            if(BackgroundColor.IsEmpty)
            {
                //Alternating backcolor
                if (report.CurrentRowInGroup % 2 == 1)
                    report.FillRectangle(Color.WhiteSmoke, x, y, width, height);
            }
            else
                report.FillRectangle(BackgroundColor, x, y, width, height);

            //Draw cells
            int colIndex = 0;
            // Cells beyond the header's column count are skipped, but colIndex still advances so
            // each remaining cell keeps its position.
            foreach (Cell cell in Cells)
            {
                if (colHeader.Columns.Count > colIndex)
                {
                    Column col = colHeader.Columns[colIndex];
                    cell.Draw(report, x, y, col);

                    //Move along for the next column
                    x += col.Width + (col.Width > 0 ? report.SpaceX : 0);
                }
                colIndex++;
            }

            y += height;

            //SubRows
            foreach (Row row in SubRows)
            {
                if (report.PrintableAreaRows == RectangleF.Empty
                    || row.RowTooTallForPage(report, y)
                    || row.RequiresPageBreakBefore)
                {
                    report.PrintableAreaRows = report.DrawHeadersAndAdjustPrintableArea();
                    y = report.PrintableAreaRows.Top;
                }
                y = row.RenderRow(report, y);
            }

            return y;
        }

        internal override bool RowTooTallForPage(Report report, float y)
        {
            float lineHeight = report.Settings.RowLineHeight;
            int lineCount = 1 + this.SubRows.Count;
            // Checks room for the row itself, each direct sub-row and one extra line. Example:
            // RowLineHeight 4 and 2 sub-rows give lineCount 3, so 16 units are needed; at y=270
            // with Bottom=285, 286 > 285 returns true. Sub-rows of sub-rows are not counted.
            return y + lineHeight * (lineCount + 1) > report.PrintableAreaRows.Bottom;
        }
    }
}
