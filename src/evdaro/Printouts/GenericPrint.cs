/*
 * Drives one PDF report: Prepare creates the C1 PDF document and the page style, Print lays out
 * each page through that style, and Finish stamps page numbers, time and date onto every page
 * before saving. Calls must run in that order, with Print(1) before later pages, since only later
 * pages add a new page. The drawing helpers take millimetres, convert positions and sizes to
 * points with ElementBase.mm2point and draw on the document directly. BaseSettings supplies paper,
 * orientation and margins, defaulting to A4, portrait and margins of 10.
 */
using System;
using System.Drawing.Printing;
using System.Drawing;

namespace evdaro.Printouts
{
    public class Report
    {
        /// <summary>
        /// Style choice for Prepare: evdaro and Blank both build a BasicStyle, and Custom assigns
        /// none.
        /// </summary>
        public enum enumStyle
        {
            evdaro,
            Custom,
            Blank
        }


        /// <summary>
        /// Replaces any earlier document and style. Fonts are embedded in the PDF, images are kept
        /// at high quality and the output is compressed as far as the library allows.
        /// </summary>
        public void Prepare(enumStyle style, PaperKind paper, bool landscape, BaseSettings settings)
        {
            pdf = new C1.C1Pdf.C1PdfDocument(paper, landscape);
            pdf.FontType = C1.C1Pdf.FontTypeEnum.Embedded;
            pdf.ImageQuality = C1.C1Pdf.ImageQualityEnum.High;
            pdf.Compression = C1.C1Pdf.CompressionEnum.BestCompression;
            pdf.DocumentInfo.Creator = "GenericPrint.net";
            pdf.DocumentInfo.Producer = "C1.Pdf";

            switch (style)
            {
                case enumStyle.evdaro:
                    // The as cast yields null when settings is not a BasicSettings, and the style
                    // then receives that null.
                    printStyle = new evdaro.Printouts.BasicStyle.BasicStyle(pdf, settings as evdaro.Printouts.BasicStyle.BasicSettings);
                    break;
                case enumStyle.Custom:
                    break;
                case enumStyle.Blank:
                    printStyle = new evdaro.Printouts.BasicStyle.BasicStyle(pdf, settings as evdaro.Printouts.BasicStyle.BasicSettings);
                    break;
            }
        }

        /// <summary>
        /// Shortcut that always uses the evdaro style, with paper size and orientation taken from
        /// the settings object.
        /// </summary>
        public void Prepare(BaseSettings settings)
        {
            this.Prepare(enumStyle.evdaro, settings.PaperKind, settings.Landscape, settings);
        }

        /// <summary>
        /// Returns whatever rectangle the style reports; for BaseStyle that is
        /// DrawableSpace.RectPoint.
        /// </summary>
        public System.Drawing.RectangleF Print(int page)
        {
            return this.printStyle.PrintPage(page);
        }

        /// <summary>
        /// Runs after all pages are printed, because the total page count is only known then. Each
        /// remembered marker element is drawn once more on every page with its text filled in.
        /// pdf.CurrentPage is zero-based, while the printed numbers start at one.
        /// </summary>
        public virtual void Finish(string path, bool open)
        {
            if (printStyle.PageElement != null)
            {
                // Keeps the template, because Text is overwritten on each pass; without tmp, page
                // 2 would start from page 1's substituted text and find no tokens. Example with 3
                // pages, i = 1: {page} becomes 2 and {pages} becomes 3, and the PAGE and PAGE_2
                // markers become the same two numbers.
                string tmp = printStyle.PageElement.Text;

                for (int i = 0; i < this.pdf.Pages.Count; i++)
                {
                    this.pdf.CurrentPage = i;
                    printStyle.PageElement.Text = tmp.Replace("{page}", (i + 1).ToString()).Replace("{pages}", this.pdf.Pages.Count.ToString());
                    printStyle.PageElement.Text = printStyle.PageElement.Text.Replace(evdaro.Printouts._strings.GenericPrint.PAGE, (i + 1).ToString()).Replace(evdaro.Printouts._strings.GenericPrint.PAGE_2, this.pdf.Pages.Count.ToString());
                    printStyle.PageElement.Draw();
                }
            }

            if (printStyle.CreationTimeElement != null)
            {
                string tmp = printStyle.CreationTimeElement.Text;

                for (int i = 0; i < this.pdf.Pages.Count; i++)
                {
                    this.pdf.CurrentPage = i;
                    // The clock is read at finish time, not when the page was laid out. {time}
                    // takes the current culture's long time format and {shorttime} its short one.
                    printStyle.CreationTimeElement.Text = tmp.Replace("{time}", System.DateTime.Now.ToLongTimeString());
                    printStyle.CreationTimeElement.Text = printStyle.CreationTimeElement.Text.Replace("{shorttime}", System.DateTime.Now.ToShortTimeString());
                    printStyle.CreationTimeElement.Draw();
                }
            }

            if (printStyle.CreationDateElement != null)
            {
                string tmp = printStyle.CreationDateElement.Text;

                for (int i = 0; i < this.pdf.Pages.Count; i++)
                {
                    this.pdf.CurrentPage = i;
                    // {date} uses the current culture's short date format and {fulldate} its long
                    // one.
                    printStyle.CreationDateElement.Text = tmp.Replace("{date}", System.DateTime.Now.ToShortDateString());
                    printStyle.CreationDateElement.Text = printStyle.CreationDateElement.Text.Replace("{fulldate}", System.DateTime.Now.ToLongDateString());
                    printStyle.CreationDateElement.Draw();
                }
            }

            // Saving happens only after the stamping loops, and each marker element is left
            // holding the last page's text rather than its template.
            this.pdf.Save(path);

            if (open == true)
            {
                // Hands the saved file path to the operating system to open.
                System.Diagnostics.Process.Start(path);
            }
        }

