/*
 * Gives SQL Server its procedure parser: both the constructor and Parse pass their arguments
 * straight to ProcedureSyntaxParser unchanged.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.SQLServer
{
    internal class MSProcedureSyntaxParser: ProcedureSyntaxParser
	{
		public MSProcedureSyntaxParser(ISQLHelper helper, DBTypeEntityCollection dbTypeEntries):base(helper, dbTypeEntries)
		{
		}
		public override ProcedureSyntaxInfo Parse(string sqlText, IDBArgumentList argumentList)
		{
			return base.Parse(sqlText, argumentList);
		}
	}
}
