/*
 * Reads SQL Anywhere procedure and function metadata by running catalog queries built from the SQL
 * text fields, and serves it through the IProcedureSchema members. Most index-based and owner/name
 * members pass straight to ProcedureSchemaBase, which calls back into the GetProcedures,
 * GetProcedureParameters and GetOwner overrides for the database-specific work. GetProcedures also
 * fills _procHasReturnValue, a list kept parallel to the procedure rows it returns, so
 * HasReturnValue(int) relies on that fetch. Owner and name values pass through EscapeSqlLiteral
 * before being formatted into SQL text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Pribemex.DB.Base;
using IDataReader = Pribemex.DB.Base.IDataReader;

namespace Pribemex.DB.Odbc.SQLAnywhere
{
    internal class ProcedureSchema : ProcedureSchemaBase, IProcedureSchema
    {
        /// <summary>
        /// One flag per row of the last GetProcedures fetch, in the same order as the DBObject list
        /// it returned; cleared and refilled on each fetch.
        /// </summary>
        private readonly IList<bool> _procHasReturnValue;
        /// <summary>
        /// Returns object id, owner name, procedure name and a 1/0 flag, in the column order of
        /// ProcedureInfoIndex. The flag is 1 when the first 15 characters of proc_defn are 'create
        /// function': 'create function f(...)' gives 1, 'create procedure p' gives 0.
        /// </summary>
        private readonly string _procSqlText = @"select object_id, user_name(creator), proc_name, case left(proc_defn, 15) when 'create function' then 1 else 0 end as hasretrun from sys.SYSPROCEDURE";
        /// <summary>
        /// {0} takes the escaped owner and {1} the escaped name; the single column is read with
        /// DEFINITION_INDEX 0.
        /// </summary>
        private readonly string _procDefinitionSqlText = "select proc_defn from sys.SYSPROCEDURE where creator=user_id('{0}') and proc_name='{1}'";
        /// <summary>
        /// {0} is a complete WHERE condition supplied by GetProcedureParameters. Only rows with
        /// parm_type 0 or 4 are joined in, and parm_mode_out 'N' becomes IN while any other value
        /// becomes OUT. The LEFT join leaves the type name null when a parameter has no matching
        /// domain. Column order must match ProcedureParameterIndex.
        /// </summary>
        private readonly string _procedureParameterSqlText = @"
SELECT parm.parm_id as parm_id,
       parm.parm_name as parameter_name, 
       CASE parm.parm_mode_out WHEN 'N' THEN 'IN' ELSE 'OUT' END as parameter_mode,
       domain.domain_name as parameter_datatype,
       parm.width as length,
       parm.width as parameter_precision,
       parm.scale as parameter_scale,
       parm.[default] as parameter_defaultvalue,
       parm.parm_type
  FROM sysprocedure pro 
 INNER JOIN sysusers u 
    ON pro.creator = u.uid 
 INNER JOIN sysprocparm parm 
    ON pro.proc_id = parm.proc_id AND (parm.parm_type = 0 or parm.parm_type = 4)
  LEFT join sysdomain domain
    on parm.domain_id = domain.domain_id
 WHERE {0}";
        /// <summary>
        /// {0} is the escaped 'owner.name' text built by GetObjectId(string, string).
        /// </summary>
        private readonly string _procIdSqlText = "select object_id('{0}')";
        /// <summary>
        /// Same function test as _procSqlText, limited to the object whose id matches
        /// object_id('owner.name').
        /// </summary>
        private readonly string _hasReturnSqlText = @"select case left(proc_defn, 15) when 'create function' then 1 else 0 end as hasretrun from sys.SYSPROCEDURE where object_id=object_id('{0}')";

        public ProcedureSchema(IDBDriver dbDriver)
            : base(dbDriver)
        {
            _procHasReturnValue = new List<bool>();
        }

        /// <summary>
        /// 获取存储过程、方法的数量
        /// </summary>
        /// <returns></returns>
        public int GetCount()
        {
            return base.DoGetCount();
        }


        /// <summary>
        /// 获取存储过程的定义
        /// </summary>
        /// <param name="index">位置序号</param>
        /// <returns></returns>
        public string GetDefinition(int index)
        {
            // Name and owner for the index come from the base, then the definition is read for
            // that pair; an unknown pair yields an empty string.
            string name = GetName(index);
            string owner = GetOwner(index);

            return GetProcedureDefinition(name, owner);
        }


        /// <summary>
        /// 获取存储过程的定义
        /// </summary>
        /// <param name="strOwner">拥有者</param>
        /// <param name="strName">存储过程名</param>
        /// <returns></returns>
        public string GetDefinition(string strOwner, string strName)
        {
            // This public overload takes owner first, while GetProcedureDefinition takes name
            // first, hence the swapped arguments.
            return GetProcedureDefinition(strName, strOwner);
        }


        /// <summary>
        /// 获取存储过程、方法的名称
        /// </summary>
        /// <param name="iIndex">存储过程、方法的序号，从0开始</param>
        /// <returns></returns>
        public string GetName(int iIndex)
        {
            return base.DoGetName(iIndex);
        }


        /// <summary>
        /// 获取存储过程、方法的拥有者的名称
        /// </summary>
        /// <param name="iIndex">存储过程、方法的序号，从0开始</param>
        /// <returns></returns>
        public string GetOwner(int iIndex)
        {
            return base.DoGetOwner(iIndex);
        }


        /// <summary>
        /// 获取存储过程的系统内部名称
        /// </summary>
        /// <param name="iIndex">存储过程、方法的序号，从0开始</param>
        /// <returns></returns>
        public string GetSpecificName(int iIndex)
        {
            return base.DoGetSpecificName(iIndex);
        }


        /// <summary>
        /// 获取存储过程的系统内部名称
        /// </summary>
        /// <param name="strOwner">存储过程、方法的拥有者</param>
        /// <param name="strName">存储过程、方法的名称</param>
        /// <returns></returns>
        public string GetSpecificName(string strOwner, string strName)
        {
            return base.DoGetSpecificName(strOwner, strName);
        }


        /// <summary>
        /// 在本次连接中存储过程、方法的序号
        /// </summary>
        /// <param name="iIndex">存储过程、方法的序号，从0开始</param>
        /// <returns></returns>
        public int GetNumber(int iIndex)
        {
            return base.DoGetNumber(iIndex);
        }


        /// <summary>
        /// 在本次连接中存储过程、方法的序号
        /// </summary>
        /// <param name="strOwner">存储过程、方法的拥有者</param>
        /// <param name="strName">存储过程、方法的名称</param>
        /// <returns></returns>
        public int GetNumber(string strOwner, string strName)
        {
            return 0;
        }

        public int GetObjectId(int iIndex)
        {
            return base.DoGetObjectId(iIndex);
        }

        public int GetObjectId(string strOwner, string strName)
        {
            // Owner and name are joined with a dot before escaping, so owner DBA and name p_test
            // give select object_id('DBA.p_test').
            return base.DoGetObjectId(string.Format(_procIdSqlText, EscapeSqlLiteral(strOwner + "." + strName)));
        }

        /// <summary>
        /// 判断存储过程是否是系统对象
        /// </summary>
        /// <param name="iIndex">存储过程、方法的序号，从0开始，最大值为GetCount()-1</param>
        /// <returns></returns>
        public bool IsSystem(int iIndex)
        {
            return base.DoGetIsSystem(iIndex);
        }


        /// <summary>
        /// 判断存储过程是否是系统对象
        /// </summary>
        /// <param name="strOwner">存储过程、方法的拥有者</param>
        /// <param name="strName">存储过程、方法的名称</param>
        /// <returns></returns>
        public bool IsSystem(string strOwner, string strName)
        {
            return base.DoGetIsSystem(strOwner, strName);
        }


        /// <summary>
        /// 判断存储过程、方法是否含有返回值
        /// </summary>
        /// <param name="index">序号</param>
        /// <returns></returns>
        public bool HasReturnValue(int index)
        {
            // An empty list means no fetch has filled it yet, so the procedure list is queried
            // here; if the database has no procedures the list stays empty and every call queries
            // again.
            if (_procHasReturnValue.Count < 1)
            {
                GetProcedures();
            }

            // An index past the end of the list gives false instead of throwing.
            return _procHasReturnValue.Count > index && _procHasReturnValue[index];
        }


        /// <summary>
        /// 判断存储过程、方法是否含有返回值
        /// </summary>
        /// <param name="strOwner">存储过程、方法的拥有者</param>
        /// <param name="strName">存储过程、方法的名称</param>
        /// <returns></returns>
        public bool HasReturnValue(string strOwner, string strName)
        {
            int hasReturn = 0;

            // The callback stores the flag from column 0; if it is never invoked, hasReturn keeps
            // its initial 0 and the method returns false.
            Action<IDataReader> func = delegate (IDataReader reader) { reader.GetInt(0, out hasReturn); };
            ExecuteSql(string.Format(_hasReturnSqlText, EscapeSqlLiteral(strOwner + "." + strName)), func);

            return 1 == hasReturn;
        }


        /// <summary>
        /// 获取存储过程、方法的参数的数量
        /// </summary>
        /// <param name="iIndex">存储过程、方法的序号，从0开始</param>
        /// <returns></returns>
        public int GetParameterCount(int iIndex)
        {
            return base.DoGetParameterCount(iIndex);
        }


        /// <summary>
        /// 获取存储过程、方法的参数的数量
        /// </summary>
        /// <param name="strOwner">存储过程、方法的拥有者</param>
        /// <param name="strName">存储过程、方法的名称</param>
        /// <returns></returns>
        public int GetParameterCount(string strOwner, string strName)
        {
            return base.DoGetParameterCount(strOwner, strName);
        }


        /// <summary>
        /// 获取存储过程、方法的参数对象
        /// </summary>
        /// <param name="iIndex">存储过程、方法的序号，从0开始</param>
        /// <param name="parameterIndex">参数的序号，从0开始</param>
        /// <returns></returns>
        public IParameterSchema GetParameter(int iIndex, int parameterIndex)
        {
            return base.DoGetParameter(iIndex, parameterIndex);
        }


        /// <summary>
        /// 获取存储过程、方法的参数对象
        /// </summary>
        /// <param name="strOwner">存储过程、方法的拥有者</param>
        /// <param name="strName">存储过程、方法的名称</param>
        /// <param name="parameterIndex">参数的序号，从0开始</param>
        /// <returns></returns>
        public IParameterSchema GetParameter(string strOwner, string strName, int parameterIndex)
        {
            return base.DoGetParameter(strOwner, strName, parameterIndex);
        }


        /// <summary>
        /// 获取返回值参数
        /// </summary>
        /// <param name="iIndex">存储过程、方法的序号</param>
        /// <returns>返回值参数</returns>
        public IParameterSchema GetReturnValue(int iIndex)
        {
            return base.DoGetReturnValue(iIndex);
        }


        /// <summary>
        /// 获取返回值参数
        /// </summary>
        /// <param name="strOwner">存储过程、方法的拥有者</param>
        /// <param name="strName">存储过程、方法的名称</param>
        /// <returns>返回值参数</returns>
        public IParameterSchema GetReturnValue(string strOwner, string strName)
        {
            return base.DoGetReturnValue(strOwner, strName);
        }


        /// <summary>
        /// 获取所有存储过程、方法的信息
        /// </summary>
        /// <param name="strName">存储过程、方法的名称，如果为null，则返回所有数据库定义的存储过程、方法的信息</param>
        /// <returns>存储过程、方法信息的只读列表</returns>
        public IReadOnlyList<ProcedureInfo> GetProcedureInfo(string strName)
        {
            return base.DoGetProcedureInfo(strName);
        }


        protected override IList<DBObject> GetProcedures()
        {
            // Cleared first so the flags line up with the list built by this call, not with an
            // earlier fetch.
            _procHasReturnValue.Clear();
            List<DBObject> procedures = new List<DBObject>();

            Action<IDataReader> func = delegate (IDataReader reader)
            {
                string owner;
                reader.GetString(ProcedureInfoIndex.OWNER_INDEX, out owner);

                string name, extName;
                reader.GetString(ProcedureInfoIndex.NAME_INDEX, out name);
                // The query returns no separate extended name, so the name fills both fields.
                extName = name;

                int hasReturn;
                reader.GetInt(ProcedureInfoIndex.HASRETURN_INDEX, out hasReturn);

                decimal iTempId;
                // The object id is read as a decimal and converted to int for the DBObject.
                reader.GetDecimal(ProcedureInfoIndex.OBJECTID_INDEX, out iTempId);

                // System status is decided from the owner name alone, through _sqlHelper.
                bool isSystem = _sqlHelper.IsSystemOwner(owner);
                DBObject pi = new DBObject(ValueConvert.Convert<int>(iTempId), name, extName, owner, string.Empty, isSystem);
                procedures.Add(pi);
                // Added right after its DBObject so both lists keep the same index for each row.
                _procHasReturnValue.Add(hasReturn == 1);
            };
            base.ExecuteSql(_procSqlText, func);

            return procedures;
        }

        protected override List<IParameterSchema> GetProcedureParameters(string owner, string name)
        {
            List<IParameterSchema> parameters = new List<IParameterSchema>();

            Action<IDataReader> func = delegate (IDataReader reader)
            {
                int precision;
                reader.GetInt(ProcedureParameterIndex.PRECISION_INDEX, out precision);

                int scale;
                reader.GetInt(ProcedureParameterIndex.SCALE_INDEX, out scale);

                int length;
                reader.GetInt(ProcedureParameterIndex.LENGTH_INDEX, out length);

                int parameterId;
                reader.GetInt(ProcedureParameterIndex.POSITION_INDEX, out parameterId);

                short parmType;
                reader.GetShort(ProcedureParameterIndex.PARMTYPE_INDEX, out parmType);

                string direction;
                reader.GetString(ProcedureParameterIndex.DIRECTION_INDEX, out direction);

                string name;
                reader.GetString(ProcedureParameterIndex.NAME_INDEX, out name);

                string dataType;
                reader.GetString(ProcedureParameterIndex.DATATYPE_INDEX, out dataType);

                object defaultValue;
                // A database NULL default becomes a C# null, so callers need not test for DBNull.
                reader.GetValue(ProcedureParameterIndex.DEFAULTVALUE_INDEX, out defaultValue);
                if (defaultValue == DBNull.Value)
                {
                    defaultValue = null;
                }

                // ToDirection combines the IN/OUT text with parm_type to choose the final
                // direction.
                parameters.Add(new ParamaterSchemaBase(parameterId, name, ToDirection(direction, parmType), dataType, precision, scale, length, defaultValue));
            };

            string safeName = EscapeSqlLiteral(name);
            string safeOwner = EscapeSqlLiteral(owner);
            // With an owner the filter matches both name and creator; with a null, empty or
            // whitespace owner it matches the name alone, which can return parameters of
            // same-named procedures of several owners. lower() on both sides makes the name match
            // case-insensitive, so 'MyProc' finds myproc.
            string sqltext = !string.IsNullOrWhiteSpace(owner)
                ? string.Format(_procedureParameterSqlText, $"lower(proc_name) = lower('{safeName}') and creator=user_id('{safeOwner}')")
                : string.Format(_procedureParameterSqlText, "lower(proc_name) = lower('" + safeName + "')");

            base.ExecuteSql(sqltext, func);
            return parameters;
        }

        protected override string GetOwner()
        {
            string curUser;
            // Any non-success code from the driver yields an empty owner rather than an exception.
            if (_dbDriver.GetCurrentUser(out curUser) != DBDriverConstants.SUCCESS)
            {
                return string.Empty;
            }

            return curUser;
        }

        private string GetProcedureDefinition(string name, string owner)
        {
            string strProcedureDefinition = string.Empty;

            IDataReader reader;
            // The empty string set above is returned when the query fails or yields no row.
            if (_dbDriver.ExecuteQuery(string.Format(_procDefinitionSqlText, EscapeSqlLiteral(owner), EscapeSqlLiteral(name)),
                    DBDriverCommandBehavior.DEFAULT, null, out reader).GetDBCode() == DBDriverConstants.SUCCESS)
            {
                try
                {
                    bool hasResult;
                    if (reader.Read(out hasResult) == DBDriverConstants.SUCCESS && hasResult)
                    {
                        reader.GetString(ProcedureInfoIndex.DEFINITION_INDEX, out strProcedureDefinition);
                    }
                }
                finally
                {
                    // The finally closes the reader even if reading throws; it is reached only
                    // when the query succeeded and a reader was returned.
                    reader.Close();
                }
            }

            return strProcedureDefinition;
        }

        private ParameterDirection ToDirection(string direction, short parmType)
        {
            // Matching is case-insensitive through ToLower, and unknown text falls back to Input.
            ParameterDirection defaultDirection = direction.ToLower() switch
            {
                "inout" => ParameterDirection.InputOutput,
                "in" => ParameterDirection.Input,
                "out" => ParameterDirection.Output,
                _ => ParameterDirection.Input
            };

            // An OUT row with parm_type 4 is reported as the return value: ('OUT', 4) gives
            // ReturnValue, ('OUT', 0) stays Output, ('IN', 4) stays Input.
            if (defaultDirection == ParameterDirection.Output && parmType == 4)
            {
                return ParameterDirection.ReturnValue;
            }

            return defaultDirection;
        }

        private static string EscapeSqlLiteral(string value)
        {
            // Doubles backslashes and single quotes for use inside a SQL string literal, for
            // example O'Brien becomes O''Brien. Null stays null.
            return value?.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Column positions for _procSqlText; DEFINITION_INDEX belongs to the one-column
        /// _procDefinitionSqlText, hence the repeated 0.
        /// </summary>
        private class ProcedureInfoIndex
        {
            public const int OBJECTID_INDEX = 0;
            public const int OWNER_INDEX = 1;
            public const int NAME_INDEX = 2;
            public const int HASRETURN_INDEX = 3;
            public const int DEFINITION_INDEX = 0;
        }

        /// <summary>
        /// Column positions in the SELECT list of _procedureParameterSqlText; they must change
        /// together with that query.
        /// </summary>
        private class ProcedureParameterIndex
        {
            public const int POSITION_INDEX = 0;
            public const int NAME_INDEX = 1;
            public const int DIRECTION_INDEX = 2;
            public const int DATATYPE_INDEX = 3;
            public const int PRECISION_INDEX = 4;
            public const int LENGTH_INDEX = 5;
            public const int SCALE_INDEX = 6;
            public const int DEFAULTVALUE_INDEX = 7;
            public const int PARMTYPE_INDEX = 8;
        }
    }
}
