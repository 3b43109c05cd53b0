/*
 * Rebuilds the argument text of a PostgreSQL routine call from the tokens the base parser
 * produced. It joins the tokens from the parameter start onward and turns each lone "=" into the
 * "=>" named-argument arrow. It drops the closing parenthesis when an opening one came before the
 * parameters. A start index of zero or less yields an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pribemex.DB.Base;

namespace Pribemex.DB.PostgreSql
{
    /// <summary>
    /// 解析存储过程，根据name、参数等，组织生成SQL语句。
    /// </summary>
    internal class PGSqlProcedureSyntaxParser : ProcedureSyntaxParser
    {
        public PGSqlProcedureSyntaxParser(ISQLHelper helper, DBTypeEntityCollection dbTypeEntries)
            : base(helper, dbTypeEntries)
        {
        }

        public override ProcedureSyntaxInfo Parse(string sqlText, IDBArgumentList argumentList)
        {
            return base.Parse(sqlText, argumentList);
        }

        protected override string BuildStaticParmSegment(int parmStartIndex, IList<string> tokens)
        {
            if (parmStartIndex > 0)
            {
                string sbParameters = GetParameterSegment(parmStartIndex, tokens);

                // The "(" is searched only among tokens before the start. For tokens ["p", "(",
                // "a", "=", "1", ")"] with start 2, the segment "a=>1)" loses its last ")" and
                // becomes "a=>1".
                if (tokens.Take(new Range(0, parmStartIndex)).Contains("(")
                    && sbParameters.EndsWith(")"))
                {
                    //去掉最后的括号
                    sbParameters = sbParameters.Substring(0, sbParameters.Length - 1);
                }

                return sbParameters;
            }

            return string.Empty;
        }

        private string GetParameterSegment(int parmStartIndex, IList<string> tokens)
        {
            List<string> lstParameters = new List<string>();
            for (int i = parmStartIndex; i < tokens.Count; i++)
            {
                lstParameters.Add(tokens[i]);
                // An "=" already followed by ">" is left alone, so "=>" is never doubled. A
                // trailing "=" at the last index gets no arrow, because no next token exists to
                // check.
                if (tokens.Count > (i + 1) && tokens[i].Equals("=") && !tokens[i + 1].Equals(">"))
                {
                    lstParameters.Add(">");
                }
            }

            return string.Concat(lstParameters);
        }
    }
}
