/*
 * Describes a SQL Server table's name, owner and columns by forwarding every member to
 * TableInfoBase. The constructor hands the delimiter function and SQL helper to the base, so the
 * provider-specific behavior comes from those arguments.
 */
using System;
using Pribemex.DB.Base;

namespace Pribemex.DB.SQLServer;

/// <summary>
/// Provides SQLServer specific implementation.
/// </summary>
internal class TableInfo : TableInfoBase, ITableInfo
{
    public TableInfo(Func<string, string> delimitIdentifier, ISQLHelper sqlHelper) : base(delimitIdentifier, sqlHelper)
    {
    }

    public string GetName() => base.DoGetName();

    public string GetOwner() => base.DoGetOwner();

    /// <summary>
    /// Both overloads return whatever int the base DoAddColumn produces. The column index accessors
    /// below take an index into that same base-held column list.
    /// </summary>
    public int AddColumn(string strName, string strDataType, int iLength, int iScale, bool bIdentity, bool bIsNullable, string strDefValue)
    {
        return this.DoAddColumn(strName, strDataType, iLength, iScale, bIdentity, bIsNullable, strDefValue);
    }

    public int AddColumn(IColumnSchema column)
    {
        return this.DoAddColumn(column);
    }

    public int GetColumnCount()
    {
        return this.DoGetColumnCount();
    }

    public string GetColumnDataType(int iColumnIndex)
    {
        return this.DoGetColumnDataType(iColumnIndex);
    }

    public string GetColumnDefaultValue(int iColumnIndex)
    {
        return this.DoGetColumnDefaultValue(iColumnIndex);
    }

    public string GetColumnName(int iColumnIndex)
    {
        return this.DoGetColumnName(iColumnIndex);
    }

    public bool IsColumnNullable(int iColumnIndex)
    {
        return this.DoIsColumnNullable(iColumnIndex);
    }

    public void SetName(string strName)
    {
        this.DoSetName(strName);
    }

    public void SetOwner(string strOwner)
    {
        this.DoSetOwner(strOwner);
    }

    /// <summary>
    /// Reports the base's identity flag for the column at the given index.
    /// </summary>
    public bool Identity(int iColumnIndex)
    {
        return this.DoIdentity(iColumnIndex);
    }

    /// <summary>
    /// The text comes entirely from the base DoToString.
    /// </summary>
    public override string ToString()
    {
        return this.DoToString();
    }


}
