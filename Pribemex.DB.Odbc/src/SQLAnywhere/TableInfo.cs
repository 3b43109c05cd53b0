/*
 * Implements ITableInfo for SQL Anywhere by forwarding each member to the matching Do-prefixed
 * method of TableInfoBase, adding no logic of its own. The identifier-delimiting function and
 * ISQLHelper from the primary constructor are passed straight to the base, which owns the table
 * name, owner and column list.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.SQLAnywhere;

internal class TableInfo(Func<string, string> delimitIdentifier, ISQLHelper sqlHelper) : TableInfoBase(delimitIdentifier, sqlHelper), ITableInfo
{
    public string GetName()
    {
        return DoGetName();
    }

    public string GetOwner()
    {
        return DoGetOwner();
    }

    /// <summary>
    /// Takes a length and a scale but no precision; all seven values go unchanged to the base, and
    /// the returned int comes from DoAddColumn.
    /// </summary>
    public int AddColumn(string strName, string strDataType, int iLength, int iScale, bool bIdentity,
        bool bIsNullable, string strDefValue)
    {
        return DoAddColumn(strName, strDataType, iLength, iScale, bIdentity, bIsNullable, strDefValue);
    }

    /// <summary>
    /// Adds a column from an existing IColumnSchema instead of separate values.
    /// </summary>
    public int AddColumn(IColumnSchema column)
    {
        return DoAddColumn(column);
    }

    public int GetColumnCount()
    {
        return DoGetColumnCount();
    }

    public string GetColumnDataType(int iColumnIndex)
    {
        return DoGetColumnDataType(iColumnIndex);
    }

    public string GetColumnDefaultValue(int iColumnIndex)
    {
        return DoGetColumnDefaultValue(iColumnIndex);
    }

    public string GetColumnName(int iColumnIndex)
    {
        return DoGetColumnName(iColumnIndex);
    }

    public bool IsColumnNullable(int iColumnIndex)
    {
        return DoIsColumnNullable(iColumnIndex);
    }

    public bool Identity(int iColumnIndex)
    {
        return DoIdentity(iColumnIndex);
    }

    public void SetName(string strName)
    {
        DoSetName(strName);
    }

    public void SetOwner(string strOwner)
    {
        DoSetOwner(strOwner);
    }

    public override string ToString()
    {
        // The text comes entirely from DoToString in the base.
        return DoToString();
    }
}
