/*
 * Procedure-syntax parser for the ODBC provider; it hands the helper and type collection to the
 * base parser and parses exactly as the base does.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.Standard
{
    internal class OdbcProcedureSyntaxParser : ProcedureSyntaxParser
    {
        public OdbcProcedureSyntaxParser(ISQLHelper helper, DBTypeEntityCollection dbTypeEntries) : base(helper, dbTypeEntries)
        {

        }

        public override ProcedureSyntaxInfo Parse(string sqlText, IDBArgumentList argumentList)
        {
            return base.Parse(sqlText, argumentList);
        }
    }
}
