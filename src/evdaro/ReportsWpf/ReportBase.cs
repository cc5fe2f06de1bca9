/*
 * Lays a queue of ContentPresenter elements onto fixed pages built from a page template type, and
 * supplies helpers that wrap content as group, column header, row or spacer elements and build
 * table grids. GenerateReport measures each element against the height left in the page's
 * PART_Report container and starts a new page on overflow or a page break, repeating the latest
 * column header at the top of later pages. The table helpers share rowColumnCounts, which tracks
 * per grid the next column index in its current row, so NewRow is called before the AddColumn
 * calls for each row.
 */
using evdaro.Assorted;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Threading;

namespace evdaro.ReportsWpf
{
    public class Report : DocumentBase
    {
        private List<ContentPresenter> elements;
        protected Type pageSettingsType;
        private Dictionary<Grid, int> rowColumnCounts = new Dictionary<Grid, int>();

        /// <summary>
        /// pageSettingsType defaults to PageSettingsBase; a derived type placed here must have a
        /// constructor taking the page number and report settings, because GenerateReport creates
        /// it through Activator with those two arguments.
        /// </summary>
        public Report(ReportSettingsBase reportSettings,ResourceDictionary resourceDictionary) : base(reportSettings,resourceDictionary)
        {
            this.ReportSettings = reportSettings;
            this.resourceDictionary = resourceDictionary;
            this.pageSettingsType = typeof(PageSettingsBase);
        }

