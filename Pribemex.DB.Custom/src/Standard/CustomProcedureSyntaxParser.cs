/*
 * Procedure syntax parser that passes its helper and type entity collection to
 * ProcedureSyntaxParser and forwards Parse unchanged to the base implementation.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.Custom.Standard;

/// <summary>
///     Defines the syntax extract methods
/// </summary>
internal class CustomProcedureSyntaxParser : ProcedureSyntaxParser
{
    public CustomProcedureSyntaxParser(ISQLHelper helper, DBTypeEntityCollection dbTypeEntries)
        : base(helper, dbTypeEntries)
    {
    }

    public override ProcedureSyntaxInfo Parse(string sqlText, IDBArgumentList argumentList)
    {
        return base.Parse(sqlText, argumentList);
    }
}
