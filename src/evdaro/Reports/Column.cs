using System;
using System.Drawing;

namespace evdaro.Reports
{
    /// <summary>
    /// A single column of the released report
    /// </summary>
    public class Column
    {
        /// <summary>
        /// The caption to use in the column header
        /// </summary>
        public string Caption;

        /// <summary>
        /// Text alignment to use in column
        /// </summary>
        public StringAlignment Alignment;

        /// <summary>
        /// The font style to use in column header row
        /// </summary>
        public FontStyle FontStyle;

        /// <summary>
        /// The background color for the column header row
        /// <para>Note that on some systems the printer will print the background color at 10% when printing to a black and white printer</para>
        /// </summary>
        public Color BackgroundColor;

        /// <summary>
        /// The text color for the column header row
        /// </summary>
        public Color ForegroundColor;

        /// <summary>
        /// The width of the column
        /// </summary>
        public float Width;

        private float orgWidth; //If width adjust columns then orgWidth is the width specified
        
        /// <summary>
        /// If true then Width may be adjusted if it is less than 100% of page width.
        /// The available width is divided between all the columns in the row that have this flag set to true.
        /// </summary>
        public bool AllowWidthAdjust;

        /// <summary>
        /// Create a new column that is not added to any ColumnHeaderRow
        /// </summary>
        public Column(string caption, float width, bool allowWidthAdjust, StringAlignment alignment, FontStyle style, Color backgroundColor, Color foregroundColor)
            : this(null, caption, width, allowWidthAdjust, alignment, style, backgroundColor, foregroundColor)
        {
        }

        /// <summary>
        /// Create a new column and automatically add it to the ColumnHeaderRow's Columns collection
        /// </summary>
        public Column(ColumnHeaderRow columnHeaderRow, string caption, float width, bool allowWidthAdjust, StringAlignment alignment, FontStyle style, Color backgroundColor, Color foregroundColor)
        {
            Caption = caption;
            Width = width;
            // Keeps the width given here so WidthToUse can still measure against it after Width
            // has been adjusted to fill the page.
            this.orgWidth = width;
            this.AllowWidthAdjust = allowWidthAdjust;
            Alignment = alignment;
            FontStyle = style;
            BackgroundColor = backgroundColor;
            ForegroundColor = foregroundColor;
            // With a null row the column stands alone. Otherwise it is appended to the end of that
            // row's Columns.
            if (columnHeaderRow != null) columnHeaderRow.Columns.Add(this);
        }

        /// <summary>
        /// Override ToString to show the Caption, Width, Alignment and FontStyle
        /// </summary>
        public override string ToString()
        {
            return Caption + " / " + Width.ToString() + " / " + Alignment.ToString() + " / " + FontStyle.ToString();
        }

        /// <summary>
        /// Returns the width of a column to use based on its alignment
        /// </summary>
        public float WidthToUse
        {
            get
            {
                switch (Alignment)
                {
                    case StringAlignment.Center:
                    case StringAlignment.Near:
                        return Width;
                    case StringAlignment.Far:
                        // Far-aligned columns take only half of any width added by adjustment. For
                        // example, orgWidth 100 and Width 140 give 120. With no adjustment this
                        // equals Width.
                        return ((Width - orgWidth) / 2) + orgWidth;
                    default:
                        // Only reachable if Alignment holds a value outside the three
                        // StringAlignment members.
                        throw new NotSupportedException();
                }
            }
        }

        internal void DrawColumn(Report report, float x, float y)
        {
            float height = report.Settings.RowLineHeight;
            report.DrawString(Caption, report.Settings.RowFont, Color.White, Alignment,
                x, y, WidthToUse, height, FontStyle.Bold);
        }

        /// <summary>
        /// Return a clone of this Column (it is not added to the report.ColumnHeaders collection)
        /// </summary>
        /// <param name="withCaption">If true then the caption is also cloned. Otherwise it's set to ""</param>
        public Column Clone(bool withCaption)
        {
            // The clone is built from the current Width, so its orgWidth is the already adjusted
            // width and its WidthToUse for Far equals Width. Passing no header row keeps the clone
            // out of every row.
            return new Column(withCaption ? Caption : "", Width, AllowWidthAdjust, Alignment, FontStyle, BackgroundColor, ForegroundColor);
        }
    }
}
