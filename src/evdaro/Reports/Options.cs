namespace evdaro.Reports
{
    /// <summary>
    /// Options - used when running in a kiosk-type situation when we don't want the operator changing any options for the report
    /// </summary>
    public class Options
    {
        /// <summary>
        /// Show the "Unofficial" mark of the report
        /// </summary>
        public bool Unofficial = false;

        /// <summary>
        /// Turn off any logos on the report
        /// </summary>
        public bool NoLogos = false;

        /// <summary>
        /// First Header line to print in the report (or empty string for none)
        /// </summary>
        public string HeaderLine1 = "";

        /// <summary>
        /// Second Header line to print in the report (or empty string for none)
        /// </summary>
        public string HeaderLine2 = "";

        /// <summary>
        /// Title of report (1 line)
        /// </summary>
        public string Title = "";

        /// <summary>
        /// Whether or not the columns can be resized on the report
        /// </summary>
        public bool AutosizeColumns = true;

        /// <summary>
        /// User Drawn Report?
        /// </summary>
        public bool UserDrawn = false;
    }
}