        /// <summary>
        /// Coordinates are millimetres and are converted to points, but strength goes to the Pen
        /// unchanged, so line width is not converted.
        /// </summary>
        public void DrawLine(System.Drawing.Color color, float strength, float x1, float y1, float x2, float y2)
        {
            pdf.DrawLine(new System.Drawing.Pen(color, strength), evdaro.Printouts.ElementBase.mm2point(x1), evdaro.Printouts.ElementBase.mm2point(y1), evdaro.Printouts.ElementBase.mm2point(x2), evdaro.Printouts.ElementBase.mm2point(y2));
        }
        public void DrawRectangle(System.Drawing.Color color, float strength, float x1, float y1, float w, float h)
        {
            pdf.DrawRectangle(new System.Drawing.Pen(color, strength), new RectangleF(evdaro.Printouts.ElementBase.mm2point(x1), evdaro.Printouts.ElementBase.mm2point(y1), evdaro.Printouts.ElementBase.mm2point(w), evdaro.Printouts.ElementBase.mm2point(h)));
        }

        /// <summary>
        /// The alignment is written into the style's shared StringFormat, so it stays set for any
        /// later text drawn with that format.
        /// </summary>
        public void DrawString(string text, System.Drawing.Font f, System.Drawing.Color c, System.Drawing.StringAlignment alignment, float x, float y, float w, float h)
        {
            this.printStyle.sf.Alignment = alignment;
            pdf.DrawString(text, f, new System.Drawing.SolidBrush(c), new RectangleF(evdaro.Printouts.ElementBase.mm2point(x), evdaro.Printouts.ElementBase.mm2point(y), evdaro.Printouts.ElementBase.mm2point(w), evdaro.Printouts.ElementBase.mm2point(h)), this.printStyle.sf);
        }

        /// <summary>
        /// Same as the overload above, but draws with a new Font made from f with style in place of
        /// f's own style, e.g. a regular font drawn bold.
        /// </summary>
        public void DrawString(string text, System.Drawing.Font f, System.Drawing.Color c, System.Drawing.StringAlignment alignment, float x, float y, float w, float h, System.Drawing.FontStyle style)
        {
            this.printStyle.sf.Alignment = alignment;

            System.Drawing.Font fn = new System.Drawing.Font(f, style);

            pdf.DrawString(text, fn, new System.Drawing.SolidBrush(c), new RectangleF(evdaro.Printouts.ElementBase.mm2point(x), evdaro.Printouts.ElementBase.mm2point(y), evdaro.Printouts.ElementBase.mm2point(w), evdaro.Printouts.ElementBase.mm2point(h)), this.printStyle.sf);
        }
        public void FillRectangle(System.Drawing.Color c, float x, float y, float w, float h)
        {
            pdf.FillRectangle(new System.Drawing.SolidBrush(c), new RectangleF(evdaro.Printouts.ElementBase.mm2point(x), evdaro.Printouts.ElementBase.mm2point(y), evdaro.Printouts.ElementBase.mm2point(w), evdaro.Printouts.ElementBase.mm2point(h)));
        }

