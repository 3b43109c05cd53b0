/*
 * Exposes the column metadata held by ColumnSchemaBase through IColumnSchema. Each public getter
 * returns the result of the matching Do-prefixed base method, so any change in behaviour belongs
 * in the base class.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.ASE
{
	internal class ColumnSchema : ColumnSchemaBase, IColumnSchema
	{
		/// <summary>
		/// Passes every argument to the base constructor unchanged and in the same order; nothing
		/// is validated or stored here.
		/// </summary>
		public ColumnSchema(int iNumber, string strName, string strTable, string strDataType, int iLength, bool bNullable, string strComments, object? objDefaultValue, int precision, int scale, bool isIdentity, string fullDataTypeName)
			: base(iNumber, strName, strTable, strDataType, iLength, bNullable, strComments, objDefaultValue, precision, scale, isIdentity, fullDataTypeName)
		{
		}

		public string GetComments() => DoGetComments();

		public string GetDataType() => DoGetDataType();

		public object? GetDefaultValue() => DoGetDefaultValue();

		public string GetFullDataTypeName() => DoGetFullDataTypeName();

		public int GetLength() => DoGetLength();

		public string GetName() => DoGetName();

		public bool GetNullable() => DoGetNullable();

		public int GetNumber() => DoGetNumber();

		public int GetPrecision() => DoGetPrecision();

		public int GetScale() => DoGetScale();

		public string GetTable() => DoGetTable();

		public bool IsIdentity() => DoIsIdentity();
		public bool IsNotInWhere() => DoIsNotInWhere();
	}
}
