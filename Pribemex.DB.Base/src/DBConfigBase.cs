/*
 * Base configuration for database drivers that holds an SQL helper and fixed answers: no specific
 * names, no date localizing, and the ANSI outer-join syntax code.
 */
namespace Pribemex.DB.Base {
    public abstract class DBConfigBase {
        protected readonly ISQLHelper _sqlHelper;
        protected readonly short _outerJoinSyntaxAnsiEscape;
        protected readonly short _outerJoinSyntaxPb = (short)2;
        protected readonly short _outerJoinSyntaxAnsi = (short)1;

        public DBConfigBase(ISQLHelper sqlHelper) { 
            _sqlHelper = sqlHelper;
        }

        public bool DoUseSpecificalName() {
            return false;
        }

        /// <summary>
        /// Returns 1, the ANSI code; this class never returns the value 2 it holds.
        /// </summary>
        public short DoGetOuterJoinSyntax() {
            return _outerJoinSyntaxAnsi;
        }

        public bool DoIsLocalizeDate() { 
            return false;
        }
    }
}
