/*
 * Adapts the base procedure-call parser to Oracle syntax. The "call" keyword and ">" become empty
 * tokens during normalization. Rebuilding puts ">" back after an assignment position and strips a
 * leading "@" from parameter names.
 */
using Pribemex.DB.Base;
using System.Diagnostics.CodeAnalysis;

namespace Pribemex.DB.Oracle;

internal class OraProcedureSyntaxParser : ProcedureSyntaxParser
{
    public OraProcedureSyntaxParser(ISQLHelper helper, DBTypeEntityCollection dbTypeEntries) : base(helper, dbTypeEntries)
    { }

    public override ProcedureSyntaxInfo Parse(string sqlText, IDBArgumentList? argumentList = null)
    {
        return base.Parse(sqlText, argumentList);
    }

    protected override string ToStandardToken(string token)
    {
        if (">".Equals(token) || "call".Equals(token, StringComparison.OrdinalIgnoreCase))
            return string.Empty;

        return base.ToStandardToken(token);
    }

    /// <summary>
    /// Inserts "&gt;" right after index unless the next non-empty token already is "&gt;", so an
    /// "=" at index reads as "=&gt;".
    /// </summary>
    protected override void RebuildAssignmentOperator(int index, IList<string> tokens)
    {
        int copy = index + 1;
        var next = GetNextNonEmptyToken(copy, tokens);

        if (!">".Equals(next))
            tokens.Insert(copy, ">");
    }

    protected override void RebuildParameterName(int index, [NotNull] IList<string> tokens)
    {
        int i = index - 1;
        string token = tokens[i];
        while (string.IsNullOrWhiteSpace(token))
        {
            i--;
            if (i < 1) break;
            token = tokens[i];
        }

        if (!string.IsNullOrWhiteSpace(token) && i > 0 && token.StartsWith("@"))
            tokens[i] = token[1..];
    }
}
