/*
 * Reads one named cell from a DataRow and converts it with ValueConvert. A missing column, null or
 * DBNull yields the type's default.
 */
using System;
using System.Data;
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.Standard
{
    internal static class DataTableExtensions
    {
        public static TValue? GetCellValue<TValue>(this DataTable table, DataRow row, string columnName)
        {
            // The column is looked up in row.Table, so the table this method extends is never
            // read.
            var columnStore = row.Table.Columns[columnName];
            if (columnStore != null)
            {
                object value = row[columnStore.Ordinal];
                if (value != null && value != DBNull.Value)
                {
                    return ValueConvert.Convert<TValue>(value);
                }
            }
            return default;
        }
    }
}
