/*
 * Reads PostgreSQL routine metadata (procedures and functions) from information_schema and
 * pg_proc, using query templates filled by string.Format. Identifiers go into those templates
 * through EscapeSqlLiteral. Index-based members go to the base class, whose routine list is
 * produced by GetProcedures. That method also refills _procHasReturnValue, so its flags line up
 * with the same indices. Name-based members run their own queries keyed by schema and specific
 * name, which pg_proc joins as name_oid. Parameter rows are grouped per specific name by
 * GetProcedureParameters(string), and every overload of a routine name becomes its own
 * ProcedureInfo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Pribemex.DB.Base;
using IDataReader = Pribemex.DB.Base.IDataReader;

namespace Pribemex.DB.PostgreSql
{
    /// <summary>
    /// 存储过程的Schema
    /// </summary>
    internal class ProcedureSchema : ProcedureSchemaBase, IProcedureSchema
    {
        /// <summary>
        /// Holds one flag per row of the last GetProcedures call, in the same order. A flag is true
        /// when that routine's type is "function", compared case-insensitively.
        /// </summary>
        private readonly IList<bool> _procHasReturnValue;
        /// <summary>
        /// Its column order must match ProcedureInfoIndex: specific name, schema, routine name,
        /// type.
        /// </summary>
        private readonly string _procSqlText = @"
select specific_name,
       routine_schema, 
	   routine_name,
	   routine_type
  from information_schema.routines 
 where routine_type is not null";
        /// <summary>
        /// {0} receives the number GetObjectId parses from the specific name, and
        /// pg_get_functiondef returns that routine's definition text.
        /// </summary>
        private readonly string _procDefinitionSqlText = @"select pg_get_functiondef({0})";
        /// <summary>
        /// Matched by schema and specific name, so it targets one overload. The left joins still
        /// return one row with null parameter columns for a routine without parameters.
        /// GetProcedureParameters(string) spots that row through a position of -1. The select list
        /// must stay in the order of ProcedureParameterIndex.
        /// </summary>
        private readonly string _procedureParameterSqlText = @"
SELECT rtn.specific_name as proc_name,
       rtn.routine_type as rtn_type,
       parm.parameter_name as parm_name,
	   parm.ordinal_position as parm_position,
       parm.data_type as parm_datatype,
       parm.udt_name as parm_udtname,
       parm.parameter_mode as parm_mode,
       parm.numeric_precision as parm_precision,
       parm.numeric_scale as parm_scale,
	   parm.character_maximum_length as parm_length,
       parm.parameter_default as parm_defaultvalue,
       pg_proc.proretset
  FROM information_schema.routines rtn
  LEFT JOIN pg_proc
    ON concat(pg_proc.proname, '_', oid)=rtn.specific_name 
  LEFT JOIN information_schema.parameters parm
    ON rtn.specific_schema = parm.specific_schema
   AND rtn.specific_name = parm.specific_name
   AND rtn.specific_catalog = parm.specific_catalog
   --AND (rtn.routine_type = 'PROCEDURE' OR parm.ordinal_position <= pg_proc.pronargs)
 WHERE lower(rtn.specific_schema) = lower('{0}') 
   AND lower(rtn.specific_name) = lower('{1}') 
 ORDER BY rtn.specific_name, parm.ordinal_position";
        /// <summary>
        /// Same columns, but matched by routine name, so every overload is returned and later
        /// grouped by specific name. {0} is inserted without quotes: the caller passes either the
        /// bare current_schema keyword or an already quoted literal.
        /// </summary>
        private readonly string _procedureParameterSqlText1 = @"
SELECT rtn.specific_name as proc_name,
       rtn.routine_type as rtn_type,
       parm.parameter_name as parm_name,
	   parm.ordinal_position as parm_position,
       parm.data_type as parm_datatype,
       parm.udt_name as parm_udtname,
       parm.parameter_mode as parm_mode,
       parm.numeric_precision as parm_precision,
       parm.numeric_scale as parm_scale,
	   parm.character_maximum_length as parm_length,
       parm.parameter_default as parm_defaultvalue,
       pg_proc.proretset
  FROM information_schema.routines rtn
  LEFT JOIN pg_proc
    ON concat(pg_proc.proname, '_', oid)=rtn.specific_name 
  LEFT JOIN information_schema.parameters parm
    ON rtn.specific_schema = parm.specific_schema
   AND rtn.specific_name = parm.specific_name
   AND rtn.specific_catalog = parm.specific_catalog
   --AND (rtn.routine_type = 'PROCEDURE' OR parm.ordinal_position <= pg_proc.pronargs)
 WHERE lower(rtn.routine_schema) = lower({0}) 
   AND lower(rtn.routine_name) = lower('{1}') 
 ORDER BY rtn.specific_name, parm.ordinal_position";
        /// <summary>
        /// Returns a row only when the routine is a function. HasReturnValue(string, string) tests
        /// just for the presence of a row.
        /// </summary>
        private readonly string _isFunctionSqlText = @"select 1 from information_schema.routines where routine_type = 'FUNCTION' and routine_schema= '{0}' and specific_name='{1}'";
        private readonly string _returnValueSqlText = @"select data_type, type_udt_name from information_schema.routines where specific_schema = '{0}' and specific_name='{1}'";
        /// <summary>
        /// 存储过程或函数1重载有多个
        /// </summary>
        private readonly string _proNameSqlText = @"select routine_name from information_schema.routines where specific_schema='{0}' and specific_name='{1}'";
        private readonly string _proSpecNameSqlText = @"select specific_name from information_schema.routines where specific_schema='{0}' and routine_name='{1}'";
        /// <summary>
        /// Used when no owner is given, so the name is resolved in the session's current schema.
        /// </summary>
        private readonly string _proSpecNameWithCurrentSchemaSqlText = @"select specific_name from information_schema.routines where specific_schema=current_schema and routine_name='{0}'";

        public ProcedureSchema(IDBDriver dbDriver)
            : base(dbDriver)
        {
            _procHasReturnValue = new List<bool>();
        }

        public int GetCount()
        {
            return base.DoGetCount();
        }

        public string GetDefinition(int index)
        {
            // Passes the specific name, not the plain name, so GetObjectId can strip the "name_"
            // prefix and parse the number after it.
            string name = GetSpecificName(index);
            string owner = GetOwner(index);

            return GetProcedureDefinition(name, owner);
        }

        public string GetDefinition(string strOwner, string strName)
        {
            return GetProcedureDefinition(strName, strOwner);
        }

        public string GetName(int iIndex)
        {
            return base.DoGetName(iIndex);
        }

        public string GetOwner(int iIndex)
        {
            return base.DoGetOwner(iIndex);
        }

        public string GetSpecificName(int iIndex)
        {
            return base.DoGetSpecificName(iIndex);
        }

        public string GetSpecificName(string strOwner, string strName)
        {
            string specName = string.Empty;

            // The delegate overwrites specName each time it runs. With several overloads of the
            // same name, the last row read is returned, and an empty string is returned when none
            // match.
            Action<IDataReader> action = delegate (IDataReader reader)
            {
                reader.GetString(0, out specName);
            };
            //不建议传strOwner==null或""时默认为current_schema agent界面中名字带架构已经能（优先）获取到strOwner; 如果通过go sql的proc过程则反而没有办法指定strOwner 
            string procedureSqlText = !string.IsNullOrWhiteSpace(strOwner) ? string.Format(_proSpecNameSqlText, EscapeSqlLiteral(strOwner), EscapeSqlLiteral(strName)) : string.Format(_proSpecNameWithCurrentSchemaSqlText, EscapeSqlLiteral(strName));
            this.ExecuteSql(procedureSqlText, action);

            return specName;
        }

        public int GetNumber(int iIndex)
        {
            return base.DoGetNumber(iIndex);
        }

        public int GetNumber(string strOwner, string strName)
        {
            // 不用指定
            return 0;
        }

        public int GetObjectId(int iIndex)
        {
            return base.DoGetObjectId(iIndex);
        }

        /// <summary>
        /// Looks up the routine name for the given specific name and removes "routinename_" from
        /// strName before parsing the remainder. For strName "add_16384" with routine name "add",
        /// this gives "16384", returned as 16384. It returns 0 when nothing is found or the
        /// remainder is not an integer.
        /// </summary>
        public int GetObjectId(string strOwner, string strName)
        {
            string tmpName = string.Empty;
            Action<IDataReader> action = delegate (IDataReader reader)
            {
                reader.GetString(0, out tmpName);
            };
            //处理重载问题
            string procedureSqlText = string.Format(_proNameSqlText, EscapeSqlLiteral(strOwner), EscapeSqlLiteral(strName));
            this.ExecuteSql(procedureSqlText, action);
            if (!string.IsNullOrWhiteSpace(tmpName) && int.TryParse(strName.Replace(tmpName +"_", ""), out int id))
            {
                return id;
            }
            return 0;
        }

        public bool IsSystem(int iIndex)
        {
            return base.DoGetIsSystem(iIndex);
        }

        public bool IsSystem(string strOwner, string strName)
        {
            // Only the owner is checked, so strName has no effect here.
            return _sqlHelper.IsSystemOwner(strOwner);
        }

        public bool HasReturnValue(int index)
        {
            // Loads the routine list on first use, which fills the flags. An index past the end
            // returns false rather than throwing.
            if (_procHasReturnValue.Count < 1)
            {
                GetProcedures();
            }

            return _procHasReturnValue.Count > index ? _procHasReturnValue[index] : false;
        }

        public bool HasReturnValue(string strOwner, string strName)
        {
            string sqlText = string.Format(_isFunctionSqlText, EscapeSqlLiteral(strOwner), EscapeSqlLiteral(strName));
            bool hasReturnValue = false;
            Action<IDataReader> action = delegate (IDataReader reader)
            {
                // Any returned row sets the flag, so the result only says whether a matching
                // function row exists.
                hasReturnValue = true;
            };
            base.ExecuteSql(sqlText, action);

            return hasReturnValue;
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
            return base.DoGetParameter(iIndex, parameterIndex);
        }

        public IParameterSchema GetParameter(string strOwner, string strName, int parameterIndex)
        {
            return base.DoGetParameter(strOwner, strName, parameterIndex);
        }

        public IParameterSchema GetReturnValue(int iIndex)
        {
            string strOwner = base.DoGetOwner(iIndex);
            // The specific name is used so the lookup hits one overload.
            string strName = base.DoGetSpecificName(iIndex);

            return InternalGetReturnValue(strOwner, strName);
        }

        public IParameterSchema GetReturnValue(string strOwner, string strName)
        {
            return InternalGetReturnValue(strOwner, strName);
        }

        /// <summary>
        /// 解析存储过程返回的结果
        /// </summary>
        /// <param name="sqlText"></param>
        /// <returns></returns>
        private IReadOnlyList<ProcedureInfo> GetProcedureParameters(string sqlText)
        {
            // Keyed by specific name. Each value pairs the routine kind, taken from its first row,
            // with the parameters collected so far.
            var procedureInfos = new Dictionary<string, KeyValuePair<DBObjectType, List<IParameterSchema>>>();
            Action<IDataReader> action = delegate (IDataReader reader)
            {
                // Null or unreadable precision, length and scale fall back to 0. Position falls
                // back to -1, which marks a row without a parameter.
                var precision = 0;
                if (reader.IsDBNull(ProcedureParameterIndex.PRECISION_INDEX, out bool precisionIsNully) == DBDriverConstants.SUCCESS && !precisionIsNully)
                {
                    reader.GetInt(ProcedureParameterIndex.PRECISION_INDEX, out precision);
                }

                var length = 0;
                if (reader.IsDBNull(ProcedureParameterIndex.LENGTH_INDEX, out bool lengthIsNully) == DBDriverConstants.SUCCESS && !lengthIsNully)
                {
                    reader.GetInt(ProcedureParameterIndex.LENGTH_INDEX, out length);
                }

                var scale = 0;
                if (reader.IsDBNull(ProcedureParameterIndex.SCALE_INDEX, out bool scaleIsNully) == DBDriverConstants.SUCCESS && !scaleIsNully)
                {
                    reader.GetInt(ProcedureParameterIndex.SCALE_INDEX, out scale);
                }

                var routineType = string.Empty;
                if (reader.IsDBNull(ProcedureParameterIndex.ROUTINETYPE_INDEX, out bool isRoutineTypeNully) == DBDriverConstants.SUCCESS && !isRoutineTypeNully)
                {
                    reader.GetString(ProcedureParameterIndex.ROUTINETYPE_INDEX, out routineType);
                }

                var position = -1;
                if (reader.IsDBNull(ProcedureParameterIndex.POSITION_INDEX, out bool isPositionNully) == DBDriverConstants.SUCCESS && !isPositionNully)
                {
                    reader.GetInt(ProcedureParameterIndex.POSITION_INDEX, out position);
                }

                reader.GetString(ProcedureParameterIndex.DIRECTION_INDEX, out string direction);

                reader.GetString(ProcedureParameterIndex.PNAME_INDEX, out string pname);
                reader.GetString(ProcedureParameterIndex.DATATYPE_INDEX, out string dataType);

                reader.GetString(ProcedureParameterIndex.UDTNAME_INDEX, out string udtName);

                object objValue = null;
                if (reader.IsDBNull(ProcedureParameterIndex.DEFAULTVALUE_INDEX, out bool isDefaultValueNully) == DBDriverConstants.SUCCESS && !isDefaultValueNully)
                {
                    reader.GetValue(ProcedureParameterIndex.DEFAULTVALUE_INDEX, out objValue);
                    // Quoted literal defaults are reduced to the text between the first and last
                    // quote.
                    objValue = EscapeCharacter(objValue);
                }

                // 处理数组类型
                if (DataTypeHelper.IsArray(dataType))
                {
                    // 数组或 USER_DEFINED中的硬编码约定,数组类型，此字段是被解析的真正的数据类型
                    dataType = DataTypeHelper.ParseArrayType(udtName).TypeName;
                }

                // proretset is true for routines returning a set, such as RETURNS TABLE functions.
                // This flag drives the output filter below.
                reader.GetBool(ProcedureParameterIndex.RETURNSET, out bool returnSet);

                reader.GetString(ProcedureParameterIndex.NAME_INDEX, out string procName);
                if (!string.IsNullOrWhiteSpace(procName))
                {
                    // Only the first row of a specific name creates its entry, so later rows never
                    // change the recorded kind.
                    if (!procedureInfos.TryGetValue(procName, out KeyValuePair<DBObjectType, List<IParameterSchema>> procedureInfo))
                    {
                        var objectType = "FUNCTION".Equals(routineType, StringComparison.OrdinalIgnoreCase) ? DBObjectType.Function : DBObjectType.Procedure;
                        procedureInfo = new KeyValuePair<DBObjectType, List<IParameterSchema>>(objectType, new List<IParameterSchema>());
                        procedureInfos.Add(procName, procedureInfo);
                    }
                    
                    // A routine whose only row came from a missed parameter join still gets an
                    // entry, but with an empty parameter list.
                    if (position > -1)
                    {
                        ParameterDirection parameterDirection = ToDirection(direction);
                        // The parameter is kept unless it is an output of a set-returning
                        // function. Input and inout parameters are always kept.
                        if (!(procedureInfo.Key == DBObjectType.Function && returnSet) || parameterDirection != ParameterDirection.Output)
                        {  // returns table 类型的function返回类型中存在 direction=out 的情况，此情况PB service格式与其他数据库格式不一致,故忽略 out类型参数的解析[PB无函数输出参数]
                            var isNotNull = !string.IsNullOrWhiteSpace(pname);
                            if (!isNotNull)
                            {
                                // Unnamed parameters are numbered by the count already kept. With
                                // two parameters stored, the next unnamed one becomes "p3". In
                                // that case isNotNull passes false.
                                pname = $"p{procedureInfo.Value.Count + 1}";
                            }
                            procedureInfo.Value.Add(new ParamaterSchemaBase(position, pname, parameterDirection, dataType, precision, scale, length, objValue, isNotNull));
                        }
                    }
                }
            };
            this.ExecuteSql(sqlText, action);

            // Produces one ProcedureInfo per specific name, carrying its kind and parameter list.
            return procedureInfos.Select(p => new ProcedureInfo(p.Key, p.Value.Key, p.Value.Value)).ToList();
        }

        protected override IList<DBObject> GetProcedures()
        {
            // Clearing first keeps the flags the same length and order as the returned list on
            // every call.
            _procHasReturnValue.Clear();
            List<DBObject> procedures = new List<DBObject>();
            Action<IDataReader> action = delegate (IDataReader reader)
            {
                reader.GetString(ProcedureInfoIndex.SPECIFIICNAME_INDEX, out string lowerCaseSpecificName);
                reader.GetString(ProcedureInfoIndex.OWNER_INDEX, out string owner);
                reader.GetString(ProcedureInfoIndex.NAME_INDEX, out string name);
                reader.GetString(ProcedureInfoIndex.TYPE_INDEX, out string objectType);
                // Derives the number from the specific name. "add_16384" minus "add_" parses to
                // 16384, and a remainder that does not parse gives 0.
                if (!int.TryParse(lowerCaseSpecificName.Replace(name + "_", ""), out int specificNumber))
                {
                    specificNumber = 0;
                }

                bool isSystem = _sqlHelper.IsSystemOwner(owner);
                var procedure = new DBObject(specificNumber, name, lowerCaseSpecificName, owner, string.Empty, isSystem);
                procedures.Add(procedure);
                //存储过程存放返回值的查询结果集
                _procHasReturnValue.Add("function".Equals(objectType, StringComparison.OrdinalIgnoreCase));
            };
            this.ExecuteSql(_procSqlText, action);

            return procedures;
        }

        protected override List<IParameterSchema> GetProcedureParameters(string owner, string name)
        {
            string sqlText = string.Format(_procedureParameterSqlText, EscapeSqlLiteral(owner), EscapeSqlLiteral(name));

            // Only the first grouped routine is used. An unknown routine yields an empty list
            // instead of null.
            var procedureInfo = GetProcedureParameters(sqlText).FirstOrDefault();
            if(procedureInfo == null)
            {
                return new List<IParameterSchema>();
            }
            return procedureInfo.Parameters.ToList();
        }

        /// <summary>
        /// Returns an empty string when the query fails or returns no row. The reader is closed in
        /// the finally block, even when reading throws.
        /// </summary>
        private string GetProcedureDefinition(string name, string owner)
        {
            string definition = string.Empty;
            // oid 可以查询确定具体的 函数
            var oid = GetObjectId(owner, name);
            string definitionSqlText = string.Format(_procDefinitionSqlText, oid);
            if (_dbDriver.ExecuteQuery(definitionSqlText, DBDriverCommandBehavior.DEFAULT, null, out IDataReader reader).GetDBCode() == DBDriverConstants.SUCCESS)
            {
                try
                {
                    // 注意：传Procedure一般只有1行1列
                    if (reader.Read(out bool hasReturnValue) == DBDriverConstants.SUCCESS && hasReturnValue)
                    {
                        reader.GetString(0, out definition);
                    }
                }
                finally
                {
                    reader.Close();
                }
            }

            return definition;
        }

        private ParameterDirection ToDirection(string direction)
        {
            // Matching ignores case. Any value other than in, out or inout is treated as Input.
            switch (direction.ToLowerInvariant())
            {
                case "in":
                    return ParameterDirection.Input;
                case "out":
                    return ParameterDirection.Output;
                case "inout":
                    return ParameterDirection.InputOutput;
            }
            return ParameterDirection.Input;
        }

        /// <summary>
        /// 实际获取返回值
        /// </summary>
        /// <param name="strOwner"></param>
        /// <param name="strName"></param>
        /// <returns></returns>
        private IParameterSchema InternalGetReturnValue(string strOwner, string strName)
        {
            // Stays null when no row matches. The return value always carries position 0, the name
            // "returnvalue" and zero size settings.
            IParameterSchema parameterSchema = null;
            Action<IDataReader> action = delegate (IDataReader reader)
            {
                reader.GetString(0, out string dataType);
                reader.GetString(1, out string udtName);
                parameterSchema = new ParamaterSchemaBase(0, "returnvalue", ParameterDirection.ReturnValue, dataType, 0, 0, 0, null);
            };
            string sqlText = string.Format(_returnValueSqlText, EscapeSqlLiteral(strOwner), EscapeSqlLiteral(strName));
            this.ExecuteSql(sqlText, action);

            return parameterSchema;
        }

        /// <summary>
        /// 转义字符串中的字符
        /// </summary>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        private object EscapeCharacter(object defaultValue)
        {
            // For "'abc'::character varying", the last quote is at index 4, so Substring(1, 3)
            // returns "abc". A string that is just "'" has its last quote at index 0 and is
            // returned unchanged, as are non-string values.
            if (defaultValue is string strVal && strVal.StartsWith('\''))
            {
                int count = strVal.LastIndexOf('\'');
                if (count > 0)
                {
                    return strVal.Substring(1, count - 1);
                }
            }
            return defaultValue;
        }

        private static string EscapeSqlLiteral(string value)
        {
            // Doubling single quotes keeps a value inside its literal. A null stays null.
            return value?.Replace("'", "''");
        }

        public IReadOnlyList<ProcedureInfo> GetProcedureInfo(string strName)
        {
            string strOwner = string.Empty;
            string procOwner = string.Empty;
            // Only the last two dot-separated parts are used. For "public.add", strOwner holds the
            // routine name "add" and procOwner becomes "'public'". For a bare "add", procOwner is
            // the unquoted current_schema keyword, which fits the unquoted {0} in the query.
            string[] nameArr = strName.Split('.');
            if (nameArr.Length == 1)
            {
                strOwner = _sqlHelper.RemoveDelimitIdentifier(strName);
                procOwner = "current_schema";
            }
            else if (nameArr.Length > 1)
            {
                strOwner = _sqlHelper.RemoveDelimitIdentifier(nameArr[nameArr.Length - 1]);
                procOwner = "'" + EscapeSqlLiteral(_sqlHelper.RemoveDelimitIdentifier(nameArr[nameArr.Length - 2])) + "'";
            }
            string sqlText = string.Format(_procedureParameterSqlText1, procOwner, EscapeSqlLiteral(strOwner));

            return GetProcedureParameters(sqlText);
        }

        /// <summary>
        /// Column ordinals for the routine list query. DEFINITION_INDEX refers to the single column
        /// of the definition query.
        /// </summary>
        private class ProcedureInfoIndex
        {
            public const int SPECIFIICNAME_INDEX = 0;
            public const int OWNER_INDEX = 1;
            public const int NAME_INDEX = 2;
            public const int TYPE_INDEX = 3;
            public const int DEFINITION_INDEX = 0;
        }

        /// <summary>
        /// Ordinals in the select list of both parameter queries. A change in either query's column
        /// order must be reflected here.
        /// </summary>
        private class ProcedureParameterIndex
        {
            public const int NAME_INDEX = 0;
            public const int ROUTINETYPE_INDEX = 1;
            public const int PNAME_INDEX = 2;
            public const int POSITION_INDEX = 3;
            public const int DATATYPE_INDEX = 4;
            public const int UDTNAME_INDEX = 5;
            public const int DIRECTION_INDEX = 6;
            public const int PRECISION_INDEX = 7;
            public const int SCALE_INDEX = 8;
            public const int LENGTH_INDEX = 9; // nchar类型
            public const int DEFAULTVALUE_INDEX = 10;
            public const int RETURNSET = 11;
        }
    }
}
