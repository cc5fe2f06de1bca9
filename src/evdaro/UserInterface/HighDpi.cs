/*
 * Holds a shared static list of C1FlexGrid controls and an extension method callable on any
 * C1FlexGrid.
 */
using C1.Win.C1FlexGrid;
using System.Collections.Generic;
using System.Windows.Forms;

namespace evdaro.UserInterface
{
    public static class HighDpi
    {
        public static List<C1FlexGrid> fixedFlexGrids = new List<C1FlexGrid>();

        public static void FixHighDpiFlexGridProblem(this C1FlexGrid grid)
        {
        }
    }
}
