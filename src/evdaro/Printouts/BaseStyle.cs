/*
 * Lays out one PDF page at a time from a list of drawable elements placed inside the page area
 * minus the margins. Callers queue elements with AddElement, then PrintPage fills in placeholders
 * in the text elements, remembers which ones carry page, time, date or license markers, draws
 * everything and empties the list. The remembered elements outlive that clear, so Report.Finish
 * can draw them again on every page once the page count is known. Report's DrawString helpers also
 * change the shared StringFormat.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using C1.C1Pdf;

namespace evdaro.Printouts
{
    public abstract class BaseStyle : ElementBase
    {

        /// <summary>
        /// The C1 page rectangle is in points, so both of its corners go through point2mm. The left
        /// and top margins are passed as given, and the right and bottom margins are negated next
        /// to the far corner.
        /// </summary>
        public BaseStyle(C1.C1Pdf.C1PdfDocument pdf, int page, int marginTop, int marginLeft, int marginBottom, int marginRight)
            : base(null, page, ElementBase.point2mm(new PointF(pdf.PageRectangle.X,pdf.PageRectangle.Y)), marginLeft, marginTop,
                ElementBase.point2mm(new PointF(pdf.PageRectangle.X + pdf.PageRectangle.Width, pdf.PageRectangle.Y + pdf.PageRectangle.Height)), -marginRight, -marginBottom, ElementBase.enumVisibleOnPages.AllPages)
        {
            // All text drawing shares this one StringFormat: vertically centred, one unwrapped
            // line, trimmed per character when it doesn't fit. Each caller sets the horizontal
            // alignment.
            this.sf = new System.Drawing.StringFormat();
            this.sf.LineAlignment = System.Drawing.StringAlignment.Center;
            this.sf.Trimming = StringTrimming.Character;
            this.sf.FormatFlags = System.Drawing.StringFormatFlags.FitBlackBox | System.Drawing.StringFormatFlags.NoWrap | System.Drawing.StringFormatFlags.LineLimit;

            this.pdf = pdf;
        }

        /// <summary>
        /// Call this with page 1 first, because only later pages add a new PDF page. Settings and
        /// DrawableSpace must already be set, since this method reads both.
        /// </summary>
        public virtual System.Drawing.RectangleF PrintPage(int page)
        {
            foreach (ElementBase e in elements)
            {
                // The type test is exact, so subclasses of ElementText are neither scanned for
                // markers nor given placeholder values. If several elements carry the same marker,
                // the last one in the list wins.
                if (typeof(ElementText) == e.GetType())
                {
                    ElementText c = (ElementText)e;
                    
                    if (c.Text.Contains(evdaro.Printouts._strings.GenericPrint.PAGE) || c.Text.Contains(evdaro.Printouts._strings.GenericPrint.PAGE_2))
                    {
                        this.PageElement = c;
                    }
                    if (c.Text.Contains(evdaro.Printouts._strings.GenericPrint.TIME) || c.Text.Contains(evdaro.Printouts._strings.GenericPrint.TIME_SHORT))
                    {
                        this.CreationTimeElement = c;
                    }
                    if (c.Text.Contains(evdaro.Printouts._strings.GenericPrint.DATE) || c.Text.Contains(evdaro.Printouts._strings.GenericPrint.DATE_FULL))
                    {
                        this.CreationDateElement = c;
                    }
                    if (c.Text.Contains(evdaro.Printouts._strings.GenericPrint.LICENSE) || c.Text.Contains(evdaro.Printouts._strings.GenericPrint.LICENSE_2))
                    {
                        this.LicenseElement = c;
                    }

                    // Each key is wrapped in PLACEHOLDER_LEFT and PLACEHOLDER_RIGHT before
                    // matching. Text is rewritten in place, so the element no longer holds the
                    // placeholder afterwards.
                    foreach (System.Collections.Generic.KeyValuePair<string, string> pair in this.PlaceholderReplacements)
                    {
                        if (c.Text.Contains(evdaro.Printouts._strings.GenericPrint.PLACEHOLDER_LEFT + pair.Key + evdaro.Printouts._strings.GenericPrint.PLACEHOLDER_RIGHT))
                        {
                            c.Text = c.Text.Replace(evdaro.Printouts._strings.GenericPrint.PLACEHOLDER_LEFT + pair.Key + evdaro.Printouts._strings.GenericPrint.PLACEHOLDER_RIGHT, pair.Value);
                        }
                    }
                    
                }
            }

            this.pdf.Landscape = Settings.Landscape;

            if (page != 1)
            {
            pdf.NewPage();
            }
            foreach (ElementBase e in elements)
            {
                e.Draw();
            }
            // After the clear, every page needs its elements added again, while the marker fields
            // still point at this page's elements.
            this.elements.Clear();

            return this.DrawableSpace.RectPoint;
        }

        public void AddElement(ElementBase element)
        {
            this.elements.Add(element);
        }

        public System.Drawing.StringFormat sf;
        public C1.C1Pdf.C1PdfDocument pdf;

        public List<ElementBase> elements = new List<ElementBase>();

        public ElementFreespace DrawableSpace;
        public ElementText PageElement = null;
        public ElementText CreationDateElement = null;
        public ElementText CreationTimeElement = null;
        public ElementText LicenseElement = null;


        public BaseSettings Settings;

        public Dictionary<string, string> PlaceholderReplacements = new Dictionary<string, string>();
    }
}
