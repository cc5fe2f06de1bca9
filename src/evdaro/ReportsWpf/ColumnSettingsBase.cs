/*
 * Holds the display settings for one column: caption, width text, visibility, alignment, trimming,
 * boldness, rotation and background color. The constructor sets the defaults, and GetWidth adjusts
 * a width string to the current culture's decimal separator.
 */
using System;

namespace evdaro.ReportsWpf
{
    public class ColumnSettingsBase
    {
        #region Properties
        private string _Caption;
        public string Caption
        {
            get { return _Caption; }
            set { _Caption = value; }
        }

        private string _Width;
        public string Width
        {
            get { return _Width; }
            set { _Width = value; }
        }

        private bool _Visible;
        public bool Visible
        {
            get { return _Visible; }
            set { _Visible = value; }
        }

        private TextAlignments _Alignment;
        public TextAlignments Alignment
        {
            get { return _Alignment; }
            set { _Alignment = value; }
        }

        private Trimmings _Trimming;
        public Trimmings Trimming
        {
            get { return _Trimming; }
            set { _Trimming = value; }
        }

        private Trimmings _HeaderTrimming;
        public Trimmings HeaderTrimming
        {
            get { return _HeaderTrimming; }
            set { _HeaderTrimming = value; }
        }

        private bool _Bold;
        public bool Bold
        {
            get { return _Bold; }
            set { _Bold = value; }
        }

        private int _Rotate;
        public int Rotate
        {
            get { return _Rotate; }
            set { _Rotate = value; }
        }

        private string _BackgroundColor;
        public string BackgroundColor
        {
            get { return _BackgroundColor; }
            set { _BackgroundColor = value; }
        }

        #endregion

        #region Constructors
        public ColumnSettingsBase()
        {
            // Width is kept as text rather than a number, and "*" is the default value.
            this.Width = "*";
            this.Visible = true;
            this.Caption = "";
            this.Alignment = TextAlignments.Left;
            this.Trimming = Trimmings.NoTrimming;
            // Header text defaults to Scale while cell text defaults to NoTrimming, so headers and
            // cells differ unless changed.
            this.HeaderTrimming = Trimmings.Scale;
            this.Bold = false;
            this.Rotate = 0;
            this.BackgroundColor = "";
        }
        #endregion

        #region Methods
        /// <summary>
        /// Works on the width argument only, not on the Width property. Both '.' and ',' become the
        /// current separator, so "12.5" becomes "12,5" in a culture that uses a comma.
        /// </summary>
        public string GetWidth(string width)
        {
            string decSep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            return width.Replace(".", decSep).Replace(",", decSep);
        }
        #endregion

    }
}
