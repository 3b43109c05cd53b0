/*
 * Reads stored procedure and function metadata for ProcedureSchemaBase from the SQL Server catalog
 * views sys.all_objects, sys.all_sql_modules, sys.all_parameters and sys.types. GetProcedures
 * lists routines of type P, FN and TF. In the same pass it fills _procHasReturnValue with one
 * entry per routine, which HasReturnValue(int) reads by the same index. GetProcedureParameters
 * runs the parameter query for one routine. It skips the NULL row the LEFT JOIN yields for
 * routines without parameters and adds an int @RETURN_VALUE at position 0 when no return parameter
 * was read. Definitions and object ids come from separate single-value queries, with names escaped
 * by doubling single quotes before they are formatted into SQL.
 */
using Pribemex.DB.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using IDataReader = Pribemex.DB.Base.IDataReader;

namespace Pribemex.DB.SQLServer
{
    class ProcedureSchema : ProcedureSchemaBase, IProcedureSchema
    {
        /// <summary>
        /// One flag per routine in GetProcedures order; it is empty until GetProcedures runs and is
        /// cleared at the start of each run.
        /// </summary>
        private readonly IList<bool> _procHasReturnValue;
        /// <summary>
        /// Column order matches ProcedureInfoIndex: object id at 0, schema name as owner at 1,
        /// routine name at 2.
        /// </summary>
        private readonly string _procSqlText = "select object_id, SCHEMA_NAME(schema_id), name from sys.all_objects where type = 'P' or type = 'FN' or type = 'TF'";
        /// <summary>
        /// {0} is the schema name and {1} the routine name, both escaped by GetProcedureDefinition
        /// before formatting.
        /// </summary>
        private readonly string _procDefinitionSqlText = "select m.definition from sys.all_sql_modules m inner join sys.all_objects o on m.object_id = o.object_id where SCHEMA_NAME(o.schema_id)='{0}' and o.name='{1}'";
        /// <summary>
        /// {0} is a WHERE condition that the caller fills in. The LEFT JOIN keeps a routine that
        /// has no parameters as a single row whose parameter columns are NULL. Procedures (P),
        /// scalar functions (FN) and table-valued functions (TF) are included.
        /// </summary>
        private readonly string _procedureParameterSqlText = @"
SELECT obj.object_id,
	   obj.type,
       parm.parameter_id,
       parm.name as parameter_name,
       CASE t.is_user_defined WHEN 1 THEN isnull((SELECT top 1 sys.types.name FROM sys.types WHERE system_type_id = parm.system_type_id), t.name) ELSE t.name END as parameter_datatype,
	   CASE parm.is_output WHEN 1 THEN 'OUT' ELSE 'IN' END as parameter_mode,
	   parm.max_length as parameter_length,
	   parm.precision as parameter_precision,
	   parm.scale as parameter_scale,
       parm.default_value as parameter_defaultvalue
  FROM sys.all_objects obj 
 INNER JOIN sys.schemas sm
    ON obj.schema_id = sm.schema_id
  LEFT JOIN sys.all_parameters parm
    ON obj.object_id = parm.object_id
  LEFT JOIN sys.types t
    ON t.user_type_id = parm.user_type_id and t.system_type_id = parm.system_type_id
 WHERE (obj.type = 'P' or obj.type = 'FN' or obj.type = 'TF')
   AND ({0})
 ORDER BY parm.parameter_id";
        /// <summary>
        /// {0} receives "owner.name", for example select OBJECT_ID('dbo.GetOrders'); SQL Server
        /// returns NULL when no such object exists.
        /// </summary>
        private readonly string _proIdSqlText = "select OBJECT_ID('{0}')";

        /// <summary>
        /// Column positions for the routine list query; DEFINITION_INDEX refers to the single
        /// column of the definition query instead.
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
        /// Positions follow the SELECT order of the parameter query; column 0, the object id, is
        /// not read.
        /// </summary>
        private class ProcedureParameterIndex
        {
            public const int PROCEDURE_TYPE = 1;
            public const int POSITION_INDEX = 2;
            public const int NAME_INDEX = 3;
            public const int DATATYPE_INDEX = 4;
            public const int DIRECTION_INDEX = 5;
            public const int LENGTH_INDEX = 6;
            public const int PRECISION_INDEX = 7;
            public const int SCALE_INDEX = 8;
            public const int DEFAULTVALUE_INDEX = 9;
        }

