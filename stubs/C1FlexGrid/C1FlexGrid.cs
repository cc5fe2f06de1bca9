// Stand-in for ComponentOne's C1FlexGrid (C1.Win.C1FlexGrid), which no package registry serves.
// The program only names the type (evdaro/UserInterface/HighDpi.cs, whose method takes a grid and does nothing),
// so the stand-in is a plain WinForms control.
namespace C1.Win.C1FlexGrid
{
    /// <summary>
    /// Draws no grid and has no rows or columns, unlike the real C1FlexGrid.
    /// </summary>
    public class C1FlexGrid : System.Windows.Forms.Control
    {
    }
}
