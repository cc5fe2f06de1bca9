using System;
using System.Drawing;

namespace evdaro.Reports
{
    /// <summary>
    /// One value in a report row. When drawn, each unset style (null, or Color.Empty) falls back to
    /// the owning Column, and a null Font falls back to Settings.RowFont.
    /// </summary>
    public class Cell
    {

        #region Constructor
        /// <summary>
        /// Every constructor copies ScaleGlobal at creation, so changing ScaleGlobal later does not
        /// affect cells that already exist.
        /// </summary>
        public Cell(object text, FontStyle fontStyle, System.Drawing.StringAlignment alignment)
        {
            Text = text;
            FontStyle = fontStyle;
            Alignment = alignment;

            //If the global is set then it will be true.  If not
            //it will be decided by the developer
            Scale = Cell.ScaleGlobal;
        }

        /// <summary>
        /// Only this constructor attaches the cell to a row. A null parent throws here, after Text
        /// has already been set.
        /// </summary>
        public Cell(Row parent, object text)
        {
            Text = text;
            parent.Cells.Add(this);

            //If the global is set then it will be true.  If not
            //it will be decided by the developer
            Scale = Cell.ScaleGlobal;
        }

        public Cell(object text)
        {
            Text = text;

            //If the global is set then it will be true.  If not
            //it will be decided by the developer
            Scale = Cell.ScaleGlobal;
        }

        public Cell(object text, Color backgroundColor, Color foregroundColor)
        {
            Text = text;
            BackgroundColor = backgroundColor;
            ForegroundColor = foregroundColor;

            //If the global is set then it will be true.  If not
            //it will be decided by the developer
            Scale = Cell.ScaleGlobal;
        }

        public Cell(object text, FontStyle fontStyle)
        {
            Text = text;
            FontStyle = fontStyle;

            //If the global is set then it will be true.  If not
            //it will be decided by the developer
            Scale = Cell.ScaleGlobal;
        }

        public Cell(object text, Font font)
        {
            Text = text;
            Font = font;

            //If the global is set then it will be true.  If not
            //it will be decided by the developer
            Scale = Cell.ScaleGlobal;
        }

        public Cell(object text, FontStyle fontStyle, StringAlignment alignment, Color foregroundColor)
        {
            Text = text;
            FontStyle = fontStyle;
            Alignment = alignment;
            ForegroundColor = foregroundColor;

            //If the global is set then it will be true.  If not
            //it will be decided by the developer
            Scale = Cell.ScaleGlobal;
        }
        #endregion

        #region Properties
        public object Text = "";
        /// <summary>
        /// Color.Empty means "not set". Draw then uses the column colour, and if that is also Empty
        /// no background is filled.
        /// </summary>
        public Color BackgroundColor = Color.Empty;
        public bool Scale;
        public static bool ScaleGlobal;

        #region Style related
        public Nullable<System.Drawing.FontStyle> FontStyle;
        /// <summary>
        /// Color.Empty falls back to the column colour, and if both are Empty the text is drawn in
        /// black.
        /// </summary>
        public Color ForegroundColor = Color.Empty;
        public Font Font;
        public Nullable<System.Drawing.StringAlignment> Alignment;

        public override string ToString()
        {
            return Text.ToString();
        }
        #endregion

        #endregion

        #region Methods
        /// <summary>
        /// x and y are in millimetres. The cell box is column.WidthToUse wide and
        /// Settings.RowLineHeight high.
        /// </summary>
        internal void Draw(Report report, float x, float y, Column column)
        {
            StringAlignment alignment;
            if (Alignment.HasValue)
                alignment = (StringAlignment)Alignment;
            else
                alignment = column.Alignment;

            FontStyle fontStyle;
            if (FontStyle.HasValue)
                fontStyle = (FontStyle)FontStyle;
            else
                fontStyle = column.FontStyle;

            Color backgroundColor = BackgroundColor;
            if (backgroundColor == Color.Empty)
                backgroundColor = column.BackgroundColor;

            Color foregroundColor = ForegroundColor;
            if (foregroundColor == Color.Empty)
                foregroundColor = column.ForegroundColor;

            Font font = Font;
            if (font == null)
                font = report.Settings.RowFont;

            // A null Text is drawn as an empty string.
            string text = (Text != null ? Text.ToString() : "");

            //Adjust the font if scaling
            if (Scale)
                font = report.GetAdjustedFont(text, font, new SizeF(Report.mm2point(column.WidthToUse), Report.mm2point(report.Settings.RowLineHeight)));

            //Colors
            if (backgroundColor != Color.Empty)
                report.FillRectangle(backgroundColor, x, y, column.WidthToUse, report.Settings.RowLineHeight);

            //Text
            report.DrawString(
                text
                , font
                , foregroundColor == Color.Empty ? Color.Black : foregroundColor
                , alignment
                , x
                , y
                , column.WidthToUse
                , report.Settings.RowLineHeight
                , fontStyle
            );
        }

        /// <summary>
        /// One shared instance created on first use. Its fields are public, so changing it changes
        /// every place that uses Cell.Empty.
        /// </summary>
        static Cell _Empty;
        public static Cell Empty
        { 
            get
            {
                if (_Empty == null)
                    _Empty = new Cell("");
                return _Empty;
            }
        }
        #endregion
    }
}
