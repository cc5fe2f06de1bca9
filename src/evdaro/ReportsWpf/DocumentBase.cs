/*
 * Builds paged fixed documents for reports and sends them to a preview window, a printer chosen in
 * a dialog, a PDF print queue or an XPS file. GenerateDocument turns each supplied element into
 * one page made from a page template type, gives each page its own settings object, and stores the
 * result in Document together with the orientation from ReportSettings. The instance print and
 * export methods read that stored document and orientation, so GenerateDocument must run before
 * them. Static helpers list the paper sizes of installed print queues and rebuild DataTemplates
 * from XAML content, while resourceDictionary supplies the templates read by
 * ExtractContentFromDataTemplate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.IO;
using System.IO.Packaging;
using evdaro.UserInterface;
using System.Collections;
using evdaro.Assorted;
namespace evdaro.ReportsWpf
{
    public  class DocumentBase
    {
        protected GridLengthConverter lengthConverter = new GridLengthConverter();
        /// <summary>
        /// Orientation used by the print and export methods; it is set from ReportSettings each
        /// time GenerateDocument runs.
        /// </summary>
        protected bool landscape = false;
        /// <summary>
        /// Null until GenerateDocument assigns it; PrintDocument, PrintDocumentToPdf and
        /// PrintDocumentToXps read it.
        /// </summary>
        public FixedDocument Document;
        public ReportSettingsBase ReportSettings;
        protected ResourceDictionary resourceDictionary;
        public ExcelExportHandler ExportToExcel=null;
        public DocumentBase(ReportSettingsBase reportSettings, ResourceDictionary resourceDictionary)
        {
            this.ReportSettings = reportSettings;
            this.resourceDictionary = resourceDictionary;
        }
       
       
        /// <summary>
        /// Builds one page per element of pageContents, in list order, and returns the same
        /// document it stores in Document. type must be a ContentControl with a parameterless
        /// constructor whose Content is a Grid holding an element named ContentHolder.
        /// pageSettingsType needs a constructor taking an int and a ReportSettingsBase. An empty
        /// list yields a document with no pages.
        /// </summary>
        public FixedDocument GenerateDocument(Type type, List<FrameworkElement> pageContents, Type pageSettingsType, bool landscape)
        {
            this.landscape = landscape;

            Document = new FixedDocument();

            // The size is in units of 1/96 inch and already swapped for landscape, so it is used
            // as is for the paginator and for layout.
            Size size = ReportSettings.GetPaperSize();

                // The stored orientation comes from the report settings, which also decided the
                // size above.
                this.landscape = ReportSettings.Landscape;
                Document.DocumentPaginator.PageSize = size;

            int pagenumber = 1;
            // The queue hands out the page contents in the order of the input list.
            Queue<FrameworkElement> q = new Queue<FrameworkElement>(pageContents);
            var settingsCollection = new List<PageSettingsBase>();

            while (q.Count > 0)
            {
                PageContent pageContent = new PageContent();
                FixedPage fixedPage = new FixedPage();
                ContentControl page = Activator.CreateInstance(type) as ContentControl;
                ContentControl contentControl = (page.Content as Grid).FindName("ContentHolder") as ContentControl;
                

                fixedPage.Children.Add(page);
                pageContent.Child = fixedPage;
                Document.Pages.Add(pageContent);

                //construct page setting object from provided type paramter
                PageSettingsBase pageSettings = (PageSettingsBase)Activator.CreateInstance(pageSettingsType, new object[] { pagenumber, ReportSettings });
                settingsCollection.Add(pageSettings);
                // Bindings inside the page template resolve against this per-page settings object,
                // which received the page number.
                fixedPage.DataContext = pageSettings;

                page.Width = Document.DocumentPaginator.PageSize.Width;
                page.Height = Document.DocumentPaginator.PageSize.Height;
                // Layout runs on the empty template at full paper size, and the report content is
                // placed into ContentHolder afterwards.
                fixedPage.Measure(size);
                fixedPage.Arrange(new Rect(new Point(), size));
                fixedPage.UpdateLayout();
                contentControl.Content = q.Dequeue();
                pagenumber++;
            }

            // The total page count is only known once the loop ends, so it is filled in
            // afterwards; for example, three input elements give pages numbered 1 to 3, each with
            // Pages set to 3.
            foreach (var x in settingsCollection)
            {
                x.Pages = Document.Pages.Count;
            }
            
            return Document;


        }
        
        public void ShowPreview(bool isExecutedOnSeperateThread)
        {
                var wnd = new PreviewWindow(this, isExecutedOnSeperateThread);
                // Falls back to a fixed caption when the report title is null or empty.
                wnd.Title = !string.IsNullOrEmpty(this.ReportSettings.Title) ? this.ReportSettings.Title : "Report Preview";
                wnd.Show();
        }
        public void ShowPreview()
        {
            ShowPreview(false);
        }
        /// <summary>
        /// Prints the document built by GenerateDocument, requesting the stored orientation.
        /// </summary>
        public void PrintDocument()
        {
            PrintDocument(this.Document, "Report Print",
                new PrintTicket() { PageOrientation = (landscape ? PageOrientation.Landscape : PageOrientation.Portrait) });
        }
         public static void PrintDocument(FixedDocument document, string jobName, PrintTicket printTicket)
        {
            PrintDialog pd = new PrintDialog();
            // A cancelled or closed dialog returns without printing.
            bool? result = pd.ShowDialog();
            if (result != true)
                return;
            PrintTicket defaultTicket = pd.PrintQueue.DefaultPrintTicket;
            // Merging in two steps sets the precedence: the dialog's ticket overrides the caller's
            // ticket, which overrides the queue default. A landscape request therefore stays
            // landscape unless the dialog's ticket sets another orientation.
            printTicket = pd.PrintQueue.MergeAndValidatePrintTicket(defaultTicket, printTicket).ValidatedPrintTicket;
            printTicket = pd.PrintQueue.MergeAndValidatePrintTicket(printTicket, pd.PrintTicket).ValidatedPrintTicket;
            // The job description is the name the queue shows for the job.
            pd.PrintQueue.CurrentJobSettings.Description = jobName;
            XpsDocumentWriter writer = PrintQueue.CreateXpsDocumentWriter(pd.PrintQueue);
            writer.Write(document, printTicket);
        }
        public void PrintDocumentToPdf()
        {
            // The ticket requests both the paper size from the settings and the stored
            // orientation.
            PrintDocumentToPdf(this.Document, evdaro.Assorted.Environment.ToSafeFilename(this.ReportSettings.FileName, "_", '_'),
             new PrintTicket() { PageMediaSize = this.ReportSettings.GetPageMediaSize(),PageOrientation = (landscape ? PageOrientation.Landscape : PageOrientation.Portrait) });
        }
        public void PrintDocumentToPdf(FixedDocument document, string filename, PrintTicket printTicket)
        {
            // A null or empty name falls back to a fixed job name.
            if (string.IsNullOrEmpty(filename))
                filename = "Report PDF";
            PrintServer server = new PrintServer();
            bool found = false;
            // Only the first matching queue is used. Its name must contain pdf in any letter case,
            // it must not be pending deletion, and its name must not start with microsoft; for
            // example, a queue named My PDF Writer qualifies but Microsoft Print to PDF is
            // skipped.
            foreach (var queue in server.GetPrintQueues())
            {
                if (!queue.Name.ToLower().Contains("pdf"))
                    continue;
                if (queue.IsPendingDeletion || queue.Name.ToLower().StartsWith("microsoft"))
                    continue;
                found = true;
                // The queue's user ticket is merged with the caller's ticket, and the caller's
                // paper size and orientation take precedence.
                printTicket = queue.MergeAndValidatePrintTicket(queue.UserPrintTicket, printTicket).ValidatedPrintTicket;
              
                queue.CurrentJobSettings.Description = filename;
                XpsDocumentWriter writer = PrintQueue.CreateXpsDocumentWriter(queue);
                writer.Write(document, printTicket);
                break;
            }
            // When no queue qualified, nothing is printed and the user only sees this message box.
            if (!found)
                MessageBox.Show("An error was encountered attempting to print to PDF due to the following possible causes: " + System.Environment.NewLine + "Microsoft PDF or Adobe PDF printer have not been installed correctly.  Please reinstall and ensure that the printers are listed in the Windows device and printers in the Control Panel If they are still not been found,First try uninstall the file 'c:\\Program Files\\Common Files\\Microsoft Shared\\Office11\\Office11\\MODI35.TLB and reinstall the PDF printers", "PDF PRINTING ERROR",
          
                   MessageBoxButton.OK, MessageBoxImage.Hand);
        }


        internal void PrintDocumentToXps(string filename)
        {
            PrintDocumentToXps(this.Document, filename, 
                new PrintTicket() { PageOrientation = (landscape ? PageOrientation.Landscape : PageOrientation.Portrait) });
        }
        public void PrintDocumentToXps(FixedDocument document, string filename, PrintTicket printTicket)
        {
            // The package is opened for writing with maximum compression, and Close flushes and
            // closes the package file.
            XpsDocument xpsd = new XpsDocument(filename, FileAccess.Write, CompressionOption.Maximum);
            XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(xpsd);
            writer.Write(document.DocumentPaginator, printTicket);
            xpsd.Close();
           
        }
        
       
        /// <summary>
        /// Collects the paper sizes of every installed print queue. It keeps the first size seen
        /// for each size name, so a size offered by several printers appears once. It then orders
        /// the sizes by the enumeration value of their names rather than alphabetically.
        /// </summary>
        public static List<PageMediaSize> GetPaperSizes()
        {
            List<PageMediaSize> items = new List<PageMediaSize>();
            PrintServer server = new PrintServer();
            foreach (var queue in server.GetPrintQueues())
            {
                foreach (var pageMediaSize in queue.GetPrintCapabilities().PageMediaSizeCapability)
                {
                    if (items.FirstOrDefault(a => a.PageMediaSizeName == pageMediaSize.PageMediaSizeName) == null)
                        items.Add(pageMediaSize);
                }
            }
            items = items.OrderBy(a => a.PageMediaSizeName).ToList();
            return items;

        }
        /// <summary>
        /// Returns a ContentPresenter that renders content through dataTemplate; a null template
        /// throws ArgumentNullException.
        /// </summary>
        public ContentPresenter GetElement(object content, DataTemplate dataTemplate)
        {
            if (dataTemplate == null)
                throw new ArgumentNullException("DataTemplate cannot be null");
            return new ContentPresenter() { Content = content, ContentTemplate = dataTemplate };
        }
        public ContentPresenter GetPageBreakElement()
        {
            return new PageBreakElement();
        }
        public void ExtractContentFromDataTemplate(string dataTemplateKey,
            out FrameworkElement content, out Grid grid)
        {
            // The key must name a DataTemplate in the dictionary. content is its freshly loaded
            // visual tree, and grid is the element named P within it, or null if there is none.
            DataTemplate dataTemplate = resourceDictionary[dataTemplateKey] as DataTemplate;
          
            content = dataTemplate.LoadContent() as FrameworkElement;
            grid = content.FindName("P") as Grid;
        }
        public static DataTemplate ConstructDataTemplateFromContent(FrameworkElement content)
        {
            // The serialized content is wrapped in a DataTemplate whose root is a Grid and then
            // parsed back, giving a template that creates a new copy of the content each time it
            // is loaded.
            StringBuilder element = new StringBuilder();
            element.Append(@"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""  
xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" ><Grid>");
            element.Append(content.ToXaml());
            element.Append(@"</Grid></DataTemplate>");
            return XamlReader.Parse(element.ToString()) as DataTemplate;

        }
        public static DataTemplate ConstructDataTemplateFromContent(FrameworkElement content,string stringToReplace, string stringForReplace)
        {
            StringBuilder element = new StringBuilder();
            element.Append(@"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""  
xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" ><Grid>");
            element.Append(content.ToXaml());
            element.Append(@"</Grid></DataTemplate>");
            // The replacement runs over the whole XAML text, wrapper included, before parsing, so
            // every occurrence changes; for example, replacing a property name renames it in every
            // binding of the content.
            return XamlReader.Parse(element.ToString().Replace(stringToReplace,stringForReplace)) as DataTemplate;

        }
    }
}
