/*
 * Adds a named column of the given type that allows DBNull values.
 */
using System;
using System.Data;

namespace evdaro.Assorted;

public static class DataTableExtensions
{
    public static void AddNullable(this DataColumnCollection columns, string columnName, Type type)
    {
        var column = new DataColumn(columnName, type) {AllowDBNull = true};
        columns.Add(column);
    }
}    
