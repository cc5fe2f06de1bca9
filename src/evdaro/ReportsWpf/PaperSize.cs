/*
 * Paper sizes a report page can use: A4 or Letter.
 */
namespace evdaro.ReportsWpf
{
    public enum PaperSizes { A4, Letter }
}
