/*
 * Holds the editable layout options of the basic print style, on top of the margin and paper
 * options it inherits: footer texts and images, header texts, images and column captions, fonts
 * and line heights. Each option is a property over a private field with a default value, tagged
 * with a Category so a PropertyGrid groups it under Footer, Header or Rows. Font options are
 * stored as SerializableFont and edited through SerializableFontEditor and
 * SerializableFontConverter rather than as Font. Some footer defaults are marker strings that
 * BaseStyle.PrintPage looks for in text elements.
 */
using System.Drawing;
using System.Windows.Forms;

namespace evdaro.Printouts.BasicStyle
{
    public class BasicSettings : evdaro.Printouts.BaseSettings
    {
        /// <summary>
        /// The Category attributes below repeat these names as literal strings, so renaming a
        /// constant regroups nothing in the grid.
        /// </summary>
        public const string catFooter = "Footer";
        public const string catHeader = "Header";
        public const string catFont = "Fonts";
        public const string catLineHeights = "Line Heights";
        public const string catRows = "Rows";

        /// <summary>
        /// All six footer text slots default to empty except top middle, top right and bottom
        /// middle, which start with page and date marker strings (see the field defaults at the end
        /// of the class).
        /// </summary>
        [System.ComponentModel.Category("Footer")]
        public string FooterTopLeft
        {
            get { return _FtopLeft; }
            set { _FtopLeft = value; }
        }
        [System.ComponentModel.Category("Footer")]
        public string FooterTopMiddle
        {
            get { return _FtopMiddle; }
            set { _FtopMiddle = value; }
        }
        [System.ComponentModel.Category("Footer")]
        public string FooterTopRight
        {
            get { return _FtopRight; }
            set { _FtopRight = value; }
        }

        [System.ComponentModel.Category("Footer")]
        public string FooterBottomLeft
        {
            get { return _FbottomLeft; }
            set { _FbottomLeft = value; }
        }
        [System.ComponentModel.Category("Footer")]
        public string FooterBottomMiddle
        {
            get { return _FbottomMiddle; }
            set { _FbottomMiddle = value; }
        }
        [System.ComponentModel.Category("Footer")]
        public string FooterBottomRight
        {
            get { return _FbottomRight; }
            set { _FbottomRight = value; }
        }

        /// <summary>
        /// Image options are plain strings, and every image path defaults to empty; this class does
        /// no checks on them.
        /// </summary>
        [System.ComponentModel.Category("Footer")]
        public string FooterLeftImage
        {
            get { return _FLImg; }
            set { _FLImg = value; }
        }
        [System.ComponentModel.Category("Footer")]
        public string FooterRightImage
        {
            get { return _FRImg; }
            set { _FRImg = value; }
        }
        /// <summary>
        /// Defaults to 20, the same as HeaderImageHeight.
        /// </summary>
        [System.ComponentModel.Category("Footer")]
        public int FooterImageHeight
        {
            get { return _FImg; }
            set { _FImg = value; }
        }
        [System.ComponentModel.Category("Footer")]
        public string FooterImageFile
        {
            get { return _FImgF; }
            set { _FImgF = value; }
        }


