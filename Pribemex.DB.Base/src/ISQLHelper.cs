/*
 * SQL text utilities: formatting statements and arguments, column lists, real table names and
 * owners, parsing under an IProp, and the connection id. ViewSchemaBase calls IsSystemOwner to
 * judge whether a view is a system view.
 */
namespace Pribemex.DB.Base {
	public interface ISQLHelper {
		string Format(string sqlText);
		string FormatArguments(string sqlText, IDBArgumentList dbInArgumentList);
		ISQLResult PrepareArguments(IDBArgumentList dbInArgumentList, params string[] args);
		string GetColumnNames(string strTable, string strOwner, string strPrefix);
		string GetColumnNames(string strTable, string strOwner);
		string GetRealTableName(string tableName);
		string GetRealTableOwner(string ownerName);
		bool IsSystemOwner(string strOwner);
		string AddOuterKeyworkBeforeTableName(string strSQL, IProp prop);
		string GetSqlFromDatawindow(string strLibraryName, string strDataWindowName, out int iEntryCount);
		string ParseSqlBySpecialChar(string strSql, IProp prop);
		string ParseSqlTerminator(string sql, IProp prop);
		string GetConnectionID();
	}
}
