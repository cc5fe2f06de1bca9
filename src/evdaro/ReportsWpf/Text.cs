/*
 * Text layout options: horizontal alignment, including decimal-point alignment, and overflow
 * trimming or scaling.
 */
namespace evdaro.ReportsWpf
{
    public enum TextAlignments { Left, Center, Right, DecimalPoint }
    public enum Trimmings { NoTrimming, TrimLastWord, Trim, Scale }
}
