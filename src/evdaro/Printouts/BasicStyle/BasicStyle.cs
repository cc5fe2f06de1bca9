/*
 * Lays out one page of a PDF printout in a fixed style. At the top are an image and two centered
 * header lines; on the first page a title between rules and four header columns follow. At the
 * bottom are two rows of three footer texts with images and a rule above a bottom image. PrintPage
 * rebuilds every element for the given page, each placed relative to the corners of elements
 * already created: the header chain grows down from the page's top corners, and the footer chain
 * grows up from its bottom corners. The space left between them becomes DrawableSpace before the
 * base class prints the page.
 */
using C1.C1Pdf;
using System.Drawing;

namespace evdaro.Printouts.BasicStyle
{
    public class BasicStyle : BaseStyle
        {

        // Elements
        public ElementImage ImageTop;
        public ElementImage ImageTopLeft;
        /// <summary>
        /// The corner images are 10 by 10 and sit at the inner bottom corners of ImageTop, on the
        /// first page only.
        /// </summary>
        public ElementImage ImageTopRight;
        /// <summary>
        /// The header lines use HeadlineFont and are 5 tall, each one placed under the bottom edge
        /// of the element before it.
        /// </summary>
        public ElementText Header1;
        public ElementText Header2;
        public ElementLine LineBeforeTitle;
        /// <summary>
        /// The title starts 1 above the bottom of LineBeforeTitle and is 10 tall; LineAfterTitle is
        /// drawn 2 above the title's bottom.
        /// </summary>
        public ElementText Title;
        public ElementLine LineAfterTitle;
        /// <summary>
        /// The four header columns share one row of HeaderColumnHeight; their x offsets come from w
        /// in PrintPage.
        /// </summary>
        public ElementColumn HeaderColumn1;
        public ElementColumn HeaderColumn2;
        public ElementColumn HeaderColumn3;
        public ElementColumn HeaderColumn4;
        public ElementText FooterTopLeft;
        /// <summary>
        /// The top footer row copies the horizontal extent of the bottom text below it and sits
        /// FooterLineHeight higher.
        /// </summary>
        public ElementText FooterTopMiddle;
        public ElementText FooterTopRight;
        public ElementText FooterBottomLeft;
        /// <summary>
        /// The bottom footer row is split using a third of ImageBottom's width, truncated. For a
        /// width of 190 the third is 63, so the left text runs from 0 to 127, the middle from 63 to
        /// 127 and the right from 126 to 190. The row sits between FooterLineHeight and 1 above the
        /// bottom image.
        /// </summary>
        public ElementText FooterBottomMiddle;
        public ElementText FooterBottomRight;
        /// <summary>
        /// The footer images are 24 wide and 6 tall and sit at the outer ends of the bottom footer
        /// row.
        /// </summary>
        public ElementImage FooterLeftImage;
        public ElementImage FooterRightImage;
        /// <summary>
        /// A rule along the top edge of the bottom footer row, running from its left end to its
        /// right end.
        /// </summary>
        public ElementLine FooterLine;
        /// <summary>
        /// Anchored to the page's bottom corners and FooterImageHeight tall; every footer element
        /// stacks upward from it.
        /// </summary>
        public ElementImage ImageBottom;

            /// <summary>
            /// The margins go to the base constructor; the settings object is kept in Settings for
            /// PrintPage.
            /// </summary>
            public BasicStyle(C1PdfDocument pdf, BasicSettings settings)
            : base(pdf, 1, settings.MarginTop, settings.MarginLeft, settings.MarginBottom, settings.MarginRight)
            {
                Settings = settings;
            }

