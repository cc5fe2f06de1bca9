// Lines of the start clock's memory read (MemoryTimesControl) and the control's texts.
namespace QuariRex
{
    /// <summary>
    /// The memory read matches its lines against these prefixes.
    /// </summary>
    internal static class Protocol
    {
        /// <summary>The clock's answer when it cannot read its memory (to AssassinMachine.ReadMemory, "$8D49").</summary>
        public const string MemoryErrorLine = "$7E49";

        /// <summary>Start of each stored start: "$T" + bib (4) + " S< " + "hh:mm:ss.ffff" + " D " + difference "m:ss.ffff".</summary>
        public const string MemoryTimePrefix = "$T";
    }

    /// <summary>
    /// Fixed German texts, not taken from the localized Strings resources.
    /// </summary>
    internal static class Texts
    {
        public const string MemoryReadError = "Der Speicher der Startuhr konnte nicht gelesen werden.";
        public const string Error = "Fehler";
        public const string ExcelFileFilter = "Excel|*.xlsx";
    }
}
