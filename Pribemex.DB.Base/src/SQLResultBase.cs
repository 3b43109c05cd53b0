/*
 * Holds the outcome of one SQL execution (database code, affected row count, SQL text and error
 * message), set once in the constructor and exposed read-only through the ISQLResult getters.
 */
namespace Pribemex.DB.Base
{
    public class SQLResultBase : ISQLResult
    {
        private int DBCode { get; }
        private int AffectedRow { get; }
        private string Message { get; }
        private string SqlText { get; }

        public SQLResultBase(int dbCode, int affectedRow, string sqlText, string message)
        {
            DBCode = dbCode;
            Message = message;
            SqlText = sqlText;
            AffectedRow = affectedRow;
        }

        public int GetAffectedRow()
        {
            return AffectedRow;
        }

        /// <summary>
        /// The schema classes' ExecuteSql compares this with DBDriverConstants.SUCCESS to decide
        /// whether to read rows.
        /// </summary>
        public int GetDBCode()
        {
            return DBCode;
        }

        public string GetErrorText()
        {
            return Message;
        }

        public string GetSqlText()
        {
            return SqlText;
        }
    }
}
