/*
 * Splits SQL text into string tokens read from a StringReader, one forward pass per instance.
 * Quoted strings ('...', "...", [...], N'...'), comments, numbers, single delimiter or operator
 * characters and runs of other characters each become one token, quotes and brackets included.
 * Whitespace runs also become tokens unless skipBlank is set; with it off, every character read
 * lands in some token, so joining the tokens gives back the text. The reader is shared state, so
 * GetTokens consumes it, and a second call returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Pribemex.DB.Base
{
    internal class SqlTokenizer : IDisposable
    {
        private readonly  StringReader _sourceReader;
        private readonly bool _skipBlank;
        public SqlTokenizer(string sqlText,bool skipBlank) {
            _skipBlank = skipBlank;
            _sourceReader = new StringReader(sqlText);
            SqlText = sqlText;
            Buffer=new StringBuilder();
        }

        public string SqlText { get; }

        public IList<string> GetTokens()
        {
            var result = new List<string>();
            while (!IsEnd())
            {
                string token = NextToken();
                // With skipBlank on, ReadBlank leaves an empty token, and this check drops it.
                if (!_skipBlank || !string.IsNullOrWhiteSpace(token))
                {
                    result.Add(token);
                }
            }
            return result;
        }

       

        private bool IsEnd() {
            return _sourceReader.Peek() == -1;
        }
        private bool IsDelimiter(char source)
        {
            return _delimiters.Contains(source) || _operators.Contains(source);
        }

        private bool IsCurrencySymbol(char source)
        {
            return CharUnicodeInfo.GetUnicodeCategory(source) == UnicodeCategory.CurrencySymbol;
        }

        private bool IsDigit(char source)
        {
            // Also accepts '+', '-' and '.', but NextToken checks delimiters and operators first,
            // so that branch starts only on a digit; the extra characters matter in ReadNumber's
            // first-character test.
            return char.IsDigit(source) || source == '+' || source == '-' || source == '.';
        }

        private StringBuilder Buffer { get; }
        private char CurrentCharacter
        {
            get
            {
                int c = _sourceReader.Peek();
                // Peek returns -1 at the end of the text, which is mapped to '\0' so that
                // comparisons against real characters fail.
                return c == -1 ? '\0' : (char)c;
            }
        }

        private bool IsBlankCharacter(char blank)
        {
            return blank == ' ' || blank == '\r' || blank == '\n' || blank=='\t';
        }

        #region InternalMethods
        private string NextToken()
        {
            Buffer.Clear();
            if (CurrentCharacter.Equals('"'))
            {
                ReadCurrent();
                ReadUntil('"');
                ReadCurrent();
                return Buffer.ToString();
            }
            // Any token starting with an uppercase N comes here; without a following quote it is
            // read as an ordinary word, so NAME stays one token.
            if (CurrentCharacter.Equals('N'))
            {//N'Entire script'
                ReadCurrent();
                if (CurrentCharacter.Equals('\''))
                {
                    ReadCurrent();
                    ReadUntil('\'');
                    ReadCurrent();//N'' -> [N],['],[Entire script],[']
                }
                else {
                    ReadUntilDelimiter();//Variable named N...
                }
                return Buffer.ToString();
            }
            if (CurrentCharacter.Equals('['))
            {
                ReadCurrent();
                ReadUntil(']');
                ReadCurrent();
                return Buffer.ToString();
            }
            // Reading stops at the next quote, so a doubled quote ends the token: 'it''s' yields
            // 'it' and 's'.
            if (CurrentCharacter.Equals('\''))
            {
                ReadCurrent();
                ReadUntil('\'');
                ReadCurrent();
                return Buffer.ToString();
            }
            if (CurrentCharacter.Equals('/'))
            {
                ReadCurrent();
                if (CurrentCharacter.Equals('*'))
                {
                    while (!IsEnd() && !CurrentCharacter.Equals('/'))
                    {
                        ReadUntil('*');
                        ReadCurrent();
                    }
                    ReadCurrent();
                }
                else if (CurrentCharacter.Equals('/'))
                {
                    // A line comment ends at the newline, which is consumed into the token.
                    ReadUntil('\n');
                    ReadCurrent();
                }

                return Buffer.ToString();
            }
            if (CurrentCharacter.Equals('-'))
            {
                ReadCurrent();
                if (CurrentCharacter.Equals('-'))
                {
                    ReadUntil('\n');
                    ReadCurrent();
                    return Buffer.ToString();
                }
                else
                {
                    // A '-' not followed by another '-' starts a signed number: "-5" is one token,
                    // while a '-' before a letter stays a token of its own.
                    ReadNumber();
                    return Buffer.ToString();
                }
            }
            if (this.IsBlankCharacter(this.CurrentCharacter))
            {
                ReadBlank(_skipBlank);
                return Buffer.ToString();
            }
            // Delimiters and operators become single-character tokens, so "dbo.proc" yields dbo,
            // '.' and proc, and ">=" yields two tokens.
            if (IsDelimiter(CurrentCharacter))
            {
                ReadCurrent();
                return Buffer.ToString();
            }
            // A currency symbol is kept with the number after it, so "$12.5" is one token.
            if (IsCurrencySymbol(CurrentCharacter))
            {
                ReadCurrent();
                ReadNumber();
                return Buffer.ToString();
            }
            if (IsDigit(CurrentCharacter))
            {
                ReadNumber();
                return Buffer.ToString();
            }
            ReadUntilDelimiter();
            return Buffer.ToString();
        }

        private void ReadCurrent()
        {
            var c = (char)_sourceReader.Read();
            Buffer.Append(c);
        }

        private void ReadBlank(bool skip)
        {
            while (!IsEnd())
            {
                if (!IsBlankCharacter(CurrentCharacter))
                {
                    break;
                }
                var c = (char)_sourceReader.Read();
                if (!skip)
                {
                    Buffer.Append(c);
                }
            }
        }

        /// <summary>
        /// Read number
        /// Formats：
        ///         123.23
        ///         123456
        ///         30000000000
        ///         0.12345
        /// </summary>
        private void ReadNumber()
        {
            int ordinal = 0;
            bool p = false;
            bool x = false;
            while (!IsEnd())
            {
                // The first character may be a sign, a dot or a digit; after that, digits plus at
                // most one '.' and one 'x' or 'X'. "123.45.6" gives 123.45 and leaves '.' and 6 as
                // later tokens, and "0x10" is one token. Delimiters do not stop this loop, so the
                // dot inside a number is not split off.
                if (ordinal == 0 && IsDigit(this.CurrentCharacter) || char.IsDigit(this.CurrentCharacter) || !(p || this.CurrentCharacter != '.') || !(x || this.CurrentCharacter != 'x' && this.CurrentCharacter != 'X'))
                {
                    char c = (char)_sourceReader.Read();
                    Buffer.Append(c);//currencySymbol || number...
                    if (c == '.')
                    {//Floating point number
                        p = true;
                    }
                    if (c == 'x' || c == 'X') {//Hexadecimal number
                        x = true;
                    }
                    ordinal++;
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Stops before the target without consuming it, or at the end of the text, so callers read
        /// the closing character themselves.
        /// </summary>
        private void ReadUntil(char target)
        {
            while (!IsEnd())
            {
                if (CurrentCharacter.Equals(target))
                {
                    break;
                }
                var c = (char)_sourceReader.Read();
                Buffer.Append(c);
            }
        }

        private void ReadUntilDelimiter()
        {
            while (!IsEnd())
            {
                if (this.IsDelimiter(this.CurrentCharacter))
                {
                    break;
                }
                char c = (char)_sourceReader.Read();
                Buffer.Append(c);
            }
        }
        #endregion
        /// <summary>
        /// Characters that end a plain word; the quote and bracket characters are included so a
        /// word stops where a quoted part begins.
        /// </summary>
        private static HashSet<char> _delimiters = new HashSet<char>() { ' ', '\t', '\r', '\n', '.', '\'', '"', ',', ';', '(', ')', '[', ']', '{', '}' };
        private static HashSet<char> _operators = new HashSet<char>() { '=', '~', '-', '+', '*', '/', '<', '>', '!', '&', '|', '^', '%' };

        public void Dispose()
        {
           _sourceReader.Dispose();
        }
    }
}
