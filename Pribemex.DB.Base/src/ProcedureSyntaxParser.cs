/*
 * Breaks a stored-procedure call statement into its return-value target, its procedure name and
 * its parameters. Parse trims the text and tokenizes it with SqlTokenizer, keeping the whitespace
 * tokens. It reads an optional "ret =" and a dotted name, then hands the rest to
 * GetParameterToken, which splits on top-level commas and replaces '?' placeholders with literals
 * built from the caller's arguments. BuildParameter turns each token group into an
 * IParameterSchema and a DBValue, and everything is returned in a ProcedureSyntaxInfo. Drivers can
 * override the virtual steps to adapt keywords, directions or assignment syntax.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace Pribemex.DB.Base
{
    //ref：https://learn.microsoft.com/zh-cn/aspnet/web-pages/overview/databases/calling-stored-procedures-from-pages-sample
    public abstract class ProcedureSyntaxParser
    {       
        protected readonly ISQLHelper _helper;
        /// <summary>
        /// Used here only to turn substituted '?' argument values into SQL literals of the matching
        /// type.
        /// </summary>
        protected readonly DBTypeEntityCollection _dbTypeEntries;
        public ProcedureSyntaxParser(ISQLHelper helper, DBTypeEntityCollection dbTypeEntries)
        {
            _helper = helper;
            _dbTypeEntries = dbTypeEntries;
        }


        public virtual ProcedureSyntaxInfo Parse(string sqlText, IDBArgumentList argumentList)
        {
            sqlText = sqlText.Trim();
            int parmStartIndex=-1;
            bool hasRawParm = false;
            string retValue = string.Empty;
            string proName = string.Empty;//`dbo`.[sp_bsc_product_list]
            var paramSchemas = new List<IParameterSchema>();
            var argList = new DBArgumentList();    
            // Blanks are kept as tokens (skipBlank false), so joining the tokens reproduces the
            // text, and BuildStaticParmSegment depends on that.
            var tokenReader = new SqlTokenizer(sqlText, false);
            var rawTokens = tokenReader.GetTokens();
            for (int i = 0; i < rawTokens.Count; i++)
            {
                var currentToken = rawTokens[i];
                var standardToken = ToStandardToken(currentToken);
                if (string.IsNullOrWhiteSpace(standardToken))
                {
                    continue;
                }
                // For "exec @ret = dbo.sp_x @a = 1": exec is blanked, @ret is followed by = so it
                // becomes the return value, the = itself is passed over, and dbo starts the name.
                // GetName then consumes dbo . sp_x and leaves i on sp_x, so the next non-blank
                // token, @a, starts the parameters.
                if (string.IsNullOrWhiteSpace(proName))//Execute procedure name and return value;
                {
                    if ("1".Equals(standardToken))//Just for Standard type;
                    {
                        continue;
                    }
                    var proToken=GetNextNonEmptyToken(i + 1, rawTokens);
                    if ("=".Equals(proToken, StringComparison.OrdinalIgnoreCase)) {//return value found
                        retValue =  currentToken;
                        // The return value always takes schema index 0, so any parameters that
                        // follow start at index 1.
                        paramSchemas.Add(new ParamaterSchemaBase(0, retValue, ParameterDirection.ReturnValue,string.Empty,0,0,0,null));//Add return value parameter to the parameter schema list;
                        continue;
                    }
                    if (!currentToken.Equals("=")) {
                       proName = GetName(rawTokens, ref i); //Returning value not found, this must be the name of procedure
                    }
                }
                else //The parameter list found....
                {
                    if (parmStartIndex == -1) {
                        parmStartIndex = i;
                    }
                    // GetParameterToken writes substituted '?' literals back into rawTokens, so
                    // the static segment built after the loop already contains them.
                    IList<IList<string>> paramTokens = GetParameterToken(rawTokens,i, argumentList!);
                    hasRawParm=BuildParameter(paramTokens, paramSchemas, argList);
                    break;
                }
            }
            var staticParmSegment = BuildStaticParmSegment(parmStartIndex, rawTokens);
            return new ProcedureSyntaxInfo(sqlText, proName, staticParmSegment,retValue,hasRawParm, argList, paramSchemas);
        }

        /// <summary>
        /// Returns an empty string for exec, execute, call and bare parentheses, so callers treat
        /// them like whitespace.
        /// </summary>
        protected virtual string ToStandardToken(string token) {
            if ("exec".Equals(token, StringComparison.OrdinalIgnoreCase)
                || "execute".Equals(token, StringComparison.OrdinalIgnoreCase)
                || "call".Equals(token, StringComparison.OrdinalIgnoreCase)
                ||"(".Equals(token)||")".Equals(token))
            {
                //Do not saved execute keywords;
                token = string.Empty;
            } 
            return token;
        }

        /// <summary>
        /// Only the word output, in any case, marks a parameter as Output; every other token gives
        /// Input.
        /// </summary>
        protected virtual ParameterDirection GetDirection(string token) {
            if ("output".Equals(token, StringComparison.OrdinalIgnoreCase))
            {
                return ParameterDirection.Output;
            }
            return ParameterDirection.Input;
        }

        protected virtual void RebuildAssignmentOperator(int index,IList<string> tokens) { }

        protected virtual void RebuildParameterName(int index, IList<string> tokens)
        {
        }

        /// <summary>
        /// Joins the tokens from the first parameter to the end, whitespace included. For "exec
        /// p(1, 2)" that is "1, 2)", and because a '(' comes before the parameters the trailing ')'
        /// is dropped, giving "1, 2". Returns empty when no parameters were found (index -1).
        /// </summary>
        protected virtual string BuildStaticParmSegment(int parmStartIndex, IList<string> tokens)
        {
            if (parmStartIndex > 0)
            {
                var segment=string.Concat(tokens.Take(parmStartIndex..tokens.Count));
                if (tokens.Take(0..parmStartIndex).Contains("(")&&segment.EndsWith(")")) {//SQL SERVER procedure parameter...
                    segment = segment.Substring(0, segment.Length - 1);
                }
                return segment;
            }
            return string.Empty;
        }

        /// <summary>
        /// Skips whitespace tokens from index onward. Past the end it returns an empty string, and
        /// if only whitespace remains it returns the last of those blanks.
        /// </summary>
        protected string GetNextNonEmptyToken(int index,IList<string> tokens)
        {
            if (index >= tokens.Count)
            {
                return string.Empty;
            }
            var nextToken = tokens[index];
            while (string.IsNullOrWhiteSpace(nextToken))
            {
                index++;
                if (index >= tokens.Count)
                {
                    break;
                }
                nextToken = tokens[index];
            }
            return nextToken;
        }

        #region 内部方法
        //`dbo`.[sp_bsc_product_list] **有可能出现 dbo.UserInformationUpdateProc，有额外空格
        private string GetName(IList<string> tokens, ref int index) {
            // Name parts are joined only when '.' is the very next token, because whitespace is a
            // token of its own. When a ';' follows, index moves onto it, or onto the token after
            // it when one exists; otherwise index stays on the last name part.
            var builder = new StringBuilder(tokens[index]);
            if (tokens.Count > index+1) {
                string nextToken = tokens[index+1];
                while (nextToken == ".")
                {
                    builder.Append(nextToken);
                    index = index + 2;
                    builder.Append(tokens[index]);
                    if (tokens.Count <= index + 1)
                    {
                        break;
                    }
                    nextToken = tokens[index+1];
                }
                if (";".Equals(nextToken)) {
                    ++index;
                    if (tokens.Count > index + 1) {
                        ++index;
                    }
                }
            }
            return builder.ToString();
        }

        private IList<IList<string>> GetParameterToken(IList<string> rawTokens,int startIndex, IDBArgumentList argumentList)
        {
            // Splits the remaining tokens into one list per parameter, dropping whitespace and
            // keywords. A ')' with no open '(' is the call's closing parenthesis and is dropped.
            // Nested parentheses are tracked on a stack (pushed on '(' and popped on the matching
            // ')') and kept as tokens, so only commas at depth zero separate parameters. Each '?'
            // takes the next argument in order, and argIndex advances even past the argument
            // count, leaving any extra '?' unchanged.
            var argIndex = 0;
            var result = new List<IList<string>>();
            var parm = new List<string>();
            var parenthesisStack =new Stack<string>();
            for (int i = startIndex; i < rawTokens.Count; i++)
            {
                var currentToken = rawTokens[i];
                string standardToken = currentToken;
                if (currentToken.Equals("="))
                {
                    // Hooks that let drivers rewrite the '=' or the name before it inside
                    // rawTokens; the base versions do nothing.
                    RebuildAssignmentOperator(i,rawTokens);
                    RebuildParameterName(i, rawTokens);
                }
                if (!(parenthesisStack.Count< 1 && currentToken.Equals(")")))
                {
                    if (currentToken.Equals("(") || currentToken.Equals(")")) {
                        //Do not process parentheses ...
                        if (parenthesisStack.Count > 0 && !parenthesisStack.Peek().Equals(currentToken))
                        {
                            parenthesisStack.Pop();
                        }
                        else
                        {
                            parenthesisStack.Push(currentToken);
                        }
                    }
                    else
                    {
                        standardToken = ToStandardToken(currentToken);
                    }
                }
                else
                {
                    standardToken = ToStandardToken(currentToken);
                }
                if (!string.IsNullOrWhiteSpace(standardToken))
                {
                    if ("?".Equals(currentToken))
                    {
                        if (argumentList != null && argumentList.GetCount() > argIndex)
                        {
                            var arg = argumentList.GetArgument(argIndex);
                            rawTokens[i] = BuildLitral(arg.GetValue());
                            standardToken = rawTokens[i];
                        }
                        argIndex++;
                    }

                    if (currentToken == ","&& parenthesisStack.Count<1 )//Reach the end...
                    {
                        result.Add(parm);
                        parm = new List<string>();
                        continue;
                    }
                    else if (parm.Count > 0 && "''".Equals(standardToken)
                        && parm[parm.Count - 1].StartsWith("'") && parm[parm.Count - 1].EndsWith("'"))
                    {
                        parm[parm.Count - 1] = parm[parm.Count - 1] + standardToken;
                        continue;
                    }
                    parm.Add(standardToken);
                }
            }
            // The last parameter has no trailing comma. An empty list left after a final comma is
            // not added, while empty lists between two commas are.
            if (parm.Count > 0)
            {
                result.Add(parm);
            }
            return result;
        }

        private string BuildLitral(object? value)
        {
            // Null becomes the keyword null; other values are rendered by the DBTypeEntity for
            // their CLR type, falling back to ToString.
            if (value == null) { return "null"; }
            var type = _dbTypeEntries.Find(value.GetType());
            if (type != null)
            {
                return type.GenerateSqlLiteral(value);
            }
            return value.ToString()!;
        }

        //Custom requirements................
        private bool BuildParameter(IList<IList<string>>  parmTokens, IList<IParameterSchema> parameters,DBArgumentList dBArgumentList) {
            // The token count decides how each group is read. No tokens gives an unnamed null
            // input; one token gives a positional value with its quotes trimmed; two to four
            // tokens give a named parameter whose value is the third (or last) token and whose
            // direction comes from a fourth; five or more give a named expression. For "@b = 'x'
            // output" the tokens [@b, =, 'x', output] give name @b, value x and direction Output.
            // Returns true when any group took the five-token path.
            bool hasMoreParm = false;
            foreach (var item in parmTokens)
            {
                ParamaterSchemaBase paramaterSchema=null;
                var dbValue = new DBValue();
                if (item.Count == 0)
                {
                    paramaterSchema = new ParamaterSchemaBase(parameters.Count, string.Empty, ParameterDirection.Input, string.Empty, 0, 0, 0, null);
                    dbValue.SetValue(null);
                }
                else if (item.Count == 1)
                {                 
                    var parmLiteral = TrimQuoteCharacter(item[0]);
                    paramaterSchema = new ParamaterSchemaBase(parameters.Count, string.Empty, ParameterDirection.Input, string.Empty, 0, 0, 0, parmLiteral);
                    dbValue.SetValue(parmLiteral);
                }
                else if (item.Count >= 5)
                {
                    hasMoreParm = true;
                    var assignOperatorIndex = item.IndexOf("=");
                    // The value is every token after the first '=' joined without spaces, so [@a,
                    // =, 1, +, 2] gives "1+2"; when there is no '=' (or it comes first), all
                    // tokens are joined, name included.
                    var paramValue = string.Concat(assignOperatorIndex > 0 ? item.TakeLast(item.Count - assignOperatorIndex - 1) : item);
                    paramaterSchema = new ParamaterSchemaBase(parameters.Count, item[0], ParameterDirection.Input, string.Empty, 0, 0, 0, paramValue);
                    dbValue.SetValue(paramValue);
                    dbValue.InitName(item[0]);
                }
                else
                {
                    var direction = (item.Count > 3 ? GetDirection(item[3]) : ParameterDirection.Input);
                    var parameterValue = item.Count > 2 ? TrimQuoteCharacter(item[2]) : TrimQuoteCharacter(item[item.Count - 1]);
                    paramaterSchema = new ParamaterSchemaBase(parameters.Count, item[0], direction, string.Empty, 0, 0, 0, parameterValue);
                    dbValue.SetValue(parameterValue);
                    dbValue.InitName(item[0]);

                }
                parameters.Add(paramaterSchema);
                dBArgumentList.AddArgument(dbValue);
            }
            return hasMoreParm;
        }


        private string TrimQuoteCharacter(string text)
        {
            // Blank text is returned as it is, and any spelling of null gives a null. Trim removes
            // every leading and trailing quote of that kind, not just one pair.
            if (string.IsNullOrWhiteSpace(text))
            {
                return text;
            }
            else if ("null".Equals(text.Trim(),StringComparison.OrdinalIgnoreCase)) {
                return null;
            }
            else if (text.StartsWith("'") && text.EndsWith("'"))
            {
                return text.Trim('\'');
            }
            else if (text.StartsWith("\"") && text.EndsWith("\""))
            {
                return text.Trim('"');
            }
            return text;
        }
        #endregion 
    }
    
    /// <summary>
    /// The result of Parse: the trimmed text, the procedure name, the return-value token, the
    /// parameter text after the name, the parsed argument values with their schemas, and whether
    /// any parameter was an expression.
    /// </summary>
    public class ProcedureSyntaxInfo
    {
        public ProcedureSyntaxInfo(string sqlText, string nameSegment, string staticParmSegment, string returnValueSegment, bool hasRawParameter, DBArgumentList dBArgumentList, IReadOnlyList<IParameterSchema> parameters)
        {
            SqlText = sqlText;
            NameSegment = nameSegment;
            ReturnValueSegment = returnValueSegment;
            StaticParameterSegment = staticParmSegment;
            Parameters = parameters;
            DBArgumentList = dBArgumentList;
            HasRawParameter = hasRawParameter;
        }

        public string SqlText { get;}

        public string NameSegment { get; }

        public string ReturnValueSegment { get; }

        public string StaticParameterSegment { get; }

        public bool HasRawParameter { get;}

        public DBArgumentList DBArgumentList { get; }

        public IReadOnlyList<IParameterSchema> Parameters { get; }
    }
}
