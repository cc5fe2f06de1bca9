using System.Drawing;

namespace evdaro.Reports
{
    /// <summary>
    /// Used when creating a Report.
    /// A heading row that starts a group in the report
    /// </summary>
    public class GroupRow : Row
    {
        private string text;

        /// <summary>
        /// Create a new GroupRow object
        /// </summary>
        /// <param name="report"></param>
        /// <param name="text">The text to display in the group</param>
        public GroupRow(Report report, string text) : this(report, text, false)
        {
        }

        /// <summary>
        /// Create a new GroupRow object
        /// </summary>
        /// <param name="report"></param>
        /// <param name="text">The text to display in the group</param>
        /// <param name="requiresPageBreakBefore">True to specify that the report should print this row at the top of the next page</param>
        public GroupRow(Report report, string text, bool requiresPageBreakBefore)
            : base(report)
        {
            this.text = text;
            this.RequiresPageBreakBefore = requiresPageBreakBefore;
        }

        /// <summary>
        /// Needs room for four row heights, not just one, before the printable bottom. For example,
        /// with RowLineHeight 4 the heading needs 16 mm left on the page or it moves to the next
        /// page.
        /// </summary>
        internal override bool RowTooTallForPage(Report report, float y)
        {
            float height = report.Settings.RowLineHeight;
            return y + (height * 4) > report.PrintableAreaRows.Bottom;
        }

        internal override float RenderRow(Report report, float y)
        {
            // The bookmark is added at level 0 with y as passed in, before the shift below.
            report.AddBookmark(0, this.text, y);
            float x,height; float width = report.PrintableAreaRows.Width;
            x = report.Settings.MarginLeft;
            // Moves the band down by 1 mm, so this row uses height + 1 of the page, not height
            // alone.
            y++;
            height = report.Settings.RowLineHeight;
            // The silver band spans the full printable width, whatever the columns are.
            report.FillRectangle(Color.Silver, x, y, width, height);
            // GroupTitle is prepended exactly as it is. An empty title leaves only the group text.
            report.DrawString(report.GroupTitle + this.text, report.Settings.RowFont,
                Color.Black, StringAlignment.Near, 
                x, y, width, height, FontStyle.Bold);
            y +=  height;
            return y;
        }
    }

    /// <summary>
    /// Used when creating a Report.
    /// A heading row that starts a subgroup in the report
    /// </summary>
    public class Group2Row : Row
    {
        private string text;

        /// <summary>
        /// Create a new Group2Row object
        /// </summary>
        /// <param name="report"></param>
        /// <param name="text">The text to display in the group</param>
        public Group2Row(Report report, string text) : this(report, text, false)
        {
        }

        /// <summary>
        /// Create a new Group2Row object
        /// </summary>
        /// <param name="report"></param>
        /// <param name="text">The text to display in the group</param>
        /// <param name="requiresPageBreakBefore">True to specify that the report should print this row at the top of the next page</param>
        public Group2Row(Report report, string text, bool requiresPageBreakBefore)
            : base(report)
        {
            this.text = text;
            this.RequiresPageBreakBefore = requiresPageBreakBefore;
        }

        /// <summary>
        /// Same four-row room test as GroupRow.
        /// </summary>
        internal override bool RowTooTallForPage(Report report, float y)
        {
            float height = report.Settings.RowLineHeight;
            return y + (height * 4) > report.PrintableAreaRows.Bottom;
        }

        /// <summary>
        /// Unlike GroupRow, this adds no bookmark and no 1 mm shift, so it uses exactly one
        /// RowLineHeight. Report resets CurrentRowInGroup only for GroupRow, not for this row.
        /// </summary>
        internal override float RenderRow(Report report, float y)
        {
            float x, height; float width = report.PrintableAreaRows.Width;
            x = report.Settings.MarginLeft;
            height = report.Settings.RowLineHeight;
            report.FillRectangle(Color.Silver, x, y, width, height);
            report.DrawString(report.Group2Title + this.text, report.Settings.RowFont,
                Color.Black, StringAlignment.Near,
                x, y, width, height, FontStyle.Bold);
            y += height;
            return y;
        }
    }
}
