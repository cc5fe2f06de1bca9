/*
 * Defines five precision levels and two rounding modes, each value tagged with a localization key
 * used as its display name.
 */
using evdaro.Localization;

namespace evdaro.Competition
{
    public enum Precision { [LocalizedEnumDisplayName("p1_1")]p1_1, [LocalizedEnumDisplayName("p1_10")] p1_10, [LocalizedEnumDisplayName("p1_100")] p1_100, [LocalizedEnumDisplayName("p1_1000")] p1_1000, [LocalizedEnumDisplayName("p1_10000")] p1_10000 }
    public enum RoundingMode { [LocalizedEnumDisplayName("Trim")] Trim = 0, [LocalizedEnumDisplayName("Trim")] Round = 1 }
}
