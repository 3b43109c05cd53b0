using System;
using System.Data;
using System.Text;
using Pribemex.DB.Base;

namespace Pribemex.DB.Custom.Standard;

/// <summary>
/// GetCellValue reads from row.Table and does not use the table argument.
/// </summary>
internal static class DataTableExtensions
{
    /// <summary>
    ///     Gets the specified cell value in the specified data table row.
    /// </summary>
    /// <typeparam name="TValue">The type of the field to get.</typeparam>
    /// <param name="table">The current data table object.</param>
    /// <param name="row">The specified data row object.</param>
    /// <param name="columnName">The specified column name.</param>
    /// <returns>Value of the cell.</returns>
    public static TValue GetCellValue<TValue>(this DataTable table, DataRow row, string columnName)
    {
        // A missing column or a null or DBNull cell returns default(TValue), which is null for
        // string callers.
        var column = row.Table.Columns[columnName];
        if (column != null)
        {
            var obj = row[column.Ordinal];
            if (obj != null && obj != DBNull.Value)
            {
                return ValueConvert.Convert<TValue>(obj);
            }
        }

        return default;
    }
}