            /// <summary>
            /// Elements must be created in this order, because each takes its anchor points from
            /// corners of one made earlier. The arguments give an anchor with x and y offsets for
            /// one corner, then an anchor with offsets for the opposite corner. Elements shown on
            /// the first page only are still built on every page, since later elements anchor to
            /// them.
            /// </summary>
            public override RectangleF PrintPage(int page)
            {
                // Each element below reads its text, image file, font or size from these settings.
                BasicSettings s = Settings as BasicSettings;
   
                // Top image
                ImageTop = new ElementImage(this, page, s.HeaderImageFile, TopLeft, 0, 0, TopRight, 0, s.HeaderImageHeight, ElementBase.enumVisibleOnPages.AllPages);
                // Header line 1
                Header1 = new ElementText(this, page, s.HeaderLine1, ImageTop.BottomLeft, 0, 0, ImageTop.BottomRight, 0, 5,
                                    StringAlignment.Center, s.HeadlineFont.ToFont(), Color.Black, ElementBase.enumVisibleOnPages.AllPages);
                // Header line 2
                Header2 = new ElementText(this, page, s.HeaderLine2, Header1.BottomLeft, 0, 0, Header1.BottomRight, 0, 5,
                                    StringAlignment.Center, s.HeadlineFont.ToFont(), Color.Black, ElementBase.enumVisibleOnPages.AllPages);
                // Top Left image
                ImageTopLeft = new ElementImage(this, page, s.HeaderImageLeftFile, ImageTop.BottomLeft, 0, 0, ImageTop.BottomLeft, 10, 10, ElementBase.enumVisibleOnPages.FirstPageOnly);
                // Top Right image
                ImageTopRight = new ElementImage(this, page, s.HeaderImageRightFile, ImageTop.BottomRight, -10, 0, ImageTop.BottomRight, 0, 10, ElementBase.enumVisibleOnPages.FirstPageOnly);

                // Line before title
                LineBeforeTitle = new ElementLine(this, page, 0.1, Color.Black, Header2.BottomLeft, 0, 1, Header2.BottomRight, 0, 1, ElementBase.enumVisibleOnPages.AllPages);
                // Title
                Title = new ElementText(this, page, s.Title, LineBeforeTitle.BottomLeft, 0, -1, LineBeforeTitle.BottomRight, 0, 10,
                                    StringAlignment.Center, s.TitleFont.ToFont(), Color.Black, ElementBase.enumVisibleOnPages.FirstPageOnly);
                // Line after title
                LineAfterTitle = new ElementLine(this, page, 0.1, Color.Black, Title.BottomLeft, 0, -2, Title.BottomRight, 0, -2, ElementBase.enumVisibleOnPages.FirstPageOnly);

                float b = 0.5f;
                // w is a quarter of the printable width minus b, truncated. For a width of 190,
                // 190 / 4 - 0.5 = 47, so the columns start at 0, 47, (int)94.5 = 94 and (int)141.5
                // = 141 and end at 47, 94, 141 and 188.
                int w = (int) (this.RectMillimeter.Width / 4 - b);

                // Header column 1
                HeaderColumn1 = new ElementColumn(this, page, s.HeaderColumn1, LineAfterTitle.BottomLeft, 0, 0, LineAfterTitle.BottomLeft, w, s.HeaderColumnHeight, StringAlignment.Near, s.TextFont.ToFont(), System.Drawing.Color.Black, ElementBase.enumVisibleOnPages.FirstPageOnly);
                // Header column 2
                HeaderColumn2 = new ElementColumn(this, page, s.HeaderColumn2, LineAfterTitle.BottomLeft, w, 0, LineAfterTitle.BottomLeft, 2*w, s.HeaderColumnHeight, StringAlignment.Near, s.TextFont.ToFont(), System.Drawing.Color.Black, ElementBase.enumVisibleOnPages.FirstPageOnly);
                // Header column 3
                HeaderColumn3 = new ElementColumn(this, page, s.HeaderColumn3, LineAfterTitle.BottomLeft, (int) (2 * w + b), 0, LineAfterTitle.BottomLeft, (int) (3 * w + b), s.HeaderColumnHeight, StringAlignment.Near, s.TextFont.ToFont(), System.Drawing.Color.Black, ElementBase.enumVisibleOnPages.FirstPageOnly);
                // Header column 4
                HeaderColumn4 = new ElementColumn(this, page, s.HeaderColumn4, LineAfterTitle.BottomLeft, (int) (3 * w + b), 0, LineAfterTitle.BottomLeft, (int) (4 * w + b), s.HeaderColumnHeight, StringAlignment.Near, s.TextFont.ToFont(), System.Drawing.Color.Black, ElementBase.enumVisibleOnPages.FirstPageOnly);

                // Bottom image
                ImageBottom = new ElementImage(this, page, s.FooterImageFile, BottomLeft, 0, -s.FooterImageHeight, BottomRight, 0, 0, ElementBase.enumVisibleOnPages.AllPages);
                // Bottom text left
                FooterBottomLeft = new ElementText(this, page, s.FooterBottomLeft, ImageBottom.TopLeft, 0, -s.FooterLineHeight, ImageBottom.TopRight, -(int) (ImageBottom.RectMillimeter.Width / 3), -1,
                                    StringAlignment.Near, s.FooterFont.ToFont(), Color.Black, ElementBase.enumVisibleOnPages.AllPages);
                // Bottom text middle
                FooterBottomMiddle = new ElementText(this, page, s.FooterBottomMiddle, ImageBottom.TopLeft, (int)(ImageBottom.RectMillimeter.Width / 3), -s.FooterLineHeight, ImageBottom.TopRight, -(int)(ImageBottom.RectMillimeter.Width / 3), -1,
                                    StringAlignment.Center, s.FooterFont.ToFont(), Color.Black, ElementBase.enumVisibleOnPages.AllPages);
                // Bottom text right
                FooterBottomRight = new ElementText(this, page, s.FooterBottomRight, ImageBottom.TopLeft, 2 * (int)(ImageBottom.RectMillimeter.Width / 3), -s.FooterLineHeight, ImageBottom.TopRight, 0, -1,
                                    StringAlignment.Far, s.FooterFont.ToFont(), Color.Black, ElementBase.enumVisibleOnPages.AllPages);

                // Bottom text top left
                FooterTopLeft = new ElementText(this, page, s.FooterTopLeft, FooterBottomLeft.TopLeft, 0, -s.FooterLineHeight, FooterBottomLeft.TopRight, 0, 0,
                                    StringAlignment.Near, s.FooterFont.ToFont(), Color.Black, ElementBase.enumVisibleOnPages.AllPages);
                // Bottom text top middle
                FooterTopMiddle = new ElementText(this, page, s.FooterTopMiddle, FooterBottomMiddle.TopLeft, 0, -s.FooterLineHeight, FooterBottomMiddle.TopRight, 0, 0,
                                    StringAlignment.Center, s.FooterFont.ToFont(), Color.Black, ElementBase.enumVisibleOnPages.AllPages);
                // Bottom text top Right
                FooterTopRight = new ElementText(this, page, s.FooterTopRight, FooterBottomRight.TopLeft, 0, -s.FooterLineHeight, FooterBottomRight.TopRight, 0, 0,
                                    StringAlignment.Far, s.FooterFont.ToFont(), Color.Black, ElementBase.enumVisibleOnPages.AllPages);

                // Bottom left image
                FooterLeftImage = new ElementImage(this, page, s.FooterLeftImage, FooterBottomLeft.TopLeft, 0, 0, FooterBottomLeft.TopLeft, 24, 6, ElementBase.enumVisibleOnPages.AllPages);
                // Bottom right image
                FooterRightImage = new ElementImage(this, page, s.FooterRightImage, FooterBottomRight.TopRight, -24, 0, FooterBottomRight.TopRight, 0, 6, ElementBase.enumVisibleOnPages.AllPages);
                // Footer Line
                FooterLine = new ElementLine(this, page, 0.1, Color.Black, FooterBottomLeft.TopLeft, 0, 0,
                            FooterBottomRight.TopRight, 0, 0, ElementBase.enumVisibleOnPages.AllPages);

                // The drawable area runs from 2 below the header columns to 1 above the top footer
                // row, and the rectangle from base.PrintPage is returned to the caller.
                DrawableSpace = new ElementFreespace(this, page, HeaderColumn1.BottomLeft, 0, 2, FooterTopRight.TopRight, 0, -1);
                return base.PrintPage(page);
            }
        }
}
