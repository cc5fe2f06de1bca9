/*
 * Holds a report's layout and appearance choices: images, header and footer texts, margins, paper,
 * orientation and fonts. It also turns the paper choice into WPF sizes and print media. The
 * constructor fills in defaults. GetPaperSize gives the page size in 1/96-inch units for building
 * pages, and GetPageMediaSize gives the matching media for print tickets. Attributes control how
 * the properties appear in a property grid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;


using System.Printing;
using evdaro.UserInterface;

namespace evdaro.ReportsWpf
{
    public class ReportSettingsBase  : evdaro.Settings.DatabaseSettings
    {
        public ReportSettingsBase()
        {
            // Defaults are 110 for both logo heights, margins of 0.2 inch on every side, portrait
            // A4, and Segoe UI at sizes 11, 13 and 18 for rows, groups and headers.
            LogoTopHeight = "110";
            LogoBottomHeight = "110";
            MarginTop = MarginLeft = MarginBottom = MarginRight = "0.2in";
            PaperSize = PaperSizes.A4;
            Landscape = false;
            RowFontFamily = "Segoe UI";
            RowFontSize = 11;
            GroupFontFamily = "Segoe UI";
            GroupFontSize = 13;
            HeaderFontFamily = "Segoe UI";
            HeaderFontSize = 18;

        }
        /// <summary>
        /// Image properties use a file-name editor when edited in a property grid.
        /// </summary>
        [Editor(typeof(ImageFileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string BackgroundImage { get; set; }
        [Editor(typeof(ImageFileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string LogoTop { get; set; }

        public string LogoTopHeight { get; set; }
        [Editor(typeof(ImageFileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string LogoTopLeft { get; set; }
        [Editor(typeof(ImageFileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string LogoTopRight { get; set; }

        public string Headline1 { get; set; }
        public string Headline2 { get; set; }
        /// <summary>
        /// Browsable(false) hides these values from a property grid.
        /// </summary>
        [Browsable(false)]
        public string Title { get; set; }
        [Browsable(false)]
        public string FileName { get; set; }
        [Editor(typeof(ImageFileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string LogoBottom { get; set; }
        public string LogoBottomHeight { get; set; }
        public string BottomLeft1 { get; set; }
        public string BottomLeft2 { get; set; }
        public string BottomCenter1 { get; set; }
        public string BottomCenter2 { get; set; }
        public string BottomRight1 { get; set; }
        public string BottomRight2 { get; set; }

        public string MarginTop { get; set; }
        public string MarginBottom { get; set; }
        public string MarginLeft { get; set; }
        public string MarginRight { get; set; }
        /// <summary>
        /// The four margin strings are converted on every read, in the left, top, right, bottom
        /// order that Thickness expects.
        /// </summary>
        [Browsable(false)]
        public Thickness Margin
        {
            get
            {
                LengthConverter converter = new LengthConverter();
                return new Thickness(converter.Convert(this.MarginLeft),
                    converter.Convert(this.MarginTop),
                    converter.Convert(this.MarginRight),
                    converter.Convert(this.MarginBottom));
            }
        }

      
        public PaperSizes PaperSize { get; set; }


        public bool Landscape { get; set; }

        public string RowFontFamily { get; set; }
        public double RowFontSize { get; set; }

        public string HeaderFontFamily { get; set; }
        public double HeaderFontSize { get; set; }

        public string GroupFontFamily { get; set; }
        public double GroupFontSize { get; set; }


        /// <summary>
        /// Returns size with proper height and width based on orientation
        /// </summary>
        public Size GetPaperSize()
        {
            double width, height;
            switch (PaperSize)
            {
                case PaperSizes.A4:
                    // A4 is 210 by 297 millimetres expressed in inches.
                    width = 8.267716535433072;
                    height = 11.692913385826772;
                    break;
                case PaperSizes.Letter:
                    width = 8.5;
                    height = 11;
                    break;
                default:
                    // Any paper size other than A4 and Letter throws NotSupportedException.
                    throw new NotSupportedException();

            }
            // Inches times 96 gives WPF units; for example, Letter is 816 by 1056, or 1056 by 816
            // in landscape.
            return Landscape?new Size(height *  96 , width  * 96 ):new Size(width *96, height * 96) ;
        }

       
        /// <summary>
        /// Returns Print media based on Paper size
        /// </summary>
        public PageMediaSize GetPageMediaSize()
        {
            PageMediaSizeName name;
            switch (PaperSize)
            {
                case PaperSizes.A4:
                    name = PageMediaSizeName.ISOA4;
                    break;
                case PaperSizes.Letter:
                    name = PageMediaSizeName.NorthAmericaLetter;
                    break;
                default:
                    throw new NotSupportedException();
            }
            // The size is already swapped for landscape, so swapping again yields portrait width
            // and height. For example, landscape Letter gives 1056 by 816 here and a media size of
            // 816 by 1056, leaving the orientation to the ticket's PageOrientation.
            var size = GetPaperSize();
            return Landscape ? new PageMediaSize(name, size.Height, size.Width) : new PageMediaSize(name, size.Width, size.Height);
        }
    }
       
}