        /// <summary>
        /// Each page gets a new instance of type, which must be a ContentControl whose Content is a
        /// Grid naming the ItemsControls PART_Report, PART_PreReport and PART_PostReport.
        /// </summary>
        public FixedDocument GenerateReport(Type type, List<ContentPresenter> elements, List<ContentPresenter> preElements=null, List<ContentPresenter> postElements=null)
        {
            this.elements = elements;
            this.Document = new FixedDocument();
            Size size = ReportSettings.GetPaperSize();
            landscape = ReportSettings.Landscape;
            Document.DocumentPaginator.PageSize = size;
            Queue<ContentPresenter> workElements = new Queue<ContentPresenter>(elements);
            List<PageSettingsBase> workPageSettings = new List<PageSettingsBase>();
            int pageNo = 1;
            bool finished = false;
            // Holds the most recent column header seen, so later pages can start with a copy of
            // it.
            ColumnHeaderElement columnHeaderElement = null;
            while (!finished)
            {
                PageContent page = new PageContent();
                Document.Pages.Add(page);
                FixedPage fixedPage = new FixedPage();
                page.Child = fixedPage;
                ContentControl cControl = Activator.CreateInstance(type) as ContentControl;
                fixedPage.Children.Add(cControl);
                Grid grid = cControl.Content as Grid;
                ItemsControl elementContainer = grid.FindName("PART_Report") as ItemsControl;
                ItemsControl preElementContainer = grid.FindName("PART_PreReport") as ItemsControl;
                ItemsControl postElementContainer = grid.FindName("PART_PostReport") as ItemsControl;
                // The page settings become the page's DataContext, so template bindings such as
                // footer texts read this page's number.
                PageSettingsBase pageSettings = (PageSettingsBase)Activator.CreateInstance(pageSettingsType, pageNo, ReportSettings);
                workPageSettings.Add(pageSettings);
                fixedPage.DataContext = pageSettings;
                cControl.Width = Document.DocumentPaginator.PageSize.Width;
                cControl.Height = Document.DocumentPaginator.PageSize.Height;
                // Measure, arrange and layout must run before ActualWidth and ActualHeight of the
                // containers are read below.
                fixedPage.Measure(size);
                fixedPage.Arrange(new Rect(new Point(), size));
                fixedPage.UpdateLayout();
                double height = 0;
                if (columnHeaderElement != null)
                {
                    // The copy is skipped when the next queued element is itself a column header,
                    // which would otherwise appear twice at the page top.
                    if (!(workElements.Count > 0 && workElements.Peek() is ColumnHeaderElement))
                    {
                        // A new header presenter is built because the original already sits in an
                        // earlier page's container.
                        var elem = GetColumnHeaderElement(columnHeaderElement.ContentTemplate);
                        elem.Measure(new Size(elementContainer.ActualWidth, double.PositiveInfinity));
                        var desiredHeight = Math.Ceiling(elem.DesiredSize.Height);
                        height += desiredHeight;
                        elementContainer.Items.Add(elem);
                    }
                }
                if (preElements!=null)
                {
                    foreach(var preElement in preElements)
                    {
                        // Pre and post elements are copied per page for the same reason: one
                        // presenter cannot sit in two pages' containers.
                        preElementContainer.Items.Add(new ContentPresenter() { Content=preElement.Content, ContentTemplate=preElement.ContentTemplate });
                    }
                }
                if (postElements != null)
                {
                    foreach (var postElement in postElements)
                    {
                        postElementContainer.Items.Add(new ContentPresenter() { Content = postElement.Content, ContentTemplate = postElement.ContentTemplate });
                    }
                }
                // Layout runs again so the pre and post content has taken its space before the
                // remaining report height is read.
                fixedPage.UpdateLayout();
                if (elementContainer.ActualHeight == 0)
                {
                    MessageBox.Show("Element container empty height.  Have you defined a tall enough MinHeight in the FirstPageTemplate and PageTemplate", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return Document;
                }
                // This is 1 when a header copy was added and 0 otherwise; the first real element
                // is always placed even if too tall, so an oversized element cannot make the loop
                // add empty pages forever.
                int itemsAtPageTop = elementContainer.Items.Count;
                while (workElements.Count > 0)
                {
                    ContentPresenter element = workElements.Peek();
                    // A page break is consumed here; on a page that already holds items it ends
                    // the page, otherwise it is skipped, so a break never produces a blank page.
                    if (element is PageBreakElement)
                    {
                        workElements.Dequeue();
                        if (elementContainer.Items.Count > 0)
                        {
                            break;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else if (element is ColumnHeaderElement)
                    {
                        columnHeaderElement = element as ColumnHeaderElement;
                    }
                    element.Measure(new Size(elementContainer.ActualWidth, double.PositiveInfinity));
                    var desiredHeight = Math.Ceiling(element.DesiredSize.Height);
                    // Heights are rounded up first. With a 500-high container, 470 already used
                    // and an element measuring 39.2, 470 + 40 = 510 exceeds 500, so the element
                    // stays queued and the next page starts with it.
                    if (height + desiredHeight <= elementContainer.ActualHeight || elementContainer.Items.Count == itemsAtPageTop)
                    {
                        elementContainer.Items.Add(element);
                        height += desiredHeight;
                        workElements.Dequeue();
                    }
                    else
                    {
                        break;
                    }
                }
                pageNo++;
                // A page ends either at a break or on overflow, and pages keep being added until
                // the queue is empty.
                if (workElements.Count == 0)
                {
                    finished = true;
                }
            }
            // Page totals are known only after all pages exist; setting Pages raises change
            // notifications so text holding [tp] refreshes.
            foreach (PageSettingsBase ps in workPageSettings)
            {
                ps.Pages = Document.Pages.Count;
            }
            return Document;
        }

        public GroupElement GetGroupElement(object content, DataTemplate dataTemplate)
        {
            return new GroupElement()
            {
                Content = content,
                ContentTemplate = dataTemplate,
            };
        }

        public ColumnHeaderElement GetColumnHeaderElement(DataTemplate dataTemplate)
        {
            return new ColumnHeaderElement()
            {
                Content = null,
                ContentTemplate = dataTemplate
            };
        }

        public RowElement GetRowElement(object content, DataTemplate dataTemplate)
        {
            return new RowElement()
            {
                Content = content,
                ContentTemplate = dataTemplate,
            };
        }

        public ContentPresenter GetSpacerElement(DataTemplate dataTemplate)
        {
            return new SpacerElement()
            {
                ContentTemplate = dataTemplate
            };
        }

        /// <summary>
        /// Two row definitions are added per row and resetting the counter starts the new row at
        /// column 0; AddColumn places elements in the last row definition.
        /// </summary>
        public void NewRow(Grid grid)
        {
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            rowColumnCounts[grid] = 0;
        }

        /// <summary>
        /// Add the column to the table
        /// </summary>
        /// <param name="grid">The table grid</param>
        /// <param name="columnElement">The column element</param>
        public void AddColumn(Grid grid, FrameworkElement columnElement, string width, string sharedSizeGroup)
        {
            //reset the column counter if its the first column
            if (grid.ColumnDefinitions.Count == 0)
            {
                // A grid with no columns yet starts at column 0 even if NewRow was never called
                // for it.
                rowColumnCounts[grid] = 0;
            }

            //add new column
            ColumnDefinition coldef = new ColumnDefinition();
            if (!string.IsNullOrEmpty(width))
            {
                try
                {
                    // A width string the converter cannot parse is ignored, leaving the column at
                    // its default star width.
                    coldef.Width = (GridLength)lengthConverter.ConvertFromString(width);
                }
                catch (Exception)
                {
                }
            }
            // Only non-star widths join the shared size group; star columns keep proportional
            // sizing. Underscores are removed from the group name first.
            if (!coldef.Width.IsStar)
            {
                coldef.SharedSizeGroup = sharedSizeGroup.Replace("_", "");
            }
            grid.ColumnDefinitions.Add(coldef);

            //add element
            columnElement.SetValue(Grid.ColumnProperty, rowColumnCounts[grid]);
            // With no row definitions the element goes to row 0; otherwise to the last row added.
            columnElement.SetValue(Grid.RowProperty, grid.RowDefinitions.Count > 0 ? grid.RowDefinitions.Count - 1 : 0);
            grid.Children.Add(columnElement);

            //update counter
            rowColumnCounts[grid] = rowColumnCounts[grid] + 1;
        }

        /// <summary>
        /// Hides the specified column
        /// </summary>
        /// <param name="grid">The table grid</param>
        /// <param name="columnIndex">The column to hide</param>
        public void HideColumn(Grid grid, int columnIndex)
        {
            // Setting the width to zero keeps the column definition and its element, so later
            // column indexes do not shift.
            grid.ColumnDefinitions[columnIndex].Width = new GridLength(0);
        }
    }
}
