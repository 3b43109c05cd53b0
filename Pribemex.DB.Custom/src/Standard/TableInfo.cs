/*
 * Implements ITableInfo as a thin layer over TableInfoBase. The constructor passes the
 * identifier-delimiting function and the SQL helper to the base, and every member, including
 * ToString, forwards its arguments unchanged to the matching Do* method. This class declares no
 * fields, so all table name, owner and column state is kept in the base class.
 */
using System;
using Pribemex.DB.Base;


namespace Pribemex.DB.Custom.Standard
{
	class TableInfo : 
  TableInfoBase, 
  ITableInfo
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

		public int AddColumn(string strName, string strDataType, int iLength, int iScale, bool bIdentity, bool bIsNullable, string strDefValue)
		{
			return DoAddColumn(strName, strDataType, iLength, iScale, bIdentity, bIsNullable, strDefValue);
		}

		/// <summary>
		/// Both AddColumn overloads return whatever int the base's DoAddColumn returns.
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

		public void SetName(string strName)
		{
			DoSetName(strName);
		}

		public void SetOwner(string strOwner)
		{
			DoSetOwner(strOwner);
		}
		public bool Identity(int iColumnIndex)
		{
			return DoIdentity(iColumnIndex);
		}

		public override String ToString()
		{
			return DoToString();
		}
	}
}
