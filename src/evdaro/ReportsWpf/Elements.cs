/*
 * Empty ContentPresenter subclasses that add no behaviour; they differ only by type, which gives
 * each kind of report element its own type.
 */
using System.Windows.Controls;

namespace evdaro.ReportsWpf
{
    public class PageBreakElement : ContentPresenter
    { }

    public class SpacerElement : ContentPresenter
    { }

    public class GroupElement : ContentPresenter
    { }

    public class RowElement : ContentPresenter
    { }

    public class ColumnHeaderElement : ContentPresenter
    { }
}
