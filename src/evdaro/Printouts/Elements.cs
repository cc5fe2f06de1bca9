using System.Drawing;

namespace evdaro.Printouts
{
    /// <summary>
    /// A rectangle on a printout page, placed from two anchor points (in mm) and offsets (in mm).
    /// Each element adds itself to its style, which draws it on the page it is printed on.
    /// </summary>
    public abstract class ElementBase
    {
        public enum enumVisibleOnPages
        {
            AllPages,
            FirstPageOnly
        }

        protected BaseStyle parent;
        protected int page;
        protected enumVisibleOnPages visibleOnPages;

        /// <summary>
        /// The rectangle runs from topLeft + (left, top) to bottomRight + (right, bottom). For
        /// example, topLeft (10, 10), top 2, bottomRight (200, 30) and bottom 0 give Y 12 to 30. On
        /// a page where the element is hidden, its bottom is set to its top, so the height is 0.
        /// </summary>
        public ElementBase(BaseStyle parent, int page, PointF topLeft, float left, float top, PointF bottomRight, float right, float bottom, enumVisibleOnPages visibleOnPages)
        {
            this.parent = parent;
            this.page = page;
            this.visibleOnPages = visibleOnPages;
            float y = topLeft.Y + top;
            // Visible reads page and visibleOnPages, so both must be assigned before this line
            // runs.
            RectMillimeter = RectangleF.FromLTRB(topLeft.X + left, y, bottomRight.X + right, Visible ? bottomRight.Y + bottom : y);
            // With a null parent the element is not registered, so no style draws it.
            parent?.AddElement(this);
        }

        public bool Visible
        {
            // Pages count from 1. FirstPageOnly shows the element only on page 1.
            get { return visibleOnPages == enumVisibleOnPages.AllPages || page == 1; }
        }

        public RectangleF RectMillimeter;

        public RectangleF RectPoint
        {
            get { return new RectangleF(mm2point(RectMillimeter.X), mm2point(RectMillimeter.Y), mm2point(RectMillimeter.Width), mm2point(RectMillimeter.Height)); }
        }

        public PointF TopLeft { get { return new PointF(RectMillimeter.Left, RectMillimeter.Top); } }
        public PointF TopRight { get { return new PointF(RectMillimeter.Right, RectMillimeter.Top); } }
        public PointF BottomLeft { get { return new PointF(RectMillimeter.Left, RectMillimeter.Bottom); } }
        public PointF BottomRight { get { return new PointF(RectMillimeter.Right, RectMillimeter.Bottom); } }

        public virtual void Draw()
        {
        }

        /// <summary>
        /// One point is 1/72 inch, or 0.352777778 mm. So 10 mm becomes about 28.35 pt.
        /// </summary>
        public static float mm2point(float mm)
        {
            return (float)((double)mm / 0.352777778);
        }

        public static PointF point2mm(PointF point)
        {
            return new PointF((float)((double)point.X * 0.352777778), (float)((double)point.Y * 0.352777778));
        }
    }

    public class ElementText : ElementBase
    {
        public string Text;
        protected StringAlignment alignment;
        protected Font font;
        protected Color color;

        public ElementText(BaseStyle parent, int page, string text, PointF topLeft, float left, float top, PointF bottomRight, float right, float bottom,
            StringAlignment alignment, Font font, Color color, enumVisibleOnPages visibleOnPages)
            : base(parent, page, topLeft, left, top, bottomRight, right, bottom, visibleOnPages)
        {
            Text = text;
            this.alignment = alignment;
            this.font = font;
            this.color = color;
        }

        public override void Draw()
        {
            // A text whose placeholders are still unfilled is drawn once they are (Report.Finish).
            if (!Visible || string.IsNullOrEmpty(Text) || Text.Contains(_strings.GenericPrint.PLACEHOLDER_LEFT))
                return;
            // The StringFormat is shared by every element of the style, so the alignment is set
            // again on every draw.
            parent.sf.Alignment = alignment;
            using (SolidBrush brush = new SolidBrush(color))
                parent.pdf.DrawString(Text, font, brush, RectPoint, parent.sf);
        }
    }

    /// <summary>
    /// A text column whose lines are separated by "&lt;br /&gt;", spread over its height.
    /// </summary>
    public class ElementColumn : ElementText
    {
        public ElementColumn(BaseStyle parent, int page, string text, PointF topLeft, float left, float top, PointF bottomRight, float right, float bottom,
            StringAlignment alignment, Font font, Color color, enumVisibleOnPages visibleOnPages)
            : base(parent, page, text, topLeft, left, top, bottomRight, right, bottom, alignment, font, color, visibleOnPages)
        {
        }

        static string[] Lines(string text)
        {
            // Null or empty text yields one empty line, so lines.Length is never 0 and the
            // division below is always defined.
            return (text ?? "").Split(new string[] { "<br />" }, System.StringSplitOptions.None);
        }

        public override void Draw()
        {
            if (!Visible)
                return;
            string[] lines = Lines(Text);
            // Each line gets an equal share of the height. For example, 3 lines in 30 pt get 10 pt
            // each.
            float height = RectPoint.Height / lines.Length;
            parent.sf.Alignment = alignment;
            using (SolidBrush brush = new SolidBrush(color))
                for (int i = 0; i < lines.Length; i++)
                    parent.pdf.DrawString(lines[i], font, brush, new RectangleF(RectPoint.X, RectPoint.Y + i * height, RectPoint.Width, height), parent.sf);
        }
    }

    public class ElementImage : ElementBase
    {
        protected string file;

        public ElementImage(BaseStyle parent, int page, string file, PointF topLeft, float left, float top, PointF bottomRight, float right, float bottom, enumVisibleOnPages visibleOnPages)
            : base(parent, page, topLeft, left, top, bottomRight, right, bottom, visibleOnPages)
        {
            this.file = file;
        }

        public override void Draw()
        {
            // A zero height covers both hidden elements and zero-sized ones. A missing file is
            // skipped without an error.
            if (Visible && RectMillimeter.Height > 0 && System.IO.File.Exists(file))
                using (Image image = Image.FromFile(file))
                    parent.pdf.DrawImage(image, RectPoint, ContentAlignment.MiddleCenter, C1.C1Pdf.ImageSizeModeEnum.Scale);
        }
    }

    public class ElementLine : ElementBase
    {
        protected double strength;
        protected Color color;

        public ElementLine(BaseStyle parent, int page, double strength, Color color, PointF topLeft, float left, float top, PointF bottomRight, float right, float bottom, enumVisibleOnPages visibleOnPages)
            : base(parent, page, topLeft, left, top, bottomRight, right, bottom, visibleOnPages)
        {
            this.strength = strength;
            this.color = color;
        }

        public override void Draw()
        {
            if (Visible)
                using (Pen pen = new Pen(color, (float)strength))
                    parent.pdf.DrawLine(pen, RectPoint.Left, RectPoint.Top, RectPoint.Right, RectPoint.Bottom);
        }
    }

    /// <summary>
    /// The space left for the printout's own content.
    /// </summary>
    public class ElementFreespace : ElementBase
    {
        /// <summary>
        /// Always AllPages, so the space keeps its full height on every page. It marks an area and
        /// draws nothing.
        /// </summary>
        public ElementFreespace(BaseStyle parent, int page, PointF topLeft, float left, float top, PointF bottomRight, float right, float bottom)
            : base(parent, page, topLeft, left, top, bottomRight, right, bottom, enumVisibleOnPages.AllPages)
        {
        }
    }
}
