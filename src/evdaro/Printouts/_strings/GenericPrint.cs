namespace evdaro.Printouts._strings
{
    /// <summary>
    /// The placeholders that printout texts may hold, and the default font names.
    /// </summary>
    public static class GenericPrint
    {
        public const string PAGE = "{page}";
        public const string PAGE_2 = "{pages}";
        /// <summary>
        /// The default top-right footer text. It needs both numbers, which Report.Finish fills in
        /// after printing.
        /// </summary>
        public const string PAGE_FULL = "Page {page} of {pages}";
        public const string TIME = "{time}";
        public const string TIME_SHORT = "{shorttime}";
        public const string DATE = "{date}";
        public const string DATE_FULL = "{fulldate}";
        public const string LICENSE = "{license}";
        public const string LICENSE_2 = "{licence}";
        /// <summary>
        /// ElementText.Draw skips any text containing this character, so a literal "{" in printed
        /// text is never drawn.
        /// </summary>
        public const string PLACEHOLDER_LEFT = "{";
        public const string PLACEHOLDER_RIGHT = "}";
        public const string FONT_ARIAL = "Arial";
        public const string FONT_COURIER_NEW = "Courier New";
    }
}