        public ProcedureSchema(IDBDriver dbDriver) : base(dbDriver)
        {
            _procHasReturnValue = new List<bool>();
        }

        public int GetCount()
        {
            return DoGetCount();
        }

        /// <summary>
        /// Resolves name and owner by index first, then queries by name; note that
        /// GetProcedureDefinition takes name before owner.
        /// </summary>
        public string GetDefinition(int index)
        {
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

        public string GetSpecificName(int iIndex)
        {
            return DoGetSpecificName(iIndex);
        }

        public string GetSpecificName(string strOwner, string strName)
        {
            return DoGetSpecificName(strOwner, strName);
        }

        public string GetOwner(int iIndex)
        {
            return DoGetOwner(iIndex);
        }

        public int GetNumber(int iIndex)
        {
            return DoGetNumber(iIndex);
        }

        public int GetNumber(string strOwner, string strName)
        {            
            return 0;
        }

        public int GetObjectId(int iIndex)
        {
            return DoGetObjectId(iIndex);
        }

        public int GetObjectId(string strOwner, string strName)
        {
            // Both parts are escaped separately, so owner "dbo" and name "a'b" give select
            // OBJECT_ID('dbo.a''b').
            return DoGetObjectId(string.Format(_proIdSqlText, EscapeLiteral(strOwner) + "." + EscapeLiteral(strName)));
        }

        public bool IsSystem(int iIndex)
        {
            return DoGetIsSystem(iIndex);
        }

        public bool IsSystem(string strOwner, string strName)
        {
            // A negative object id counts as system, the same test GetProcedures applies when it
            // builds each DBObject.
            return GetObjectId(strOwner, strName) < 0;
        }

        public bool HasReturnValue(int index)
        {
            // The flags load lazily on first use. If the database has no P, FN or TF routines, the
            // list stays empty and every call repeats the query.
            if (_procHasReturnValue.Count < 1)
            {
                GetProcedures();
            }
            // An index past the end gives false instead of throwing: with 3 routines loaded, index
            // 5 returns false.
            return _procHasReturnValue.Count > index && _procHasReturnValue[index];
        }

        public bool HasReturnValue(string strOwner, string strName)
        {            
            return true;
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
            return DoGetProcedureInfo(strName);
        }

        protected override IList<DBObject> GetProcedures()
        {
            // Clearing first keeps the flags aligned with the new list when GetProcedures runs
            // more than once.
            _procHasReturnValue.Clear();
            var procedures = new List<DBObject>();
            Action<IDataReader> action = (reader) =>
            {
                reader.GetString(ProcedureInfoIndex.OWNER_INDEX, out string owner);
                reader.GetString(ProcedureInfoIndex.NAME_INDEX, out string name);
                reader.GetInt(ProcedureInfoIndex.OBJECTID_INDEX, out int objectId);
                // The last argument marks the routine as system when its object id is negative.
                var procedure = new DBObject(objectId, name, name, owner, string.Empty, objectId < 0);
                procedures.Add(procedure);
                // Every listed routine gets true, so the flags keep the same count and order as
                // the procedures list.
                _procHasReturnValue.Add(true);
            };
            ExecuteSql(_procSqlText, action);
            return procedures;
        }

        protected override List<IParameterSchema> GetProcedureParameters(string owner, string name)
        {
            List<IParameterSchema> parameters = new List<IParameterSchema>();
            int positionIndex = 0;
            bool hasReturnParameter = false;
            Action<IDataReader> action = (reader) =>
            {
                reader.GetValue(ProcedureParameterIndex.POSITION_INDEX, out object positionValue);
                // A routine without parameters still produces one row from the LEFT JOIN, with
                // NULL parameter columns; skipping it keeps that row from becoming a parameter.
                if (positionValue == DBNull.Value)
                {
                    return;
                }
                // Scale and precision are read as bytes and max_length as a short, matching the
                // tinyint and smallint columns of sys.all_parameters.
                reader.GetByte(ProcedureParameterIndex.SCALE_INDEX, out byte scale);
                reader.GetShort(ProcedureParameterIndex.LENGTH_INDEX, out short length);
                reader.GetByte(ProcedureParameterIndex.PRECISION_INDEX, out byte precision);
                reader.GetString(ProcedureParameterIndex.DIRECTION_INDEX, out string direction);
                reader.GetInt(ProcedureParameterIndex.POSITION_INDEX, out int position);
                reader.GetString(ProcedureParameterIndex.PROCEDURE_TYPE, out string type);
                reader.GetString(ProcedureParameterIndex.NAME_INDEX, out string pName);
                reader.GetString(ProcedureParameterIndex.DATATYPE_INDEX, out string datatype);
                reader.GetValue(ProcedureParameterIndex.DEFAULTVALUE_INDEX, out object defaultValue);
                if (defaultValue == DBNull.Value)
                {
                    defaultValue = null;
                }
                // Only scalar functions (FN) can yield a ReturnValue direction; table-valued
                // functions (TF) and procedures (P) never do.
                var isFunc = string.Equals("FN", type, StringComparison.OrdinalIgnoreCase);
                var paramDirection = ToDirection(isFunc, direction, pName);
                if (paramDirection == ParameterDirection.ReturnValue)
                {
                    hasReturnParameter = true;
                }
                parameters.Add(new ParamaterSchemaBase(position, pName, paramDirection, datatype, precision, scale, length, defaultValue));
            };
            // With a blank owner, only the name is matched, so same-named routines in every schema
            // add rows. With owner "sales" and name "Get'X", the condition is obj.name = 'Get''X'
            // AND obj.schema_id = SCHEMA_ID('sales').
            string queryCondition = string.IsNullOrWhiteSpace(owner) ? string.Format(_procedureParameterSqlText, "obj.name = '" + EscapeLiteral(name) + "'") : string.Format(_procedureParameterSqlText, $"obj.name = '{EscapeLiteral(name)}' AND obj.schema_id = SCHEMA_ID('{EscapeLiteral(owner)}')");
            ExecuteSql(queryCondition, action);
            // When no row came back as ReturnValue, an int @RETURN_VALUE (precision 10, scale 0,
            // length 4) is inserted at the front. Procedures and routines without any parameter
            // rows therefore still get one.
            if (positionIndex == 0 && !hasReturnParameter)
            {
                parameters.Insert(0, new ParamaterSchemaBase(0, "@RETURN_VALUE", ParameterDirection.ReturnValue, "int", 10, 0, 4, null));
            }
            return parameters;
        }

        private string GetProcedureDefinition(string name, string owner)
        {
            string definition = string.Empty;
            // A driver result other than SUCCESS leaves the definition as the empty string.
            var result = _dbDriver.ExecuteQuery(string.Format(_procDefinitionSqlText, EscapeLiteral(owner), EscapeLiteral(name)), DBDriverCommandBehavior.DEFAULT, null, out var dataReader);
            if (result.GetDBCode() == DBDriverConstants.SUCCESS)
            {
                try
                {
                    // Only the first row is read; when no module matches, the empty string is
                    // returned.
                    if (dataReader.Read(out bool hasRow) == DBDriverConstants.SUCCESS && hasRow)
                    {
                        dataReader.GetString(ProcedureInfoIndex.DEFINITION_INDEX, out definition);
                    }
                }
                finally
                {
                    // Closing in finally releases the reader even if GetString throws.
                    dataReader.Close();
                }
            }
            return definition;
        }

        private ParameterDirection ToDirection(bool isFunc, string direction, string name)
        {
            var paramOut = "out";
            var paramInoutText = "inout";
            if (isFunc && string.IsNullOrWhiteSpace(name) && paramOut.Equals(direction, StringComparison.OrdinalIgnoreCase))
            {
                return ParameterDirection.ReturnValue;
            }
            else if (paramOut.Equals(direction, StringComparison.OrdinalIgnoreCase)
                || paramInoutText.Equals(direction, StringComparison.OrdinalIgnoreCase))
            {
                return ParameterDirection.InputOutput;
            }
            else
            {
                return ParameterDirection.Input;
            }
        }

        private static string EscapeLiteral(string value)
        {
            // Null stays null, and "O'Neil" becomes "O''Neil", so the value stays inside a
            // single-quoted SQL literal.
            return value?.Replace("'", "''");
        }
    }
}
