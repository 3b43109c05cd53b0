/*
 * Outcome of one statement: native, SQL and DB codes, error texts and syntax.
 */
namespace Pribemex.DB.Base {
	public interface ISQLResult {
		int GetNativeErrorCode();
		string GetSQLErrorTest();
		int GetSQLCode();
		int GetDBCode();
		string GetDBErrorText();
		string GetSQLSyntax();
	}
}
