/*
 * Extension methods for a WPF DataGrid: one commits pending edits and then detaches the grid from
 * its items, the other makes Enter move focus to the next element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace evdaro.Assorted;

public static class DataGridExtensions
{
    public static void SafelyClose(this DataGrid datagrid)
    {
        // Commits the cell before the row, so a cell still being edited reaches its row before the
        // row is committed.
        datagrid.CommitEdit(DataGridEditingUnit.Cell, true);
        datagrid.CommitEdit(DataGridEditingUnit.Row, true);
        datagrid.CommitEdit();
        
        try
        {
            datagrid.CanUserAddRows = false;
            datagrid.CanUserAddRows = true;
        }
        catch (Exception){}
        datagrid.ItemsSource = null;
    }
 
    public static void MoveAcrossOnEnter(this DataGrid datagrid)
    {
        // Each call subscribes another handler.
        datagrid.KeyDown += (_, e) =>
        {
            if (e.OriginalSource is not UIElement) return;
            switch (e.Key)
            {
                case Key.Enter:
                    e.Handled = true;
                    break;
                default:
                    return;
            }
        
            if (e.OriginalSource is not UIElement element) return;
            element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        };
    }
}
