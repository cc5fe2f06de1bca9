using System.Collections.Generic;

namespace evdaro.Reports
{
    /// <summary>
    /// Used when creating a Report.
    /// <para>Contains Column objects that are used to define the columns of a report</para>
    /// </summary>
    public class ColumnHeaderRow
    {
        /// <summary>
        /// Create a new ColumnHeaderRow and automatically add it to the report.ColumnHeaders collection
        /// </summary>
        public ColumnHeaderRow(Report report)
            : this(report, null)
        {
        }

        /// <summary>
        /// A list of columns
        /// </summary>
        public List<Column> Columns = new List<Column>();

        /// <summary>
        /// Create a new ColumnHeaderRow, optionally add Column objects, and add it to the report.ColumnHeaders collection
        /// </summary>
        public ColumnHeaderRow(Report report, params Column[] columns)
        {
            this.report = report;
            if (columns != null) Columns.AddRange(columns);
            // The report must not be null. Every row created, including clones, registers itself
            // here.
            report.ColumnHeaders.Add(this);
        }

        /// <summary>
        /// Returns the width of all the columns together with the space between each column
        /// </summary>
        public float WidthIncludingSpace
        {
            get
            {
                float widthinc = 0;
                // Only columns with positive width add SpaceX. For example, widths 100, 0 and 50
                // with SpaceX 5 give 160.
                foreach (Column c in Columns) widthinc += c.Width + (c.Width > 0 ? report.SpaceX : 0);
                return widthinc;
            }
        }

        /// <summary>
        /// Clone the ColumnHeaderRow and the Columns in it (the clone is added to the report.ColumnHeaders collection)
        /// </summary>
        /// <param name="withCaptions">True to keep the caption in the CloneHeaderRow columns, otherwise false to set the captions to ""</param>
        public ColumnHeaderRow Clone(bool withCaptions)
        {
            // The constructor adds this clone to report.ColumnHeaders, so a clone is never
            // detached from the report.
            ColumnHeaderRow cloneHeaderRow = new ColumnHeaderRow(report);
            // The columns are added directly, because Column.Clone never attaches them to a row.
            foreach (Column c in Columns) cloneHeaderRow.Columns.Add(c.Clone(withCaptions));
            return cloneHeaderRow;
        }

        private Report report;
    }
}
