/*
 * Row reader handed out by IDBDriver query calls; every member returns an int status and passes
 * any value through an out or ref parameter. ViewSchemaBase keeps calling Read while it returns
 * DBDriverConstants.SUCCESS with canRead true, and always calls Close in a finally block.
 */
using System;

namespace Pribemex.DB.Base {
	public interface IDataReader {
		int Read(out bool canRead);
		int Close();
		int IsClosed(out bool bIsClosed);
		int NextResult(out bool bHasNextResult);
		int GetColumnCount(out int iCoulumnCount);
		int GetColumnSchema(int iIndex, out IColumnSchema columnSchema);
		int RecordsAffected(out int iRecordsAffected);
		int IsDBNull(int iIndex, out bool bIsDBNull);
		int GetOrdinal(string strName, out int iOrdinal);
		int GetFieldType(int iIndex, out int iFieldType);
		/// <summary>
		/// Differs from the int-code GetFieldType only in its out type, a System.Type here.
		/// </summary>
		int GetFieldType(int iIndex, out Type type);
		int GetName(int iIndex, out string strName);
		int GetDataTypeName(int iIndex, out string strDataTypeName);
		int GetByte(int iIndex, out byte bytValue);
		int GetShort(int iIndex, out short sValue);
		int GetInt(int iIndex, out int iValue);
		int GetLong(int iIndex, out long lValue);
		int GetDouble(int iIndex, out double dValue);
		int GetFloat(int iIndex, out float fValue);
		int GetDecimal(int iIndex, out decimal decValue);
		int GetChar(int iIndex, out char cValue);
		int GetString(int iIndex, out string strValue);
		int GetBool(int iIndex, out bool bValue);
		int GetDateTime(int iIndex, out DateTime datValue);
		int GetValue(int iIndex, out object objValue);
		int GetBytes(int iIndex, out byte[] byts);
		int GetGuid(int iIndex, out Guid guidValue);
		/// <summary>
		/// The error text comes back through a ref string.
		/// </summary>
		int GetLastState(ref string strErrorText);
	}
}