        /// <summary>
        /// Position and size are converted from millimetres, but the 4 by 4 corner size goes to the
        /// library unconverted, in points; RoundedRectangleSmaller uses 2 by 2.
        /// </summary>
        public void RoundedRectangle(System.Drawing.Color c, float x, float y, float w, float h)
        {
            pdf.FillRectangle(new System.Drawing.SolidBrush(c), new RectangleF(evdaro.Printouts.ElementBase.mm2point(x), evdaro.Printouts.ElementBase.mm2point(y), evdaro.Printouts.ElementBase.mm2point(w), evdaro.Printouts.ElementBase.mm2point(h)), new SizeF(4, 4));
        }
        public void RoundedRectangleSmaller(System.Drawing.Color c, float x, float y, float w, float h)
        {
            pdf.FillRectangle(new System.Drawing.SolidBrush(c), new RectangleF(evdaro.Printouts.ElementBase.mm2point(x), evdaro.Printouts.ElementBase.mm2point(y), evdaro.Printouts.ElementBase.mm2point(w), evdaro.Printouts.ElementBase.mm2point(h)), new SizeF(2, 2));
        }
        /// <summary>
        /// Rounds only the left corners: a rounded rectangle covers the left half, then a
        /// square-cornered one from a quarter of the width to the right edge covers its right
        /// corners. With w = 40, the rounded part spans 0 to 20 and the square part 10 to 40,
        /// overlapping from 10 to 20. The 6-point corners, about 2.1 mm, fit inside that overlap
        /// only while w/4 is at least that large.
        /// </summary>
        public void RoundedRectangleLeftSide(System.Drawing.Color c, float x, float y, float w, float h)
        {
            pdf.FillRectangle(new System.Drawing.SolidBrush(c), new RectangleF(evdaro.Printouts.ElementBase.mm2point(x), evdaro.Printouts.ElementBase.mm2point(y), evdaro.Printouts.ElementBase.mm2point(w/2), evdaro.Printouts.ElementBase.mm2point(h)), new SizeF(6, 6));
            pdf.FillRectangle(new System.Drawing.SolidBrush(c), new RectangleF(evdaro.Printouts.ElementBase.mm2point(x + (w/4)), evdaro.Printouts.ElementBase.mm2point(y), evdaro.Printouts.ElementBase.mm2point((3*w)/4), evdaro.Printouts.ElementBase.mm2point(h)));
        }

        /// <summary>
        /// Both are set by Prepare and used by every other method here.
        /// </summary>
        protected C1.C1Pdf.C1PdfDocument pdf;
        protected evdaro.Printouts.BaseStyle printStyle;

    }

    /// <summary>
    /// Paper, orientation, margin and PDF options that BasicSettings extends. Each property carries
    /// a Category attribute for PropertyGrid grouping.
    /// </summary>
    public class BaseSettings
    {
        public const string catMargins = "Margins";
        public const string catPaper = "Paper";
        public const string catPdf = "PDF";



        /// <summary>
        /// Margins default to 10 each and are stored unchecked, so negative or oversized values
        /// pass through.
        /// </summary>
        [System.ComponentModel.Category("Margins")]
        public int MarginTop
        {
            get { return _MarginTop; }
            set { _MarginTop = value; }
        }
        [System.ComponentModel.Category("Margins")]
        public int MarginLeft
        {
            get { return _MarginLeft; }
            set { _MarginLeft = value; }
        }
        [System.ComponentModel.Category("Margins")]
        public int MarginBottom
        {
            get { return _MarginBottom; }
            set { _MarginBottom = value; }
        }
        [System.ComponentModel.Category("Margins")]
        public int MarginRight
        {
            get { return _MarginRight; }
            set { _MarginRight = value; }
        }

        /// <summary>
        /// Prepare(BaseSettings) reads PaperKind and Landscape to create the document; the defaults
        /// are A4 and portrait.
        /// </summary>
        [System.ComponentModel.Category("Paper")]
        public System.Drawing.Printing.PaperKind PaperKind
        {
            get { return _paper; }
            set { _paper = value; }
        }
        /// <summary>
        /// After Prepare has used this value to create the document, BaseStyle.PrintPage copies it
        /// onto the PDF document again for every page it prints.
        /// </summary>
        [System.ComponentModel.Category("Paper")]
        public bool Landscape
        {
            get { return _landscape; }
            set { _landscape = value; }
        }
        [System.ComponentModel.Category("PDF")]
        public bool PdfPageFitWindow
        {
            get { return _pdfPageFitWindow; }
            set { _pdfPageFitWindow = value; }
        }

        private int _MarginTop = 10;
        private int _MarginLeft = 10;
        private int _MarginBottom = 10;
        private int _MarginRight = 10;


        private System.Drawing.Printing.PaperKind _paper = System.Drawing.Printing.PaperKind.A4;
        private bool _landscape = false;
        private bool _pdfPageFitWindow = false;





    }
}
