/*
 * Holds the page layout and styling settings for a list report: margins, paper, header and footer
 * texts, image file names, fonts, line heights and a few flags. Each value lives in a backing
 * field with a default and is exposed through a property tagged with a Category, so a property
 * grid groups them. Images and fonts are stored as strings (file paths and FontConverter text) and
 * turned into Bitmap and Font objects only when read. Those object properties carry XmlIgnore, so
 * only the string forms take part in XML serialization. Cell.Draw and SingleRow read RowFont,
 * RowLineHeight and MarginLeft through report.Settings.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Xml.Serialization;
using System.ComponentModel;

namespace evdaro.Reports
{
    /// <summary>
    /// Adds no behaviour of its own to XMLSettings; every member below is a plain setting with a
    /// default value.
    /// </summary>
    public class ListSettingsBase:evdaro.Settings.XMLSettings
    {

        #region Constructor

        public ListSettingsBase()
        {
        }
        #endregion

        #region Constants
        /// <summary>
        /// Category names used by the Category attributes below; properties that share a name are
        /// shown together in a property grid.
        /// </summary>
        public const string catMargins = "Margins";
        public const string catPaper = "Paper";
        public const string catPdf = "PDF";
        public const string catFooter = "Footer";
        public const string catHeader = "Header";
        public const string catFont = "Fonts";
        public const string catLineHeights = "Line Heights";
        public const string catRows = "Rows";
        public const string catTexts = "Rows";
        #endregion

        #region Properties

        #region Margins
        /// <summary>
        /// The four margins default to 10. MarginLeft is used directly as the starting x of each
        /// row in SingleRow.RenderRow, in the same drawing units as RowLineHeight.
        /// </summary>
        private int      _MarginTop    = 10;
        [System.ComponentModel.Category(catMargins)]
        public int      MarginTop
        {
            get {return _MarginTop;}
            set {_MarginTop = value;}
        }

        private int      _MarginLeft    = 10;
        [System.ComponentModel.Category(catMargins)]
        public int      MarginLeft
        {
            get {return _MarginLeft;}
            set {_MarginLeft = value;}
        }

        private int      _MarginBottom    = 10;
        [System.ComponentModel.Category(catMargins)]
        public int      MarginBottom
        {
            get {return _MarginBottom;}
            set {_MarginBottom = value;}
        }

        private int      _MarginRight    = 10;
        [System.ComponentModel.Category(catMargins)]
        public int      MarginRight
        {
            get {return _MarginRight;}
            set {_MarginRight = value;}
        }
        #endregion

        #region Paper
        /// <summary>
        /// Defaults to A4 in portrait, since Landscape starts as false.
        /// </summary>
        private PaperKind _PaperKind = PaperKind.A4;
        [System.ComponentModel.Category(catPaper)]
        public PaperKind PaperKind
        {
            get {return _PaperKind;}
            set {_PaperKind = value;}
        }

        private bool      _Landscape    = false;
        [System.ComponentModel.Category(catPaper)]
        public bool      Landscape
        {
            get {return _Landscape;}
            set {_Landscape = value;}
        }
        #endregion

        #region PDF
        /// <summary>
        /// Defaults to true; only the value is stored here, and its effect depends on the PDF
        /// output code.
        /// </summary>
        private bool _PdfPageFitWindow = true;
        [System.ComponentModel.Category(catPdf)]
        public bool PdfPageFitWindow
        {
            get {return _PdfPageFitWindow;}
            set {_PdfPageFitWindow = value;}
        }
        #endregion

        #region Header
        /// <summary>
        /// Height reserved for the header image, defaulting to 20 in the same units as the margins.
        /// </summary>
        private int _HeaderImageHeight = 20;
        [System.ComponentModel.Category(catHeader)]
        public int HeaderImageHeight
        {
            get {return _HeaderImageHeight;}
            set {_HeaderImageHeight = value;}
        }

        /// <summary>
        /// The header texts all default to empty strings rather than null, so code that reads them
        /// can use string operations without a null check.
        /// </summary>
        private string _HeaderColumn1 = "";
        [System.ComponentModel.Category(catHeader)]
        public string HeaderColumn1
        {
            get {return _HeaderColumn1;}
            set {_HeaderColumn1 = value;}
        }

        private string _HeaderColumn2 = "";
        [System.ComponentModel.Category(catHeader)]
        public string HeaderColumn2
        {
            get {return _HeaderColumn2;}
            set {_HeaderColumn2 = value;}
        }

        private string _HeaderColumn3 = "";
        [System.ComponentModel.Category(catHeader)]
        public string HeaderColumn3
        {
            get {return _HeaderColumn3;}
            set {_HeaderColumn3 = value;}
        }

        private string _HeaderColumn4 = "";
        [System.ComponentModel.Category(catHeader)]
        public string HeaderColumn4
        {
            get {return _HeaderColumn4;}
            set {_HeaderColumn4 = value;}
        }

        private string _HeaderLine1 = "";
        [System.ComponentModel.Category(catHeader)]
        public string HeaderLine1
        {
            get {return _HeaderLine1;}
            set {_HeaderLine1 = value;}
        }

        private string _HeaderLine2 = "";
        [System.ComponentModel.Category(catHeader)]
        public string HeaderLine2
        {
            get {return _HeaderLine2;}
            set {_HeaderLine2 = value;}
        }

        /// <summary>
        /// Column header height is an int, while HeaderColumnLineHeight and RowLineHeight are
        /// floats, so only the latter two accept fractional heights.
        /// </summary>
        private int _ColumnHeaderHeight = 4;
        [System.ComponentModel.Category(catHeader)]
        public int ColumnHeaderHeight
        {
            get {return _ColumnHeaderHeight;}
            set {_ColumnHeaderHeight = value;}
        }

        /// <summary>
        /// Defaults to 2; it is stored as an int, so fractional spacing cannot be set here.
        /// </summary>
        private int _ColumnSpaces = 2;
        [System.ComponentModel.Category(catHeader)]
        public int ColumnSpaces
        {
            get {return _ColumnSpaces;}
            set {_ColumnSpaces = value;}
        }

        private float _HeaderColumnLineHeight = 4;
        [System.ComponentModel.Category(catHeader)]
        public float HeaderColumnLineHeight
        {
            get {return _HeaderColumnLineHeight;}
            set {_HeaderColumnLineHeight = value;}
        }
        #endregion

        #region Footer
        private string _FooterTopLeft = "";
        [System.ComponentModel.Category(catFooter)]
        public string FooterTopLeft
        {
            get {return _FooterTopLeft;}
            set {_FooterTopLeft = value;}
        }

        /// <summary>
        /// The default footer texts are whatever Language.dic returns for these literals; the
        /// bracketed tokens are kept as written.
        /// </summary>
        private string _FooterTopMiddle = Language.dic("Page [BLAD] of [TOTAALBLADEN]");
        [System.ComponentModel.Category(catFooter)]
        public string FooterTopMiddle
        {
            get {return _FooterTopMiddle;}
            set {_FooterTopMiddle = value;}
        }

        private string _FooterTopRight = Language.dic("Printed: [DATUM] [TIJD]");
        [System.ComponentModel.Category(catFooter)]
        public string FooterTopRight
        {
            get {return _FooterTopRight;}
            set {_FooterTopRight = value;}
        }

        private string _FooterBottomLeft = "";
        [System.ComponentModel.Category(catFooter)]
        public string FooterBottomLeft
        {
            get {return _FooterBottomLeft;}
            set {_FooterBottomLeft = value;}
        }

        /// <summary>
        /// The {2} is a composite format item; if this text is passed through String.Format, the
        /// call must supply at least three arguments or it throws FormatException.
        /// </summary>
        private string _FooterBottomMiddle = Language.dic("Report: {2}");
        [System.ComponentModel.Category(catFooter)]
        public string FooterBottomMiddle
        {
            get {return _FooterBottomMiddle;}
            set {_FooterBottomMiddle = value;}
        }

        private string _FooterBottomRight = "";
        [System.ComponentModel.Category(catFooter)]
        public string FooterBottomRight
        {
            get {return _FooterBottomRight;}
            set {_FooterBottomRight = value;}
        }

        private int _FooterImageHeight = 20;
        [System.ComponentModel.Category(catFooter)]
        public int FooterImageHeight
        {
            get {return _FooterImageHeight;}
            set {_FooterImageHeight = value;}
        }

        /// <summary>
        /// Defaults to 4, the same as the row and header line heights.
        /// </summary>
        private int _FooterLineHeight = 4;
        [System.ComponentModel.Category(catFooter)]
        public int FooterLineHeight
        {
            get {return _FooterLineHeight;}
            set {_FooterLineHeight = value;}
        }
        #endregion

        #region Header Images
        /// <summary>
        /// This field is public, unlike the other backing fields, so XML serialization picks it up
        /// in addition to the property that wraps it.
        /// </summary>
        public string headerImageFilename = "";
        [System.ComponentModel.Category(catHeader)]
        [Editor(typeof(evdaro.UserInterface.ImageFileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string HeaderImageFilename
        {
            get {return headerImageFilename;}
            set {headerImageFilename = value;}
        }

        /// <summary>
        /// Each read builds a new Bitmap from the file, so callers receive a separate object every
        /// time and nothing is cached between reads.
        /// </summary>
        [XmlIgnore()]
        [System.ComponentModel.Browsable(false)]
        public Bitmap HeaderImage
        {
            get
            {
                // Any failure while loading, such as an empty or missing path, is swallowed here.
                try
                {
                    return new Bitmap(headerImageFilename);
                }
                catch (Exception)
                {
                    // Falls back to a 1x1 bitmap so callers always get an image and never null.
                    return new Bitmap(1, 1);
                }
            }
        }

        /// <summary>
        /// Left header image path; it follows the same pattern as HeaderImageFilename.
        /// </summary>
        public string headerImageLeftFilename = "";
        [System.ComponentModel.Category(catHeader)]
        [Editor(typeof(evdaro.UserInterface.ImageFileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string HeaderImageLeftFilename
        {
            get {return headerImageLeftFilename;}
            set {headerImageLeftFilename = value;}
        }

        /// <summary>
        /// Same load-or-1x1 fallback as HeaderImage, reading from headerImageLeftFilename.
        /// </summary>
        [XmlIgnore()]
        [System.ComponentModel.Browsable(false)]
        public Bitmap HeaderImageLeft
        {
            get
            {
                try
                {
                    return new Bitmap(headerImageLeftFilename);
                }
                catch (Exception)
                {
                    return new Bitmap(1, 1);
                }
            }
        }

        /// <summary>
        /// Right header image path; it follows the same pattern as HeaderImageFilename.
        /// </summary>
        public string headerImageRightFilename = "";
        [System.ComponentModel.Category(catHeader)]
        [Editor(typeof(evdaro.UserInterface.ImageFileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string HeaderImageRightFilename
        {
            get {return headerImageRightFilename;}
            set {headerImageRightFilename = value;}
        }

        /// <summary>
        /// Same load-or-1x1 fallback as HeaderImage, reading from headerImageRightFilename.
        /// </summary>
        [XmlIgnore()]
        [System.ComponentModel.Browsable(false)]
        public Bitmap HeaderImageRight
        {
            get
            {
                try
                {
                    return new Bitmap(headerImageRightFilename);
                }
                catch (Exception)
                {
                    return new Bitmap(1, 1);
                }
            }
        }
        #endregion

        #region Footer
        /// <summary>
        /// The footer image path uses the same public-field-plus-property pattern as the header
        /// images.
        /// </summary>
        public string footerImageFilename = "";
        [System.ComponentModel.Category(catFooter)]
        [Editor(typeof(evdaro.UserInterface.ImageFileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string FooterImageFilename
        {
            get {return footerImageFilename;}
            set {footerImageFilename = value;}
        }

        /// <summary>
        /// Same load-or-1x1 fallback as HeaderImage, reading from footerImageFilename.
        /// </summary>
        [XmlIgnore()]
        [System.ComponentModel.Browsable(false)]
        public Bitmap FooterImage
        {
            get
            {
                try
                {
                    return new Bitmap(footerImageFilename);
                }
                catch (Exception)
                {
                    return new Bitmap(1, 1);
                }
            }
        }
        #endregion

        #region Fonts

        //RowFont
        public string rowFontString = Language.dic("Tahoma; 12");
        /// <summary>
        /// Cached Font built from rowFontString; it stays null until RowFont is first read or set.
        /// </summary>
        private Font _rowFont;
        [XmlIgnore()]
        [System.ComponentModel.Category(catFont)]
        [Editor(typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(FontConverter))]
        public  Font RowFont
        {
            // Parses the string only once, when the cache is empty; later reads return the same
            // Font. If rowFontString is assigned directly after that, the cached Font is not
            // rebuilt.
            get
            {
                if (_rowFont == null)
                    _rowFont = (Font)new FontConverter().ConvertFromString(rowFontString);
                return _rowFont;
            }
            set
            {
                // Writes the string first so the serialized form and the cached Font agree.
                rowFontString = new FontConverter().ConvertToString(value);
                // Re-parses the string instead of keeping the given Font, so the cached value is
                // exactly what a reload from the saved string would produce.
                _rowFont = (Font)new FontConverter().ConvertFromString(rowFontString);
            }
        }

        //FooterFont
        public string footerFontString = Language.dic("Tahoma; 12");
        /// <summary>
        /// Footer font cache; it works the same way as _rowFont, using footerFontString.
        /// </summary>
        private Font _footerFont;
        [XmlIgnore()]
        [System.ComponentModel.Category(catFont)]
        [Editor(typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(FontConverter))]
        public  Font FooterFont
        {
            get
            {
                if (_footerFont == null)
                    _footerFont = (Font)new FontConverter().ConvertFromString(footerFontString);
                return _footerFont;
            }
            set
            {
                footerFontString = new FontConverter().ConvertToString(value);
                _footerFont = (Font)new FontConverter().ConvertFromString(footerFontString);
            }
        }

        //HeaderFont
        public string headerFontString = Language.dic("Tahoma; 12; Bold");
        /// <summary>
        /// Header font cache, parsed lazily from headerFontString; its default adds Bold.
        /// </summary>
        private Font _headerFont;
        [XmlIgnore()]
        [System.ComponentModel.Category(catFont)]
        [Editor(typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(FontConverter))]
        public  Font HeaderFont
        {
            get
            {
                if (_headerFont == null)
                    _headerFont = (Font)new FontConverter().ConvertFromString(headerFontString);
                return _headerFont;
            }
            set
            {
                headerFontString = new FontConverter().ConvertToString(value);
                _headerFont = (Font)new FontConverter().ConvertFromString(headerFontString);
            }
        }

        //TitleFont
        public string titleFontString = Language.dic("Tahoma; 16; Bold");
        /// <summary>
        /// Title font cache, parsed lazily from titleFontString; its default is larger and bold.
        /// </summary>
        private Font _titleFont;
        [XmlIgnore()]
        [System.ComponentModel.Category(catFont)]
        [Editor(typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(FontConverter))]
        public  Font TitleFont
        {
            get
            {
                if (_titleFont == null)
                    _titleFont = (Font)new FontConverter().ConvertFromString(titleFontString);
                return _titleFont;
            }
            set
            {
                titleFontString = new FontConverter().ConvertToString(value);
                _titleFont = (Font)new FontConverter().ConvertFromString(titleFontString);
            }
        }

        //UnofficialFont
        public string unofficialFontString = Language.dic("Arial; 32; Bold");
        /// <summary>
        /// Cache for UnofficialFont, parsed lazily from unofficialFontString with the same get and
        /// set rules as RowFont.
        /// </summary>
        private Font _unofficialFont;
        [XmlIgnore()]
        [System.ComponentModel.Category(catFont)]
        [Editor(typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(FontConverter))]
        public  Font UnofficialFont
        {
            get
            {
                if (_unofficialFont == null)
                    _unofficialFont = (Font)new FontConverter().ConvertFromString(unofficialFontString);
                return _unofficialFont;
            }
            set
            {
                unofficialFontString = new FontConverter().ConvertToString(value);
                _unofficialFont = (Font)new FontConverter().ConvertFromString(unofficialFontString);
            }
        }
        #endregion

        #region Line Heights
        /// <summary>
        /// Height of one row line. Cell.Draw passes it to Report.mm2point, and SingleRow uses it
        /// both as the row height and as the unit in its page-fit check.
        /// </summary>
        private float _RowLineHeight = 4;
        [System.ComponentModel.Category(catRows)]
        public float RowLineHeight
        {
            get {return _RowLineHeight;}
            set {_RowLineHeight = value;}
        }
        #endregion

        #region Texts
        /// <summary>
        /// Grouped under the footer category even though it sits in the Texts region.
        /// </summary>
        private string _UnofficialString = Language.dic("DO NOT USE");
        [System.ComponentModel.Category(catFooter)]
        public string UnofficialString
        {
            get {return _UnofficialString;}
            set {_UnofficialString = value;}
        }

        /// <summary>
        /// Defaults to true. It has no Category attribute, so a property grid shows it outside the
        /// named groups.
        /// </summary>
        private bool _AutoSizeColumns = true;
        public bool AutoSizeColumns
        {
            get {return _AutoSizeColumns;}
            set {_AutoSizeColumns = value;}
        }
        #endregion

        #endregion

    }

}
