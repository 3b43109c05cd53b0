/*
 * Reads stored-procedure metadata from the sysobjects, syscomments, syscolumns, sysusers and
 * systypes catalog tables through the driver, and exposes it either by list position or by owner
 * and name. Most public methods forward to base-class helpers; the overrides GetProcedures and
 * GetProcedureParameters supply the procedure list and parameter lists. GetDefinition, GetObjectId
 * and HasReturnValue by owner and name query the catalog directly. GetProcedures also fills a
 * return-value flag list in the same row order, and HasReturnValue by position triggers that fill
 * when the list is empty. Every owner or name placed into SQL text first passes through
 * EscapeSqlLiteral.
 */
using Pribemex.DB.Sharing;
using System;
using System.Collections.Generic;
using System.Data;
using Pribemex.DB.Base;
using IDataReader = Pribemex.DB.Base.IDataReader;

namespace Pribemex.DB.Odbc.ASE
{
    internal class ProcedureSchema : ProcedureSchemaBase, IProcedureSchema
    {
        /// <summary>
        /// Column ordinals for the select list of _procSqlText, plus the single column of
        /// _procDefinitionSqlText.
        /// </summary>
        private class ProcedureInfoIndex
        {
            public const int OBJECTID_INDEX = 0;
            public const int OWNER_INDEX = 1;
            public const int NAME_INDEX = 2;
            public const int HASRETURN_INDEX = 3;

            //procedure的Defition index
            public const int DEFINITION_INDEX = 0;
        }

        /// <summary>
        /// Column ordinals matching the select list of _procedureParameterSqlText, counted from
        /// zero.
        /// </summary>
        private class ProcedureParameterIndex
        {
            public const int POSITION_INDEX = 0;
            public const int NAME_INDEX = 1;
            public const int DIRECTION_INDEX = 2;
            public const int DATATYPE_INDEX = 3;
            /// <summary>
            /// Precision is the sixth select column and length the fifth.
            /// </summary>
            public const int PRECISION_INDEX = 5;
            public const int LENGTH_INDEX = 4;
            public const int SCALE_INDEX = 6;
            public const int DEFAULTVALUE_INDEX = 7;
        }

        /// <summary>
        /// One flag per row read by GetProcedures, so position i matches the i-th procedure of that
        /// same read.
        /// </summary>
        private readonly IList<bool> _procHasReturnValue;
        /// <summary>
        /// The hasreurn column is 0 for type 'P' and 1 for type 'SF', and GetProcedures turns it
        /// into the return-value flag.
        /// </summary>
        private readonly string _procSqlText = @"select id, user_name(uid) username, name, case type when 'P' then 0 else 1 end as hasreurn from sysobjects where type= 'P' or type ='SF'";
        /// <summary>
        /// Takes an "owner.name" string; sorting by number, colid2 and colid puts the text pieces
        /// in order for concatenation.
        /// </summary>
        private readonly string _procDefinitionSqlText = @"select text from syscomments where id=object_id('{0}') order by number, colid2, colid";
        /// <summary>
        /// Column status2 equal to 1 maps to IN and every other value to OUT, so this query never
        /// yields INOUT. A procedure with no parameters yields no rows.
        /// </summary>
        private readonly string _procedureParameterSqlText = @"
SELECT col.colid,
       col.name as parameter_name, 
       case col.status2 when 1 then 'IN' else 'OUT' end as parameter_mode,
       types.name as parameter_datatype, 
       col.length as parameter_length,
       col.prec as parameter_precision,
       col.scale as parameter_scale,
       null as parameter_defaultvalue
  FROM sysobjects obj 
 INNER JOIN sysusers u 
    ON obj.uid= u.uid 
 INNER JOIN syscolumns col 
    ON obj.id = col.id 
  LEFT JOIN systypes types 
    ON col.type= types.type AND col.usertype=types.usertype
 WHERE (obj.type = 'P' or obj.type='SF')
   AND {0}
 ORDER BY col.colid";
        /// <summary>
        /// Yields the catalog id for an "owner.name" string substituted into {0}.
        /// </summary>
        private readonly string _procIdSqlText = @"select object_id('{0}')";
        /// <summary>
        /// Returns the raw type code, which HasReturnValue compares against 'P'.
        /// </summary>
        private readonly string _procTypeSqlText = @"select type from sysobjects where id=object_id('{0}')";

        public ProcedureSchema(IDBDriver dbDriver):base(dbDriver)
        {
            _procHasReturnValue = new List<bool>();
        }

        public int GetCount()
        {
           return DoGetCount();
        }

        /// <summary>
        /// Resolves the name and owner at this position first, then queries the definition text by
        /// "owner.name".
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
            return 0;
        }

        public int GetObjectId(int iIndex)
        {
            return DoGetObjectId(iIndex);
        }

        public int GetObjectId(string strOwner, string strName)
        {
            // Owner and name are joined as "owner.name" before escaping, so an embedded quote
            // cannot end the literal early.
            return DoGetObjectId(string.Format(_procIdSqlText, EscapeSqlLiteral(strOwner + "." + strName)));
        }

        public bool IsSystem(int iIndex)
        {
            return DoGetIsSystem(iIndex);
        }
        
        public bool IsSystem(string strOwner, string strName)
        {
            // The result depends on the owner alone; the procedure name plays no part.
            return _sqlHelper.IsSystemOwner(strOwner);
        }

        public bool HasReturnValue(int index)
        {
            // An empty flag list means GetProcedures has not run yet, so it runs here to fill the
            // list.
            if (_procHasReturnValue.Count < 1)
            {
                GetProcedures();
            }

            // A position past the end of the flag list yields false instead of throwing.
            return _procHasReturnValue.Count > index && _procHasReturnValue[index]; 
        }