        /// <summary>
        /// The Editor attribute opens a FontDialog from the grid's button, and the TypeConverter
        /// shows the value as "family, size, style" text. The default is 6 points, regular, in the
        /// FONT_ARIAL family.
        /// </summary>
        [System.ComponentModel.Category("Footer")]
        [System.ComponentModel.Editor(typeof(SerializableFontEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(SerializableFontConverter))]
        public SerializableFont FooterFont
        {
            get { return _FTextFont; }
            set { _FTextFont = value; }
        }
        /// <summary>
        /// Integer line height, default 4. HeaderColumnLineHeight, by contrast, is a float and so
        /// accepts fractional values.
        /// </summary>
        [System.ComponentModel.Category("Footer")]
        public int FooterLineHeight
        {
            get { return _FLineHeight; }
            set { _FLineHeight = value; }
        }


        [System.ComponentModel.Category("Header")]
        public int HeaderImageHeight
        {
            get { return _HImg; }
            set { _HImg = value; }
        }
        [System.ComponentModel.Category("Header")]
        public string HeaderImageFile
        {
            get { return _HImgF; }
            set { _HImgF = value; }
        }
        [System.ComponentModel.Category("Header")]
        public string HeaderImageLeftFile
        {
            get { return _HImgLF; }
            set { _HImgLF = value; }
        }
        [System.ComponentModel.Category("Header")]
        public string HeaderImageRightFile
        {
            get { return _HImgRF; }
            set { _HImgRF = value; }
        }
        /// <summary>
        /// Four header column captions, each empty by default.
        /// </summary>
        [System.ComponentModel.Category("Header")]
        public string HeaderColumn1
        {
            get { return _HCol1; }
            set { _HCol1 = value; }
        }
        [System.ComponentModel.Category("Header")]
        public string HeaderColumn2
        {
            get { return _HCol2; }
            set { _HCol2 = value; }
        }
        [System.ComponentModel.Category("Header")]
        public string HeaderColumn3
        {
            get { return _HCol3; }
            set { _HCol3 = value; }
        }
        [System.ComponentModel.Category("Header")]
        public string HeaderColumn4
        {
            get { return _HCol4; }
            set { _HCol4 = value; }
        }
        /// <summary>
        /// HeadlineFont and TitleFont store their values in _HFLine1 and _HFLine2, the fields
        /// numbered like these two lines.
        /// </summary>
        [System.ComponentModel.Category("Header")]
        public string HeaderLine1
        {
            get { return _HLine1; }
            set { _HLine1 = value; }
        }
        [System.ComponentModel.Category("Header")]
        public string HeaderLine2
        {
            get { return _HLine2; }
            set { _HLine2 = value; }
        }


        /// <summary>
        /// Defaults to 12 points, italic, in the FONT_COURIER_NEW family; TitleFont uses the same
        /// family at 14 points.
        /// </summary>
        [System.ComponentModel.Category("Header")]
        [System.ComponentModel.Editor(typeof(SerializableFontEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(SerializableFontConverter))]
        public SerializableFont HeadlineFont
        {
            get { return _HFLine1; }
            set { _HFLine1 = value; }
        }
        [System.ComponentModel.Category("Header")]
        [System.ComponentModel.Editor(typeof(SerializableFontEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(SerializableFontConverter))]
        public SerializableFont TitleFont
        {
            get { return _HFLine2; }
            set { _HFLine2 = value; }
        }


        /// <summary>
        /// ColumnHeaderHeight defaults to 4 and ColumnSpaces to 2. Both are plain integers with no
        /// range check, so zero or negative values are stored as given.
        /// </summary>
        [System.ComponentModel.Category("Header")]
        public int ColumnHeaderHeight
        {
            get { return _HColHeight; }
            set { _HColHeight = value; }
        }
        [System.ComponentModel.Category("Header")]
        public int ColumnSpaces
        {
            get { return _HColSpaces; }
            set { _HColSpaces = value; }
        }


        /// <summary>
        /// HeaderColumnHeight defaults to 20, five times ColumnHeaderHeight, but the two are
        /// separate settings and neither is derived from the other.
        /// </summary>
        [System.ComponentModel.Category("Header")]
        public int HeaderColumnHeight
        {
            get { return _HeaderColumnHeight;  }
            set { _HeaderColumnHeight = value; }
        }
        [System.ComponentModel.Category("Header")]
        public float HeaderColumnLineHeight
        {
            get { return _HeaderColumnLineHeight; }
            set { _HeaderColumnLineHeight = value; }
        }


        /// <summary>
        /// Body row font, filed under Rows. It defaults to 8 points, regular, in the FONT_ARIAL
        /// family, two points larger than the footer font.
        /// </summary>
        [System.ComponentModel.Category("Rows")]
        [System.ComponentModel.Editor(typeof(SerializableFontEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(SerializableFontConverter))]
        public SerializableFont TextFont
        {
            get { return _TextFont; }
            set { _TextFont = value; }
        }
        /// <summary>
        /// Default 4, equal to the footer line height.
        /// </summary>
        [System.ComponentModel.Category("Rows")]
        public int RowLineHeight
        {
            get { return _RowLineHeight; }
            set { _RowLineHeight = value; }
        }



        private string _FtopLeft = "";
        /// <summary>
        /// PAGE and DATE are among the marker strings that BaseStyle.PrintPage looks for in
        /// ElementText texts to choose PageElement and CreationDateElement.
        /// </summary>
        private string _FtopMiddle = evdaro.Printouts._strings.GenericPrint.PAGE;
        private string _FtopRight = evdaro.Printouts._strings.GenericPrint.PAGE_FULL;
        private string _FbottomLeft = "";
        private string _FbottomMiddle = evdaro.Printouts._strings.GenericPrint.DATE;
        private string _FbottomRight = "";
        private string _FLImg = "";
        private string _FRImg = "";
        private int _FImg = 20;
        private string _FImgF = "";
        /// <summary>
        /// Each default SerializableFont is built from a live Font and keeps only its family name,
        /// size and style.
        /// </summary>
        private SerializableFont _FTextFont = new SerializableFont( new System.Drawing.Font(evdaro.Printouts._strings.GenericPrint.FONT_ARIAL, 6, FontStyle.Regular));
        private int _FLineHeight = 4;




        private int _HImg = 20;
        private string _HImgF = "";
        private string _HImgLF = "";
        private string _HImgRF = "";
        private string _HCol1 = "";
        private string _HCol2 = "";
        private string _HCol3 = "";
        private string _HCol4 = "";
        private string _HLine1 = "";
        private string _HLine2 = "";
        private SerializableFont _HFLine1 = new SerializableFont(new System.Drawing.Font(evdaro.Printouts._strings.GenericPrint.FONT_COURIER_NEW, 12, FontStyle.Italic));
        private SerializableFont _HFLine2 = new SerializableFont( new System.Drawing.Font(evdaro.Printouts._strings.GenericPrint.FONT_COURIER_NEW, 14, FontStyle.Italic));
        private int _HColHeight = 4;
        private int _HColSpaces = 2;
        private int _HeaderColumnHeight = 20;
        private float _HeaderColumnLineHeight = 3;
        /// <summary>
        /// This is a public field, not a property, so it carries no Category, and a PropertyGrid,
        /// which lists properties, does not show it.
        /// </summary>
        public string Title = "";

        private SerializableFont _TextFont = new SerializableFont(new System.Drawing.Font(evdaro.Printouts._strings.GenericPrint.FONT_ARIAL, 8, FontStyle.Regular));
        private int _RowLineHeight = 4;
    }
}
