/*
 * Severity categories for log entries, ordered from information through exception.
 */
namespace evdaro.Logging
{
    public enum LogTypes { Information, Success, Warning, Error, Exception }
}
