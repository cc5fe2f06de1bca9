using System.ComponentModel;

namespace evdaro.ReportsWpf
{
    /// <summary>
    /// Data context for one page. Footer bindings read page numbers and formatted footer texts from
    /// it.
    /// </summary>
    public class PageSettingsBase : INotifyPropertyChanged
    {
        private int _page;
        private int _pages;
        private ReportSettingsBase _reportSettings;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Gets sets the current page
        /// </summary>
        public int Page
        {
            get { return _page; }
            set
            {
                _page = value;
                RaiseProperties();
            }
        }
        /// <summary>
        ///     Gets or sets the number of pages
        /// </summary>
        public int Pages
        {
            get { return _pages; }
            set
            {
                _pages = value;
                RaiseProperties();
            }
        }

        /// <summary>
        /// Raises each listed name whether or not this class declares it.
        /// </summary>
        private void RaiseProperties()
        {
            OnPropertyChanged("Page");
            OnPropertyChanged("Pages");
            OnPropertyChanged("PageOfPage");
            OnPropertyChanged("PageOfPages");
            OnPropertyChanged("PageXofY");
            OnPropertyChanged(""); // every property: the footer texts (BottomLeft1 ...) hold [p] and [tp]
        }

        /// <summary>
        ///     Gets or sets the report settings
        /// </summary>
        public ReportSettingsBase ReportSettings
        {
            get { return _reportSettings; }
            set { _reportSettings = value; }
        }
        /// <summary>
        ///     Gets the bottom left header
        /// </summary>
        public string BottomLeft1
        {
            // ReportSettings must be set before any footer property is read.
            get { return FormatString(ReportSettings.BottomLeft1); }
        }
        /// <summary>
        ///     Gets the bottom left header
        /// </summary>
        public string BottomLeft2
        {
            get { return FormatString(ReportSettings.BottomLeft2); }
        }
        /// <summary>
        ///     Gets the middle level text
        /// </summary>
        public string BottomCenter1
        {
            get { return FormatString(ReportSettings.BottomCenter1); }
        }
        /// <summary>
        ///     Gets the middle level text
        /// </summary>
        public string BottomCenter2
        {
            get { return FormatString(ReportSettings.BottomCenter2); }
        }
        /// <summary>
        ///     Gets the bottom right text
        /// </summary>
        public string BottomRight1
        {
            get { return FormatString(ReportSettings.BottomRight1); }
        }
        /// <summary>
        ///     Gets the bottom right text
        /// </summary>
        public string BottomRight2
        {
            get { return FormatString(ReportSettings.BottomRight2); }
        }
        /// <summary>
        ///     Formats the specified string given the page and page of page
        /// </summary>
        /// <param name="str">The string</param>
        /// <returns>The formatted string</returns>
        /// <remarks>
        ///     [p]      Page number
        ///     [tp]     Page of Page
        ///     [d]      Current date
        ///     [t]      Current time
        ///     [dt]     Current date/time
        /// </remarks>
        public virtual string FormatString(string str)
        {
            // Null or empty input gives "", never null.
            if (string.IsNullOrEmpty(str))
            {
                return "";
            }
            else
            {
                // No token contains another, so the order of replacements does not matter. With
                // Page 2 and Pages 5, "Page [p] of [tp]" becomes "Page 2 of 5". Each token reads
                // the clock separately. Month names and AM/PM follow the current culture, and
                // [date] uses the culture's short date pattern.
                return
                    str
                    .Replace("[p]", Page.ToString())
                    .Replace("[tp]", Pages.ToString())
                    .Replace("[d]", System.DateTime.Now.ToString("dd MMM yyyy"))
                    .Replace("[t]", System.DateTime.Now.ToString("hh:mm tt"))
                    .Replace("[dt]", System.DateTime.Now.ToString("dd MMM yyyy hh:mm tt"))
                    .Replace("[date]", System.DateTime.Now.ToString("d"))
                    ;
            }
        }
        /// <summary>
        ///     Initialized a new instance of the PageSettingsBase class
        /// </summary>
        /// <param name="page">The current page index</param>
        /// <param name="reportSettings">The report settings</param>
        public PageSettingsBase(int page, ReportSettingsBase reportSettings)
        {
            // Pages stays 0 until set later, so [tp] shows "0" until then.
            this.Page = page;
            this.ReportSettings = reportSettings;
        }
        /// <summary>
        ///     Raises property changed event
        /// </summary>
        /// <param name="propertyName">The name of the property that has been changed</param>
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