        public bool HasReturnValue(string strOwner, string strName)
        {
            string procType = string.Empty;
            // The callback keeps only the first column; if the query returns no row, procType
            // stays empty.
            Action<IDataReader> callback = (reader) => { reader.GetString(0, out procType); };
            ExecuteSql(string.Format(_procTypeSqlText, EscapeSqlLiteral(strOwner + "." +strName)), callback);
            // Trim removes padding around the type code, and every code other than 'P', such as
            // 'SF', counts as having a return value.
            return !"P".Equals(procType?.Trim()?.ToString(), StringComparison.OrdinalIgnoreCase);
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
            // Clearing first keeps the flags matched to this read, so repeated calls do not append
            // duplicates.
            _procHasReturnValue.Clear();
            var procedures = new List<DBObject>();
            Action<IDataReader> callback = (reader) =>
            {
                reader.GetString(ProcedureInfoIndex.OWNER_INDEX, out string owner);
                reader.GetString(ProcedureInfoIndex.NAME_INDEX, out string name);
                reader.GetInt(ProcedureInfoIndex.HASRETURN_INDEX, out int hasReturn);
                reader.GetInt(ProcedureInfoIndex.OBJECTID_INDEX, out int objectId);
                bool isSystem = _sqlHelper.IsSystemOwner(owner);
                var procInfo = new DBObject(objectId, name, name, owner, String.Empty, isSystem);
                procedures.Add(procInfo);
                // Adding the flag right after the procedure keeps both lists the same length and
                // in the same order.
                _procHasReturnValue.Add(hasReturn == 1);
             };
            ExecuteSql(_procSqlText, callback);
            return procedures;
        }

        private string GetProcedureDefinition(string name, string owner)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            IDataReader reader;
            // Reads through the driver directly, so the reader can be closed here in the finally
            // block.
            var code = _dbDriver.ExecuteQuery(string.Format(_procDefinitionSqlText, EscapeSqlLiteral(owner + "." +name)), DBDriverCommandBehavior.DEFAULT, null, out reader).GetDBCode();
            if (code == DBDriverConstants.SUCCESS)
            {
                System.Diagnostics.Debug.Assert(reader != null);

                try
                {
                    // The text comes back in several rows, which are joined in order as they are.
                    while (reader.Read(out bool readRes) == DBDriverConstants.SUCCESS && readRes)
                    {
                        reader.GetString(ProcedureInfoIndex.DEFINITION_INDEX, out string definition);
                        sb.Append(definition);   
                    }
                }
                finally
                { 
                    // Closing here releases the reader even when a read or GetString call throws.
                    reader.Close();
                }
            
            }

            // When the query fails or returns no rows, the result is an empty string.
            return sb.ToString();
        }
        
        protected override List<IParameterSchema> GetProcedureParameters(string owner, string name)
        {
            var parameters = new List<IParameterSchema>();
            Action<IDataReader> callback = (reader) =>
            {
                // Every value is read by its ordinal in the select list, so reordering the SQL
                // columns means changing ProcedureParameterIndex too.
                reader.GetInt(ProcedureParameterIndex.PRECISION_INDEX, out int paramPrecision);
                reader.GetInt(ProcedureParameterIndex.LENGTH_INDEX, out int paramLength);
                reader.GetInt(ProcedureParameterIndex.SCALE_INDEX, out int paramScale);

                reader.GetShort(ProcedureParameterIndex.POSITION_INDEX, out short colId);
                reader.GetString(ProcedureParameterIndex.DIRECTION_INDEX, out string inOutInOut);
                reader.GetString(ProcedureParameterIndex.NAME_INDEX, out string name);
                reader.GetString(ProcedureParameterIndex.DATATYPE_INDEX, out string dataType);
                // The query always selects null for this column, so each parameter ends up with a
                // null default.
                reader.GetValue(ProcedureParameterIndex.DEFAULTVALUE_INDEX, out object defaultValue);
                if (defaultValue == DBNull.Value)
                {
                    defaultValue = null;
                }

                // colid from syscolumns becomes the parameter position, and the ordering by
                // col.colid keeps the list in that order.
                parameters.Add(new ParamaterSchemaBase(colId, name, ToDirection(inOutInOut), dataType,
                    paramPrecision, paramScale, paramLength, defaultValue));
             };
            // Both values are escaped before they go into the quoted literals of the WHERE clause.
            var safeName = EscapeSqlLiteral(name);
            var safeOwner = EscapeSqlLiteral(owner);
            // Without an owner, the match is by name alone and may hit procedures of several
            // owners. Name and owner matching ignore case.
            var sql = !string.IsNullOrWhiteSpace(owner) ? string.Format(_procedureParameterSqlText, $"lower(obj.name) = lower('{safeName}') and lower(u.name)=lower('{safeOwner}')") : string.Format(_procedureParameterSqlText, "lower(obj.name) = lower('" + safeName + "')");
            ExecuteSql(sql, callback);
            return parameters;
        }

        private static string EscapeSqlLiteral(string value)
        {
            // Doubles each single quote, so a'b becomes a''b inside a SQL literal; null stays
            // null.
            return value?.Replace("'", "''");
        }

        private ParameterDirection ToDirection(string direction)
        {
            // Matching ignores case, so 'IN' and 'OUT' from the query map to Input and Output.
            switch (direction.ToLower())
            {
                case  "inout":   
                    return ParameterDirection.InputOutput;

                case "in":
                    return ParameterDirection.Input;

                case "out":
                    return ParameterDirection.Output;
            }

            // Any unrecognised direction string falls back to Input.
            return ParameterDirection.Input;
        }
    }
}
