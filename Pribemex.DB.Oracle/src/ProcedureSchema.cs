/*
 * Reads Oracle procedures and functions, with their parameters, source and return flags, from
 * SYS.ALL_OBJECTS, SYS.ALL_SOURCE and SYS.ALL_ARGUMENTS. The index-based members mostly forward to
 * the base class. GetProcedures is the override that builds the procedure list and fills a
 * parallel list of return flags that HasReturnValue reads. The name-based members query the
 * dictionary directly, and every owner or name placed into SQL text goes through EscapeSqlLiteral.
 * Parameter lookup tries a standalone routine first and then a packaged one, and definitions are
 * rebuilt from source lines.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Pribemex.DB.Base;
using static Pribemex.DB.Base.DBDriverConstants;
using IDataReader = Pribemex.DB.Base.IDataReader;

namespace Pribemex.DB.Oracle
{
    internal class ProcedureSchema : ProcedureSchemaBase, IProcedureSchema
    {
        /// <summary>
        /// Holds one flag per procedure, appended by GetProcedures in the same order as the
        /// DBObject list it returns, so flag i belongs to procedure i; a flag is true when the
        /// object is a FUNCTION.
        /// </summary>
        private readonly IList<bool> _procHasReturnValue;
        /// <summary>
        /// Lists valid procedures and functions owned by the user in {0}, plus all
        /// Oracle-maintained ones. Columns 0 to 4 are the id, owner, name, maintained flag and
        /// hasreturn (1 for FUNCTION).
        /// </summary>
        private readonly string _procSqlText = @"
SELECT OBJECT_ID, 
       OWNER, 
       OBJECT_NAME, 
       ORACLE_MAINTAINED,
       CASE OBJECT_TYPE WHEN 'FUNCTION' THEN 1 ELSE 0 END as hasreturn
  FROM SYS.ALL_OBJECTS 
 WHERE (OWNER = '{0}' or ORACLE_MAINTAINED = 'Y') 
   AND STATUS = 'VALID' 
   AND (OBJECT_TYPE = 'PROCEDURE' OR OBJECT_TYPE = 'FUNCTION' )";
        /// <summary>
        /// {0} is the object name and {1} the owner; rows come back in LINE order, so appending
        /// them rebuilds the source text.
        /// </summary>
        private readonly string _procDefinitionSqlText = @"SELECT TEXT FROM SYS.ALL_SOURCE WHERE NAME = '{0}' AND OWNER = '{1}' ORDER BY SYS.ALL_SOURCE.LINE";
        /// <summary>
        /// {0} receives a whole WHERE fragment built in GetProcedureParameters. DATA_LEVEL=0 keeps
        /// only top-level arguments, and ordering by POSITION puts position 0, the return value,
        /// first.
        /// </summary>
        private readonly string _procedureParameterSqlText = @"SELECT ARGUMENT_NAME, IN_OUT, DATA_TYPE,DATA_PRECISION, DATA_LENGTH, DATA_SCALE, DEFAULT_VALUE, POSITION  FROM SYS.ALL_ARGUMENTS WHERE DATA_LEVEL=0 AND {0} order by POSITION";
        private readonly string _objectIdSqlText = @"select object_id from sys.ALL_objects where owner='{0}' and object_name='{1}'";
        /// <summary>
        /// A top-level argument at position 0 is a function's return value, so any matching row
        /// means the object returns a value.
        /// </summary>
        private readonly string _hasReturnValueSqlText = @"select 1 from sys.all_arguments where data_level=0 and owner='{0}' and object_name='{1}' and position=0";
        private readonly string _isSystemSqlText = @"SELECT ORACLE_MAINTAINED FROM SYS.ALL_OBJECTS where owner='{0}' and object_name='{1}'";
        /// <summary>
        /// Added in front of non-empty source text so the result reads as a create or replace
        /// statement.
        /// </summary>
        private readonly string _preDefinitionText = "create or replace ";
        public ProcedureSchema(IDBDriver dbDriver) : base(dbDriver)
        {
            this._procHasReturnValue = new List<bool>();
        }

        public int GetCount()
        {
            return DoGetCount();
        }

        public string GetDefinition(int index)
        {
            // Looks up the name and owner at the index, then queries the source; an empty string
            // comes back when no source rows are found.
            var name = GetName(index);
            var owner = GetOwner(index);
            return GetProcedureDefinition(name, owner);
        }

        public string GetDefinition(string strOwner, string strName)
        {
            return GetProcedureDefinition(strName, strOwner);
        }

        public string GetName(int iIndex)
        {
            return DoGetName(iIndex);
        }

        public string GetOwner(int iIndex)
        {
            return DoGetOwner(iIndex);
        }

        public string GetSpecificName(int iIndex)
        {
            return DoGetSpecificName(iIndex);
        }

        public string GetSpecificName(string strOwner, string strName)
        {
            return DoGetSpecificName(strOwner, strName);
        }

        public int GetNumber(int iIndex)
        {
            return DoGetNumber(iIndex);
        }

        public int GetNumber(string strOwner, string strName)
        {
            // Returns 0 for every owner and name, without querying.
            return 0;
        }

        public int GetObjectId(int iIndex)
        {
            return DoGetObjectId(iIndex);
        }

        public int GetObjectId(string strOwner, string strName)
        {
            // Owner and name are matched exactly, with quotes doubled, so they must be given in
            // the case stored in the dictionary.
            var sql = string.Format(_objectIdSqlText, EscapeSqlLiteral(strOwner), EscapeSqlLiteral(strName));
            return DoGetObjectId(sql);
        }

        public bool IsSystem(int iIndex)
        {
            return DoGetIsSystem(iIndex);
        }

        public bool IsSystem(string strOwner, string strName)
        {
            // Stays N when no row matches, so an unknown object reports false.
            string isSystem = "N";
            Action<IDataReader> action = reader =>
            {
                // Runs once per row; when there are several rows, the last one read wins.
                reader.GetString(0, out isSystem);
            };
            ExecuteSql(string.Format(_isSystemSqlText, EscapeSqlLiteral(strOwner), EscapeSqlLiteral(strName)), action);
            // Trimmed, case-insensitive comparison against Y; a null value from the reader gives
            // false.
            return "Y".Equals(isSystem?.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        public bool HasReturnValue(int index)
        {
            // Fills the flags on first use; if the load finds no procedures, the list stays empty
            // and every call reloads.
            if (_procHasReturnValue.Count < 1)
            {
                GetProcedures();
            }
            // An index at or past the end returns false instead of throwing, but a negative index
            // reaches the indexer and throws.
            return _procHasReturnValue.Count > index && _procHasReturnValue[index];
        }

        public bool HasReturnValue(string strOwner, string strName)
        {
            bool hasReturn = false;
            Action<IDataReader> action = reader =>
            {
                // The row content is ignored; reaching the callback at all means a row exists.
                hasReturn = true;
            };
            ExecuteSql(string.Format(_hasReturnValueSqlText, EscapeSqlLiteral(strOwner), EscapeSqlLiteral(strName)), action);
            return hasReturn;
        }

        public int GetParameterCount(int iIndex)
        {
            return DoGetParameterCount(iIndex);
        }

        public int GetParameterCount(string strOwner, string strName)
        {
            return DoGetParameterCount(strOwner, strName);
        }

        public IParameterSchema GetParameter(int iIndex, int parameterIndex)
        {
            return DoGetParameter(iIndex, parameterIndex);
        }

        public IParameterSchema GetParameter(string strOwner, string strName, int parameterIndex)
        {
            return DoGetParameter(strOwner, strName, parameterIndex);
        }

        public IParameterSchema GetReturnValue(int iIndex)
        {
            return DoGetReturnValue(iIndex);
        }

        public IParameterSchema GetReturnValue(string strOwner, string strName)
        {
            return DoGetReturnValue(strOwner, strName);
        }

        public IReadOnlyList<ProcedureInfo> GetProcedureInfo(string strName)
        {
            List<IParameterSchema> paramaters = new List<IParameterSchema>();
            // Splits on every dot. One part is a bare name, two parts are owner.name or
            // package.name, and three or more use the last three as owner.package.name.
            string[] ownernames = strName.Split('.');
            if (ownernames.Length == 1)
            {
                string name = _sqlHelper.RemoveDelimitIdentifier(strName);
                // The owner is left empty, so GetProcedureParameters fills in the current user.
                paramaters = GetProcedureParameters(string.Empty, name);
            }
            else if (ownernames.Length == 2)
            {
                string name = _sqlHelper.RemoveDelimitIdentifier(ownernames[ownernames.Length - 1]);
                string owner = _sqlHelper.RemoveDelimitIdentifier(ownernames[ownernames.Length - 2]);
                // The prefix is first tried as a schema; if that finds no arguments, it is retried
                // as a package in the current user's schema. For example, PKG.PROC with no schema
                // named PKG finds nothing first and is then looked up as package PKG.
                paramaters = GetProcedureParameters(owner, string.Empty, name);
                if (paramaters.Count == 0)
                {
                    paramaters = GetProcedureParameters(string.Empty, owner, name);
                }
            }
            else if (ownernames.Length > 2)
            {
                string name = _sqlHelper.RemoveDelimitIdentifier(ownernames[ownernames.Length - 1]);
                string package = _sqlHelper.RemoveDelimitIdentifier(ownernames[ownernames.Length - 2]);
                string owner = _sqlHelper.RemoveDelimitIdentifier(ownernames[ownernames.Length - 3]);
                // HR.EMP_PKG.GET_SAL gives owner HR, package EMP_PKG and name GET_SAL; A.B.C.D
                // uses B, C and D.
                paramaters = GetProcedureParameters(owner, package, name);
            }
            // Always returns exactly one entry, typed as a procedure and named with the original
            // input; its parameter list may be empty.
            return new List<ProcedureInfo>()
            {
                new ProcedureInfo(strName, DBObjectType.Procedure, new List<IParameterSchema>(paramaters))
            };
        }

        protected override IList<DBObject> GetProcedures()
        {
            // Cleared first so a reload does not append a second set of flags.
            this._procHasReturnValue.Clear();
            List<DBObject> procedures = new List<DBObject>();
            Action<IDataReader> action = reader =>
            {
                reader.GetString(1, out string owner);
                reader.GetString(2, out string name);
                reader.GetInt(0, out int objectId);
                reader.GetString(3, out string isSystem);
                reader.GetByte(4, out byte hasreturn);
                // Here only an exact upper-case Y marks a system object.
                bool system = isSystem != null && isSystem.Equals("Y");
                DBObject proc = new DBObject(objectId, name, name, owner, string.Empty, system);
                procedures.Add(proc);
                this._procHasReturnValue.Add(hasreturn == 1);
            };
            // The current user fills {0}, so the list covers that schema plus the
            // Oracle-maintained objects.
            _dbDriver.GetCurrentUser(out string strUsername);
            ExecuteSql(string.Format(_procSqlText, EscapeSqlLiteral(strUsername)), action);
            return procedures;
        }

        protected override List<IParameterSchema> GetProcedureParameters(string owner, string name)
        {
            return GetProcedureParameters(owner, String.Empty, name);
        }

        private List<IParameterSchema> GetProcedureParameters(string owner, string package, string name)
        {
            // A blank owner defaults to the current user.
            if (string.IsNullOrWhiteSpace(owner))
            {
                _dbDriver.GetCurrentUser(out owner);
            }
            if (string.IsNullOrWhiteSpace(package))
            {
                // Case-insensitive match on owner and name, restricted to standalone routines that
                // belong to no package.
                string filter = $"upper(OWNER) = upper('{EscapeSqlLiteral(owner)}') AND upper(OBJECT_NAME) = upper('{EscapeSqlLiteral(name)}') AND PACKAGE_NAME IS NULL";
                var parameters = GetProcedureParameters(string.Format(_procedureParameterSqlText, filter));
                if (parameters.Count == 0)
                {
                    // When no standalone routine matches, the owner value is retried as a package
                    // name, with no restriction on owner.
                    filter = $"upper(PACKAGE_NAME) = upper('{EscapeSqlLiteral(owner)}') AND upper(OBJECT_NAME) = upper('{EscapeSqlLiteral(name)}')";
                    parameters = GetProcedureParameters(string.Format(_procedureParameterSqlText, filter));
                }
                return parameters;
            }
            else
            {
                // All three parts must match, each compared case-insensitively.
                string filter = $"upper(OWNER) = upper('{EscapeSqlLiteral(owner)}') AND upper(OBJECT_NAME) = upper('{EscapeSqlLiteral(name)}') AND upper(PACKAGE_NAME)=upper('{EscapeSqlLiteral(package)}')";
                return GetProcedureParameters(string.Format(_procedureParameterSqlText, filter));
            }
        }

        private List<IParameterSchema> GetProcedureParameters(string sqlText)
        {
            var parameters = new List<IParameterSchema>();
            // Records whether a return-value row was already added, so later rows with a null name
            // are dropped.
            bool returnValueAdded = false;
            Action<IDataReader> action = reader =>
            {
                // Each column is read only when it is not NULL. NULL precision, length, scale and
                // position become 0, NULL direction and type become empty, and a NULL name stays
                // null. The positions follow ProcedureParameterIndex.
                int precision = 0;
                if (reader.IsDBNull(3, out bool isNull) == SUCCESS && !isNull)
                {
                    reader.GetInt(3, out precision);
                }
                int length = 0;
                if (reader.IsDBNull(4, out isNull) == SUCCESS && !isNull)
                {
                    reader.GetInt(4, out length);
                }
                int scale = 0;
                if (reader.IsDBNull(5, out isNull) == SUCCESS && !isNull)
                {
                    reader.GetInt(5, out scale);
                }
                string inOut = string.Empty;
                if (reader.IsDBNull(1, out isNull) == SUCCESS && !isNull)
                {
                    reader.GetString(1, out inOut);
                }
                int id = 0;
                if (reader.IsDBNull(7, out isNull) == SUCCESS && !isNull)
                {
                    reader.GetInt(7, out id);
                }
                string name = null;
                if (reader.IsDBNull(0, out isNull) == SUCCESS && !isNull)
                {
                    reader.GetString(0, out name);
                }
                string type = string.Empty;
                if (reader.IsDBNull(2, out isNull) == SUCCESS && !isNull)
                {
                    reader.GetString(2, out type);
                }
                object defaultValue = null;
                if (reader.IsDBNull(6, out isNull) == SUCCESS && !isNull)//DEFAULT_VALUE
                {
                    reader.GetValue(6, out defaultValue);
                }

                // A null argument name marks the return value.
                ParameterDirection direction = ToDirection(name, inOut);
                if (direction != ParameterDirection.ReturnValue)
                {
                    parameters.Add(new ParamaterSchemaBase(id, name, direction, type, precision, scale, length, defaultValue));
                }
                else
                {
                    //Add return value paramater
                    if (!returnValueAdded)
                    {
                        parameters.Add(new ParamaterSchemaBase(id, name, direction, type, precision, scale, length, defaultValue));
                    }
                    // Set after the first return row, so at most one return-value entry is kept
                    // for each query.
                    returnValueAdded = true;
                }
            };
            ExecuteSql(sqlText, action);
            return parameters;
        }

        private string GetProcedureDefinition(string name, string owner)
        {
            var result = new StringBuilder();
            var reader = null as IDataReader;
            // The name fills {0} and the owner {1}, in the order the query text expects.
            var dbResult = _dbDriver.ExecuteQuery(string.Format(_procDefinitionSqlText, EscapeSqlLiteral(name), EscapeSqlLiteral(owner)), DBDriverCommandBehavior.DEFAULT, null, out reader);
            // On a failed query the reader is neither read nor closed, and an empty string is
            // returned.
            if (dbResult.GetDBCode() == SUCCESS)
            {
                try
                {
                    while (reader.Read(out bool read) == SUCCESS && read)
                    {
                        reader.GetString(0, out string text);
                        result.Append(text);
                    }
                }
                finally
                {
                    // Runs even if reading throws, so the prefix is added to whatever was read and
                    // the reader is still closed.
                    if (result.Length > 0)
                    {
                        result.Insert(0, _preDefinitionText);
                    }
                    reader.Close();
                }
            }
            return result.ToString();
        }

        private ParameterDirection ToDirection(string strName, string strInOut)
        {
            // Checked before the direction, so a nameless row is the return value whatever IN_OUT
            // says.
            if (strName == null)
            {
                return ParameterDirection.ReturnValue;
            }
            else if (strInOut == "OUT")
            {
                return ParameterDirection.Output;
            }
            else if (strInOut == "IN/OUT")
            {
                return ParameterDirection.InputOutput;
            }
            else
            {
                // Anything else, including IN, an empty string or any other spelling, counts as
                // input; the comparisons above are case-sensitive.
                return ParameterDirection.Input;
            }
        }

        private static string EscapeSqlLiteral(string value)
        {
            // Doubles each single quote for use inside a SQL literal, so O'BRIEN becomes O''BRIEN.
            // Null stays null, and string.Format renders it as empty.
            return value?.Replace("'", "''");
        }

        private class ProcedureInfoIndex
        {
            /// <summary>
            /// Column positions of _procSqlText in SELECT order; DEFINITION_INDEX is the TEXT
            /// column of the definition query. GetProcedures reads these positions as literal
            /// numbers.
            /// </summary>
            public const int OBJECTID_INDEX = 0;
            public const int OWNER_INDEX = 1;
            public const int NAME_INDEX = 2;
            public const int ORACLE_MAINTAINED_INDEX = 3;
            public const int HASRETURN = 4;
            public const int DEFINITION_INDEX = 0;
        }

        private class ProcedureParameterIndex
        {
            /// <summary>
            /// Column positions of _procedureParameterSqlText in SELECT order;
            /// GetProcedureParameters reads the same positions as literal numbers, so both must
            /// change together with the query.
            /// </summary>
            public const int NAME_INDEX = 0;
            public const int DIRECTION_INDEX = 1;
            public const int DATATYPE_INDEX = 2;
            public const int PRECISION_INDEX = 3;
            public const int LENGTH_INDEX = 4;
            public const int SCALE_INDEX = 5;
            public const int DEFAULTVALUE_INDEX = 6;
            public const int POSITION_INDEX = 7;
        }
    }
}
