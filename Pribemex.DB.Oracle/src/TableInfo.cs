/*
 * Collects column definitions for one table in the inherited _columns list and renders them as an
 * Oracle CREATE TABLE statement, quoting names through the supplied delimitIdentifier function.
 * Most members delegate to the base class; the local AddColumn check and GetColumnSql are specific
 * to Oracle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pribemex.DB.Base;

namespace Pribemex.DB.Oracle
{
	internal class TableInfo : TableInfoBase, ITableInfo
	{
    public TableInfo(Func<string, string> delimitIdentifier, ISQLHelper sqlHelper) : base(delimitIdentifier, sqlHelper)
    {
    }

    public string GetName()
  {
    return DoGetName();
  }

  public string GetOwner()
  {
    return DoGetOwner();
  }

  /// <summary>
  /// Returns FAILURE when the type or name is blank or when the name already exists, compared
  /// without regard to case; with "Id" present, adding "ID" fails.
  /// </summary>
  public int AddColumn(string strName, string strDataType, int iLength, int iScale, bool bIdentity, bool bIsNullable, string strDefValue)
  {
    if (!string.IsNullOrWhiteSpace(strDataType)
      && !string.IsNullOrWhiteSpace(strName)
      && !_columns.Any(m => m.Name.Equals(strName, System.StringComparison.OrdinalIgnoreCase)))
    {
      var fullDataType = _sqlHelper.GetFullDataTypeName(strDataType, iLength, iLength, iScale);

      _columns.Add(new ColumnInfo(strName, fullDataType, bIdentity, bIsNullable, strDefValue));

      return DBDriverConstants.SUCCESS;
    }

    return DBDriverConstants.FAILURE;
  }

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
    // With a blank owner, only the delimited name is used, and ?? "" guards against a null result;
    // otherwise owner and name are delimited separately and joined with a dot.
    var tableName = string.IsNullOrWhiteSpace(GetOwner())
      ? DelimitIdentifier(GetName()) ?? ""
      : DelimitIdentifier(GetOwner()) + "." + DelimitIdentifier(GetName());

    var columnInfo = GetColumnSql();

    return $"CREATE TABLE {tableName} ({columnInfo})";
  }

  /// <summary>
  /// An identity column gets GENERATED ALWAYS AS IDENTITY, and its default and nullability are
  /// ignored. A column Name with type VARCHAR2(50), default 'x' and not nullable becomes the
  /// delimited name followed by "VARCHAR2(50) DEFAULT 'x' NOT NULL".
  /// </summary>
  protected override string GetColumnSql()
  {
    var columnStr = new List<string>();

    foreach (var column in _columns)
    {
      string result;
      if (column.Identity)
      {
        result = DelimitIdentifier(column.Name)
          + " "
          + column.DataType
          + " GENERATED ALWAYS AS IDENTITY";
      }
      else
      {
        result = DelimitIdentifier(column.Name)
                    + " "
                    + column.DataType
                    + (!string.IsNullOrWhiteSpace(column.DefaultValue) ? " DEFAULT " + column.DefaultValue : "")
                    + (column.IsNullable ? " NULL" : " NOT NULL");
      }

      columnStr.Add(result);
    }

    // Column definitions are separated by a comma and CRLF, so each one sits on its own line
    // inside the parentheses.
    return string.Join(",\r\n", columnStr);
  }


}
}
