// Stand-in for ComponentOne's C1.C1Pdf (C1PdfDocument), which no package registry serves.
// It has only the members that src/ calls and hands the drawing on to PDFsharp 6.2.4.
// Coordinates are points from the top left of the current page, as in C1PdfDocument.
// Outside Windows, font names resolve to the DejaVu fonts of Debian's fonts-dejavu-core.
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace C1.C1Pdf
{
    public enum FontTypeEnum { Standard, TrueType, Embedded }
    public enum ImageQualityEnum { Low, Medium, Default, High }
    public enum CompressionEnum { None, BestSpeed, Default, BestCompression }
    public enum ImageSizeModeEnum { Clip, Stretch, Scale }

    public class DocumentInfo
    {
        public string Creator { get; set; }
        public string Author { get; set; }
        public string Producer { get; set; }
    }

    public class ViewerPreferences
    {
        public bool FitWindow { get; set; }
    }

    public class PageCollection
    {
        readonly PdfDocument document;

        internal PageCollection(PdfDocument document)
        {
            this.document = document;
        }

        public int Count
        {
            get { return document.PageCount; }
        }

        public void Clear()
        {
            while (document.PageCount > 0)
                document.Pages.RemoveAt(0);
        }
    }

    public class C1PdfDocument
    {
        readonly PdfDocument document = new PdfDocument();
        readonly PaperKind paperKind;
        XGraphics graphics;
        int currentPage;

        static C1PdfDocument()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                GlobalFontSettings.UseWindowsFontsUnderWindows = true;
            else if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new DejaVuFontResolver();
        }

        public C1PdfDocument(PaperKind paperKind, bool landscape)
        {
            this.paperKind = paperKind;
            Landscape = landscape;
            Pages = new PageCollection(document);
            NewPage();
        }

        public FontTypeEnum FontType { get; set; }
        public ImageQualityEnum ImageQuality { get; set; }
        public CompressionEnum Compression { get; set; }
        public DocumentInfo DocumentInfo { get; } = new DocumentInfo();
        public ViewerPreferences ViewerPreferences { get; } = new ViewerPreferences();
        public PageCollection Pages { get; }
        public bool Landscape { get; set; }

        /// <summary>Size of a new page, in points.</summary>
        public SizeF PageSize
        {
            get
            {
                PdfSharp.PageSize size;
                if (!Enum.TryParse(paperKind.ToString(), out size))
                    size = PdfSharp.PageSize.A4;
                XSize s = PdfSharp.PageSizeConverter.ToSize(size);
                return Landscape ? new SizeF((float)s.Height, (float)s.Width) : new SizeF((float)s.Width, (float)s.Height);
            }
        }

        public RectangleF PageRectangle
        {
            get { return new RectangleF(PointF.Empty, PageSize); }
        }

        public int CurrentPage
        {
            get { return currentPage; }
            set
            {
                graphics?.Dispose();
                graphics = null;
                currentPage = value;
            }
        }

        XGraphics Graphics
        {
            get { return graphics ?? (graphics = XGraphics.FromPdfPage(document.Pages[currentPage], XGraphicsPdfPageOptions.Append)); }
        }

        public void NewPage()
        {
            PdfPage page = document.AddPage();
            page.Width = XUnit.FromPoint(PageSize.Width);
            page.Height = XUnit.FromPoint(PageSize.Height);
            CurrentPage = document.PageCount - 1;
        }

        public void Save(string path)
        {
            CurrentPage = currentPage;
            document.Info.Creator = DocumentInfo.Creator ?? "";
            document.Info.Author = DocumentInfo.Author ?? "";
            document.ViewerPreferences.FitWindow = ViewerPreferences.FitWindow;
            document.Options.CompressContentStreams = Compression != CompressionEnum.None;
            document.Save(path);
        }

        static XColor ToXColor(Color color)
        {
            return XColor.FromArgb(color.ToArgb());
        }

        static XBrush ToXBrush(Brush brush)
        {
            return new XSolidBrush(ToXColor(brush is SolidBrush solid ? solid.Color : Color.Black));
        }

        static XFont ToXFont(Font font)
        {
            return new XFont(font.FontFamily.Name, font.SizeInPoints, (XFontStyleEx)(font.Style & (FontStyle.Bold | FontStyle.Italic)));
        }

        public void DrawLine(Pen pen, float x1, float y1, float x2, float y2)
        {
            Graphics.DrawLine(new XPen(ToXColor(pen.Color), pen.Width), x1, y1, x2, y2);
        }

        public void DrawRectangle(Pen pen, RectangleF rc)
        {
            Graphics.DrawRectangle(new XPen(ToXColor(pen.Color), pen.Width), rc.X, rc.Y, rc.Width, rc.Height);
        }

        public void FillRectangle(Brush brush, RectangleF rc)
        {
            Graphics.DrawRectangle(ToXBrush(brush), rc.X, rc.Y, rc.Width, rc.Height);
        }

        public void FillRectangle(Brush brush, RectangleF rc, SizeF corners)
        {
            Graphics.DrawRoundedRectangle(ToXBrush(brush), rc.X, rc.Y, rc.Width, rc.Height, corners.Width, corners.Height);
        }

        /// <summary>Draws each line of the text in the rectangle, aligned as the format says.</summary>
        public void DrawString(string text, Font font, Brush brush, RectangleF rc, StringFormat sf)
        {
            XFont xfont = ToXFont(font);
            string[] lines = text.Replace("\r\n", "\n").Split('\n');
            double lineHeight = xfont.GetHeight();
            double top = rc.Y;
            if (sf.LineAlignment == StringAlignment.Center)
                top += (rc.Height - lineHeight * lines.Length) / 2;
            else if (sf.LineAlignment == StringAlignment.Far)
                top += rc.Height - lineHeight * lines.Length;
            XStringFormat format = new XStringFormat { Alignment = (XStringAlignment)sf.Alignment, LineAlignment = XLineAlignment.Near };
            for (int i = 0; i < lines.Length; i++)
                Graphics.DrawString(lines[i], xfont, ToXBrush(brush), new XRect(rc.X, top + i * lineHeight, rc.Width, lineHeight), format);
        }

        public void DrawImage(Image image, RectangleF rc, ContentAlignment align, ImageSizeModeEnum mode)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                stream.Position = 0;
                using (XImage ximage = XImage.FromStream(stream))
                {
                    double scale = Math.Min(rc.Width / image.Width, rc.Height / image.Height);
                    double w = mode == ImageSizeModeEnum.Stretch ? rc.Width : image.Width * scale;
                    double h = mode == ImageSizeModeEnum.Stretch ? rc.Height : image.Height * scale;
                    Graphics.DrawImage(ximage, rc.X + (rc.Width - w) / 2, rc.Y + (rc.Height - h) / 2, w, h);
                }
            }
        }

        /// <summary>Size of the text when it wraps at the given width, in points.</summary>
        public SizeF MeasureString(string text, Font font, float width)
        {
            XFont xfont = ToXFont(font);
            XSize size = Graphics.MeasureString(text, xfont);
            double lines = Math.Max(1, Math.Ceiling(size.Width / width));
            return new SizeF((float)Math.Min(size.Width, width), (float)(lines * xfont.GetHeight()));
        }

        public void AddBookmark(string text, int level, float y)
        {
            document.Outlines.Add(text, document.Pages[currentPage]);
        }
    }

    /// <summary>Resolves every font name to DejaVu Sans, Sans Mono (Courier) or Serif (Times).</summary>
    class DejaVuFontResolver : IFontResolver
    {
        const string folder = "/usr/share/fonts/truetype/dejavu/";

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            string name = familyName.ToLowerInvariant();
            string face = name.Contains("courier") || name.Contains("mono") ? "DejaVuSansMono"
                : name.Contains("times") || name.Contains("serif") && !name.Contains("sans") ? "DejaVuSerif" : "DejaVuSans";
            return new FontResolverInfo(face + (bold ? "-Bold" : ""), false, italic);
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(folder + faceName + ".ttf");
        }
    }
}
